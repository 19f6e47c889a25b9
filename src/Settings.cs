using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RalviFen
{
    /// <summary>
    /// String values in one key=value file in the user's application-data folder.
    /// </summary>
    public static class Settings
    {
        private static readonly string path = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RalviFen", "settings.txt");

        public static string Get(string key, string def)
        {
            string v;
            return Read().TryGetValue(key, out v) ? v : def;
        }

        public static void Set(string key, string value)
        {
            var all = Read();
            all[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, all.Select(p => p.Key + "=" + p.Value));
        }

        private static Dictionary<string, string> Read()
        {
            var all = new Dictionary<string, string>();
            if (File.Exists(path))
                foreach (string line in File.ReadAllLines(path))
                {
                    int i = line.IndexOf('=');
                    if (i > 0) all[line.Substring(0, i)] = line.Substring(i + 1);
                }
            return all;
        }
    }
}
