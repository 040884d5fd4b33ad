/*
 * Code-behind for a page listing a class's students: it keeps a typed view-model reference
 * whenever the binding context changes, stops swipes on rows flagged IsAdd, and closes any open
 * swipe when the ring is tapped.
 */
using System;
using WeldeRex.Shared.Control;
using WeldeRex.Shared.Service;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WeldeRex.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailedClassPage : ContentPage
    {
        private DetailedClassPageViewModel _vm = null;
        public DetailedClassPage()
        {
            InitializeComponent();
            // Top padding is the safe-area margin capped at 24, so a margin of 44 gives 24.
            this.Padding = new Thickness(0, Math.Min(WeldeRexApp.SafeTopMargin, 24), 0, 0);
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The swipe handler reads _vm, so a DetailedClassPageViewModel must be bound first.
            _vm = this.BindingContext as DetailedClassPageViewModel;
        }

        private void SfListView_SwipeStarted(object sender, SwipeStartedEventArgs e)
        {
            // ItemIndex indexes StudentList directly, so list order must match the rows.
            if (_vm.StudentList[e.ItemIndex].IsAdd)
            {
                e.Cancel = true;
            }
        }

        private void Ring_Tapped(object sender, EventArgs e)
        {
            listView.ResetSwipe(false);
        }
    }
}
