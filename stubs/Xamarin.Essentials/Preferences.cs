// Stand-in for Xamarin.Essentials Preferences: key/value settings kept in a JSON file in the app's data folder, or in the given application settings.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        /// <summary>
        /// Folder of the preferences file: the ESSENTIALS_APPDATA environment variable if set,
        /// else LocalApplicationData/&lt;entry assembly name&gt;.
        /// </summary>
        public const string DataFolderVariable = "ESSENTIALS_APPDATA";

        static readonly object locker = new object();

        /// <summary>
        /// Application settings (the WPF form of the package): a key that is one of its properties is
        /// read and written there, and saved when the program saves its settings.
        /// </summary>
        public static ApplicationSettingsBase Settings { get; set; }

        static string FilePath
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable(DataFolderVariable);
                if (string.IsNullOrEmpty(folder))
                {
                    var name = Assembly.GetEntryAssembly()?.GetName().Name ?? "Xamarin.Essentials";
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), name);
                }
                return Path.Combine(folder, "preferences.json");
            }
        }

        static Dictionary<string, string> Load(string path)
        {
            if (!File.Exists(path))
                return new Dictionary<string, string>();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
        }

        static string GetValue(string key)
        {
            lock (locker)
            {
                if (Settings?.Properties[key] != null)
                    return Settings[key]?.ToString();
                return Load(FilePath).TryGetValue(key, out var value) ? value : null;
            }
        }

        static void SetValue(string key, string value)
        {
            lock (locker)
            {
                var property = Settings?.Properties[key];
                if (property != null)
                {
                    Settings[key] = value == null ? null : Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture);
                    return;
                }
                var path = FilePath;
                var values = Load(path);
                // As in the package, setting null removes the key.
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonSerializer.Serialize(values));
            }
        }

        public static string Get(string key, string defaultValue) => GetValue(key) ?? defaultValue;

        public static bool Get(string key, bool defaultValue) => GetValue(key) is string s && bool.TryParse(s, out var v) ? v : defaultValue;

        public static int Get(string key, int defaultValue) => GetValue(key) is string s && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;

        public static long Get(string key, long defaultValue) => GetValue(key) is string s && long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;

        public static void Set(string key, string value) => SetValue(key, value);

        public static void Set(string key, bool value) => SetValue(key, value.ToString());

        public static void Set(string key, int value) => SetValue(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, long value) => SetValue(key, value.ToString(CultureInfo.InvariantCulture));
    }
}
