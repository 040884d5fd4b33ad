/*
 * Popup page with no logic of its own; the constructor only builds its XAML-declared controls.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WeldeRex.Teacher
{
    public partial class TransferClass : WeldeRex.Shared.Control.CustomPopupPage
    {
        public TransferClass()
        {
            InitializeComponent();
        }
    }
}
