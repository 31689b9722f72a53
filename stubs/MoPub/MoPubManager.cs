// Stand-in for the MoPub Unity SDK's MoPubManager: the SDK's callback events, raised on the next frame.
using System;
using UnityEngine;

public static class MoPubManager
{
    public static event Action<string> OnSdkInitializedEvent;
    public static event Action OnConsentDialogLoadedEvent;
    public static event Action<string> OnConsentDialogFailedEvent;
    public static event Action OnConsentDialogShownEvent;
    public static event Action<MoPubBase.Consent.Status, MoPubBase.Consent.Status, bool> OnConsentStatusChangedEvent;

    public static event Action<string, float> OnAdLoadedEvent;
    public static event Action<string, string> OnAdFailedEvent;
    public static event Action<string> OnAdClickedEvent;
    public static event Action<string> OnAdExpandedEvent;
    public static event Action<string> OnAdCollapsedEvent;

    public static event Action<string> OnInterstitialLoadedEvent;
    public static event Action<string, string> OnInterstitialFailedEvent;
    public static event Action<string> OnInterstitialShownEvent;
    public static event Action<string> OnInterstitialClickedEvent;
    public static event Action<string> OnInterstitialDismissedEvent;
    public static event Action<string> OnInterstitialExpiredEvent;

    public static event Action<string> OnRewardedVideoLoadedEvent;
    public static event Action<string, string> OnRewardedVideoFailedEvent;
    public static event Action<string> OnRewardedVideoShownEvent;
    public static event Action<string> OnRewardedVideoClickedEvent;
    public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static event Action<string> OnRewardedVideoClosedEvent;
    public static event Action<string> OnRewardedVideoLeavingApplicationEvent;
    public static event Action<string> OnRewardedVideoExpiredEvent;

    // What the native side would report; each answer comes on the next frame.
    internal static void EmitSdkInitialized(string adUnitId)
    {
        Engine.Post(() => OnSdkInitializedEvent?.Invoke(adUnitId));
    }

    internal static void EmitConsentDialogLoaded()
    {
        Engine.Post(() => OnConsentDialogLoadedEvent?.Invoke());
    }

    // The player grants consent in the dialog.
    internal static void EmitConsentDialogShownAndGranted()
    {
        Engine.Post(() =>
        {
            var old = MoPubAndroid.CurrentConsentStatus;
            MoPubAndroid.CurrentConsentStatus = MoPubBase.Consent.Status.Consented;
            OnConsentDialogShownEvent?.Invoke();
            OnConsentStatusChangedEvent?.Invoke(old, MoPubAndroid.CurrentConsentStatus, MoPubAndroid.CanCollectPersonalInfo);
        });
    }

    internal static void EmitBannerLoaded(string adUnitId)
    {
        // The height is fixed at 50 in this stub; the SDK passes the height of the banner it
        // loaded.
        Engine.Post(() => OnAdLoadedEvent?.Invoke(adUnitId, 50f));
    }

    internal static void EmitInterstitialLoaded(string adUnitId)
    {
        Engine.Post(() => OnInterstitialLoadedEvent?.Invoke(adUnitId));
    }

    internal static void EmitInterstitialShownAndDismissed(string adUnitId)
    {
        Engine.Post(() =>
        {
            OnInterstitialShownEvent?.Invoke(adUnitId);
            // In this stub, dismissal comes in the same frame as the show, with no wait for the
            // player.
            OnInterstitialDismissedEvent?.Invoke(adUnitId);
        });
    }

    internal static void EmitRewardedVideoLoaded(string adUnitId)
    {
        Engine.Post(() => OnRewardedVideoLoadedEvent?.Invoke(adUnitId));
    }

    internal static void EmitRewardedVideoWatched(string adUnitId)
    {
        Engine.Post(() =>
        {
            OnRewardedVideoShownEvent?.Invoke(adUnitId);
            // The reward label and amount are fixed in this stub; the SDK passes the ones set for
            // the ad unit.
            OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, "reward", 1f);
            OnRewardedVideoClosedEvent?.Invoke(adUnitId);
        });
    }
}
