// Stands in for Mono.Android's launching of another app: PackageManager.GetLaunchIntentForPackage, Intent package/flags and
// Context.StartActivity (the device prints the launch). Installed packages are the device's (`install PACKAGE`).
using System;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000 }

    public partial class Intent
    {
        public string Package { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }
    }

    public abstract partial class Context
    {
        /// <summary>
        /// Only prints the launch and starts nothing; a missing package throws a plain
        /// Java.Lang.Exception rather than ActivityNotFoundException.
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            if (intent.Package == null || PackageManager.GetLaunchIntentForPackage(intent.Package) == null)
                throw new Java.Lang.Exception("ActivityNotFoundException: " + intent.Package);
            global::Android.Device.Current?.Print($"started {intent.Package} ext_param={intent.Extras?.GetString("ext_param")}");
        }
    }
}

namespace Android.Content.PM
{
    public partial class PackageManager
    {
        public Intent GetLaunchIntentForPackage(string packageName) =>
            packageName == AppPackageName || global::Android.Device.Current?.Installed.Contains(packageName) == true ? new Intent().SetPackage(packageName) : null;
    }
}
