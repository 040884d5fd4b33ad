/*
 * Empty subclasses of a popup page, an entry and a content page, which give them project-specific
 * types.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace WeldeRex.Shared.Control
{
    public class CustomPopupPage : PopupPage
    {
    }

    public class CustomEntry : Entry
    {
    }
}

namespace WeldeRex.Teacher
{
    public class BaseContentPage : ContentPage
    {
    }
}
