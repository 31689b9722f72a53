/*
 * Gathers privacy consent at startup and then starts analytics and ads with the result. Init picks
 * one of three paths from a saved or looked-up region answer: the full consent dialog, a bare
 * loading overlay, or no UI at all. The dialog path calls ActivateManagers only once Accept is
 * pressed, and the other paths call it directly. ActivateManagers activates AnalyticsManager and,
 * when an AdManager exists, sets AdMob consent and starts the MoPub SDK. MoPub callbacks then save
 * MoPub's consent state, show MoPub's own dialog while the status is Unknown, and retry failed
 * loads until timeoutSpan runs out; every path that completes the flow calls HideAll. All answers
 * live in one ConsentData record, loaded lazily and written back encrypted to PlayerPrefs after
 * each change.
 */
using UnityEngine;
using System;
using HyperCasual.Ads;
using HyperCasual.Analytics;

namespace HyperCasual.Consent
{
    public class ConsentManager : SettingsObject<ConsentManager>, IInitializable
    {
        //--------------------------------
        //定数
        //--------------------------------
        public const string PrivacyPolicyURL = "https://www.studio.example/#!/privacy.html";
        /// <summary>
        /// PlayerPrefs key under which the whole ConsentData record is stored encrypted;
        /// ResetConsentData deletes it.
        /// </summary>
        private const string ConsentKey = "consent";

        //--------------------------------
        //設定値
        //--------------------------------
        [SerializeField]
        private UnityTimeSpan timeoutSpan = UnityTimeSpan.CreateFromTotalSeconds(10f);

        /// <summary>
        /// Instantiated by CreateDialog, and the prefab needs a ConsentDialog component on its root
        /// for GetComponent to find.
        /// </summary>
        [SerializeField]
        private GameObject consentDialogPrefab;

        [Header("Debug")]
        [SerializeField]
        private bool showsDebugLog;
        /// <summary>
        /// Read only in debug builds, and only while no region answer is saved; once
        /// IsSensitiveRegionForJalratec stores an answer, changing this flag has no effect until
        /// the data is reset.
        /// </summary>
        [SerializeField]
        private bool isSensitiveRegionForDebug;

        /// <summary>
        /// Persisted answers. In a new instance the Ternary fields start at Undefined (0), which
        /// the code treats as a question not yet answered.
        /// </summary>
        [Serializable]
        private class ConsentData
        {
            public Ternary IsSensitiveRegionForJalratec;
            public Ternary ConsentToJalratec;
    
            /// <summary>
            /// Copied from MoPubAndroid.IsGdprApplicable by SaveConsentToMoPub: True or False when
            /// MoPub knows, Undefined while it reports null.
            /// </summary>
            public Ternary IsSensitiveRegionForMoPub;
            /// <summary>
            /// MoPub's consent status as last read by SaveConsentToMoPub; Unknown counts as
            /// unanswered in IsDecided.
            /// </summary>
            public MoPubBase.Consent.Status ConsentToMoPub;

            /// <summary>
            /// True only when every question that applies has an answer. The region check always
            /// applies, the Jalratec consent only inside a sensitive region, and the MoPub answers
            /// only while an AdManager exists.
            /// </summary>
            public bool IsDecided
            {
                get
                {
                    if (IsSensitiveRegionForJalratec == Ternary.Undefined)
                    {
                        return false;
                    }
                    if (IsSensitiveRegionForJalratec == Ternary.True)
                    {
                        if (ConsentToJalratec == Ternary.Undefined)
                        {
                            return false;
                        }
                    }

                    if (AdManager.Exists())
                    {
                        if (IsSensitiveRegionForMoPub == Ternary.Undefined)
                        {
                            return false;
                        }
                        if (IsSensitiveRegionForMoPub == Ternary.True)
                        {
                            if (ConsentToMoPub == MoPubBase.Consent.Status.Unknown)
                            {
                                return false;
                            }
                        }
                    }
                    return true;
                }
            }
        }

        //--------------------------------
        //実行時に使用する値
        //--------------------------------
        [NonSerialized]
        private DateTime waited;
        /// <summary>
        /// Cache behind the consent property; null means not loaded yet, and ResetConsentData sets
        /// it back to null to force a reload.
        /// </summary>
        [NonSerialized]
        private ConsentData _consent;
        /// <summary>
        /// Loads the saved record on first access and falls back to a new record when nothing is
        /// stored, so callers never get null. Callers change fields on this object and then save it
        /// themselves.
        /// </summary>
        private ConsentData consent
        {
            get
            {
                if (_consent == null)
                {
                    _consent = IOUtility.PlayerPrefs.LoadEncryptedObject<ConsentData>(ConsentKey);
                    if (_consent == null)
                    {
                        _consent = new ConsentData();
                    }
                }
                return _consent;
            }
        }

