/*
 * Code-behind for a page that shows a class's students in a swipeable list, with a popup menu of
 * class actions. The view model arrives through the binding context and is cached in _vm. The
 * swipe handler reads the student list from it, and menu taps dispatch to its commands. The page
 * hides the navigation bar and places the menu by device type.
 */
using WeldeRex.Shared.Model;
using WeldeRex.Shared.Service;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace WeldeRex.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TheClassPage : ContentPage
    {
        /// <summary>
        /// Assigned in OnBindingContextChanged; it stays null when the context is not a
        /// TheClassPageViewModel.
        /// </summary>
        private TheClassPageViewModel _vm;

        public TheClassPage()
        {
            InitializeComponent();
            // Top padding is the safe margin capped at 24, so a margin of 44 gives 24 and a margin
            // of 10 stays 10.
            Padding = new Thickness(0, Math.Min(WeldeRexApp.SafeTopMargin, 24), 0, 0);
            NavigationPage.SetHasNavigationBar(this, false);

            // Other idioms keep the menu's default point.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                this._menu.Point = new Point(140, 145);
            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                this._menu.Point = new Point(200, 225);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            _vm = this.BindingContext as TheClassPageViewModel;
        }

        private void SfListView_SwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
            // Blocks swiping on the last row only, and it depends on _vm already being set.
            if (e.ItemIndex == _vm.StudentList.Count - 1)
            {
                e.Cancel = true;
            }
        }

        private void Ring_Tapped(object sender, EventArgs e)
        {
            // Tapping the ring resets any open swipe on the list.
            this.listView.ResetSwipe(false);
        }

        private void Grid_SizeChanged(object sender, EventArgs e)
        {
        }

        private void MenuItem_Tapped(object sender, EventArgs e)
        {
            var item = sender as View;
            if (item != null && _vm != null)
            {
                System.Windows.Input.ICommand cmd = null;
                // The tapped view's StyleId picks the command, and an unmatched id leaves cmd null
                // so nothing runs.
                switch (item.StyleId)
                {
                    case "Delete":
                        cmd = this._vm.DeleteClassCommand;
                        break;
                    case "Rename":
                        cmd = this._vm.RenameClassCommand;
                        break;
                    case "Transfer":
                        cmd = this._vm.TransferClassCommand;
                        break;
                    case "Upgrade":
                        cmd = this._vm.UpgradeClassCommand;
                        break;
                    case "Setting": cmd = this._vm.SettingCommand; break;
                }
                if (cmd != null)
                {
                    cmd.Execute(null);
                }
            }
            // The menu closes on every tap, even when no command ran.
            this._menu.Close();
        }
    }
}
