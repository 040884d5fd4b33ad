/*
 * Code-behind for a popup page whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WeldeRex.Shared.Control;

namespace WeldeRex.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditSchoolNamePage : CustomPopupPage
    {
        public EditSchoolNamePage()
        {
            // Without this call the popup has none of its XAML-defined controls.
            InitializeComponent();
        }
    }
}
