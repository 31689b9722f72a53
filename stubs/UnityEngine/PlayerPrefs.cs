// Stand-in for UnityEngine.PlayerPrefs: ints and strings kept in PlayerPrefs.json in Application.persistentDataPath, written at each change.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Every set or delete rewrites the whole file at once in this stub, while Unity keeps changes
    /// in memory until Save or quit.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Prefs => prefs ??= File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None })
            : new Dictionary<string, object>();

        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && (v is long || v is int) ? Convert.ToInt32(v) : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Put(key, value);

        public static void SetString(string key, string value) => Put(key, value);

        public static void DeleteKey(string key)
        {
            Prefs.Remove(key);
            Save();
        }

        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs));

        static void Put(string key, object value)
        {
            Prefs[key] = value;
            Save();
        }
    }
}
