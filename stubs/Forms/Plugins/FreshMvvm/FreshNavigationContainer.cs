// Stand-in for FreshMvvm's FreshNavigationContainer: the NavigationPage that holds the page-model pages.
using Xamarin.Forms;

namespace FreshMvvm
{
    public partial class FreshNavigationContainer : NavigationPage
    {
        public FreshNavigationContainer(Page page, string navigationServiceName = "DefaultNavigationServiceName") : base(page)
        {
            NavigationServiceName = navigationServiceName;
        }

        public string NavigationServiceName { get; }
    }
}
