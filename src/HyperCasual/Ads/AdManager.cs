using System;
using System.Collections.Generic;
using UnityEngine;

using HyperCasual.Analytics;
using HyperCasual.Conditions;
using HyperCasual.Consent;
using HyperCasual.Store.Purchase;
using HyperCasual.User;

namespace HyperCasual.Ads
{
    public class AdManager : SettingsObject<AdManager>, IInitializable
    {
        public class AdReward
        {
            public string Label { get; private set; }
            public float Amount { get; private set; }

            public AdReward(string label, float amount)
            {
                Label = label;
                Amount = amount;
            }
        }

        public enum Error
        {
            NotAvailable,
            NotDecidedConsent,
            NotInternetReachable,
            NotInitedYet,
            FailedToLoad,
            NotLoadedYet,
            SkippedByUser,
            SkippedByProduct,
            SkippedByConditionToShow
        }

        #region Inner Classes

        [Serializable]
        class MoPubIds
        {
            public string BannerId;
            public string InterstitialId;
            public string RewardedVideoId;

            public string GetAnyId(AdManager manager)
            {
                if (manager.useBanner && !string.IsNullOrEmpty(BannerId))
                {
                    return BannerId;
                }

                if (manager.useInterstitial && !string.IsNullOrEmpty(InterstitialId))
                {
                    return InterstitialId;
                }

                if (manager.useRewardBasedVideo && !string.IsNullOrEmpty(RewardedVideoId))
                {
                    return RewardedVideoId;
                }

                Debug.LogError("You should remove AdManager's ScriptableObject if you don't show ads.");

                return null;
            }

            public void Trim()
            {
                BannerId = BannerId.Trim();
                InterstitialId = InterstitialId.Trim();
                RewardedVideoId = RewardedVideoId.Trim();
            }

            public bool IsValid(AdManager manager)
            {
                return ((manager.useBanner && string.IsNullOrEmpty(BannerId))
                    || (manager.useInterstitial && string.IsNullOrEmpty(InterstitialId))
                    || (manager.useRewardBasedVideo && string.IsNullOrEmpty(RewardedVideoId)))
                    == false;
            }
        }

        #endregion

        #region Constants

        private enum AdMode
        {
            Demo,
            SameAsRelease
        }

        #endregion

        #region Editor Settings

        [SerializeField] bool isAvailable = true;

        // Ads ids

        [SerializeField] MoPubIds adIdsForAndroid = new MoPubIds();

        [SerializeField] MoPubIds adIdsForIos = new MoPubIds();

        // Try to reload when failed to load regardless of ad type

        [SerializeField] UnityTimeSpan intervalToRerequest = UnityTimeSpan.CreateFromTotalSeconds(0.1f);

        [SerializeField] bool setsDefaultConditions = true;

        // Debug

        [Header("Debug")]

        [SerializeField] bool showsDebugLog;

        [SerializeField] AdMode modeInDevelopmentBuild = AdMode.Demo;

        // Banner

        [Header("Banner")]

        [SerializeField] bool useBanner = true;

        [SerializeField] string unityProductIdForStopLoadingBanner = string.Empty;

        [SerializeField] bool showsBannerOnOpen = true;

        [SerializeField] MoPubBase.AdPosition bannerPosition = MoPubBase.AdPosition.BottomCenter;

        // Interstital

        [Header("Interstitial")]

        [SerializeField] bool useInterstitial = true;

        [SerializeField] string unityProductIdForStopLoadingInterstitial = string.Empty;

        // Reward Based Video

        [Header("Reward Based Video")]

        [SerializeField] bool useRewardBasedVideo = true;

        [SerializeField] string unityProductIdForStopLoadingRewardBasedVideo = string.Empty;

        #endregion

        #region Non Editor Fields

        [NonSerialized] Dictionary<string, Condition> conditionsToShow = new Dictionary<string, Condition>();

        [NonSerialized] DateTime datetimeOnLastInterstitial = DateTime.MinValue;

        [NonSerialized] DateTime datetimeOnLastRewardSuccess = DateTime.MinValue;

        #endregion

        #region Non Editor Fields for Ads

        #region for Banner

        [NonSerialized] AdContainer banner;

        [NonSerialized] string bannerKey;

        [NonSerialized] Action onSuccessBanner;

