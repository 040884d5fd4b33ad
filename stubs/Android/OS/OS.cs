// Stand-in for Android.OS of Mono.Android: Bundle and the build facts of the device (a Nexus 5 class phone, 1080x1920 at density 3).
using System.Collections.Generic;

namespace Android.OS
{
    public partial class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void PutString(string key, string value) => _values[key] = value;
        public string GetString(string key) => _values.TryGetValue(key, out var v) ? v as string : null;
    }

    public static partial class Build
    {
        public static string Board => "hammerhead";
        public static string Id => "M4B30Z";
        public static string Brand => "google";
        public static string Model => "Nexus 5";
        public static string CpuAbi => "armeabi-v7a";
        public static string Display => "M4B30Z";

        public static partial class VERSION
        {
            public static string Sdk => "23";
            public static string Codename => "REL";
        }
    }
}
