using System;
using HyperCasual.StageSystem;
using HyperCasual.Storages;

namespace HyperCasual.User
{
    /// <summary>
    /// The player's login days and games, kept in the "UserDataManager" store.
    /// </summary>
    public class UserDataManager : SettingsObject<UserDataManager>
    {
        private static KeyValueStore Storage { get { return KeyValueStore.Get("UserDataManager"); } }

        /// <summary>
        /// Records today. A login the day after the last one adds a consecutive day; a later one
        /// starts again from 1. The count is reported to the achievements as "LoginDays".
        /// </summary>
        public void Login()
        {
            var today = (int)(DateTime.Today.Ticks / TimeSpan.TicksPerDay);
            var lastDay = Storage.GetInt("lastLoginDay", 0);
            var days = Storage.GetInt("loginDays", 0);
            if (today != lastDay)
            {
                days = today == lastDay + 1 ? days + 1 : 1;
                Storage.Set("lastLoginDay", today);
                Storage.Set("loginDays", days);
            }
            AchievementManager.Instance.Report("LoginDays", days);
        }

        /// <summary>
        /// Games started, over every stage played so far.
        /// </summary>
        public int GetTotalGames()
        {
            var total = 0;
            for (var stage = 0; StageScoreManager.Default.GetScoreSet(stage) != null; stage++)
            {
                total += StageScoreManager.Default.GetScoreSet(stage).playCount;
            }
            return total;
        }
    }
}
