// Stand-in for the MoPub Unity SDK's MoPubAndroid: prints each call; answers come through MoPubManager next frame.
using UnityEngine;

public static class MoPubAndroid
{
    /// <summary>
    /// This is fixed at false in this stub; the MoPub SDK gives null until it has found out whether
    /// GDPR applies.
    /// </summary>
    public static bool? IsGdprApplicable => false;

    public static MoPubBase.Consent.Status CurrentConsentStatus { get; internal set; }

    // GDPR does not apply here, so personal info may be collected.
    public static bool CanCollectPersonalInfo => true;

    public static void InitializeSdk(MoPubBase.SdkConfiguration configuration)
    {
        Log("InitializeSdk(" + configuration.AdUnitId + ")");
        MoPubManager.EmitSdkInitialized(configuration.AdUnitId);
    }

    public static void EnableLocationSupport(bool enabled)
    {
        Log("EnableLocationSupport(" + enabled + ")");
    }

    public static void LoadConsentDialog()
    {
        Log("LoadConsentDialog()");
        // Loading always succeeds in this stub, so OnConsentDialogFailedEvent is never raised.
        MoPubManager.EmitConsentDialogLoaded();
    }

    public static void ShowConsentDialog()
    {
        Log("ShowConsentDialog()");
        MoPubManager.EmitConsentDialogShownAndGranted();
    }

    public static void LoadBannerPluginsForAdUnits(string[] adUnitIds)
    {
        Log("LoadBannerPluginsForAdUnits(" + string.Join(", ", adUnitIds) + ")");
    }

    public static void CreateBanner(string adUnitId, MoPubBase.AdPosition position)
    {
        Log("CreateBanner(" + adUnitId + ", " + position + ")");
        MoPubManager.EmitBannerLoaded(adUnitId);
    }

    public static void ShowBanner(string adUnitId, bool show)
    {
        Log("ShowBanner(" + adUnitId + ", " + show + ")");
    }

    public static void DestroyBanner(string adUnitId)
    {
        Log("DestroyBanner(" + adUnitId + ")");
    }

    public static void LoadInterstitialPluginsForAdUnits(string[] adUnitIds)
    {
        Log("LoadInterstitialPluginsForAdUnits(" + string.Join(", ", adUnitIds) + ")");
    }

    public static void RequestInterstitialAd(string adUnitId)
    {
        Log("RequestInterstitialAd(" + adUnitId + ")");
        MoPubManager.EmitInterstitialLoaded(adUnitId);
    }

    public static void ShowInterstitialAd(string adUnitId)
    {
        Log("ShowInterstitialAd(" + adUnitId + ")");
        MoPubManager.EmitInterstitialShownAndDismissed(adUnitId);
    }

    public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds)
    {
        Log("LoadRewardedVideoPluginsForAdUnits(" + string.Join(", ", adUnitIds) + ")");
    }

    public static void RequestRewardedVideo(string adUnitId)
    {
        Log("RequestRewardedVideo(" + adUnitId + ")");
        MoPubManager.EmitRewardedVideoLoaded(adUnitId);
    }

    public static void ShowRewardedVideo(string adUnitId)
    {
        Log("ShowRewardedVideo(" + adUnitId + ")");
        MoPubManager.EmitRewardedVideoWatched(adUnitId);
    }

    static void Log(string call)
    {
        Debug.Log("MoPub: " + call);
    }
}
