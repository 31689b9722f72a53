// Stand-in for the MoPub Unity SDK's MoPubBase (its nested configuration, position and consent types).
public static class MoPubBase
{
    public struct SdkConfiguration
    {
        public string AdUnitId;
    }

    public enum AdPosition
    {
        BottomCenter
    }

    public static class Consent
    {
        public enum Status
        {
            Unknown,
            Consented
        }
    }
}
