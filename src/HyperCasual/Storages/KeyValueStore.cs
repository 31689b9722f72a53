using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace HyperCasual.Storages
{
    /// <summary>
    /// A named store of values, persisted as one JSON file per name under
    /// Application.persistentDataPath/KeyValueStore. Set writes through; Save writes the file.
    /// Numbers, bools and strings are kept as invariant text, other values as JsonUtility JSON.
    /// </summary>
    public class KeyValueStore
    {
        [Serializable]
        private class Entry
        {
            public string key;
            public string value;
        }

        [Serializable]
        private class StoreData
        {
            public List<Entry> entries = new List<Entry>();
        }

        private static readonly Dictionary<string, KeyValueStore> stores = new Dictionary<string, KeyValueStore>();

        private readonly string path;
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        private KeyValueStore(string storeName)
        {
            path = Path.Combine(Path.Combine(Application.persistentDataPath, "KeyValueStore"), storeName + ".json");
            if (File.Exists(path))
            {
                foreach (var entry in JsonUtility.FromJson<StoreData>(File.ReadAllText(path)).entries)
                {
                    values[entry.key] = entry.value;
                }
            }
        }

        //--------------------------------
        //取得
        //--------------------------------
        /// <summary>
        /// One store per name, opened (read from its file) on first use.
        /// </summary>
        public static KeyValueStore Get(string storeName)
        {
            KeyValueStore store;
            if (!stores.TryGetValue(storeName, out store))
            {
                store = new KeyValueStore(storeName);
                stores[storeName] = store;
            }
            return store;
        }

        public bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        /// <summary>
        /// default(T) when the key is absent.
        /// </summary>
        public T Get<T>(string key)
        {
            string value;
            if (!values.TryGetValue(key, out value))
            {
                return default(T);
            }
            if (typeof(IConvertible).IsAssignableFrom(typeof(T)))
            {
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            return JsonUtility.FromJson<T>(value);
        }

        public bool GetBool(string key)
        {
            return Get<bool>(key);
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            return HasKey(key) ? Get<int>(key) : defaultValue;
        }

        public float GetFloat(string key, float defaultValue)
        {
            return HasKey(key) ? Get<float>(key) : defaultValue;
        }

        //--------------------------------
        //保存
        //--------------------------------
        public void Set<T>(string key, T value)
        {
            values[key] = (value is IConvertible) ? Convert.ToString(value, CultureInfo.InvariantCulture) : JsonUtility.ToJson(value);
            Save();
        }

        public void Save()
        {
            var data = new StoreData();
            foreach (var pair in values)
            {
                data.entries.Add(new Entry { key = pair.Key, value = pair.Value });
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonUtility.ToJson(data));
        }

        /// <summary>
        /// Clears every key of this store and its file's contents.
        /// </summary>
        public void RemoveAll()
        {
            values.Clear();
            Save();
        }
    }
}
