// Stand-in for Firebase Analytics: each logged event is printed with its parameters.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public Parameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public Parameter(string name, long value)
        {
            Name = name;
            Value = value;
        }

        public Parameter(string name, double value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; }
    }

    public static class FirebaseAnalytics
    {
        public const string EventTutorialBegin = "tutorial_begin";
        public const string EventTutorialComplete = "tutorial_complete";
        public const string EventPostScore = "post_score";
        public const string EventUnlockAchievement = "unlock_achievement";
        public const string ParameterSuccess = "success";
        public const string ParameterScore = "score";
        public const string ParameterAchievementId = "achievement_id";
        public const string ParameterLevelName = "level_name";

        static bool collectionEnabled = true;

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            collectionEnabled = enabled;
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            if (!collectionEnabled)
            {
                return;
            }
            var pairs = parameters.Select(p => " " + p.Name + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture));
            Debug.Log("Analytics: " + name + string.Concat(pairs));
        }
    }
}