        [NonSerialized] Action<Error> onFailureBanner;

        const string DefaultBannerAdKey = "default_banner";

        #endregion

        #region for Interstital

        [NonSerialized] AdContainer interstitial;

        [NonSerialized] string interstitialKey;

        [NonSerialized] Action onSuccessInterstitial;

        [NonSerialized] bool isInterstitialClicked = false;

        const string DefaultInterstitialAdKey = "default_interstitial";

        #endregion

        #region for Reward Based Vidoe

        [NonSerialized] AdContainer rewardBasedVideo;

        [NonSerialized] string rewardKey;

        [NonSerialized] Action<AdReward> onSuccessRewardBasedVideo;

        [NonSerialized] Action<Error> onFailureRewardBasedVideo;

        [NonSerialized] AdReward reward;

        [NonSerialized] bool isRewardBasedVideoClicked = false;

        const string DefaultRewardBasedVideoAdKey = "default_reward";

        #endregion

        [NonSerialized] int totalGamesOnLastInterstitial = 0;

        [NonSerialized] MoPubIds ids;

        readonly MoPubIds DemoAdIdsForAndroid
            = new MoPubIds()
            {
                BannerId = "b195f8dd8ded45fe847ad89ed1d016da",
                InterstitialId = "24534e1901884e398f1253216226017e",
                RewardedVideoId = "920b6145fb1546cf8b5cf2ac34638bb7"
            };

        readonly MoPubIds DemoAdIdsForIos
            = new MoPubIds()
            {
                BannerId = "0ac59b0996d947309c33f59d6676399f",
                InterstitialId = "4f117153f5c24fa6a3a92b818a5eb630",
                RewardedVideoId = "8f000bd5e00246de9c789eed39ff6096"
            };

        readonly MoPubIds UnexpectedAdIds
            = new MoPubIds()
            {
                BannerId = "unexpected",
                InterstitialId = "unexpected",
                RewardedVideoId = "unexpected"
            };

        #endregion

        #region Getters

        public bool IsAvailable
        {
            get
            {
                return isAvailable;
            }
        }
        public bool IsBannerShown
        {
            get
            {
                return banner != null && banner.IsShown;
            }
        }

        public bool IsInitedAds { get; private set; }

        bool IInitializable.IsInitialized
        {
            get
            {
                return IsInitialized;
            }
        }

        #endregion

        #region Initializer

        /// <summary>
        /// Method to initialize the class
        /// </summary>
        public void Init()
        {
            if (IsInitialized)
            {
                return;
            }
            IsInitialized = true;

            IsInitedAds = false;

            if (setsDefaultConditions)
            {
                SetDefaultConditions();
            }
        }

        #endregion

        #region Condition

        /// <summary>
        /// Returns whether an ad with that key should be shown or not
        /// </summary>
        /// <param name="key">Identification key of the advertisement to show</param>
        public bool ShouldShowAd(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return true;
            }

            if (!conditionsToShow.ContainsKey(key))
            {
                return true;
            }

            return conditionsToShow[key].IsSatisfied();
        }

        /// <summary>
        /// Set the conditions for showing an ad with that key
        /// <param name="key">Identification key of the ad to set the conditions for showing</param>
        /// <param name="condition">Conditions as to whether ads should be shown or not</param>
        /// </summary>
        public void SetConditionToShow(string key, Condition condition)
        {
            SetConditionToShow(key, condition, false);
        }

