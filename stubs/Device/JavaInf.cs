// Stand-in for the Android ad plugin's Java bridge: prints the call.
using UnityEngine;

public static class JavaInf
{
    public static void ShowInterstitialAd(string placement)
    {
        Debug.Log("JavaInf: ShowInterstitialAd(" + placement + ")");
    }
}
