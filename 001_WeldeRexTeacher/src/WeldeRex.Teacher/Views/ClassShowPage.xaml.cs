/*
 * Xamarin.Forms page that hides the navigation bar, sizes a square header image from the screen
 * height, keeps a typed view-model reference, and forwards class-list reloads to that view model.
 */
using WeldeRex.Shared.Control;
using WeldeRex.Shared.Interface;
using WeldeRex.Shared.Service;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WeldeRex.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassShowPage : BaseContentPage
    {
        public ClassShowPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            this.BindingContextChanged += ClassShowPage_BindingContextChanged;
            LoadingPage();
        }

        void LoadingPage()
        {
            this.Padding = new Thickness(0, Math.Min(WeldeRexApp.SafeTopMargin, 34), 0, 0);
            // Uses one eleventh of the height left under the capped top margin, e.g. height 812
            // with margin 44 gives (812-34)/11 ≈ 70.7.
            _headImgae.HeightRequest = (WeldeRexApp.ScreenHeight - Math.Min(WeldeRexApp.SafeTopMargin, 34)) / 11;
            _headImgae.WidthRequest = _headImgae.HeightRequest;
        }

        ClassShowPageViewModel _vm;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The cast gives null when the context is another type.
            _vm = this.BindingContext as ClassShowPageViewModel;
        }

        protected override bool OnBackButtonPressed()
        {
            DependencyService.Get<IMessagingManager>().BackApplication();
            // Returning true marks the press as handled, so the default back navigation does not
            // run.
            return true;
        }

        private void ClassShowPage_BindingContextChanged(object sender, EventArgs e)
        {
            _vm = this.BindingContext as ClassShowPageViewModel;
        }

        public void UpdateClass(int selId=0)
        {
           // Does nothing until a ClassShowPageViewModel is bound.
           _vm?.LoadClassList(selId);
        }
    }
}
