/*
 * Popup page code-behind that routes the hardware back button to its view model's close command
 * instead of default back navigation.
 */
using Xamarin.Forms;
using WeldeRex.Shared.Control;
using WeldeRex.Teacher;
namespace WeldeRex.Teacher
{
    public partial class EducationalInformation : CustomPopupPage
    {
        public EducationalInformation()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            (this.BindingContext as EducationalInformationViewModel).ClosedCommand.Execute(null);
            // Returning true marks the press as handled, so no default back navigation follows.
            return true;
        }
    }
}
