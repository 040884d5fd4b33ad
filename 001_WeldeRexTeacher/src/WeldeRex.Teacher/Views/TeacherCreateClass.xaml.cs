/*
 * Builds a popup page whose main view is sized to the largest 4:7 (width to height) box that fits
 * the screen, with top padding from the app's safe margin.
 */
using WeldeRex.Shared.Control;
using WeldeRex.Shared.Service;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WeldeRex.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeacherCreateClass : CustomPopupPage
    {
        public TeacherCreateClass()
        {
            InitializeComponent();
            Padding = new Thickness(0, WeldeRexApp.SafeBottomMargin, 0, 0);
            HasKeyboardOffset = false;
            LoadingPage();
        }

        private void LoadingPage()
        {
            // Compares the screen's height and width per unit of a 4:7 shape to pick the limiting
            // side; for example, 400 by 800 gives 114.3 against 100, so width limits and the view
            // becomes 400 by 700.
            double height = WeldeRexApp.ScreenHeight / 7.0;
            double width = WeldeRexApp.ScreenWidth / 4.0;
            if (height > width)
            {
                _main.WidthRequest = WeldeRexApp.ScreenWidth;
                _main.HeightRequest = WeldeRexApp.ScreenWidth / 4 * 7;
            }
            else
            {
                _main.HeightRequest = WeldeRexApp.ScreenHeight;
                _main.WidthRequest = WeldeRexApp.ScreenHeight / 7 * 4;
            }
        }
    }
}
