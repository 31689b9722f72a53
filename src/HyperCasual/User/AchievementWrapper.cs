using System;
using UnityEngine;

namespace HyperCasual.User
{
    /// <summary>
    /// An asset naming one achievement by its asset name: its text (a LangLocalizer skin.* key),
    /// its goal and its progress source, the name its values are reported under (e.g.
    /// "OnUpdateTotalKill", "LoginDays").
    /// </summary>
    public class AchievementWrapper : ScriptableObject
    {
        [SerializeField]
        private string textKey;

        [SerializeField]
        private float goal = 1f;

        [SerializeField]
        private string source;

        [NonSerialized]
        private AchievementSystem.Achievement achievement;

        /// <summary>
        /// Made on first use, so every caller gets the same instance.
        /// </summary>
        public AchievementSystem.Achievement NewAchievement
        {
            get
            {
                if (achievement == null)
                {
                    achievement = new AchievementSystem.Achievement(name, textKey, goal, source);
                }
                return achievement;
            }
        }
    }
}
