// Stands in for Unity's engine: UnityEngine.PlayerPrefs, a typed store of ints and strings kept
// in memory, or in a JSON file when StoragePath is set (the host sets it; tests leave it null).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
        private static string s_Path;

        // Stand-in: the file the prefs live in; setting it loads the file if there is one.
        public static string StoragePath
        {
            get { return s_Path; }
            set
            {
                s_Path = value;
                s_Values.Clear();
                if (s_Path == null || !File.Exists(s_Path)) return;
                foreach (KeyValuePair<string, JToken> pair in JObject.Parse(File.ReadAllText(s_Path)))
                {
                    if (pair.Value.Type == JTokenType.Integer) s_Values[pair.Key] = pair.Value.Value<int>();
                    else s_Values[pair.Key] = pair.Value.Value<string>();
                }
            }
        }

        public static bool HasKey(string key) { return s_Values.ContainsKey(key); }

        public static void SetInt(string key, int value) { Set(key, value); }

        public static void SetString(string key, string value) { Set(key, value); }

        public static int GetInt(string key) { return GetInt(key, 0); }

        // A key that holds a string gives the default, as in Unity.
        public static int GetInt(string key, int defaultValue)
        {
            object value;
            return s_Values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            object value;
            return s_Values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static void DeleteKey(string key)
        {
            s_Values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            s_Values.Clear();
            Save();
        }

        public static void Save()
        {
            if (s_Path != null) File.WriteAllText(s_Path, JsonConvert.SerializeObject(s_Values, Formatting.Indented));
        }

        static void Set(string key, object value)
        {
            s_Values[key] = value;
            Save();
        }

        internal static void Reset() { StoragePath = null; }
    }
}
