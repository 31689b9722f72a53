using System;
using System.Collections.Generic;
using System.Linq;
using HyperCasual.Analytics;
using UnityEngine;

namespace HyperCasual.User
{
    /// <summary>
    /// Feeds reported values to the achievements and announces each one the first time it is
    /// achieved: OnAchieved and UnlockAchievementKey.
    /// </summary>
    public class AchievementManager : SettingsObject<AchievementManager>, IInitializable
    {
        [SerializeField]
        private List<AchievementWrapper> achievements = new List<AchievementWrapper>();

        [NonSerialized]
        private List<AchievementSystem.Achievement> all;

        public event Action<AchievementSystem.Achievement> OnAchieved;

        bool IInitializable.IsInitialized => IsInitialized;

        public void Init()
        {
            if (IsInitialized)
            {
                return;
            }
            IsInitialized = true;

            all = achievements.Select(wrapper => wrapper.NewAchievement).ToList();
        }

        /// <summary>
        /// The current value of a progress source, to every achievement that names it.
        /// </summary>
        public void Report(string source, float value)
        {
            foreach (var achievement in all)
            {
                if (achievement.Source == source && achievement.Report(value))
                {
                    AnalyticsManager.Instance.SendEvent(DefaultEventKeys.UnlockAchievementKey, achievement.Id);
                    OnAchieved?.Invoke(achievement);
                }
            }
        }
    }
}
