/*
 * Logs events to Firebase Analytics through typed keys. Each SendEvent overload passes its key and
 * up to four values to Send, which drops them unless Activate turned consent on. Send pairs each
 * value with the key's parameter name at the same index and converts it to a Firebase Parameter.
 */
using System;
using Firebase.Analytics;

namespace HyperCasual.Analytics
{
    /// <summary>
    /// Sends event keys to Firebase Analytics. Nothing is sent until consent activates it.
    /// </summary>
    public class AnalyticsManager : SettingsObject<AnalyticsManager>
    {
        [NonSerialized]
        private bool isActivated;

        public void Activate(bool isConsented)
        {
            // The flag is not serialized, so it starts false on every load; calling with false
            // stops sending and disables collection.
            isActivated = isConsented;
            FirebaseAnalytics.SetAnalyticsCollectionEnabled(isConsented);
        }

        //--------------------------------
        //イベント送信
        //--------------------------------
        public void SendEvent(EventKey key)
        {
            Send(key);
        }

        public void SendEvent<T>(EventKey<T> key, T value)
        {
            Send(key, value);
        }

        public void SendEvent<T, T2>(EventKey<T, T2> key, T value1, T2 value2)
        {
            Send(key, value1, value2);
        }

        public void SendEvent<T, T2, T3>(EventKey<T, T2, T3> key, T value1, T2 value2, T3 value3)
        {
            Send(key, value1, value2, value3);
        }

        public void SendEvent<T, T2, T3, T4>(EventKey<T, T2, T3, T4> key, T value1, T2 value2, T3 value3, T4 value4)
        {
            Send(key, value1, value2, value3, value4);
        }

        private void Send(IEventKey key, params object[] values)
        {
            // Events sent before consent are discarded, not queued.
            if (!isActivated)
            {
                return;
            }
            var parameters = new Parameter[values.Length];
            for (var i = 0; i < values.Length; i++)
            {
                // Names and values match by index, so a key needs at least as many ParameterNames
                // as values passed.
                parameters[i] = ToParameter(key.ParameterNames[i], values[i]);
            }
            FirebaseAnalytics.LogEvent(key.EventName, parameters);
        }

        /// <summary>
        /// Strings stay strings, floats go as doubles; ints, longs and bools (as 0 or 1) as longs.
        /// </summary>
        private static Parameter ToParameter(string name, object value)
        {
            // Floats are checked first so they keep their fraction; everything else falls through
            // to Convert.ToInt64, where true becomes 1.
            if (value is float || value is double)
            {
                return new Parameter(name, Convert.ToDouble(value));
            }
            if (value is string || value == null)
            {
                return new Parameter(name, (string)value);
            }
            return new Parameter(name, Convert.ToInt64(value));
        }
    }
}
