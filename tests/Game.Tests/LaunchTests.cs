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
    }
}
