using HyperCasual.Storages;

namespace HyperCasual.User
{
    /// <summary>
    /// Achievements and their progress, kept in the "AchievementSystem" store by id.
    /// </summary>
    public static class AchievementSystem
    {
        private static KeyValueStore Storage { get { return KeyValueStore.Get("AchievementSystem"); } }

        /// <summary>
        /// Progress toward Goal from one source (see AchievementManager.Report): the best value
        /// reported so far.
        /// </summary>
        public class Achievement
        {
            public Achievement(string id, string textKey, float goal, string source)
            {
                Id = id;
                TextKey = textKey;
                Goal = goal;
                Source = source;
            }

            public string Id { get; private set; }

            /// <summary>
            /// A LangLocalizer key; its {0} is the goal.
            /// </summary>
            public string TextKey { get; private set; }

            public float Goal { get; private set; }

            public string Source { get; private set; }

            public float Progress { get { return Storage.GetFloat(Id, 0f); } }

            public bool IsAchieved { get { return Progress >= Goal; } }

            /// <summary>
            /// Keeps a value above the saved progress. True only when it reaches the goal for the
            /// first time.
            /// </summary>
            public bool Report(float value)
            {
                if (value <= Progress)
                {
                    return false;
                }
                var wasAchieved = IsAchieved;
                Storage.Set(Id, value);
                return !wasAchieved && IsAchieved;
            }
        }
    }
}