        private void SetConditionToShow(string key, Condition condition, bool isInternal)
        {
            if (condition == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            conditionsToShow[key] = condition;
        }

        public TimeSpan GetTimeSpanFromLastInterstitial()
        {
            return DateTime.Now - datetimeOnLastInterstitial;
        }

        public int GetTotalGamesOnLastInterstitial()
        {
            return totalGamesOnLastInterstitial;
        }

        public TimeSpan GetTimeSpanFromLastRewardSuccess()
        {
            return DateTime.Now - datetimeOnLastRewardSuccess;
        }

        void SetDefaultConditions()
        {
            // to Show Interstitial

            SetConditionToShow(
                AdManager.DefaultInterstitialAdKey,
                DefaultConditionFactory.CreateDefaultConditionToShowInterstitalAds(),
                true);
        }

        #endregion

        #region MoPub

        public void InitMoPub()
        {
            NativeAdConfig.Set();

            var ids = GetMoPubIds();

            var configuration = new MoPubBase.SdkConfiguration();
            configuration.AdUnitId = ids.GetAnyId(this);
            MoPubAndroid.InitializeSdk(configuration);
        }

        void ShowLog(string message)
        {
            if (!showsDebugLog)
            {
                return;
            }

            if (!Debug.isDebugBuild && !Application.isEditor)
            {
                return;
            }

            Debug.Log(message);
        }

        public void InitAdUnits()
        {
#if UNITY_ANDROID
            if (IsInitedAds)
            {
                return;
            }

            AddAdsListeners();

            SingletonMonoBehaviour<MainThreadActionContainer>.CreateInstance();

            MoPubAndroid.EnableLocationSupport(true);

            var ids = GetMoPubIds();

            // create containers

            if (useBanner)
            {
                banner = new BannerAdContainer(ids.BannerId);
                banner.Init();
            }
            if (useInterstitial)
            {
                interstitial = new InterstitialAdContainer(ids.InterstitialId);
                interstitial.Init();

                // load interstitial

                if (string.IsNullOrEmpty(unityProductIdForStopLoadingInterstitial)
                    || !PurchaseManager.Instance.HasProduct(unityProductIdForStopLoadingInterstitial))
                {
                    interstitial.Load();
                }
            }
            if (useRewardBasedVideo)
            {
                rewardBasedVideo = new RewardedVideoAdContainer(ids.RewardedVideoId);
                rewardBasedVideo.Init();

                // load Reward Based Video

                if (string.IsNullOrEmpty(unityProductIdForStopLoadingRewardBasedVideo)
                    || !PurchaseManager.Instance.HasProduct(unityProductIdForStopLoadingRewardBasedVideo))
                {
                    rewardBasedVideo.Load();
                }
            }
            IsInitedAds = true;

            // show banner

            if (useBanner)
            {
                if (showsBannerOnOpen)
                {
                    _ShowBanner(DefaultBannerAdKey, bannerPosition, null, null);
                }

                if (ApplicationStatusDetector.IsOrientationRotatable())
                {
                    SingletonMonoBehaviour<ApplicationStatusDetector>.Instance
                        .OnChangeOrientation.AddListener((name) =>
                        {
                            if (IsBannerShown)
                            {
                                _ShowBanner(DefaultBannerAdKey, bannerPosition, onSuccessBanner, onFailureBanner);
                            }
                        });
                }
            }
#endif
        }

        void AddAdsListeners()
        {
            // banner ads

            MoPubManager.OnAdLoadedEvent += OnBannerLoaded;
            MoPubManager.OnAdFailedEvent += OnBannerFailed;
            MoPubManager.OnAdClickedEvent += OnBannerClicked;
            MoPubManager.OnAdExpandedEvent += OnBannerExpanded;
            MoPubManager.OnAdCollapsedEvent += OnBannerCollapsed;

            // interstitial ads

            MoPubManager.OnInterstitialLoadedEvent += OnInterstitialLoaded;
            MoPubManager.OnInterstitialFailedEvent += OnInterstitialFailed;
            MoPubManager.OnInterstitialShownEvent += OnInterstitialShown;
            MoPubManager.OnInterstitialClickedEvent += OnInterstitialClicked;
            MoPubManager.OnInterstitialDismissedEvent += OnInterstitialDismissed;
            MoPubManager.OnInterstitialExpiredEvent += OnInterstitialExpired;

            // RewardedVideo

            MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoLoaded;
            MoPubManager.OnRewardedVideoFailedEvent += OnRewardedVideoFailed;
            MoPubManager.OnRewardedVideoShownEvent += OnRewardedVideoShown;
            MoPubManager.OnRewardedVideoClickedEvent += OnRewardedVideoClicked;
            MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlay;
            MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedReward;
            MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosed;
            MoPubManager.OnRewardedVideoLeavingApplicationEvent += OnRewardedVideoLeavingApplication;
            MoPubManager.OnRewardedVideoExpiredEvent += OnRewardedVideoExpired;
        }

        #endregion

        #region Banner

        /// <summary>
        /// To show the banner ad
        /// </summary>
        /// <param name="onSuccess">Method called on ad display success</param>
        /// <param name="onFailure">Method called on ad display failure</param>
        public void ShowBanner(Action onSuccess = null, Action<Error> onFailure = null)
        {
            _ShowBanner(DefaultBannerAdKey, bannerPosition, onSuccess, onFailure);
        }

        /// <summary>
        /// To show the banner ad
        /// </summary>
        /// <param name="position">Banner Ad Configuration Location</param>
        /// <param name="onSuccess">Method called on ad display success</param>
        /// <param name="onFailure">Method called on ad display failure</param>
        public void ShowBanner(MoPubBase.AdPosition position, Action onSuccess = null, Action<Error> onFailure = null)
        {
            _ShowBanner(DefaultBannerAdKey, position, onSuccess, onFailure);
        }

        void _ShowBanner(string key, MoPubBase.AdPosition position, Action onSuccess, Action<Error> onFailure)
        {
#if UNITY_ANDROID
            if (!isAvailable || !useBanner)
            {
                if (onFailure != null)
                {
                    onFailure(Error.NotAvailable);
                }
                return;
            }

            if (!ConsentManager.Instance.IsDecided)
            {
                if (onFailure != null)
                {
                    onFailure(Error.NotDecidedConsent);
                }
                ConsentManager.Instance.Init();
                return;
            }

            // check product

            if (!string.IsNullOrEmpty(unityProductIdForStopLoadingBanner)
                && PurchaseManager.Instance.HasProduct(unityProductIdForStopLoadingBanner))
            {
                if (onFailure != null)
                {
                    onFailure(Error.SkippedByProduct);
                }
                return;
            }

            if (!IsInitedAds)
            {
                if (onFailure != null)
                {
                    onFailure(Error.NotInitedYet);
                }
                return;
            }

            if (!ShouldShowAd(key))
            {
                if (onFailure != null)
                {
                    onFailure(Error.SkippedByConditionToShow);
                }
                return;
            }

            // show

            bannerKey = key;
            onSuccessBanner = onSuccess;
            onFailureBanner = onFailure;
            bannerPosition = position;
            (banner as BannerAdContainer).Load(bannerPosition);
#endif
        }

        /// <summary>
        /// Hide the banner ad
        /// </summary>
        public void HideBanner()
        {
            (banner as BannerAdContainer)?.Hide();
        }

        /// <summary>
        /// Destroy the banner ad
        /// </summary>
        public void DestroyBanner()
        {
            (banner as BannerAdContainer)?.Destroy();
        }

        void OnBannerLoaded(string adUnitId, float height)
        {
#if UNITY_ANDROID
            ShowLog("OnBannerLoaded: " + adUnitId + " height: " + height);
            banner.IsLoaded = true;
            banner.IsShown = true;

            SingletonMonoBehaviour<MainThreadActionContainer>.Instance.AddActionOnUpdate(()
                =>
                {
                    AnalyticsManager.Instance.SendEvent<string>(DefaultEventKeys.ShowBannerKey, bannerKey);

                    if (onSuccessBanner != null)
                    {
                        onSuccessBanner();
                    }
                    onSuccessBanner = null;
                    onFailureBanner = null;
                });
#endif
        }

        void OnBannerFailed(string adUnitId, string error)
        {
#if UNITY_ANDROID
            ShowLog("OnBannerFailed: " + adUnitId + " error: " + error);
            (banner as BannerAdContainer).Destroy();

            SingletonMonoBehaviour<MainThreadActionContainer>.Instance.AddActionOnUpdate(()
                =>
                {
                    if (onFailureBanner != null)
                    {
                        onFailureBanner(Error.FailedToLoad);
                    }
                    onSuccessBanner = null;
                    onFailureBanner = null;
                });
#endif
        }

        void OnBannerClicked(string adUnitId)
        {
#if UNITY_ANDROID
            ShowLog("OnBannerClicked: " + adUnitId);

            SingletonMonoBehaviour<MainThreadActionContainer>.Instance.AddActionOnUpdate(()
                =>
                {
                    AnalyticsManager.Instance.SendEvent<string>(DefaultEventKeys.ClickBannerKey, bannerKey);
                });
#endif
        }

        void OnBannerExpanded(string adUnitId)
        {
#if UNITY_ANDROID
            ShowLog("OnBannerExpanded: " + adUnitId);
#endif
        }

        void OnBannerCollapsed(string adUnitId)
        {
#if UNITY_ANDROID
            ShowLog("OnBannerCollapsed: " + adUnitId);
#endif
        }

        #endregion

        #region Interstitial

        /// <summary>
        /// Returns whether the interstitial ad has been loaded
        /// </summary>
        public bool IsInterstitialLoaded()
        {
            return interstitial != null && interstitial.IsLoaded;
        }

        /// <summary>
        /// To show the interstitial ad
        /// </summary>
        /// <param name="onSuccess">Method called on ad display success</param>
        /// <param name="onFailure">Method called on ad display failure</param>
        public void ShowInterstitial(Action onSuccess = null, Action<Error> onFailure = null)
        {
            _ShowInterstitial(DefaultInterstitialAdKey, onSuccess, onFailure);
        }

        void _ShowInterstitial(string key, Action onSuccess, Action<Error> onFailure)
        {
#if UNITY_ANDROID
            if (!isAvailable || !useInterstitial)
            {
                if (onFailure != null)
                {
                    onFailure(Error.NotAvailable);
                }
                return;
            }

            if (!ConsentManager.Instance.IsDecided)
            {
                if (onFailure != null)
                {
                    onFailure(Error.NotDecidedConsent);
                }
                ConsentManager.Instance.Init();
                return;
            }

            // check product

            if (!string.IsNullOrEmpty(unityProductIdForStopLoadingInterstitial)
                && PurchaseManager.Instance.HasProduct(unityProductIdForStopLoadingInterstitial))
            {
                if (onFailure != null)
                {
                    onFailure(Error.SkippedByProduct);
                }
                return;
            }

            if (!ShouldShowAd(key))
            {
                if (onFailure != null)
                {
                    onFailure(Error.SkippedByConditionToShow);
                }
                return;
            }

            if (!IsInitedAds)
            {
                if (onFailure != null)
                {
                    onFailure(Error.NotInitedYet);
                }
                return;
            }

            if (!IsInterstitialLoaded())
            {
                if (onFailure != null)
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        onFailure(Error.NotInternetReachable);
                    }
                    else
                    {
                        onFailure(Error.NotLoadedYet);
                    }
                }
                return;
            }

