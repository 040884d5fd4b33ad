// Stand-in for the Android parts of the plug-ins MainActivity/MainApplication start: FFImageLoading's renderer Init,
// Rg.Plugins.Popup's Init and back button, ZXing.Net.Mobile's Init and Xamarin.Essentials' Platform.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace FFImageLoading.Forms.Platform
{
    public partial class CachedImageRenderer
    {
        public static bool IsInitialized { get; private set; }
        public static bool? FastRenderers { get; private set; }

        public static void Init(bool? enableFastRenderer)
        {
            FastRenderers = enableFastRenderer;
            IsInitialized = true;
        }
    }
}

namespace Rg.Plugins.Popup
{
    public static partial class Popup
    {
        public static Context Context { get; private set; }

        public static void Init(Context context, Bundle bundle) => Context = context;

        // The top popup sees the back button first (PopupNavigation closes it unless it keeps it); with none open the handler runs.
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            if (Services.PopupNavigation.SendBackPressed()) return true;
            backPressedHandler?.Invoke();
            return false;
        }
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static partial class Platform
    {
        public static bool IsInitialized { get; private set; }
        public static void Init() => IsInitialized = true;
    }
}

namespace Xamarin.Essentials
{
    public static partial class Platform
    {
        public static Context AppContext { get; private set; }

        public static void Init(global::Android.App.Application application) => AppContext = application;

        // Permissions on the device are answered at once (granted), so no request waits for this result.
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}
