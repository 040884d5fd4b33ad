/*
 * Xamarin page that pads its top by the safe-area margin and sends the hardware back button to the
 * bound view model's close command.
 */
using System;
using WeldeRex.Shared.Service;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WeldeRex.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnitInformationPage : ContentPage
    {
        UnitInformationPageViewModel _vm;
        public UnitInformationPage()
        {
            InitializeComponent();
            // The top inset is capped at 24; for example, a margin of 44 gives 24.
            this.Padding = new Thickness(0, Math.Min(WeldeRexApp.SafeTopMargin, 24), 0, 0);
        }

        protected override bool OnBackButtonPressed()
        {
            (this.BindingContext as UnitInformationPageViewModel).ClosedCommand.Execute(null);
            // Returning true handles the press, so the default back navigation does not run.
            return true;
        }
    }
}
