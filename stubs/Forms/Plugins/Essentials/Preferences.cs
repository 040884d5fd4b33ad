// Stand-in for Xamarin.Essentials' Preferences: key/value settings kept as JSON in $WELDEREX_HOME/preferences.json.
using System;
using System.IO;
using System.Text.Json.Nodes;

namespace Xamarin.Essentials
{
    public static partial class Preferences
    {
        private static readonly object _lock = new object();

        public static bool ContainsKey(string key) { lock (_lock) return Load().ContainsKey(key); }

        public static void Remove(string key) { lock (_lock) { var o = Load(); if (o.Remove(key)) Save(o); } }

        public static void Clear() { lock (_lock) Save(new JsonObject()); }

        public static string Get(string key, string defaultValue) => Read(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue);
        public static int Get(string key, int defaultValue) => Read(key, defaultValue);
        public static long Get(string key, long defaultValue) => Read(key, defaultValue);
        public static double Get(string key, double defaultValue) => Read(key, defaultValue);

        public static void Set(string key, string value) { if (value == null) Remove(key); else Write(key, value); }
        public static void Set(string key, bool value) => Write(key, value);
        public static void Set(string key, int value) => Write(key, value);
        public static void Set(string key, long value) => Write(key, value);
        public static void Set(string key, double value) => Write(key, value);

        private static T Read<T>(string key, T defaultValue)
        {
            lock (_lock)
            {
                try { return Load().TryGetPropertyValue(key, out var node) && node != null ? node.GetValue<T>() : defaultValue; }
                catch (Exception) { return defaultValue; }
            }
        }

        private static void Write<T>(string key, T value)
        {
            lock (_lock)
            {
                var o = Load();
                o[key] = JsonValue.Create(value);
                Save(o);
            }
        }

        /// <summary>
        /// If WELDEREX_HOME is unset or empty, the file goes in the .welderex folder of the user
        /// profile; every Get rereads the whole file, and every write replaces it.
        /// </summary>
        internal static string FilePath
        {
            get
            {
                var home = Environment.GetEnvironmentVariable("WELDEREX_HOME");
                if (string.IsNullOrEmpty(home))
                    home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".welderex");
                return Path.Combine(home, "preferences.json");
            }
        }

        internal static JsonObject Load(string path = null)
        {
            path ??= FilePath;
            try { return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) as JsonObject ?? new JsonObject() : new JsonObject(); }
            catch (Exception) { return new JsonObject(); }
        }

        internal static void Save(JsonObject o, string path = null)
        {
            path ??= FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, o.ToJsonString());
        }
    }
}
