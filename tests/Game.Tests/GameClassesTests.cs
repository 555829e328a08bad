/*
 * Tests three parts of the game. TimedBoostManager's multiplier is checked through its start, its
 * expiry and a restart. The HUD's boost clock is checked across an application pause.
 * SwrveManager's resource attributes are read both with and without a registered ISwrveService.
 * The boost tests rely on saved user data outliving the manager's static fields; the first test
 * clears those fields through reflection so the manager has to reload them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Dalrovik.Platform.Core;
using Dalrovik.Platform.Swrve;
using UnityEngine;
using Xunit;

public class GameClassesTests
{
    [Fact]
    public void BoostMultipliesUntilItEndsAndComesBackAfterARestart()
    {
        // Clears PlayerPrefs first, so no boost saved by an earlier test can affect this one.
        PlayerPrefs.DeleteAll();
        TimedBoostManager.beginMultiplierBoostPeriod(3, TimeSpan.FromMinutes(15));
        Assert.Equal(3, TimedBoostManager.PPBoostMultiplier);

        // A restart: the manager's memory is gone, the user data stays.
        typeof(TimedBoostManager).GetField("s_multiplier", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1);
        typeof(TimedBoostManager).GetField("s_expiration_time", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, DateTime.MinValue);
        Assert.Equal(1, TimedBoostManager.PPBoostMultiplier);
        TimedBoostManager.checkForExistingBoost();
        Assert.Equal(3, TimedBoostManager.PPBoostMultiplier);

        // A 50 ms boost checked after a 100 ms sleep has already expired, so PPBoostEnabled is
        // false and the multiplier falls back to 1.
        TimedBoostManager.beginMultiplierBoostPeriod(2, TimeSpan.FromMilliseconds(50));
        System.Threading.Thread.Sleep(100);
        Assert.False(TimedBoostManager.PPBoostEnabled);
        Assert.Equal(1, TimedBoostManager.PPBoostMultiplier);
    }

    [Fact]
    public void BoostClockIsToldTheSavedTimeLeftWhenTheGameComesBackFromASuspension()
    {
        TestHost.Reset();
        Host.Launcher.boot();
        TimedBoostManager.beginMultiplierBoostPeriod(3, TimeSpan.FromMinutes(15));
        Host.Launcher.step();
        HUDRelay hud = UnityEngine.Object.FindObjectOfType<HUDRelay>();
        Assert.Equal("15m", hud.m_ia_ppboost_time_display.text);

        // While suspended, the wall clock went on: ten of the fifteen minutes have passed.
        EngineHost.ApplicationPause(true);
        // The saved expiry is moved 4.5 minutes ahead while the game is paused. After the resume
        // the display reads "5m", so it follows the saved time left rather than its own countdown
        // from 15 minutes.
        UserdataManager.setPPBoostExpirationTime(DateTime.Now.AddMinutes(4.5));
        EngineHost.ApplicationPause(false);

        Assert.Equal("5m", hud.m_ia_ppboost_time_display.text);
        Assert.Equal(3, TimedBoostManager.PPBoostMultiplier);
    }

    [Fact]
    public void SwrveAttributeComesFromTheServiceOrElseFromTheDefaults()
    {
        Platform.Start();
        ISwrveService swrve = ServiceRegistry.GetService<ISwrveService>();
        SwrveManager.getResourceAttributeFloat("aim_assist", "assist_amount");
        swrve.SetResouceDefaults("aim_assist", new Dictionary<string, string> { { "assist_amount", "2.5" } });
        Assert.Equal(2.5f, SwrveManager.getResourceAttributeFloat("aim_assist", "assist_amount"));

        // With no service registered, the float falls back to 0 and the string to "level_select".
        // The finally block registers the service again and puts assist_amount back to "0", so
        // later tests see the shared registry unchanged.
        ServiceRegistry.Register<ISwrveService>(null);
        try
        {
            Assert.Equal(0f, SwrveManager.getResourceAttributeFloat("aim_assist", "assist_amount"));
            Assert.Equal("level_select", SwrveManager.getResourceAttributeString("menu_info", "default_menu_screen"));
        }
        finally
        {
            ServiceRegistry.Register<ISwrveService>(swrve);
            swrve.SetResouceDefaults("aim_assist", new Dictionary<string, string> { { "assist_amount", "0" } });
        }
    }
}
