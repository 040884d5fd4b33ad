/*
 * Launcher activity that hosts the Xamarin.Forms app in portrait, single-task mode. OnCreate
 * records the screen size in dp and a fixed top margin on the shared app class. It then
 * initialises image loading, popups, Forms and barcode scanning, and conditionally starts
 * third-party libraries. Finally it loads App with a lesson code taken from the launching intent.
 * Because of SingleTask, a later launch from another app reaches OnNewIntent, which hands a lesson
 * code to the running App. Lifecycle overrides stop background music, release messaging, route
 * back presses through popups and forward permission results.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using WeldeRex.Shared.Service;
using WeldeRex.Teacher.Droid;
using ZXing.Net.Mobile.Forms.Android;
using WeldeRex.Shared.Model.DB;
using WeldeRex.Shared.Interface;
using Rg.Plugins.Popup;
using Android.Widget;
using Xamarin.Forms;
using FFImageLoading.Forms.Platform;
using FFImageLoading.Config;
using Xamarin.Forms.Platform.Android;

namespace WeldeRex.Teacher.Droid
{
    /// <summary>
    /// Declaring ScreenSize and Orientation as handled changes keeps the activity from being
    /// recreated when those change.
    /// </summary>
    [Activity(Label = "晨曦英语", Icon = "@drawable/icon", Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait, Exported = true, MainLauncher = true, LaunchMode = LaunchMode.SingleTask)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {        
        protected override void OnCreate(Bundle bundle)
        {
            WeldeRexApp.ScreenWidth = ConvertPixelsToDp(this.Resources.DisplayMetrics.WidthPixels);
            WeldeRexApp.ScreenHeight = ConvertPixelsToDp(this.Resources.DisplayMetrics.HeightPixels);
            this.Window.AddFlags(WindowManagerFlags.TranslucentStatus);

            // The top margin is a fixed 30 rather than a value measured from the translucent
            // status bar set just above.
            WeldeRexApp.SafeTopMargin = 30;

            base.OnCreate(bundle);

            // Forms flags only take effect when set before Forms.Init, so this call must stay
            // above it.
            Xamarin.Forms.Forms.SetFlags("FastRenderers_Experimental");
            // Both the cached image renderer and the FFImageLoading service are set up before
            // LoadApplication. All four verbose logging categories are turned off.
            CachedImageRenderer.Init(true);
            FFImageLoading.ImageService.Instance.Initialize(new Configuration
            {
                VerboseLogging = false,
                VerbosePerformanceLogging = false,
                VerboseMemoryCacheLogging = false,
                VerboseLoadingCancelledLogging = false,
            });
           
            Popup.Init(this, bundle);
            Xamarin.Forms.Forms.Init(this, bundle);

            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            // DependencyService works only after Forms.Init, which is why this check comes later.
            // Third-party libraries start only when the stored app version is at least the
            // "app_ver" entry of the init versions.
            if (Settings.AppVersion >= SystemConfig.InitVersions["app_ver"])
            {
                DependencyService.Get<INativeFunction>().InitThirdPartyLibs(); 
            }

            // An empty string means a normal launch, and App receives the code either way.
            string lessonCode = GetParamFromOtherApp(this.Intent);

            LoadApplication(new App(lessonCode));
        }


        private bool isTranslucentOrFloating()
        {
            bool isTranslucentOrFloating = false;
            try
            {
                int[] styleableRes = (int[])Java.Lang.Class.ForName("com.android.internal.R$styleable").GetField("Window").Get(null);
                var styledAttributes = ObtainStyledAttributes(styleableRes);
                var method = Java.Lang.Class.ForName("ActivityInfo").GetMethod("isTranslucentOrFloating", Java.Lang.Class.ForName("TypedArray"));
                var objs = new Java.Lang.Reflect.AccessibleObject[] { method };
                Java.Lang.Reflect.AccessibleObject.SetAccessible(objs, true);
                isTranslucentOrFloating = (bool)method.Invoke(null, styledAttributes);
                Java.Lang.Reflect.AccessibleObject.SetAccessible(objs, false);
            }
            catch (Java.Lang.Exception e)
            {
            }
            return isTranslucentOrFloating;
        }

        private bool fixOrientation()
        {
            try
            {
                Java.Lang.Reflect.Field field = Java.Lang.Class.ForName("Activity").GetField("mActivityInfo");
                var objs = new Java.Lang.Reflect.AccessibleObject[] { field };
                Java.Lang.Reflect.AccessibleObject.SetAccessible(objs, true);
                var activityInfo = field.Get(this) as ActivityInfo;
                activityInfo.ScreenOrientation = ScreenOrientation.Unspecified;
                Java.Lang.Reflect.AccessibleObject.SetAccessible(objs, false);
                return true;
            }
            catch (Java.Lang.Exception e)
            {
            }
            return false;
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            // Only a non-empty code triggers StartupFromExternal on the running App. An empty one
            // leaves the current page as it is.
            string lessonCode = GetParamFromOtherApp(intent);
            if (string.IsNullOrEmpty(lessonCode) == false)
            {
                (global::Xamarin.Forms.Application.Current as App).StartupFromExternal(lessonCode);
            }
        }

        protected override void OnPause()
        {
            // Music stops whenever the activity leaves the foreground, before base.OnPause runs.
            WeldeRex.Shared.Service.AudioManager.Manager.StopBackgroundMusic();
            base.OnPause();

        }

        protected override void OnDestroy()
        {
            WeldeRex.Shared.Service.AudioManager.Manager.StopBackgroundMusic();
            // Messaging is released only when the activity is destroyed, not on pause.
            DependencyService.Get<IMessagingManager>().Release();
 
            base.OnDestroy();
        }


        public override void OnBackPressed()
        {
            // The base back handler is passed as a callback, and the popup plugin decides whether
            // an open popup consumes the press or normal back navigation runs.
            Popup.SendBackPressed(base.OnBackPressed);
        }


        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Xamarin.Essentials needs the result forwarded here for Permissions.RequestAsync
            // calls, such as those in the file helper, to complete.
            global::Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }



        int ConvertPixelsToDp(float pixelValue)
        {
            // Divides by display density and truncates, e.g. 1080 px at density 3.0 gives 360 dp.
            int dp = (int)((pixelValue) / this.Resources.DisplayMetrics.Density);
            return dp;
        }



        private string GetParamFromOtherApp(Intent intent)
        {
            // Extras is null when the intent carries none. A missing or empty "ext_param" string
            // yields string.Empty rather than null.
            if (intent.Extras != null)
            {
                var lessonCode = intent.Extras.GetString("ext_param");
                if (string.IsNullOrEmpty(lessonCode) == false)
                {
                    return lessonCode;
                }
            }
            return string.Empty;
        }
    }
}