            interstitialKey = key;

            onSuccessInterstitial = onSuccess;
            interstitial.Show();
#endif
        }

        void OnInterstitialLoaded(string adUnitId)
        {
#if UNITY_ANDROID
            ShowLog("OnInterstitialLoaded: " + adUnitId);
            interstitial.IsLoaded = true;
#endif
        }

        void OnInterstitialFailed(string adUnitId, string error)
        {
#if UNITY_ANDROID
            ShowLog("OnInterstitialFailed: " + adUnitId + " error: " + error);
            interstitial.IsLoaded = false;

            SingletonMonoBehaviour<MainThreadActionContainer>.Instance.AddActionOnUpdate(()
                =>
                {
                    Debug.LogWarning(error);

                    SingletonMonoBehaviour<ApplicationStatusDetector>.Instance.DoAfterSeconds(intervalToRerequest.ToTotalSeconds(), ()
                        =>
                        {
                            interstitial.Load();
                        });
                });
#endif
        }

        void OnInterstitialShown(string adUnitId)
        {
#if UNITY_ANDROID
            ShowLog("OnInterstitialShown: " + adUnitId);
            interstitial.IsShown = true;

            isInterstitialClicked = false;

            SingletonMonoBehaviour<MainThreadActionContainer>.Instance.AddActionOnUpdate(()
                =>
                {
                    AnalyticsManager.Instance.SendEvent<string>(DefaultEventKeys.StartInterstitialAdKey, interstitialKey);
                });
#endif
        }

        // Some clicks will be recognized multiple times by an unknown bug

        void OnInterstitialClicked(string adUnitId)
        {
#if UNITY_ANDROID
            ShowLog("OnInterstitialClicked: " + adUnitId);

            SingletonMonoBehaviour<MainThreadActionContainer>.Instance.AddActionOnUpdate(()
                =>
                {
                    if (isInterstitialClicked)
                    {
                        return;
                    }

                    isInterstitialClicked = true;

                    AnalyticsManager.Instance.SendEvent<string>(DefaultEventKeys.ClickInterstitialAdKey, interstitialKey);
                });
#endif
        }

        void OnInterstitialDismissed(string adUnitId)
        {
#if UNITY_ANDROID
            ShowLog("OnInterstitialDismissed: " + adUnitId);
            interstitial.IsShown = false;
            interstitial.IsLoaded = false;

            SingletonMonoBehaviour<MainThreadActionContainer>.Instance.AddActionOnUpdate(()
                =>
                {
                    datetimeOnLastInterstitial = DateTime.Now;
                    totalGamesOnLastInterstitial = UserDataManager.Instance.GetTotalGames();

                    AnalyticsManager.Instance.SendEvent<string>(DefaultEventKeys.EndInterstitialAdKey, interstitialKey);

                    if (onSuccessInterstitial != null)
                    {
                        onSuccessInterstitial();
                    }
                    onSuccessInterstitial = null;

                    SingletonMonoBehaviour<ApplicationStatusDetector>.Instance.DoAfterSeconds(intervalToRerequest.ToTotalSeconds(), ()
                        =>
                        {
                            interstitial.Load();
                        });
                });
#endif
        }

        void OnInterstitialExpired(string adUnitId)
        {
#if UNITY_ANDROID
            ShowLog("OnInterstitialExpired: " + adUnitId);
            interstitial.IsLoaded = false;
#endif
        }

        #endregion

        #region Reward Based Video

        /// <summary>
        /// Returns whether the reward based video ad has been loaded
        /// </summary>
        public bool IsRewardBasedVideoLoaded()
        {
            return rewardBasedVideo != null && rewardBasedVideo.IsLoaded;
        }

        /// <summary>
        /// To show the reward based video ad
        /// </summary>
        /// <param name="onSuccess">Method called on ad display success</param>
        /// <param name="onFailure">Method called on ad display failure</param>
        public void ShowRewardBasedVideo(Action<AdReward> onSuccess = null, Action<Error> onFailure = null)
        {
            _ShowRewardBasedVideo(DefaultRewardBasedVideoAdKey, onSuccess, onFailure);
        }

        void _ShowRewardBasedVideo(string key, Action<AdReward> onSuccess, Action<Error> onFailure)
        {
#if UNITY_ANDROID
            if (!isAvailable || !useRewardBasedVideo)
            {
                if (onFailure != null)
                {
                    onFailure(Error.NotAvailable);
                }
                return;
            }

            if (!ConsentManager.Instance.IsDecided)
            {
                if (onFailure != null)
                {
                    onFailure(Error.NotDecidedConsent);
                }
                ConsentManager.Instance.Init();
                return;
            }

            // check product

            if (!string.IsNullOrEmpty(unityProductIdForStopLoadingRewardBasedVideo)
                && PurchaseManager.Instance.HasProduct(unityProductIdForStopLoadingRewardBasedVideo))
            {
                if (onFailure != null)
                {
                    onFailure(Error.SkippedByProduct);
                }
                return;
            }

            if (!ShouldShowAd(key))
            {
                if (onFailure != null)
                {
                    onFailure(Error.SkippedByConditionToShow);
                }
                return;
            }

            if (!IsInitedAds)
            {
                if (onFailure != null)
                {
                    onFailure(Error.NotInitedYet);
                }
                return;
            }

            if (!IsRewardBasedVideoLoaded())
            {
                if (onFailure != null)
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        onFailure(Error.NotInternetReachable);
                    }
                    else
                    {
                        onFailure(Error.NotLoadedYet);
                    }
                }
                return;
            }

            rewardKey = key;

            onSuccessRewardBasedVideo = onSuccess;
            onFailureRewardBasedVideo = onFailure;
            rewardBasedVideo.Show();