        //--------------------------------
        //状態
        //--------------------------------
        public bool IsDecided
        {
            get
            {
                return consent.IsDecided;
            }
        }
        /// <summary>
        /// Component on a DontDestroyOnLoad object created by ActivateAdManager; HideAll destroys
        /// that object and clears this field.
        /// </summary>
        [NonSerialized]
        private AdMobConsent admob;
        /// <summary>
        /// Set by CreateDialog and reused by later calls to it; HideAll starts the fade-out and
        /// then drops the reference.
        /// </summary>
        [NonSerialized]
        private ConsentDialog dialog;
        /// <summary>
        /// True from the start of Init until HideAll, so a second Init call while MoPub callbacks
        /// are still pending returns without starting another flow.
        /// </summary>
        [NonSerialized]
        private bool isInitializing;

        //================================
        //          JSON用データ
        //================================
        public enum Ternary
        {
            /// <summary>
            /// Undefined is 0 so that a field left at its default value reads as not yet answered.
            /// </summary>
            False = -1,
            Undefined = 0,
            True = 1,
        }
        //================================
        //      IsSensitiveRegion()
        //================================
        private bool IsSensitiveRegionForJalratec()
        {
            // A saved answer wins, so the region lookup or the debug flag is evaluated at most
            // once per saved record.
            if (consent.IsSensitiveRegionForJalratec != Ternary.Undefined)
            {
                return consent.IsSensitiveRegionForJalratec == Ternary.True;
            }

            // Release builds check the device region against the SensitiveResion list, and debug
            // builds use the inspector flag instead; either result is saved right away.
            if (Debug.isDebugBuild == false)
            {
                var isInSensitiveRegion = SensitiveResion.IsInSensitiveRegion();
                consent.IsSensitiveRegionForJalratec = isInSensitiveRegion ? Ternary.True : Ternary.False;
                IOUtility.PlayerPrefs.SaveEncryptedObject(ConsentKey, consent);  

                return isInSensitiveRegion;
            }
            else
            {
                consent.IsSensitiveRegionForJalratec = isSensitiveRegionForDebug ? Ternary.True : Ternary.False;
                IOUtility.PlayerPrefs.SaveEncryptedObject(ConsentKey, consent);  
                return isSensitiveRegionForDebug;
            }
            
        }
        //================================
        //        Init()
        //================================
        public void Init()
        {
            // Returns outside play mode, so edit-mode calls show nothing and activate nothing.
            if (!Application.isPlaying)
            {
                return;
            }
            // HideAll sets IsInitialized and this method sets isInitializing, so at most one flow
            // runs at a time and a finished flow is not repeated unless Reset clears
            // IsInitialized.
            if (IsInitialized || isInitializing)
            {
                return;
            }
            isInitializing = true;
            // Inside a sensitive region: with no Jalratec answer the full dialog is shown; with
            // that answer given but the MoPub part still open only the overlay and indicator are
            // shown while ads start; with everything answered no UI is shown.
            if (IsSensitiveRegionForJalratec())
            {
                if (consent.ConsentToJalratec == Ternary.Undefined)
                {
                    //Geisha用のアンケートレイヤーを表示
                    CreateDialog();
                    ShowDialogForConsentToJalratec();
                }
                else if (AdManager.Exists() && ((consent.IsSensitiveRegionForMoPub == Ternary.Undefined)
                            || (consent.IsSensitiveRegionForMoPub == Ternary.True && consent.ConsentToMoPub == MoPubBase.Consent.Status.Unknown)))
                {
                    //広告準備用にダミーレイヤーを表示
                    CreateDialog();
                    // The background and indicator stay up while the panel is hidden at once (0
                    // s), covering the screen until HideAll removes them.
                    dialog.ShowBackgrond();
                    dialog.HideDialog(0f);
                    dialog.ShowIndicator();

                    ActivateManagers();
                }
                else
                {
                    //既にアンケートが回答済み
                    ActivateManagers();
                }
            }
            else
            {
                //EEAの国以外
                ActivateManagers();
            }
        }
        /// <summary>
        /// Instantiates the prefab only on the first call; later calls keep the existing dialog.
        /// </summary>
        private void CreateDialog()
        {
            if (dialog == null)
            {
                var go = Instantiate<GameObject>(consentDialogPrefab);
                dialog = go.GetComponent<ConsentDialog>();
            }
        }
        /// <summary>
        /// Accept saves True, hides the panel over 0.1 s while keeping the indicator, and continues
        /// into ActivateManagers. The flow waits until Accept is pressed.
        /// </summary>
        private void ShowDialogForConsentToJalratec()
        {
            dialog.PlivacyPolicyButton.onClick.AddListener(() =>
            {
                OpenPrivacyPolicy();
            });
            dialog.AcceptButton.onClick.AddListener(() =>
            {
                SetConsentToJalratec(Ternary.True);
                dialog.HideDialog(0.1f);
                dialog.ShowIndicator();
                
                ActivateManagers();
            });
            dialog.ShowBackgrond();
            dialog.ShowDialog();
        }
            
