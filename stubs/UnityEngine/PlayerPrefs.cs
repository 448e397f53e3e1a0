// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept as JSON in PlayerPrefs.json under Host.PrefsFolder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };
        static Store store;

        static string FilePath { get { return Path.Combine(Host.PrefsFolder, "PlayerPrefs.json"); } }
        static Store Data
        {
            get
            {
                if (store == null)
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), options) : new Store();
                return store;
            }
        }
        internal static void Reload() { store = null; }

        static void Set<T>(Dictionary<string, T> into, string key, T value)
        {
            Data.floats.Remove(key); Data.strings.Remove(key);
            into[key] = value;
            // Each Set writes the whole file at once, as does a DeleteKey that removed a key;
            // Unity keeps changes in memory until Save or quit.
            Save();
        }
        public static void SetFloat(string key, float value) { Set(Data.floats, key, value); }
        public static void SetString(string key, string value) { Set(Data.strings, key, value); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Data.floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }
        public static bool HasKey(string key) { return Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key); }
        public static void DeleteKey(string key)
        {
            if (Data.floats.Remove(key) | Data.strings.Remove(key)) Save();
        }
        public static void Save()
        {
            Directory.CreateDirectory(Host.PrefsFolder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, options));
        }
    }
}
