// Engine stand-in: UnityEngine.PlayerPrefs, kept in a file of the data folder of this machine.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string loadedFrom;

        /// <summary>
        /// This stub keeps the preferences in a tab-separated text file in the data folder; the
        /// engine keeps them in a store that depends on the platform, such as the registry on
        /// Windows or a plist file on macOS.
        /// </summary>
        private static string FilePath
        {
            get { return Path.Combine(Application.DataFolder, "PlayerPrefs.txt"); }
        }

        /// <summary>The stored values, read from the file when the data folder changes.</summary>
        private static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                // When the data folder changes, the table is read again from the new file, so
                // values that were set but not saved under the old folder are dropped; the engine
                // keeps one store whatever the folder is.
                if (values == null || loadedFrom != path)
                {
                    values = Read(path);
                    loadedFrom = path;
                }
                return values;
            }
        }

        // One entry a line: kind, tab, escaped key, tab, escaped value.
        private static Dictionary<string, object> Read(string path)
        {
            var read = new Dictionary<string, object>();
            if (!File.Exists(path))
            {
                return read;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                string key = Unescape(parts[1]);
                string value = Unescape(parts[2]);
                switch (parts[0])
                {
                    case "i":
                        read[key] = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "f":
                        read[key] = float.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    default:
                        read[key] = value;
                        break;
                }
            }
            return read;
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    i++;
                    sb.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : s[i]);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }

        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string value = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                sb.Append(kind).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? string.Empty;
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }
    }
}
