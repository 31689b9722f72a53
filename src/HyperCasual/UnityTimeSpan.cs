using System;
using System.Globalization;
using UnityEngine;

namespace HyperCasual
{
    /// <summary>
    /// A time span the inspector can hold, kept in seconds.
    /// </summary>
    [Serializable]
    public struct UnityTimeSpan
    {
        [SerializeField]
        private float value;

        public static UnityTimeSpan Zero { get { return new UnityTimeSpan(); } }

        /// <summary>
        /// In seconds.
        /// </summary>
        public float Value { get { return value; } }

        public static UnityTimeSpan CreateFromTotalSeconds(float seconds)
        {
            var span = new UnityTimeSpan();
            span.value = seconds;
            return span;
        }

        public static UnityTimeSpan CreateFromTotalHours(float hours)
        {
            return CreateFromTotalSeconds(hours * 3600f);
        }

        /// <summary>
        /// A number with an optional unit s, m, h or d: "30s", "10m", "12h", "2d". A bare number
        /// counts days, so "1" is one day.
        /// </summary>
        public static bool TryParse(string text, out UnityTimeSpan result)
        {
            result = Zero;
            text = (text ?? string.Empty).Trim().ToLower();
            if (text.Length == 0)
            {
                return false;
            }
            // 単位なしは日数
            var unit = 86400f;
            var unitIndex = "smhd".IndexOf(text[text.Length - 1]);
            if (unitIndex >= 0)
            {
                unit = new[] { 1f, 60f, 3600f, 86400f }[unitIndex];
                text = text.Substring(0, text.Length - 1);
            }

            float number;
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return false;
            }
            result = CreateFromTotalSeconds(number * unit);
            return true;
        }

        public TimeSpan ToTimeSpan()
        {
            return TimeSpan.FromSeconds(value);
        }

        public float ToTotalSeconds()
        {
            return value;
        }
    }
}
