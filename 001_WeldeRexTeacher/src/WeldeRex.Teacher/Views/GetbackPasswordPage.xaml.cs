/*
 * Loads the page's XAML layout, then pushes its main element down by the app-wide safe top margin.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms.Xaml;
using WeldeRex.Shared.Service;
using Xamarin.Forms;
namespace WeldeRex.Teacher
{
    public partial class GetbackPasswordPage : ContentPage
    {
        public GetbackPasswordPage()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which assigns _main; only the top edge gets the
            // inset.
            _main.Margin = new Thickness(0, WeldeRexApp.SafeTopMargin, 0, 0);
        }
    }
}
