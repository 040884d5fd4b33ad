/*
 * Links the popup to its view model whenever the binding context changes, giving it a one-shot
 * closing callback that unloads the web view, and routes the back button to the view model's
 * closed command.
 */
using WeldeRex.Teacher.Config;
using WeldeRex.Shared.Control;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WeldeRex.Teacher
{
    public partial class PopupWebPage : CustomPopupPage
    {
        PopupWebPageViewModel _vm;
        public PopupWebPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            _vm = BindingContext as PopupWebPageViewModel;
            if (_vm != null)
            {
                _vm.Closing = () =>
                {
                    // The callback clears itself first, so a later call through Closing cannot
                    // unload the web view a second time.
                    _vm.Closing = null;
                    _webView.RaiseUnloading();
                };
            }
        }
        protected override bool OnBackButtonPressed()
        {
            if (_vm != null)
            {
                _vm.ClosedCommand.Execute(null);
                // Returning true marks the back press as handled, so the base popup handling is
                // skipped and closing is left to the command.
                return true;
            }
            return base.OnBackButtonPressed() ;
        }
    }
}
