// Stand-in for the device part of the Xamarin.Essentials package (its netstandard build throws on
// every call). What the user would see on the device goes through Platform.Show, one line each;
// preferences are kept across restarts in a file under the app's data folder (LocalApplicationData).
using System;
using System.Reflection;
using System.Threading.Tasks;
using StandIns;

namespace Xamarin.Essentials
{
    /// <summary>The device's screen for Essentials' effects (the phone stand-in may set it).</summary>
    public static class Platform
    {
        public static Action<string> Show { get; set; } = Console.WriteLine;
    }

    public static class Preferences
    {
        private static readonly KeyValueFile Values = new KeyValueFile("Xamarin.Essentials.Preferences.txt");

        public static bool Get(string key, bool defaultValue) => bool.TryParse(Values.Read(key), out var value) ? value : defaultValue;

        public static void Set(string key, bool value) => Values.Write(key, value.ToString());

        public static void Set(string key, string value) => Values.Write(key, value);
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
