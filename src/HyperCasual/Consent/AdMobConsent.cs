using UnityEngine;

namespace HyperCasual.Consent
{
    /// <summary>
    /// Hands the consent answer to the ad network (AdMob's non-personalized-ads flag). Headless
    /// there is no AdMob SDK, so the flag is only logged.
    /// </summary>
    public class AdMobConsent : MonoBehaviour
    {
        public void SetAdConsent(bool consented)
        {
            Debug.Log("AdMob consent: " + (consented ? "personalized ads" : "non-personalized ads"));
        }
    }
}
