// Stand-in for UnityEngine.PlayerPrefs: a dictionary saved to <persistentDataPath>/PlayerPrefs.txt on Save and at Application.Quit (and loaded from it at first use), with Unity's defaults.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class PlayerPrefsException : Exception
    {
        public PlayerPrefsException(string error) : base(error) { }
    }

    public class PlayerPrefs
    {
        static Dictionary<string, object> _values;

        internal static string filePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        /// <summary>
        /// The stub keeps prefs in a text file, not in the platform storage Unity uses, such as the
        /// registry or a plist. Each line holds a type tag, a tab, the base64 key, a tab and the
        /// base64 value. The file is read once on first access and the dictionary is then reused.
        /// If reading fails, the exception is logged and any entries read so far are kept.
        /// </summary>
        static Dictionary<string, object> values
        {
            get
            {
                if (_values != null) return _values;
                _values = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(filePath))
                        foreach (string line in File.ReadAllLines(filePath, Encoding.UTF8))
                        {
                            string[] parts = line.Split('\t');
                            if (parts.Length != 3) continue;
                            string key = Encoding.UTF8.GetString(Convert.FromBase64String(parts[1]));
                            string raw = Encoding.UTF8.GetString(Convert.FromBase64String(parts[2]));
                            switch (parts[0])
                            {
                                case "i": _values[key] = int.Parse(raw, CultureInfo.InvariantCulture); break;
                                case "f": _values[key] = float.Parse(raw, CultureInfo.InvariantCulture); break;
                                default: _values[key] = raw; break;
                            }
                        }
                }
                catch (Exception e) { Debug.LogException(e); }
                return _values;
            }
        }

        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value ?? string.Empty; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }
        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var pair in values)
            {
                string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string raw = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t')
                  .Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(pair.Key))).Append('\t')
                  .Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(raw))).Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, sb.ToString(), Encoding.UTF8);
        }
    }
}
