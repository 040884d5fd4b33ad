/*
 * Static properties that other code sets and reads: a LoginInfo, plus the screen size and
 * safe-area margins.
 */
using WeldeRex.Shared.Model;

namespace WeldeRex.Shared.Service
{
    public static class WeldeRexApp
    {
        public static LoginInfo LoginInfo { get; set; }
        public static double ScreenWidth { get; set; }
        public static double ScreenHeight { get; set; }
        public static double SafeTopMargin { get; set; }
        public static double SafeBottomMargin { get; set; }
    }
}
