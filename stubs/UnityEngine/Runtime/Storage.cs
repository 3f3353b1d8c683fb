// Plain stand-in for the Unity engine (storage): PlayerPrefs kept in a file under
// persistentDataPath, Resources.Load (text files, the host's prefabs, blank assets) and TextAsset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    // One line a key: type letter (s, i, f), key and value, escaped, separated by tabs.
    public sealed class PlayerPrefs
    {
        static Dictionary<string, object> s_values;
        static string s_file;

        static Dictionary<string, object> Values
        {
            get
            {
                string file = Path.Combine(Engine.PersistentDataPath, "PlayerPrefs.txt");
                if (s_values != null && s_file == file) return s_values;
                s_file = file;
                s_values = new Dictionary<string, object>();
                if (File.Exists(file))
                    foreach (string line in File.ReadAllLines(file))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string key = Uri.UnescapeDataString(p[1]), value = Uri.UnescapeDataString(p[2]);
                        s_values[key] = p[0] == "i" ? int.Parse(value, CultureInfo.InvariantCulture)
                            : p[0] == "f" ? float.Parse(value, CultureInfo.InvariantCulture) : (object)value;
                    }
                return s_values;
            }
        }

        internal static void Forget() { s_values = null; }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);

        /// <summary>
        /// Writes the file on every Set, where Unity keeps changes in memory until Save or quit.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }

        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string value = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(value)).Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(s_file));
            File.WriteAllText(s_file, sb.ToString());
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }
        public byte[] bytes => m_bytes;
        public string text => new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true).ReadToEnd();
    }

    public sealed class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            string name = Path.GetFileName(path);
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                string dir = Path.Combine(Engine.ResourcesPath, Path.GetDirectoryName(path) ?? "");
                if (Directory.Exists(dir))
                    foreach (string file in Directory.GetFiles(dir, name + ".*"))
                        if (Path.GetFileNameWithoutExtension(file) == name) return new TextAsset(File.ReadAllBytes(file)) { m_name = name };
            }
            Object found = Engine.ProvidePrefab(path, type);
            if (found != null && type.IsInstanceOfType(found)) return found;
            if (type == typeof(Object) || typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                return null;
            // Unlike Unity, which returns null when nothing is found at the path, any other
            // concrete asset type comes back as a new blank object named after the last part of
            // the path.
            try
            {
                var blank = (Object)Activator.CreateInstance(type, true);
                blank.m_name = name;
                return blank;
            }
            catch (MissingMethodException) { return null; }
        }
    }
}
