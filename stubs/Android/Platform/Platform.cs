// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init/SetFlags and FormsAppCompatActivity, which hands the Forms
// Application to the device (the device shows Application.Current's pages) and routes the back button into Forms.
using System;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Xamarin.Forms
{
    public static partial class Forms
    {
        public static bool IsInitialized { get; private set; }
        public static Context Context { get; private set; }
        public static string[] Flags { get; private set; } = new string[0];

        public static void SetFlags(params string[] flags)
        {
            if (IsInitialized) throw new InvalidOperationException("SetFlags must be called before Init");
            Flags = flags;
        }

        /// <summary>
        /// Only records the activity, marks Forms as initialized and registers the native views;
        /// the bundle goes unused, whereas Forms' own Init also sets up device information and
        /// platform services.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            IsInitialized = true;
            Platform.Android.NativeViews.Register();
        }

        internal static void Reset()
        {
            IsInitialized = false;
            Context = null;
            Flags = new string[0];
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public partial class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application _application;
        bool _started, _paused;

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.Current = application;
        }

        protected override void OnStart()
        {
            if (!_started) _application?.SendStart();
            _started = true;
        }

        protected override void OnResume()
        {
            if (_paused) _application?.SendResume();
            _paused = false;
        }

        protected override void OnPause()
        {
            _paused = true;
            _application?.SendSleep();
        }

        public override void OnBackPressed()
        {
            var modal = _application?.MainPage?.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed()) modal.Navigation.PopModalAsync();
                return;
            }
            if (_application?.MainPage?.SendBackButtonPressed() == true) return;
            base.OnBackPressed();
        }
    }
}
