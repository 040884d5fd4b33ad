/*
 * Xamarin.Forms page that keeps its binding context as the view model, pads the top by the
 * safe-area margin capped at 24, blocks swiping the last list row, and hands the back button to
 * the view model's close command.
 */
using System;

using Xamarin.Forms;
using FFImageLoading.Transformations;
using Syncfusion.ListView.XForms;
using WeldeRex.Shared.Service;

namespace WeldeRex.Teacher
{
    public partial class TeacherListPage : ContentPage
    {
        /// <summary>
        /// Set only when the binding context is a TeacherListPageViewModel, otherwise null; the
        /// swipe and back handlers rely on it.
        /// </summary>
        TeacherListPageViewModel _vm;

        public TeacherListPage()
        {
            InitializeComponent();
            BindingContextChanged += TeacherListPage_BindingContextChanged;
            Padding = new Thickness(0, Math.Min(WeldeRexApp.SafeTopMargin, 24), 0, 0);
        }
        private void TeacherListPage_BindingContextChanged(object sender, EventArgs e)
        {
            _vm = BindingContext as TeacherListPageViewModel;
        }

        private void SfListView_SwipeStarted(object sender, SwipeStartedEventArgs e)
        {
            // With five teachers, only index 4 is blocked.
            if (e.ItemIndex == (_vm.TeacherInfos.Count - 1))
            {
                e.Cancel = true;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            _vm.ClosedCommand.Execute(null);
            // Returning true stops the default back navigation.
            return true;
        }
    }
}