#endif
        }

        void OnRewardedVideoLoaded(string adUnitId)
        {
#if UNITY_ANDROID
            ShowLog("OnRewardedVideoLoaded: " + adUnitId);
            rewardBasedVideo.IsLoaded = true;
#endif
        }

        void OnRewardedVideoFailed(string adUnitId, string error)
        {
#if UNITY_ANDROID
            ShowLog("OnRewardedVideoFailed: " + adUnitId + " error: " + error);
            rewardBasedVideo.IsLoaded = false;

            SingletonMonoBehaviour<MainThreadActionContainer>.Instance.AddActionOnUpdate(()
                =>
                {
                    Debug.LogWarning(error);

                    SingletonMonoBehaviour<ApplicationStatusDetector>.Instance.DoAfterSeconds(intervalToRerequest.ToTotalSeconds(), ()
                        =>
                        {
                            rewardBasedVideo.Load();
                        });
                });
#endif
        }

        void OnRewardedVideoShown(string adUnitId)
        {
#if UNITY_ANDROID
            ShowLog("OnRewardedVideoShown: " + adUnitId);
            rewardBasedVideo.IsShown = true;

            isRewardBasedVideoClicked = false;

            SingletonMonoBehaviour<MainThreadActionContainer>.Instance.AddActionOnUpdate(()
                =>
                {
                    AnalyticsManager.Instance.SendEvent<string>(DefaultEventKeys.StartRewardAdKey, rewardKey);
                });
#endif
        }

        // Some clicks will be recognized multiple times by an unknown bug

        void OnRewardedVideoClicked(string adUnitId)
        {
#if UNITY_ANDROID
            ShowLog("OnRewardedVideoClicked: " + adUnitId);

            SingletonMonoBehaviour<MainThreadActionContainer>.Instance.AddActionOnUpdate(()
                =>
                {
                    if (isRewardBasedVideoClicked)
                    {
                        return;
                    }

                    isRewardBasedVideoClicked = true;

                    AnalyticsManager.Instance.SendEvent<string>(DefaultEventKeys.ClickRewardAdKey, rewardKey);
                });
#endif
        }

        void OnRewardedVideoFailedToPlay(string adUnitId, string error)
        {
#if UNITY_ANDROID
            ShowLog("OnRewardedVideoFailedToPlay: " + adUnitId + " error: " + error);
#endif
        }

        void OnRewardedVideoReceivedReward(string adUnitId, string label, float amount)
        {
#if UNITY_ANDROID
            ShowLog("OnRewardedVideoReceivedReward: " + adUnitId + " currency:" + label + " amount:" + amount);

            reward = new AdReward(label, amount);
#endif
        }

        void OnRewardedVideoClosed(string adUnitId)
        {
#if UNITY_ANDROID
            ShowLog("OnRewardedVideoClosed: " + adUnitId);

            rewardBasedVideo.IsShown = false;
            rewardBasedVideo.IsLoaded = false;

            SingletonMonoBehaviour<MainThreadActionContainer>.Instance.AddActionOnUpdate(()
                =>
                {
                    bool isRewarded = false;

                    if (reward != null)
                    {
                        isRewarded = true;

                        if (onSuccessRewardBasedVideo != null)
                        {
                            datetimeOnLastRewardSuccess = DateTime.Now;
                            onSuccessRewardBasedVideo(reward);
                        }
                        reward = null;
                    }
                    else if (onFailureRewardBasedVideo != null)
                    {
                        onFailureRewardBasedVideo(Error.SkippedByUser);
                    }

                    AnalyticsManager.Instance
                        .SendEvent<string, bool>(DefaultEventKeys.EndRewardAdKey, rewardKey, isRewarded);

                    onSuccessRewardBasedVideo = null;
                    onFailureRewardBasedVideo = null;

                    SingletonMonoBehaviour<ApplicationStatusDetector>.Instance.DoAfterSeconds(intervalToRerequest.ToTotalSeconds(), ()
                        =>
                        {
                            rewardBasedVideo.Load();
                        });
                });
#endif
        }

        void OnRewardedVideoLeavingApplication(string adUnitId)
        {
#if UNITY_ANDROID
            ShowLog("OnRewardedVideoLeavingApplication: " + adUnitId);
#endif
        }

        void OnRewardedVideoExpired(string adUnitId)
        {
#if UNITY_ANDROID
            ShowLog("OnRewardedVideoExpired: " + adUnitId);
            rewardBasedVideo.IsShown = false;
            rewardBasedVideo.IsLoaded = false;
#endif
        }

        #endregion

        #region Options

        public void ShowBannerWithKey(string key, Action onSuccess, Action<Error> onFailure)
        {
            _ShowBanner(key, bannerPosition, onSuccess, onFailure);
        }

        public void ShowBannerWithKey(string key, MoPubBase.AdPosition position, Action onSuccess, Action<Error> onFailure)
        {
            _ShowBanner(key, position, onSuccess, onFailure);
        }

        public void ShowInterstitialWithKey(string key, Action onSuccess, Action<Error> onFailure)
        {
            _ShowInterstitial(key, onSuccess, onFailure);
        }

        public void ShowRewardBasedVideoWithKey(string key, Action<AdReward> onSuccess, Action<Error> onFailure)
        {
            _ShowRewardBasedVideo(key, onSuccess, onFailure);
        }

        #endregion

        #region MoPubIds

        MoPubIds GetMoPubIds()
        {
            if (ids == null)
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                        {
                            if (Debug.isDebugBuild)
                            {
                                if (modeInDevelopmentBuild == AdMode.Demo)
                                {
                                    ids = DemoAdIdsForAndroid;
                                }
                                else
                                {
                                    if (adIdsForAndroid.IsValid(this))
                                    {
                                        ids = adIdsForAndroid;
                                    }
                                    else
                                    {
                                        Debug.LogWarning("You must set valid AdIdsForAndroid to show Test Ads.");
                                        ids = DemoAdIdsForAndroid;
                                    }
                                }
                            }
                            else
                            {
                                ids = adIdsForAndroid;
                            }
                        }
                        break;

                    case RuntimePlatform.IPhonePlayer:
                        {
                            if (Debug.isDebugBuild)
                            {
                                if (modeInDevelopmentBuild == AdMode.Demo)
                                {
                                    ids = DemoAdIdsForIos;
                                }
                                else
                                {
                                    if (adIdsForIos.IsValid(this))
                                    {
                                        ids = adIdsForIos;
                                    }
                                    else
                                    {
                                        Debug.LogWarning("You must set valid AdIdsForIos to show Test Ads.");
                                        ids = DemoAdIdsForIos;
                                    }
                                }
                            }
                            else
                            {
                                ids = adIdsForIos;
                            }
                        }
                        break;

                    default:
                        ids = UnexpectedAdIds;
                        break;
                }
            }

            return ids;
        }

        public bool HasEnabledAdIDs(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    {
                        return adIdsForAndroid.IsValid(this);
                    }
                case RuntimePlatform.IPhonePlayer:
                    {
                        return adIdsForIos.IsValid(this);
                    }
            }
            return false;
        }

        #endregion

        #region Inner Classes for Ads

        abstract class AdContainer
        {
            public bool IsShown = false;
            public bool IsLoaded = false;

            public AdContainer(string id)
            {
                Id = id;
            }

            public string Id { get; private set; }

            public abstract void Init();
            public abstract void Load();
            public abstract void Show();
        }

        class BannerAdContainer : AdContainer
        {
            public BannerAdContainer(string id) : base(id)
            {
            }

            public MoPubBase.AdPosition Position { get; private set; }

            public override void Init()
            {
                MoPubAndroid.LoadBannerPluginsForAdUnits(new[] { Id });

            }

            public void Load(MoPubBase.AdPosition position)
            {
                Position = position;
                Load();
            }

            public override void Load()
            {
                MoPubAndroid.CreateBanner(Id, Position);
                IsLoaded = false;
            }

            public override void Show()
            {
                MoPubAndroid.ShowBanner(Id, true);

                if (IsLoaded)
                {
                    IsShown = true;
                }
            }

            public void Hide()
            {
                MoPubAndroid.ShowBanner(Id, false);
                IsShown = false;
            }

            public void Destroy()
            {
                if (IsLoaded)
                {
                    MoPubAndroid.DestroyBanner(Id);
                    IsLoaded = false;
                    IsShown = false;
                }
            }
        }

        class InterstitialAdContainer : AdContainer
        {
            public InterstitialAdContainer(string id) : base(id)
            {
            }

            public override void Init()
            {
                MoPubAndroid.LoadInterstitialPluginsForAdUnits(new[] { Id });
            }

            public override void Load()
            {
                MoPubAndroid.RequestInterstitialAd(Id);
            }

            public override void Show()
            {
                MoPubAndroid.ShowInterstitialAd(Id);
            }
        }

        class RewardedVideoAdContainer : AdContainer
        {
            public RewardedVideoAdContainer(string id) : base(id)
            {
            }

            public override void Init()
            {
                MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(new[] { Id });
            }

            public override void Load()
            {
                MoPubAndroid.RequestRewardedVideo(Id);
            }

            public override void Show()
            {
                MoPubAndroid.ShowRewardedVideo(Id);
            }
        }

        #endregion
    }
}
