/*
 * Hosts the conversation view, inset by the app's top and bottom safe-area margins.
 */
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public partial class ConversationPage : ContentPage
    {
        public ConversationPage()
        {
            InitializeComponent();

            Padding = new Thickness(0, WeldeRex.Shared.Service.WeldeRexApp.SafeTopMargin, 0, WeldeRex.Shared.Service.WeldeRexApp.SafeBottomMargin);
        }
    }
}
