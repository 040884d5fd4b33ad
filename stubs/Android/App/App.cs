// Stand-in for Android.App of Mono.Android: Application, Activity and its life cycle as the device drives it, and the manifest attributes.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public bool Exported { get; set; }
        public bool MainLauncher { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    public partial class Application : Context
    {
        static Application _context;

        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            _context = this;
            PackageManager.AppAssembly = GetType().Assembly;
        }

        public static Context Context => _context;

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
    }

    public partial class Activity : Context
    {
        public Intent Intent { get; set; }
        public Window Window { get; } = new Window();
        public bool IsFinishing { get; private set; }
        bool _stopped;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        /// <summary>
        /// Wraps the requested ids without looking up any theme values, unlike Android, which fills
        /// the array from the theme.
        /// </summary>
        public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(attrs);

        /// <summary>
        /// Runs OnPause, OnStop and OnDestroy at once, unlike Android, where Finish only asks the
        /// system, which calls them later.
        /// </summary>
        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            Android.Device.Current?.Print("activity finished");
            PerformStop();
        }

        internal void PerformCreate(Intent intent, Bundle state)
        {
            Intent = intent;
            OnCreate(state);
            OnStart();
            OnResume();
        }

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        internal void PerformStop()
        {
            if (_stopped) return;
            _stopped = true;
            OnPause();
            OnStop();
            OnDestroy();
        }
    }
}
