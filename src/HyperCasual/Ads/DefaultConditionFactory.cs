using System;
using HyperCasual.Conditions;
using HyperCasual.User;

namespace HyperCasual.Ads
{
    public static class DefaultConditionFactory
    {
        /// <summary>
        /// An interstitial may show once 30 seconds and one game have passed since the last one.
        /// </summary>
        private class SinceLastInterstitialCondition : Condition
        {
            public override bool IsSatisfied()
            {
                var adManager = AdManager.Instance;
                return adManager.GetTimeSpanFromLastInterstitial() >= TimeSpan.FromSeconds(30)
                    && UserDataManager.Instance.GetTotalGames() - adManager.GetTotalGamesOnLastInterstitial() >= 1;
            }
        }

        public static Condition CreateDefaultConditionToShowInterstitalAds()
        {
            return new SinceLastInterstitialCondition();
        }
    }
}
