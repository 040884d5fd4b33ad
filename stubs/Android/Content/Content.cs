// Stand-in for Android.Content (+ .PM, .Res) and Android.Util of Mono.Android: the app's context on the device
// (external files folder = the data folder WELDEREX_HOME, package facts, screen metrics) and intents.
using System;
using System.IO;
using System.Reflection;
using Android.OS;
using Android.Util;

namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
        protected Context() { }
        protected Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        internal static string DataFolder =>
            Environment.GetEnvironmentVariable("WELDEREX_HOME") is string h && h.Length > 0
                ? h : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".welderex");

        /// <summary>
        /// The type only names a subfolder of WELDEREX_HOME, or of .welderex in the user profile
        /// when that variable is unset or empty, instead of app-specific external storage as on
        /// Android.
        /// </summary>
        public virtual Java.IO.File GetExternalFilesDir(string type)
        {
            var dir = type == null ? DataFolder : Path.Combine(DataFolder, type);
            Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }

        public virtual string PackageName => PM.PackageManager.AppPackageName;
        public virtual PM.PackageManager PackageManager { get; } = new PM.PackageManager();
        public virtual Res.Resources Resources { get; } = new Res.Resources();
    }

    public partial class Intent : Java.Lang.Object
    {
        public Bundle Extras { get; private set; }

        public Intent PutExtra(string name, string value)
        {
            (Extras ??= new Bundle()).PutString(name, value);
            return this;
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    public partial class ActivityInfo : Java.Lang.Object
    {
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public partial class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
    }

    public partial class PackageManager : Java.Lang.Object
    {
        // The installed package: this app's id, and its version name from the head assembly's version (the .NET Android default).
        internal const string AppPackageName = "com.only.welderex.teacher";
        internal static Assembly AppAssembly;

        /// <summary>
        /// Unlike Android, the flags are ignored and an unknown package raises a plain
        /// Java.Lang.Exception rather than NameNotFoundException; the version name keeps only the
        /// part before any +.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            if (packageName != AppPackageName) throw new Java.Lang.Exception("NameNotFoundException: " + packageName);
            var info = AppAssembly?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? "1.0.0";
            return new PackageInfo { PackageName = packageName, VersionName = info.Split('+')[0] };
        }
    }
}

namespace Android.Content.Res
{
    public partial class Resources : Java.Lang.Object
    {
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 3f };
    }

    public partial class TypedArray : Java.Lang.Object
    {
        internal TypedArray(int[] attrs) : base(attrs) { }
    }
}

namespace Android.Util
{
    public partial class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }
}
