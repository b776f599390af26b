// Stand-in for Xamarin.Essentials Preferences: values kept in a JSON file (WALLET_PREFERENCES_FILE, default in the user's local data folder).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Offers only string, bool, int and DateTime values with no shared-container name, where
    /// Xamarin.Essentials also has long, float and double values and sharedName overloads.
    /// </summary>
    public static class Preferences
    {
        static readonly object gate = new object();

        /// <summary>
        /// Every call reads this whole JSON file, and each change rewrites it, where
        /// Xamarin.Essentials keeps values in the platform's own preference store.
        /// </summary>
        static string FilePath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("WALLET_PREFERENCES_FILE");
                if (!string.IsNullOrEmpty(path))
                    return path;
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Wallet", "preferences.json");
            }
        }

        static Dictionary<string, string> Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
                return new Dictionary<string, string>();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
        }

        static void Save(Dictionary<string, string> values)
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonSerializer.Serialize(values));
        }

        static string GetRaw(string key)
        {
            lock (gate)
                return Load().TryGetValue(key, out var value) ? value : null;
        }

        static void SetRaw(string key, string value)
        {
            lock (gate)
            {
                var values = Load();
                values[key] = value;
                Save(values);
            }
        }

        public static string Get(string key, string defaultValue) => GetRaw(key) ?? defaultValue;

        public static void Set(string key, string value) => SetRaw(key, value);

        public static bool Get(string key, bool defaultValue)
        {
            var raw = GetRaw(key);
            return raw == null ? defaultValue : bool.Parse(raw);
        }

        public static void Set(string key, bool value) => SetRaw(key, value.ToString());

        public static int Get(string key, int defaultValue)
        {
            var raw = GetRaw(key);
            return raw == null ? defaultValue : int.Parse(raw, CultureInfo.InvariantCulture);
        }

        public static void Set(string key, int value) => SetRaw(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Remove(string key)
        {
            lock (gate)
            {
                var values = Load();
                if (values.Remove(key))
                    Save(values);
            }
        }

        public static DateTime Get(string key, DateTime defaultValue)
        {
            var raw = GetRaw(key);
            return raw == null ? defaultValue : DateTime.Parse(raw, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        public static void Set(string key, DateTime value) => SetRaw(key, value.ToString("o", CultureInfo.InvariantCulture));
    }
}
