// Stand-in for UnityEngine.PlayerPrefs (Unity engine): key/value preferences kept in a file under
// Application.persistentDataPath, so that a later run of the program reads what an earlier one saved.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] parts = line.Split(new[] { '\t' }, 3);
                            if (parts.Length == 3)
                            {
                                _values[Unescape(parts[1])] = Parse(parts[0], Unescape(parts[2]));
                            }
                        }
                    }
                }
                return _values;
            }
        }

        private static object Parse(string type, string text)
        {
            switch (type)
            {
                case "int":
                    return int.Parse(text, CultureInfo.InvariantCulture);
                case "float":
                    return float.Parse(text, CultureInfo.InvariantCulture);
                default:
                    return text;
            }
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
        }

        private static string Unescape(string s)
        {
            return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is float f ? f : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object value;
            return Values.TryGetValue(key, out value) && value is string s ? s : defaultValue;
        }

        /// <summary>Writes every key to the file.</summary>
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, Values.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p =>
                (p.Value is int ? "int" : p.Value is float ? "float" : "string") + "\t" + Escape(p.Key) + "\t" +
                Escape(Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
        }

        /// <summary>Forgets what is in memory; the next read loads the file again.</summary>
        internal static void Reload()
        {
            _values = null;
        }
    }
}
