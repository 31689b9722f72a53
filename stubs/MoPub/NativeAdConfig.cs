// Stand-in for the MoPub native ad set-up the ad manager calls before initializing the SDK (nothing to set headless).
public static class NativeAdConfig
{
    public static void Set()
    {
    }
}