        private void OpenPrivacyPolicy()
        {
            Application.OpenURL(PrivacyPolicyURL);
        }

        /// <summary>
        /// Saves before checking, so an Undefined state is still written. That case then logs an
        /// error and ends the flow through HideAll without activating the managers.
        /// </summary>
        private void SetConsentToJalratec(Ternary state)
        {
            consent.ConsentToJalratec = state;
            IOUtility.PlayerPrefs.SaveEncryptedObject(ConsentKey, consent);

            if (state == Ternary.Undefined)
            {
                Debug.LogError("Consent.ConsentToJalratec must not be Ternary.Undefined.");
                HideAll();
                return;
            }
        }

        //================================
        //      ActivateManagers()
        //================================
        private void ActivateManagers()
        {
            // Outside a sensitive region consent counts as given, and inside one only an explicit
            // True counts. The region answer was saved during Init, so this call reads it back and
            // does no new lookup.
            var isConsentedToJalratec = (IsSensitiveRegionForJalratec() == false) || (consent.ConsentToJalratec == Ternary.True);
            ActivateAnalyticsManager(isConsentedToJalratec);
            ActivateAdManager(isConsentedToJalratec);
        }

        private void ActivateAnalyticsManager(bool isConsentedToJalratec)
        {
            AnalyticsManager.Instance.Activate(isConsentedToJalratec);
        }
        private void ActivateAdManager(bool isConsentedToJalratec)
        {
            // Without an AdManager there is nothing to wait for, so the flow ends here.
            if (AdManager.Exists() == false)
            {
                HideAll();
                return;
            }

            // AdMobConsentを作る
            if (admob == null)
            {
                // Created once and kept across scene loads until HideAll destroys it.
                var go = new GameObject("Consent");
                DontDestroyOnLoad(go);

                admob = go.AddComponent<AdMobConsent>();
            }

            admob.SetAdConsent(isConsentedToJalratec);

            // MoPubを初期化
            MoPubManager.OnSdkInitializedEvent += OnSdkInitialized;
            // The five handlers are attached before InitMoPub is called, and HideAll removes the
            // same five.
            MoPubManager.OnConsentDialogLoadedEvent += OnConsentDialogLoaded;
            MoPubManager.OnConsentDialogFailedEvent += OnConsentDialogFailed;
            MoPubManager.OnConsentDialogShownEvent += OnConsentDialogShown;
            MoPubManager.OnConsentStatusChangedEvent += OnConsentStatusChanged;
            AdManager.Instance.InitMoPub();

            // Start time for the timeout check in OnConsentDialogFailed.
            waited = DateTime.Now;
        }

