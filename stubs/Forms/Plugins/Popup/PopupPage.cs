// Stand-in for Rg.Plugins.Popup's PopupPage: a page shown over the current page through PopupNavigation.
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public partial class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        protected override bool OnBackButtonPressed() => false;

        protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;

        public bool SendBackgroundClick()
        {
            if (!OnBackgroundClicked())
                return false;
            PopupNavigation.Instance.RemovePageAsync(this);
            return true;
        }
    }
}
