// Stand-in for UnityEngine.PlayerPrefs (Unity engine): kept in <Player.DataPath>/PlayerPrefs.txt,
// one "key<TAB>type<TAB>value" line per key (key and value URI-escaped), written on every Set.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        private static string FilePath { get { return Path.Combine(Player.DataPath, "PlayerPrefs.txt"); } }

        public static int GetInt(string key)
        {
            return Values.TryGetValue(key, out object value) && value is int i ? i : 0;
        }

        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out object value) && value is string s ? s : "";
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        // Read again from the file at the next use.
        internal static void Reload()
        {
            values = null;
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values != null)
                    return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] parts = line.Split('\t');
                        if (parts.Length != 3)
                            continue;
                        string value = Uri.UnescapeDataString(parts[2]);
                        values[Uri.UnescapeDataString(parts[0])] = parts[1] == "int" ? int.Parse(value) : value;
                    }
                }
                return values;
            }
        }

        private static void Set(string key, object value)
        {
            // Unlike Unity, which keeps changes in memory until Save or quit, each Set rewrites
            // the whole file at once.
            Values[key] = value;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in values)
                lines.Add(Uri.EscapeDataString(pair.Key) + "\t" + (pair.Value is int ? "int" : "string") + "\t" + Uri.EscapeDataString(pair.Value.ToString()));
            File.WriteAllLines(FilePath, lines);
        }
    }
}
