// Stand-in for Firebase Remote Config (legacy static API): the server is a JSON file named by env REMOTE_CONFIG_FILE.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.RemoteConfig
{
    /// <summary>
    /// Nothing in this stub reads the IsDeveloperMode setting.
    /// </summary>
    public struct ConfigSettings
    {
        public bool IsDeveloperMode { get; set; }
    }

    public struct ConfigValue
    {
        readonly string value;

        internal ConfigValue(string value)
        {
            this.value = value;
        }

        public string StringValue => value ?? "";
        /// <summary>
        /// Only "1" and "true" (any case) count as true in this stub; Firebase also accepts "t",
        /// "yes", "y" and "on".
        /// </summary>
        public bool BooleanValue => StringValue == "1" || StringValue.Equals("true", StringComparison.OrdinalIgnoreCase);
        public long LongValue => long.TryParse(StringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l) ? l : 0;
        public double DoubleValue => double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
    }

    public static class FirebaseRemoteConfig
    {
        // Dictionaries are replaced, not edited: fetch continuations run on the thread pool.
        static Dictionary<string, string> defaults = new Dictionary<string, string>();
        static Dictionary<string, string> active = new Dictionary<string, string>();
        static Dictionary<string, string> fetched;

        public static ConfigSettings Settings { get; set; }

        public static IEnumerable<string> Keys => defaults.Keys.Union(active.Keys).ToList();

        public static void SetDefaults(IDictionary<string, object> values)
        {
            defaults = values.ToDictionary(p => p.Key, p => ToText(p.Value));
        }

        /// <summary>
        /// The cacheExpiration argument is ignored in this stub: each call rereads the file, unlike
        /// Firebase, which skips the fetch while its cached data is younger than that span.
        /// </summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            string path = Environment.GetEnvironmentVariable("REMOTE_CONFIG_FILE");
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                var settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
                var json = JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(path), settings);
                fetched = json.ToDictionary(p => p.Key, p => p.Value is JValue v ? ToText(v.Value) : p.Value.ToString(Formatting.None));
            }
            return Task.CompletedTask;
        }

        public static bool ActivateFetched()
        {
            if (fetched == null)
            {
                return false;
            }
            bool changed = fetched.Count != active.Count
                || fetched.Any(p => !active.TryGetValue(p.Key, out var old) || old != p.Value);
            active = fetched;
            fetched = null;
            return changed;
        }

        public static ConfigValue GetValue(string key)
        {
            if (active.TryGetValue(key, out var value) || defaults.TryGetValue(key, out value))
            {
                return new ConfigValue(value);
            }
            return new ConfigValue("");
        }

        static string ToText(object value)
        {
            if (value is bool b)
            {
                return b ? "true" : "false";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
