// Stand-in for the Plugin.Settings package (not served here): values are kept across restarts in a
// file under the app's data folder (LocalApplicationData, where the app's SQLite file is).
using System;
using Plugin.Settings.Abstractions;
using StandIns;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        DateTime GetValueOrDefault(string key, DateTime defaultValue);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, DateTime value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsImplementation();
    }

    public class SettingsImplementation : ISettings
    {
        private static readonly KeyValueFile Values = new KeyValueFile("Plugin.Settings.txt");

        public string GetValueOrDefault(string key, string defaultValue) => Values.Read(key) ?? defaultValue;

        public DateTime GetValueOrDefault(string key, DateTime defaultValue) =>
            long.TryParse(Values.Read(key), out var binary) ? DateTime.FromBinary(binary) : defaultValue;

        public bool AddOrUpdateValue(string key, string value) => Values.Write(key, value);

        public bool AddOrUpdateValue(string key, DateTime value) => Values.Write(key, value.ToBinary().ToString());
    }
}
