// Stand-in for the Android half of Xamarin.Essentials: Preferences kept in a file in the phone's
// data folder (the home folder of the phone process), VersionTracking and DeviceDisplay.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object gate = new object();

        /// <summary>
        /// Real Essentials keeps preferences in Android's shared preferences; this stub reads or
        /// rewrites this one JSON file on every call.
        /// </summary>
        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "preferences.json");

        static Dictionary<string, object> Load()
        {
            var path = FilePath;
            return File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) : new Dictionary<string, object>();
        }

        static void Save(Dictionary<string, object> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }

        static void Change(Action<Dictionary<string, object>> change)
        {
            lock (gate) { var values = Load(); change(values); Save(values); }
        }

        public static bool ContainsKey(string key) { lock (gate) return Load().ContainsKey(key); }

        public static void Remove(string key) => Change(values => values.Remove(key));

        public static void Clear() => Change(values => values.Clear());

        public static string Get(string key, string defaultValue)
        {
            lock (gate) return Load().TryGetValue(key, out var value) ? value?.ToString() : defaultValue;
        }

        public static bool Get(string key, bool defaultValue)
        {
            lock (gate) return Load().TryGetValue(key, out var value) ? Convert.ToBoolean(value) : defaultValue;
        }

        public static void Set(string key, string value) => Change(values => values[key] = value);

        public static void Set(string key, bool value) => Change(values => values[key] = value);
    }

    public static class VersionTracking
    {
        static string Version => (System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0, 0)).ToString();

        public static string CurrentVersion => Version.Substring(0, Version.LastIndexOf('.'));

        public static string CurrentBuild => Version.Substring(Version.LastIndexOf('.') + 1);
    }

    public struct DisplayInfo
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

    public static class DeviceDisplay
    {
        /// <summary>The phone's screen in pixels; the phone stand-in may set another one.</summary>
        public static DisplayInfo MainDisplayInfo { get; set; } = new DisplayInfo(1080, 1920, 2.625);
    }
}
