// Stand-in for Android.Runtime of Mono.Android: JNI handle ownership, the unhandled-exception hook and [GeneratedEnum].
using System;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2, DoNotRegister = 16 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed partial class GeneratedEnumAttribute : Attribute { }

    public partial class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception e) { Exception = e; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static partial class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        internal static void Reset() => UnhandledExceptionRaiser = null;

        internal static bool Raise(Exception e)
        {
            var args = new RaiseThrowableEventArgs(e);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }
    }
}

namespace Android.Runtime
{
    public static partial class ResourceIdManager
    {
        // The app's resource ids are constants of its one assembly here: there are no library copies to bring up to date.
        public static void UpdateIdValues() { }
    }
}
