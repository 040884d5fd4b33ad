/*
 * Builds a page from compiled XAML, then insets _page by the app's safe vertical margins.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WeldeRex.Shared.Service;

namespace WeldeRex.Teacher
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RegisterAccount : ContentPage
	{
		public RegisterAccount()
		{
			InitializeComponent();

            // Horizontal margins stay zero.
            _page.Margin = new Thickness(0, WeldeRexApp.SafeTopMargin, 0, WeldeRexApp.SafeBottomMargin);
		}
	}
}
