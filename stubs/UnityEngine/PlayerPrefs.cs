// Stand-in for UnityEngine.PlayerPrefs: int/float/string settings kept in PlayerPrefs.json in the data folder.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values = new Dictionary<string, object>();
        private static string _file;

        public static bool HasKey(string key) => _values.ContainsKey(key);

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);

        public static float GetFloat(string key) => GetFloat(key, 0f);

        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);

        public static void SetInt(string key, int value) => Set(key, value);

        public static void SetFloat(string key, float value) => Set(key, value);

        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteAll()
        {
            _values.Clear();
            Save();
        }

        /// <summary>Reads the settings file of a data folder; a missing file means no settings.</summary>
        internal static void Load(string folder)
        {
            _file = Path.Combine(folder, "PlayerPrefs.json");
            _values = new Dictionary<string, object>();
            if (!File.Exists(_file))
                return;
            var stored = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(_file));
            foreach (var pair in stored)
                _values[pair.Key] = pair.Value is long l ? (int)l : pair.Value is double d ? (float)d : pair.Value;
        }

        private static T Get<T>(string key, T defaultValue) =>
            _values.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;

        // Every change is written at once, as the host may end the process without a save call.
        private static void Set(string key, object value)
        {
            _values[key] = value;
            Save();
        }

        private static void Save() => File.WriteAllText(_file, JsonConvert.SerializeObject(_values, Formatting.Indented));
    }
}
