// Stand-in for the device part of the Xamarin.Essentials package (its netstandard build throws on
// every call). What the user would see on the device goes through Platform.Show, one line each;
// preferences are kept across restarts in a file under the app's data folder (LocalApplicationData).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>The device's screen for Essentials' effects (the phone stand-in may set it).</summary>
    public static class Platform
    {
        public static Action<string> Show { get; set; } = Console.WriteLine;
    }

    public static class Preferences
    {
        private static readonly object Gate = new object();

        private static string FilePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Xamarin.Essentials.Preferences.txt");

        public static bool Get(string key, bool defaultValue) => bool.TryParse(Read(key), out var value) ? value : defaultValue;

        public static void Set(string key, bool value) => Write(key, value.ToString());

        public static void Set(string key, string value) => Write(key, value);

        // One "key=value" line per preference, both escaped, so any text survives the file.
        private static Dictionary<string, string> Load() =>
            !File.Exists(FilePath) ? new Dictionary<string, string>() :
            File.ReadAllLines(FilePath).Select(line => line.Split('='))
                .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]));

        private static string Read(string key)
        {
            lock (Gate)
                return Load().TryGetValue(key, out var value) ? value : null;
        }

        private static void Write(string key, string value)
        {
            lock (Gate)
            {
                var values = Load();
                values[key] = value ?? "";
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllLines(FilePath, values.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
            }
        }
    }

    public static class Vibration
    {
        public static void Vibrate() => Vibrate(TimeSpan.FromMilliseconds(500));

        public static void Vibrate(TimeSpan duration) => Platform.Show($"VIBRATE {(long)duration.TotalMilliseconds} ms");

        public static void Cancel() => Platform.Show("VIBRATE stop");
    }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Platform.Show("BROWSER " + new Uri(uri).OriginalString);
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => Platform.Show("DIAL " + number);
    }

    public static class VersionTracking
    {
        /// <summary>The running app's version.</summary>
        public static string CurrentVersion => (Assembly.GetEntryAssembly() ?? typeof(VersionTracking).Assembly).GetName().Version.ToString();
    }

    /// <summary>Named by `using static` lines of the app; none of its members is called.</summary>
    public static class Permissions { }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message) { }
    }
}
