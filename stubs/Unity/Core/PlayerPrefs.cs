// Stands in for Unity's UnityEngine.PlayerPrefs: kept in the plain file PlayerPrefs.txt under persistentDataPath, written on each change.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        /// Reads the file again (each line: i or s, the key, a tab, the value; \ escapes tabs, line ends and itself).
        internal static void Reload()
        {
            values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] kv = line.Substring(1).Split('\t');
                if (kv.Length != 2) continue;
                string key = Unescape(kv[0]), value = Unescape(kv[1]);
                values[key] = line[0] == 'i' ? int.Parse(value) : (object)value;
            }
        }

        static Dictionary<string, object> Values { get { if (values == null) Reload(); return values; } }

        static void Set(string key, object value)
        {
            Values[key] = value;
            File.WriteAllLines(FilePath, values.Select(kv => (kv.Value is int ? "i" : "s") + Escape(kv.Key) + "\t" + Escape(kv.Value.ToString())));
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            System.Text.StringBuilder b = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
                char c = s[++i];
                b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return b.ToString();
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static string GetString(string key) { return Values.TryGetValue(key, out object v) && v is string s ? s : ""; }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
    }
}
