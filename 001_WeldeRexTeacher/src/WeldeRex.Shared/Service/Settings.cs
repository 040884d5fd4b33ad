/*
 * Stores app settings in Xamarin.Essentials preferences keyed by property name, and keeps the last
 * password in platform secure storage.
 */
using Xamarin.Essentials;

namespace WeldeRex.Shared.Service
{
    public static partial class Settings
    {
        public static int AppVersion
        {
            // Reads 0 until a version is first stored.
            get => Preferences.Get(nameof(AppVersion), 0);
            set => Preferences.Set(nameof(AppVersion), value);
        }

        public static bool AutoLogin
        {
            get => Preferences.Get(nameof(AutoLogin), false);
            set => Preferences.Set(nameof(AutoLogin), value);
        }

        public static string LastUsername
        {
            get => Preferences.Get(nameof(LastUsername), string.Empty);
            set => Preferences.Set(nameof(LastUsername), value);
        }

        public static string LastPassword
        {
            // Blocks the calling thread until the secure-storage read completes; a missing entry
            // reads as an empty string.
            get => SecureStorage.GetAsync(nameof(LastPassword)).Result ?? string.Empty;
            // Likewise waits for the write to finish before the setter returns.
            set => SecureStorage.SetAsync(nameof(LastPassword), value).Wait();
        }

        public static bool ShownUserAgreement
        {
            get => Preferences.Get(nameof(ShownUserAgreement), false);
            set => Preferences.Set(nameof(ShownUserAgreement), value);
        }
    }
}
