/*
 * Code-behind for a popup page whose layout comes from its compiled XAML, loaded when the page is
 * constructed.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WeldeRex.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SwitchAppPage : Shared.Control.CustomPopupPage
    {
        public SwitchAppPage()
        {
            // Builds the XAML-defined controls, so named elements exist only after this call.
            InitializeComponent();
        }
        private void MenuItem_Tapped(object sender, EventArgs e)
        {

        }
    }
}
