// Stands in for Rg.Plugins.Popup's PopupPage.HasKeyboardOffset (whether the popup moves up over the soft keyboard; the device has none).
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public partial class PopupPage
    {
        public static readonly BindableProperty HasKeyboardOffsetProperty = BindableProperty.Create(nameof(HasKeyboardOffset), typeof(bool), typeof(PopupPage), true);

        public bool HasKeyboardOffset { get => (bool)GetValue(HasKeyboardOffsetProperty); set => SetValue(HasKeyboardOffsetProperty, value); }
    }
}
