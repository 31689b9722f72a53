using Xunit;

public class LaunchTests
{
    [Fact]
    public void LaunchReachesTheTitle()
    {
        string output = new GameProcess().Run("wait 3;screen");
        Assert.Contains("state: Title", output);
        Assert.Contains("button StartButton", output);
        Assert.Contains("text StartButtonText: START", output);
        // Outside the EEA: no consent dialog, the ads start at once and the banner shows; remote config is applied.
        Assert.DoesNotContain("button AcceptButton", output);
        Assert.Contains("Analytics: ad_banner_show ad_key=default_banner", output);
        Assert.Contains("RemoteConfig completed loading", output);
    }
}
