// Stand-in for the Plugin.Settings package (not served here): values are kept across restarts in a
// file under the app's data folder (LocalApplicationData, where the app's SQLite file is).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Plugin.Settings.Abstractions;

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
        private static readonly object Gate = new object();

        private static string FilePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Plugin.Settings.txt");

        public string GetValueOrDefault(string key, string defaultValue) => Read(key) ?? defaultValue;

        public DateTime GetValueOrDefault(string key, DateTime defaultValue) =>
            long.TryParse(Read(key), out var binary) ? DateTime.FromBinary(binary) : defaultValue;

        public bool AddOrUpdateValue(string key, string value) => Write(key, value);

        public bool AddOrUpdateValue(string key, DateTime value) => Write(key, value.ToBinary().ToString());

        // One "key=value" line per setting, both escaped, so any text survives the file.
        private static Dictionary<string, string> Load() =>
            !File.Exists(FilePath) ? new Dictionary<string, string>() :
            File.ReadAllLines(FilePath).Select(line => line.Split('='))
                .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]));

        private static string Read(string key)
        {
            lock (Gate)
                return Load().TryGetValue(key, out var value) ? value : null;
        }

        private static bool Write(string key, string value)
        {
            lock (Gate)
            {
                var values = Load();
                values[key] = value ?? "";
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllLines(FilePath, values.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
            }
            return true;
        }
    }
}
