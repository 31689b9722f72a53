using System;
using HyperCasual.Analytics;
using HyperCasual.Storages;

namespace HyperCasual.StageSystem
{
    /// <summary>
    /// Play, clear and fail counts per stage, persisted in the key-value store, and the stage
    /// events that go with them. The stage name sent is the stage index.
    /// </summary>
    public class StageScoreManager
    {
        [Serializable]
        public class ScoreSet
        {
            public int playCount;
            public int clearCount;
            public int failCount;
        }

        private static StageScoreManager defaultManager;
        public static StageScoreManager Default
        {
            get
            {
                if (defaultManager == null)
                {
                    defaultManager = new StageScoreManager();
                }
                return defaultManager;
            }
        }

        private readonly KeyValueStore store = KeyValueStore.Get("StageScoreManager");

        /// <summary>
        /// Null until the stage has been started once.
        /// </summary>
        public ScoreSet GetScoreSet(int stageIndex)
        {
            return store.Get<ScoreSet>(stageIndex.ToString());
        }

        public void StartStage(int stageIndex)
        {
            var scoreSet = GetScoreSet(stageIndex) ?? new ScoreSet();
            scoreSet.playCount++;
            store.Set(stageIndex.ToString(), scoreSet);

            if (scoreSet.playCount == 1)
            {
                AnalyticsManager.Instance.SendEvent(DefaultEventKeys.FirstStartStageKey, stageIndex.ToString());
            }
            AnalyticsManager.Instance.SendEvent(DefaultEventKeys.StartStageKey, stageIndex.ToString());
        }

        public void Fail(int stageIndex)
        {
            var scoreSet = GetScoreSet(stageIndex) ?? new ScoreSet();
            scoreSet.failCount++;
            store.Set(stageIndex.ToString(), scoreSet);

            AnalyticsManager.Instance.SendEvent(DefaultEventKeys.EndStageKey, stageIndex.ToString(), false);
        }

        /// <summary>
        /// continueCount: how many continues the clear took. The first clear also reports the
        /// failures before it.
        /// </summary>
        public void Success(int stageIndex, long score, int continueCount)
        {
            var scoreSet = GetScoreSet(stageIndex) ?? new ScoreSet();
            scoreSet.clearCount++;
            store.Set(stageIndex.ToString(), scoreSet);

            AnalyticsManager.Instance.SendEvent(DefaultEventKeys.EndStageKey, stageIndex.ToString(), true);
            if (scoreSet.clearCount == 1)
            {
                AnalyticsManager.Instance.SendEvent(DefaultEventKeys.FirstClearStageKey, stageIndex.ToString(), scoreSet.failCount);
            }
            AnalyticsManager.Instance.SendEvent(DefaultEventKeys.PostStageScoreKey, stageIndex.ToString(), score, continueCount);
        }
    }
}