        /// <summary>
        /// Saves MoPub's view first. With status Unknown it asks MoPub to load its own consent
        /// dialog; with an answer already known it creates the ad units and ends the flow.
        /// </summary>
        private void OnSdkInitialized(string adUnitId)
        {
            var isApplicable = MoPubAndroid.IsGdprApplicable == null ? "null" : MoPubAndroid.IsGdprApplicable.Value.ToString();
            ShowLog("OnSdkInitialized: " + adUnitId + ", IsGdprApplicable: " + isApplicable+ ", ConsentStatus:" + MoPubAndroid.CurrentConsentStatus + ", CanCollectPersonalInfo: " + MoPubAndroid.CanCollectPersonalInfo);

            SaveConsentToMoPub();

            if (MoPubAndroid.CurrentConsentStatus == MoPubBase.Consent.Status.Unknown)
            {
                MoPubAndroid.LoadConsentDialog();
            }
            else
            {
                // 既にアンケートが回答済み
                AdManager.Instance.InitAdUnits();
                HideAll();
            }
        }
        private void OnConsentDialogLoaded()
        {
            ShowLog("OnConsentDialogLoaded");
            // A loaded dialog is shown at once, and the user's answer comes back through
            // OnConsentStatusChanged.
            MoPubAndroid.ShowConsentDialog();
        }
        private void OnConsentDialogFailed(string error)
        {
            ShowLog("OnConsentDialogFailed: error: " + error);

            // When MoPub reports that GDPR is known not to apply, no dialog is needed, so ads
            // start and the flow ends.
            if (MoPubAndroid.IsGdprApplicable != null && MoPubAndroid.IsGdprApplicable.Value == false)
            {
                AdManager.Instance.InitAdUnits();
                HideAll();
            }
            else
            {
                // 10秒で諦める
                var elapsedTime = (DateTime.Now - waited);
                // With timeoutSpan at its initial 10 s, a failure 3 s after waited schedules
                // another load 0.1 s later, while a failure at 10 s or later ends the flow through
                // HideAll without calling InitAdUnits.
                if (elapsedTime >= timeoutSpan.ToTimeSpan())
                {
                    HideAll();
                }
                else
                {
                    // 通常は0.1秒待ってから再チャレンジ
                    MainThreadActionContainer.Instance.DoAfterSeconds(0.1f, () => MoPubAndroid.LoadConsentDialog());
                }
            }
        }
        private void OnConsentDialogShown()
        {
            ShowLog("OnConsentDialogShown");
        }
        /// <summary>
        /// Fires for any status change, but only a move away from Unknown counts as an answer; that
        /// answer is saved before the ad units are created and the flow ends.
        /// </summary>
        private void OnConsentStatusChanged(MoPubBase.Consent.Status oldStatus, MoPubBase.Consent.Status newStatus, bool canCollectPii)
        {
            ShowLog("OnConsentStatusChanged: oldStatus:" + oldStatus + ", newStatus: " + newStatus + ", canCollectPii: " + canCollectPii);

            if (MoPubAndroid.CurrentConsentStatus != MoPubBase.Consent.Status.Unknown)
            {
                // Unknown状態以外はアンケート回答済み
                SaveConsentToMoPub();
                AdManager.Instance.InitAdUnits();
                HideAll();
            }
        }

        /// <summary>
        /// Copies both MoPub values into the record and saves it. A null IsGdprApplicable stores
        /// Undefined, so the MoPub part counts as unanswered on the next launch while an AdManager
        /// exists.
        /// </summary>
        private void SaveConsentToMoPub()
        {
            consent.ConsentToMoPub = MoPubAndroid.CurrentConsentStatus;

            if (MoPubAndroid.IsGdprApplicable != null)
            {
                consent.IsSensitiveRegionForMoPub = MoPubAndroid.IsGdprApplicable.Value ? Ternary.True : Ternary.False;
            }
            else
            {
                consent.IsSensitiveRegionForMoPub = Ternary.Undefined;
            }

            IOUtility.PlayerPrefs.SaveEncryptedObject(ConsentKey, consent);  
        }

        /// <summary>
        /// Single exit point of initialization. It removes the overlay, the AdMobConsent object and
        /// the MoPub handlers, then marks the manager initialized so later Init calls return early.
        /// </summary>
        private void HideAll()
        {
            if (dialog)
            {
                dialog.HideIndicator();
                dialog.HideBackground(0.1f);
                dialog = null;
            }
            if (admob)
            {
                Destroy(admob.gameObject);
                admob = null;
            }
            MoPubManager.OnSdkInitializedEvent -= OnSdkInitialized;
            MoPubManager.OnConsentDialogLoadedEvent -= OnConsentDialogLoaded;
            MoPubManager.OnConsentDialogFailedEvent -= OnConsentDialogFailed;
            MoPubManager.OnConsentDialogShownEvent -= OnConsentDialogShown;
            MoPubManager.OnConsentStatusChangedEvent -= OnConsentStatusChanged;
            isInitializing = false;
            IsInitialized = true;
        }

        /// <summary>
        /// Logs only when the inspector flag is on and the build is either a debug build or the
        /// editor.
        /// </summary>
        private void ShowLog(string message)
        {
            if (showsDebugLog == false) return;
            if (Debug.isDebugBuild == false && Application.isEditor == false) return;
            Debug.Log(message);
        }

        /// <summary>
        /// After this, the next read of consent finds no saved data and starts a new record.
        /// </summary>
        private void ResetConsentData()
        {
            IOUtility.PlayerPrefs.DeleteEncryptedKey(ConsentKey);
            _consent = null;
        }

        /// <summary>
        /// Maps IInitializable's read-only property to the same IsInitialized that HideAll sets.
        /// </summary>
        bool IInitializable.IsInitialized
        {
            get
            {
                return IsInitialized;
            }
        }

        //--------------------------------
        //Debug用メソッド
        //--------------------------------
        public void Reset()
        {
            // Clears the saved answers and the initialized mark, then runs Init so the whole
            // consent flow repeats. isInitializing is not cleared, so if a flow is still running
            // this Init returns at once.
            ResetConsentData();
            IsInitialized = false;
            Init();
        }
    }
}
