/*
 * Central catalogue of analytics event names, parameter names and prebuilt EventKey objects for
 * tutorial, score, achievement, stage, ad and skin events. Some names come from FirebaseAnalytics
 * constants and the rest are literal snake_case strings. Each key pairs one event name with
 * ordered parameter names whose count and types match the EventKey generic arguments. Every
 * EventKey constructor passes these names through EventKeyValidator, so the stored names can
 * differ from the strings written here. Most keys are static readonly fields built when the class
 * initializes; a few are built on first property access and then reused.
 */
using UnityEngine;
using Firebase.Analytics;

namespace HyperCasual.Analytics
{
    public static class DefaultEventKeys
    {
        /// <summary>
        /// Event names: the properties forward to Firebase's predefined names, and the constants
        /// define custom ones.
        /// </summary>
        public static class EventName
        {
            public static string BeginTutorial { get { return FirebaseAnalytics.EventTutorialBegin; } }
            public static string CompleteTutorial { get { return FirebaseAnalytics.EventTutorialComplete; } }
            public static string PostScore { get { return FirebaseAnalytics.EventPostScore; } }

            public const string PostBestScore = "post_best_score";
            public const string PostRateScore = "post_rate_score";
            public static string UnlockAchievement { get { return FirebaseAnalytics.EventUnlockAchievement; } }
            public const string StartStage = "stage_start";
            public const string EndStage = "stage_end";
            public const string StartStageFirst = "stage_first_start";
            public const string ClearStageFirst = "stage_first_end";

            public const string StartInterstitialAd = "ad_interstitial_start";
            public const string ClickInterstitialAd = "ad_interstitial_click";
            public const string EndInterstitialAd = "ad_interstitial_end";
            public const string StartRewardAd = "ad_reward_start";
            public const string ClickRewardAd = "ad_reward_click";
            public const string EndRewardAd = "ad_reward_end";
            public const string ShowBanner = "ad_banner_show";
            public const string ClickBanner = "ad_banner_click";
            public const string ChangeSkin = "skin_change";
        }

        /// <summary>
        /// Parameter names in the same mix. StageName maps to Firebase's level-name parameter,
        /// while FailureCountBeforeClear is a property that returns a literal rather than a
        /// Firebase constant.
        /// </summary>
        public static class ParameterName
        {
            public static string Success { get { return FirebaseAnalytics.ParameterSuccess; } }
            public static string Score { get { return FirebaseAnalytics.ParameterScore; } }
            public static string AchievementId { get { return FirebaseAnalytics.ParameterAchievementId; } }
            public const string ScoreGroup = "score_group";
            public const string AchievementGroup = "achievement_group";
            public const string ContinueCount = "continue_count";
            public const string SuperplayCount = "superplay_count";
            public static string StageName { get { return FirebaseAnalytics.ParameterLevelName; } }
            public static string FailureCountBeforeClear { get { return "failure_count"; } }
            public const string Value = "value";
            public const string AdKey = "ad_key";
            public const string AdWatchAll = "ad_watch_all";

            public const string SkinId = "skin_id";
        }

        public static readonly EventKey BeginTutorialKey = new EventKey(EventName.BeginTutorial);
        public static readonly EventKey<bool> CompleteTutorialKey = new EventKey<bool>(EventName.CompleteTutorial, ParameterName.Success);

        /// <summary>
        /// The generic arguments line up by position with the parameter names: Score is int,
        /// ScoreGroup is string and ContinueCount is int.
        /// </summary>
        public static readonly EventKey<int, string, int> PostScoreKey = new EventKey<int, string, int>(EventName.PostScore, ParameterName.Score, ParameterName.ScoreGroup, ParameterName.ContinueCount);
        public static readonly EventKey<int> PostBestScoreKey = new EventKey<int>(EventName.PostBestScore, ParameterName.Score);
        /// <summary>
        /// Backing field for a lazily built key; it stays null until the property below is first
        /// read.
        /// </summary>
        private static EventKey<string, string> unlockGroupAchievementKey;
        public static EventKey<string, string> UnlockGroupAchievementKey
        {
            get
            {
                if (unlockGroupAchievementKey == null)
                {
                    unlockGroupAchievementKey = new EventKey<string, string>(EventName.UnlockAchievement, ParameterName.AchievementGroup, ParameterName.AchievementId);
                    // Index 1 marks AchievementId, not the group, as the main parameter. It has to
                    // be set after construction because every constructor starts it at 0.
                    unlockGroupAchievementKey.MainParamIndex = 1;
                }
                return unlockGroupAchievementKey;
            }
        }

