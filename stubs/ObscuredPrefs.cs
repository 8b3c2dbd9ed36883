// Stand-in for the anti-cheat asset's ObscuredPrefs (CodeStage.AntiCheat.ObscuredTypes): keeps each
// value plainly, one "KEY=value" line each, in the file that the setting PREFS_FILE names
// (prefs.txt in the working folder when unset), so progress lasts between runs.
using System;
using System.Collections.Generic;
using System.IO;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        static string loadedPath;
        static Dictionary<string, string> values = new Dictionary<string, string>();

        static string Path
        {
            get { return Environment.GetEnvironmentVariable("PREFS_FILE") ?? "prefs.txt"; }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                // The file is read again whenever PREFS_FILE names another path, dropping the
                // values held for the old one.
                if (loadedPath != Path)
                {
                    loadedPath = Path;
                    values.Clear();
                    if (File.Exists(loadedPath))
                    {
                        foreach (string line in File.ReadAllLines(loadedPath))
                        {
                            int at = line.IndexOf('=');
                            values[line.Substring(0, at)] = line.Substring(at + 1);
                        }
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString();
            var lines = new List<string>();
            foreach (var pair in values)
            {
                lines.Add(pair.Key + "=" + pair.Value);
            }
            // Every set rewrites the whole file at once, whereas the asset keeps its values in
            // PlayerPrefs.
            File.WriteAllLines(loadedPath, lines);
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            return GetInt(key, defaultValue ? 1 : 0) == 1;
        }

        public static void SetBool(string key, bool value)
        {
            SetInt(key, value ? 1 : 0);
        }
    }
}
