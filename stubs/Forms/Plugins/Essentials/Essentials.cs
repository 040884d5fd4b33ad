// Stand-in for the Forms-free parts of Xamarin.Essentials the app calls: MainThread, Permissions, Connectivity, DeviceDisplay, Vibration.
using System;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Essentials
{
    public static partial class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            var post = UiThread.Post;
            if (post == null) action();
            else post(action);
        }
    }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public static partial class Permissions
    {
        /// <summary>
        /// Always Granted in this stub, with no prompt; the real Permissions ask the platform and
        /// may return Denied.
        /// </summary>
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
            => Task.FromResult(PermissionStatus.Granted);

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
            => Task.FromResult(PermissionStatus.Granted);

        public abstract partial class BasePermission { }
        public partial class StorageRead : BasePermission { }
        public partial class StorageWrite : BasePermission { }
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static partial class Connectivity
    {
        /// <summary>
        /// Fixed at Internet here, unlike the real Connectivity, which reports the current network
        /// state.
        /// </summary>
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }

    public readonly partial struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static partial class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 1920, 3);
    }

    public static partial class Vibration
    {
        public static void Vibrate(TimeSpan duration) { }
    }

    public partial class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException() { }
        public FeatureNotSupportedException(string message) : base(message) { }
    }
}
