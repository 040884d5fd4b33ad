/*
 * A popup page that caches its view model whenever the binding context changes, and closes through
 * that view model when the hardware back button is pressed.
 */
using WeldeRex.Shared.Control;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WeldeRex.Teacher
{
    public partial class SetClassInfoPage : CustomPopupPage
    {
        SetClassInfoPageViewModel _vm;
        public SetClassInfoPage ()
        {
            InitializeComponent ();
            
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            _vm = BindingContext as SetClassInfoPageViewModel;
        }

        protected override bool OnBackButtonPressed()
        {
            _vm.CloseWin();

            // Returning true marks the back press as handled, so Xamarin.Forms does not run its
            // default back navigation.
            return true;
        }
    }
}
