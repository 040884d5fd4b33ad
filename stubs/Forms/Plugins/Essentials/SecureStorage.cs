// Stand-in for Xamarin.Essentials' SecureStorage: values encrypted with AES-GCM in $WELDEREX_HOME/securestorage.json.
// The JSON file is read and written as Preferences' is. The device's keystore is stood in for by a random key
// in $WELDEREX_HOME/keystore that only this user may read.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static partial class SecureStorage
    {
        private const int NonceSize = 12, TagSize = 16;
        private static readonly object _lock = new object();

        /// <summary>
        /// Unlike Xamarin.Essentials, which throws ArgumentNullException for a null, empty or
        /// whitespace key, this stub does not check the key and passes it straight to the JSON
        /// lookup.
        /// </summary>
        public static Task<string> GetAsync(string key)
        {
            lock (_lock)
            {
                if (!(Preferences.Load(PathOf("securestorage.json"))[key] is JsonValue value))
                    return Task.FromResult<string>(null);
                var data = Convert.FromBase64String(value.GetValue<string>());
                var plain = new byte[data.Length - NonceSize - TagSize];
                try
                {
                    using (var aes = new AesGcm(Key(), TagSize))
                        aes.Decrypt(data.AsSpan(0, NonceSize), data.AsSpan(NonceSize + TagSize), data.AsSpan(NonceSize, TagSize), plain);
                }
                catch (CryptographicException) { return Task.FromResult<string>(null); }
                return Task.FromResult(Encoding.UTF8.GetString(plain));
            }
        }

        /// <summary>
        /// A null value throws here, as it does in Xamarin.Essentials, but an empty or whitespace
        /// key is stored instead of refused.
        /// </summary>
        public static Task SetAsync(string key, string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            lock (_lock)
            {
                var plain = Encoding.UTF8.GetBytes(value);
                var data = new byte[NonceSize + TagSize + plain.Length];
                RandomNumberGenerator.Fill(data.AsSpan(0, NonceSize));
                using (var aes = new AesGcm(Key(), TagSize))
                    aes.Encrypt(data.AsSpan(0, NonceSize), plain, data.AsSpan(NonceSize + TagSize), data.AsSpan(NonceSize, TagSize));
                var path = PathOf("securestorage.json");
                var o = Preferences.Load(path);
                o[key] = Convert.ToBase64String(data);
                Preferences.Save(o, path);
            }
            return Task.CompletedTask;
        }

        private static string PathOf(string name)
        {
            var home = Path.GetDirectoryName(Preferences.FilePath);
            Directory.CreateDirectory(home);
            return Path.Combine(home, name);
        }

        private static byte[] Key()
        {
            var path = PathOf("keystore");
            if (File.Exists(path))
                return File.ReadAllBytes(path);
            var key = RandomNumberGenerator.GetBytes(32);
            using (var file = new FileStream(path, new FileStreamOptions { Mode = FileMode.CreateNew, Access = FileAccess.Write, UnixCreateMode = UnixFileMode.UserRead | UnixFileMode.UserWrite }))
                file.Write(key);
            return key;
        }
    }
}