        /// <summary>
        /// Shares the UnlockAchievement event name with UnlockGroupAchievementKey but carries only
        /// the achievement id, so its default MainParamIndex of 0 already points at the id.
        /// </summary>
        public static readonly EventKey<string> UnlockAchievementKey = new EventKey<string>(EventName.UnlockAchievement, ParameterName.AchievementId);

        public static readonly EventKey<int> PostRateScoreKey = new EventKey<int>(EventName.PostRateScore, ParameterName.Score);

        private static EventKey<string> startStageKey;
        /// <summary>
        /// The stage keys follow the same lazy pattern: the first read constructs the key and later
        /// reads return that same instance.
        /// </summary>
        public static EventKey<string> StartStageKey { get { if (startStageKey == null) { startStageKey = new EventKey<string>(EventName.StartStage, ParameterName.StageName); } return startStageKey; } }

        private static EventKey<string, bool> endStageKey;
        public static EventKey<string, bool> EndStageKey { get { if (endStageKey == null) { endStageKey = new EventKey<string, bool>(EventName.EndStage, ParameterName.StageName, ParameterName.Success); } return endStageKey; } }

        private static EventKey<string> firstStartStageKey;
        public static EventKey<string> FirstStartStageKey { get { if (firstStartStageKey == null) { firstStartStageKey = new EventKey<string>(EventName.StartStageFirst, ParameterName.StageName); } return firstStartStageKey; } }

        private static EventKey<string, int> firstClearStageKey;
        public static EventKey<string, int> FirstClearStageKey { get { if (firstClearStageKey == null) { firstClearStageKey = new EventKey<string, int>(EventName.ClearStageFirst, ParameterName.StageName, ParameterName.FailureCountBeforeClear); } return firstClearStageKey; } }

        private static EventKey<string, long, int> postStageScoreKey;
        /// <summary>
        /// Uses the same event name as PostScoreKey but a different parameter set: stage name, a
        /// long score and continue count.
        /// </summary>
        public static EventKey<string, long, int> PostStageScoreKey { get { if (postStageScoreKey == null) { postStageScoreKey = new EventKey<string, long, int>(EventName.PostScore, ParameterName.StageName, ParameterName.Score, ParameterName.ContinueCount); } return postStageScoreKey; } }


        public static readonly EventKey<string> StartInterstitialAdKey = new EventKey<string>(EventName.StartInterstitialAd, ParameterName.AdKey);
        public static readonly EventKey<string> ClickInterstitialAdKey = new EventKey<string>(EventName.ClickInterstitialAd, ParameterName.AdKey);
        public static readonly EventKey<string> EndInterstitialAdKey = new EventKey<string>(EventName.EndInterstitialAd, ParameterName.AdKey);
        public static readonly EventKey<string> StartRewardAdKey = new EventKey<string>(EventName.StartRewardAd, ParameterName.AdKey);
        public static readonly EventKey<string> ClickRewardAdKey = new EventKey<string>(EventName.ClickRewardAd, ParameterName.AdKey);
        /// <summary>
        /// The only ad key with a second parameter, a bool logged under ad_watch_all.
        /// </summary>
        public static readonly EventKey<string, bool> EndRewardAdKey = new EventKey<string, bool>(EventName.EndRewardAd, ParameterName.AdKey, ParameterName.AdWatchAll);
        public static readonly EventKey<string> ShowBannerKey = new EventKey<string>(EventName.ShowBanner, ParameterName.AdKey);
        public static readonly EventKey<string> ClickBannerKey = new EventKey<string>(EventName.ClickBanner, ParameterName.AdKey);

        public static readonly EventKey<string> ChangeSkinKey = new EventKey<string>(EventName.ChangeSkin, ParameterName.SkinId);

        /// <summary>
        /// Builds a new key on every call instead of caching one. The key is lowercased with the
        /// current culture, and validation turns spaces, dots, hyphens and plus signs into
        /// underscores, so "Long Jump" becomes post_ext_long_jump. A null key throws
        /// NullReferenceException at ToLower.
        /// </summary>
        public static EventKey<int> CreateExtKey(string key) // 拡張パラメータ
        {
            return new EventKey<int>(string.Format("post_ext_{0}", key.ToLower()), ParameterName.Value);
        }

        /// <summary>
        /// Same as CreateExtKey but adds a _best suffix. The prefix and suffix take 14 characters,
        /// so a key longer than 26 characters pushes the name past the validator's 40-character
        /// cap, and the truncation then cuts into _best.
        /// </summary>
        public static EventKey<int> CreateExtBestKey(string key)
        {
            return new EventKey<int>(string.Format("post_ext_{0}_best", key.ToLower()), ParameterName.Value);
        }
    }
}
