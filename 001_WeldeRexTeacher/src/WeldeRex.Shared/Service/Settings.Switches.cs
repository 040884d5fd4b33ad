/*
 * Three on/off switches are kept in Xamarin.Essentials preferences under their own property names,
 * and each reads true until it is first set.
 */
using Xamarin.Essentials;

namespace WeldeRex.Shared.Service
{
    public static partial class Settings
    {
        public static bool SoundSwitch { get => Preferences.Get(nameof(SoundSwitch), true); set => Preferences.Set(nameof(SoundSwitch), value); }
        public static bool PushSwitch { get => Preferences.Get(nameof(PushSwitch), true); set => Preferences.Set(nameof(PushSwitch), value); }
        public static bool WifiSwitch { get => Preferences.Get(nameof(WifiSwitch), true); set => Preferences.Set(nameof(WifiSwitch), value); }
    }
}
