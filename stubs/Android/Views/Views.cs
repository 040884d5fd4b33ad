// Stand-in for Android.Views / Android.Widget / Android.Media of Mono.Android: the activity window and its flags.
using System;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags { TranslucentStatus = 0x04000000 }

    public partial class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
    }
}

// MainActivity imports this namespace but calls nothing from it.
namespace Android.Media { public partial class AudioManager : Java.Lang.Object { } }
