// Stand-in for UnityEngine.PlayerPrefs: values kept in a JSON file under Application.persistentDataPath, written on every change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, float> Floats = new Dictionary<string, float>();
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
        }

        static Store s_Store;
        static string s_File;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Store Data
        {
            get
            {
                var file = FilePath;
                if (s_Store == null || s_File != file)
                {
                    s_File = file;
                    s_Store = File.Exists(file) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(file)) ?? new Store() : new Store();
                }
                return s_Store;
            }
        }

        /// <summary>
        /// Each setter, DeleteKey and DeleteAll call Save and rewrite the file at once, while Unity
        /// holds such changes in memory until PlayerPrefs.Save or application quit.
        /// </summary>
        public static void SetInt(string key, int value) { var d = Data; d.Floats.Remove(key); d.Strings.Remove(key); d.Ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { var d = Data; d.Ints.Remove(key); d.Strings.Remove(key); d.Floats[key] = value; Save(); }
        public static void SetString(string key, string value) { var d = Data; d.Ints.Remove(key); d.Floats.Remove(key); d.Strings[key] = value ?? ""; Save(); }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Data.Ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Data.Floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Data.Strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) { var d = Data; return d.Ints.ContainsKey(key) || d.Floats.ContainsKey(key) || d.Strings.ContainsKey(key); }
        public static void DeleteKey(string key) { var d = Data; d.Ints.Remove(key); d.Floats.Remove(key); d.Strings.Remove(key); Save(); }
        public static void DeleteAll() { s_Store = new Store(); s_File = FilePath; Save(); }

        public static void Save()
        {
            var d = Data;
            Directory.CreateDirectory(Path.GetDirectoryName(s_File));
            File.WriteAllText(s_File, JsonConvert.SerializeObject(d, Formatting.Indented));
        }
    }
}
