/*
 * Builds the login page by hiding the navigation bar and sizing _main to the largest 4:7
 * width-to-height box that fits the screen. Whenever _main resizes, _ver's bottom margin is reset
 * to the safe-area inset.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WeldeRex.Shared.Service;
using Xamarin.Essentials;

namespace WeldeRex.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : BaseContentPage
    {
        public Login()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            LoadingPage();
        }

        private void LoadingPage()
        {
            // Comparing a seventh of the height with a quarter of the width shows which side
            // limits the 4:7 box. For example, 1080x1920 gives 274.3 > 270, so the width stays
            // 1080 and the height becomes 1890.
            var height = WeldeRexApp.ScreenHeight / 7d;
            var width = WeldeRexApp.ScreenWidth / 4d;

            if (height > width)
            {
                _main.WidthRequest = WeldeRexApp.ScreenWidth;
                _main.HeightRequest = (WeldeRexApp.ScreenWidth / 4d) * 7d;
            }

            else
            {
                _main.HeightRequest = WeldeRexApp.ScreenHeight;
                _main.WidthRequest = (WeldeRexApp.ScreenHeight / 7d) * 4d;
            }
            // Every later size change of _main reapplies the safe bottom margin to _ver.
            _main.SizeChanged += _main_SizeChanged;
        }

        private void _main_SizeChanged(object sender, EventArgs e)
        {
            _ver.Margin = new Thickness(0, 0, 0, WeldeRexApp.SafeBottomMargin);
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
    }
}
