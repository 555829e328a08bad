using Host;
using UnityEngine;
using Xunit;

// The start: the host's scenes and commands, from a first boot on a new device.
public class HostTests
{
    public HostTests()
    {
        TestHost.Reset();
        Launcher.boot();
    }

    [Fact]
    public void BootReachesTheFirstLevelWithScorePaperPointsAndWind()
    {
        GameManager game = GameManager.getInstance();
        HUDRelay hud = Object.FindObjectOfType<HUDRelay>();

        Assert.Equal("Cubicle", game.Level);
        Assert.NotNull(Launcher.readyBall());
        Assert.Equal("Score: 0", hud.m_current_score_text.text);
        Assert.Equal("Paper points: 0", hud.m_paper_points_texts[0].text);
        Assert.Equal("Wind: " + Mathf.Abs(game.Wind).ToString("0.00"), hud.m_wind_indicator_text.text);
    }
}
