// Stand-in for the Xamarin.Forms.PlatformConfiguration namespaces (imported by the app, nothing in them is used).
namespace Xamarin.Forms.PlatformConfiguration
{
    public partial interface IConfigPlatform { }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    public enum WindowSoftInputModeAdjust { Pan, Resize, Unspecified }
}
