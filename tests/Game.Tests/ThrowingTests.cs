using System;
using System.Runtime.InteropServices;
using Host;
using UnityEngine;
using Xunit;
using static TestHost;

// Throwing and scoring, from the host: hits (in either of the Cubicle's baskets), misses, the best streak, the
// multiplier meter and the wind. Each test starts on a new device past the tutorial, whose missions keep the wind
// at zero and come up on their own schedule.
public class ThrowingTests
{
    [DllImport("game")] private static extern void stub_video_ad_set_ready(int ready);

    public ThrowingTests()
    {
        TestHost.Reset();
        UserdataManager.setCurrentMission("basket_master_cubicle");
        UserdataManager.setCurrentMissionMultiplier(1);
        UserdataManager.setMissionExpirationTime(DateTime.Now.AddHours(2));
        PlayerPrefs.SetInt("completed_mission_count", 2);
    }

    static GameManager Game => GameManager.getInstance();

    // In still air, straight at the main basket; far to the right, away from both baskets.
    static void hit() => Throw("0 3");
    static void miss() => Throw("5 0", 4f);

    [Fact]
    public void HitInTheMugCountsTheStreakAndPaysBallTimesBasketTimesMultiplierTimesBoost()
    {
        PlayerPrefs.SetInt("multiplier_Cubicle", 3);
        Launcher.boot();
        TimedBoostManager.beginMultiplierBoostPeriod(2, TimeSpan.FromMinutes(15));

        BallBehavior ball = Throw("-1.5 2.6", 2f);

        Assert.Equal("mug_basket", ball.m_basket.name);
        Assert.Equal("mug_basket", Game.LastHitBasket);
        Assert.Equal("Score: 1", Hud.m_current_score_text.text);
        Assert.Equal("+12", Hud.basket_hit_effect[0].GetComponent<BasketHitEffect>().m_points_text.text);
        Assert.Equal(12, UserdataManager.getPaperPoints());
        Assert.Equal(1, PlayerPrefs.GetInt("current_score_Cubicle"));
    }

    [Fact]
    public void MissEndsAndSavesTheStreakAndTheSecondMissInARowBringsUpTheMission()
    {
        Launcher.boot();
        Animator mission = Hud.m_mission_structures[0].m_mission_animator.GetComponent<Animator>();

        hit();
        miss();
        Assert.Equal("Score: 0", Hud.m_current_score_text.text);
        Assert.Equal(0, PlayerPrefs.GetInt("current_score_Cubicle"));
        Assert.Equal(1, PlayerPrefs.GetInt("hi_score_Cubicle"));
        Assert.False(mission.GetBool("on"));

        miss();
        Assert.True(mission.GetBool("on"));
    }

    // The offer's rule: a streak above 1 lost within 2 of the best, once the power-up mission was presented, with a
    // rewarded video ready; then a roll of one in two, so the streak is lost again until the offer shows.
    [Fact]
    public void LosingAStreakNearTheBestOffersARewind()
    {
        PlayerPrefs.SetString("floating_missions_presented", "use_a_powerup_floating");
        PlayerPrefs.SetInt("hi_score_Cubicle", 3);
        TimedBoostManager.suppressMultiplierOffer(3600f);
        stub_video_ad_set_ready(1);
        try
        {
            Launcher.boot();
            for (int i = 0; i < 20 && !Hud.m_rewind_confirmation_root.GetBool("on"); i++)
            {
                Game.m_current_state.score = 2;
                miss();
            }
            Assert.True(Hud.m_rewind_confirmation_root.GetBool("on"));
        }
        finally
        {
            stub_video_ad_set_ready(0);
        }
    }

    [Fact]
    public void NewBestStreakIsShownAndKeptAcrossARestart()
    {
        Launcher.boot();
        hit();
        Assert.Equal("Best: 1", Hud.m_hi_score_text.text);

        TestHost.Restart();
        Launcher.boot();

        Assert.Equal("Best: 1", Hud.m_hi_score_text.text);
        Assert.Equal("Score: 1", Hud.m_current_score_text.text);
    }

    [Fact]
    public void MeterFillsOnHitsLevelsUpWhenFullAndDropsToOneOnAMiss()
    {
        Launcher.boot();
        BoostMeterBehavior meter = Hud.m_boost_meter;

        hit();
        Assert.Equal(0.5f, meter.m_fill_bar.fillAmount);
        hit();
        Assert.Equal("x2", meter.m_multiplier_text.text);
        Assert.Equal(0f, meter.m_fill_bar.fillAmount);
        Assert.Equal(2, PlayerPrefs.GetInt("multiplier_Cubicle"));

        miss();
        Assert.Equal("x1", meter.m_multiplier_text.text);
        Assert.Equal(1, Game.m_current_state.multiplier_state.level);
    }

    [Fact]
    public void MeterStopsLevellingUpAtSix()
    {
        PlayerPrefs.SetInt("multiplier_Cubicle", 5);
        PlayerPrefs.SetInt("multiplier_progress_Cubicle", 5);
        Launcher.boot();

        hit();
        Assert.Equal("x6", Hud.m_boost_meter.m_multiplier_text.text);
        hit();
        hit();
        Assert.Equal(6, Game.m_current_state.multiplier_state.level);
        Assert.Equal(1f, Hud.m_boost_meter.m_fill_bar.fillAmount);
    }

    [Fact]
    public void WindRerolledAfterAThrowIsShownTurnsItsFanOnAndIsKeptForTheLevel()
    {
        Launcher.boot();
        float rolled = PlayerPrefs.GetFloat("last_wind_Cubicle");
        hit();

        float wind = Game.Wind;
        Assert.NotEqual(rolled, wind);
        Assert.InRange(wind, -6f, 6f);
        Assert.Equal(wind, PlayerPrefs.GetFloat("last_wind_Cubicle"));
        Assert.Equal("Wind: " + Math.Abs(wind).ToString("0.00"), Hud.m_wind_indicator_text.text);
        // The arrow turns about its y axis: 0° for a wind to the left, 180° to the right.
        float arrow_x = (Hud.m_wind_arrow.transform.rotation * new Vector3(1f, 0f, 0f)).x;
        Assert.Equal(wind > 0 ? -1f : 1f, arrow_x, 2);
        Assert.Equal(wind >= 0.01f, GameObject.FindGameObjectWithTag("FanLeft") != null);
        Assert.Equal(wind <= -0.01f, GameObject.FindGameObjectWithTag("FanRight") != null);

        TestHost.Restart();
        Launcher.boot();
        Assert.Equal(wind, Game.Wind);
    }

    [Fact]
    public void WindCarriesAStraightThrowAwayFromTheBasket()
    {
        Launcher.boot();

        BallBehavior ball = Throw("0 3", 4f, wind: 3f);

        Assert.True(ball.m_shot_recorded);
        Assert.InRange(ball.transform.position.x, 1f, 2.5f);
        Assert.Equal(0, Game.m_current_state.score);
    }
}
