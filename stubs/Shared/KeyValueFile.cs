// The file the Plugin.Settings and Xamarin.Essentials stand-ins keep their values in across restarts,
// under the app's data folder (LocalApplicationData, where the app's SQLite file is). Both projects compile it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace StandIns
{
    internal class KeyValueFile
    {
        private readonly object _gate = new object();
        private readonly string _name;

        public KeyValueFile(string name)
        {
            _name = name;
        }

        private string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), _name);

        // One "key=value" line per value, both escaped, so any text survives the file.
        private Dictionary<string, string> Load() =>
            !File.Exists(FilePath) ? new Dictionary<string, string>() :
            File.ReadAllLines(FilePath).Select(line => line.Split('='))
                .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]));

        public string Read(string key)
        {
            lock (_gate)
                return Load().TryGetValue(key, out var value) ? value : null;
        }

        /// <summary>Saves the value; true, as the settings plug-in's AddOrUpdateValue answers.</summary>
        public bool Write(string key, string value)
        {
            lock (_gate)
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
