using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests {
    [Fact]
    public void Job01_SplashOpensTheMenuAfterThreeSeconds() {
        using Game g = new Game();
        Assert.Contains("scene: splash", g.Do("wait 2.9", "screen"));
        string log = g.Do("wait 0.2", "screen");
        Assert.Contains("screen canvMain:", log);
        Assert.True(log.Contains("Upsight: content request for placement 'game_launch'"), g.Log);
        Assert.Contains("GA design event: Game_Started", g.Log);
        Assert.Contains("[plays menuMusic", log);
        Assert.True(!g.Log.Contains("Exception"), g.Log);
    }
}
