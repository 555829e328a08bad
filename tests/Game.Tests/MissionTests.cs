/*
 * Plays missions and achievements through Commands.run on the booted host. UserdataManager values
 * are preset before Launcher.boot to pick the saved mission, shot counts, minutes played or
 * achievement progress. The constructor sends Launcher.s_display output to a StringWriter, so
 * tests can search the printed lines, and Dispose puts the earlier display back. Shared helpers
 * set up a generated mission, read a panel's shown flag, make a missing shot and read an
 * achievement's progress from PlayerPrefs.
 */
using System;
using System.IO;
using System.Linq;
using Dalrovik.Platform.Core;
using Dalrovik.Platform.GoogleGame;
using Host;
using UnityEngine;
using Xunit;
using static TestHost;

// Missions (the tutorial, the generated and floating missions; the popup after misses: ThrowingTests) and
// achievements, played through the host's scenes and commands.
public class MissionTests : IDisposable
{
    readonly StringWriter m_printed = new StringWriter();
    /// <summary>
    /// Captured when the test object is built, so Dispose can restore the display that was printing
    /// before the test.
    /// </summary>
    readonly Display m_console_display = Launcher.s_display;

    public MissionTests()
    {
        TestHost.Reset();
        Launcher.s_display = new Display(m_printed);
    }

    public void Dispose()
    {
        Launcher.s_display = m_console_display;
    }

    // The saved state of a player past the tutorial, on a generated mission (of 10 shots) that ends in an hour.
    static void onGeneratedMission(string mission)
    {
        UserdataManager.reportMissionCompleted(2);
        UserdataManager.setCurrentMission(mission);
        UserdataManager.setCurrentMissionMultiplier(1);
        // An expiry an hour ahead keeps the mission from being redrawn at boot, unlike the expired
        // and unset cases tested below.
        UserdataManager.setMissionExpirationTime(DateTime.Now.AddHours(1));
    }

    /// <summary>
    /// A panel counts as shown when its Animator's "on" flag is set.
    /// </summary>
    static bool shown(ProtoButtonMessenger panel) { return panel.GetComponent<Animator>().GetBool("on"); }

    static void miss()
    {
        // A sideways swipe that misses, followed by a wait long enough for the shot to end.
        Commands.run("swipe 5 0");
        Commands.run("wait 4");
    }

    /// <summary>
    /// Progress is read straight from PlayerPrefs, under "achievement_progress_" followed by the
    /// achievement id.
    /// </summary>
    static int progress(string achievement) { return PlayerPrefs.GetInt("achievement_progress_" + achievement); }

    [Fact]
    public void TutorialMissionsComeInOrderEachCompletedByAHitAndPaid()
    {
        Launcher.boot();
        HUDRelay relay = Hud;
        HUDRelay.MissionUIStructure mission = relay.m_mission_structures[0];

        Assert.True(shown(mission.m_mission_animator));
        Assert.Equal("Swipe the ball into the basket.", mission.m_mission_body_text.text);
        // The first tutorial mission has no wind and shows the swipe path.
        Assert.Equal(0f, GameManager.getInstance().Wind);
        Assert.True(relay.m_swipe_path_base.activeSelf);
        Commands.run("swipe 0 3");
        Commands.run("wait 4");
        Assert.Equal("+5 paper points", relay.m_mission_reward_reward_text.text);
        Assert.Equal(1 + 5, UserdataManager.getPaperPoints());

        Assert.True(shown(mission.m_mission_animator));
        Assert.Equal("The wind pushes your ball. Follow the swipe path.", mission.m_mission_body_text.text);
        Assert.NotEqual(0f, GameManager.getInstance().Wind);
        // Rotating a straight upward swipe of length 3 by the path's rotation aims it along the
        // shown path. Invariant formatting keeps '.' as the decimal separator in the command.
        Vector3 along = relay.m_swipe_path_base.transform.rotation * new Vector3(0f, 3f, 0f);
        Commands.run(FormattableString.Invariant($"swipe {along.x} {along.y}"));
        Commands.run("wait 5");
        Assert.Equal("+50 paper points", relay.m_mission_reward_reward_text.text);
        Assert.Equal(1 + 5 + 1 + 50, UserdataManager.getPaperPoints());
        // After the two tutorial missions, a generated mission is drawn.
        Assert.Matches("^(basket|object)_master_", UserdataManager.getCurrentMission());
        Assert.True(shown(mission.m_mission_animator));
    }

    [Fact]
    public void GeneratedMissionCountsItsShotsAcrossARestartThenPaysAndDrawsTheNext()
    {
        onGeneratedMission("basket_master_cubicle");
        // With 8 of the 10 shots saved, one hit brings the count to 9. That count must survive the
        // restart for the second hit to complete the mission.
        UserdataManager.setMissionShotsByLevel("Cubicle", 8);
        Launcher.boot();
        Assert.Equal("Make 10 shots on the Cubicle level.", Hud.m_mission_structures[0].m_mission_body_text.text);
        HitInTheWind();
        Assert.Equal(9, UserdataManager.getMissionShotsByLevel()["Cubicle"]);

        TestHost.Restart();
        Launcher.boot();
        HitInTheWind();
        Commands.run("wait 2");

        Assert.Equal("+20 paper points", Hud.m_mission_reward_reward_text.text);
        Assert.Equal(1 + 1 + 20, UserdataManager.getPaperPoints());
        Assert.NotEqual("basket_master_cubicle", UserdataManager.getCurrentMission());
        // Completing the mission resets the level's shot count and draws a different mission.
        Assert.Equal(0, UserdataManager.getMissionShotsByLevel()["Cubicle"]);
    }

    [Fact]
    public void GeneratedMissionPastItsTimeLimitIsReplacedByANewDraw()
    {
        onGeneratedMission("basket_master_cubicle");
        // An expiry one minute in the past makes boot draw a new mission, with a new expiry more
        // than an hour away.
        UserdataManager.setMissionExpirationTime(DateTime.Now.AddMinutes(-1));
        Launcher.boot();
        Commands.run("wait 5");

        string drawn = UserdataManager.getCurrentMission();
        Assert.Matches("^(basket|object)_master_", drawn);
        Assert.NotEqual("basket_master_cubicle", drawn);
        Assert.True(UserdataManager.getMissionExpirationTime() > DateTime.Now.AddHours(1));
        Assert.Equal(LocalizationManager.getResolvedText(drawn + "_title"), Hud.m_mission_structures[0].m_mission_title_text.text);
    }

    [Fact]
    public void GeneratedMissionWithNoSavedTimeLimitIsReplacedByANewDraw()
    {
        // No setMissionExpirationTime call, so no time limit is saved for this mission.
        UserdataManager.reportMissionCompleted(2);
        UserdataManager.setCurrentMission("basket_master_cubicle");
        UserdataManager.setCurrentMissionMultiplier(1);
        Launcher.boot();
        Commands.run("wait 5");

        Assert.NotEqual("basket_master_cubicle", UserdataManager.getCurrentMission());
    }

    [Fact]
    public void GeneratedMissionCompletedByTheHitThatOffersAFloatingMissionIsPaidFirst()
    {
        onGeneratedMission("basket_master_cubicle");
        UserdataManager.setMissionShotsByLevel("Cubicle", 7);
        // Five minutes played, and three hits take the shots from 7 to 10. The floating mission
        // offered along the way must not hide the generated mission's reward.
        for (int i = 0; i < 5; i++)
            UserdataManager.incrementMinutesPlayed();
        Launcher.boot();
        for (int i = 0; i < 3; i++)
            HitInTheWind();
        Commands.run("wait 2");

        Assert.Equal("+20 paper points", Hud.m_mission_reward_reward_text.text);
    }

    [Fact]
    public void FloatingPowerupMissionOfferedAfterTwoMissesIsCompletedByTheFreePowerup()
    {
        onGeneratedMission("basket_master_cubicle");
        // Three minutes played and two misses bring up the floating power-up mission in the second
        // mission panel.
        for (int i = 0; i < 3; i++)
            UserdataManager.incrementMinutesPlayed();
        Launcher.boot();
        miss();
        miss();
        HUDRelay.MissionUIStructure modal = Hud.m_mission_structures[1];
        Assert.True(shown(modal.m_mission_animator));
        Assert.Equal("Use a power-up", modal.m_mission_title_text.text);

        Commands.run("click MissionModalGoButton");
        Commands.run("wait 1");
        // Using the bigger-basket power-up from the store completes the floating mission.
        Commands.run("click bigger_basket_name");
        Commands.run("wait 6");

        Assert.Equal("+35 paper points", Hud.m_mission_reward_reward_text.text);
        Assert.Equal(10 + 35, UserdataManager.getPaperPoints());
        Assert.Matches("^(basket|object)_master_", UserdataManager.getCurrentMission());
    }

    [Fact]
    public void AchievementUnlockedShowsItsPopupOncePaysAndIsReportedToTheGameServices()
    {
        // 99 paper points are already earned, so the points from the next hit unlock
        // paperpoints_100.
        UserdataManager.incrementPaperPointsEarned(99);
        Launcher.boot();
        Commands.run("swipe 0 3");
        Commands.run("wait 8");

        // The Achievement popup is printed exactly once.
        Assert.Single(m_printed.ToString().Split('\n'), line => line == "[show] Achievement");
        Assert.Contains("[text] Achievement/Title: 100 Paper Points", m_printed.ToString());
        Assert.Equal(1 + 10 + 5, UserdataManager.getPaperPoints());
        var achievements = ServiceRegistry.GetService<IGoogleGameService>().LoadAchievements();
        achievements.Step();
        Assert.Contains(achievements.Value, a => a.Key == "paperpoints_100" && a.Unlocked);
    }

    [Fact]
    public void AchievementStreaksAreKeptAcrossARestartAndAMissResetsOnlyTheShotsInARow()
    {
        Launcher.boot();
        Commands.run("swipe 0 3");
        Commands.run("wait 4");
        // After one hit, both the streak and the total-shots progress are 1.
        Assert.Equal(1, progress("cubicle_streak"));
        Assert.Equal(1, progress("totalshots_100"));

        TestHost.Restart();
        Launcher.boot();
        HitInTheWind();
        Assert.Equal(2, progress("cubicle_streak"));
        miss();

        // The miss zeroes only the streak, while the total-shots count keeps both hits.
        Assert.Equal(0, progress("cubicle_streak"));
        Assert.Equal(2, progress("totalshots_100"));
    }

    [Fact]
    public void FloatingMissionSavedAtTheEndOfASessionGivesWayToAGeneratedMission()
    {
        // A floating mission saved as the current one isn't kept at boot; a generated mission
        // replaces it.
        onGeneratedMission("use_a_powerup_floating");
        Launcher.boot();

        Assert.Matches("^(basket|object)_master_", UserdataManager.getCurrentMission());
    }

    [Fact]
    public void AchievementHooksCountTheMultiplierReachedAndMissesInARowOnTheirLevel()
    {
        UserdataManager.setCurrentLevel("Restroom");
        // The Restroom level is saved at multiplier level 5 with progress 5, so the hit reaches x6
        // there, which bathroom_reach_x6 counts. The hit also resets miss_shots, which was preset
        // to 4.
        UserdataManager.saveGameState("Restroom", new GameManager.GameState { multiplier_state = new GameManager.MultiplierState { level = 5, progress = 5 } });
        UserdataManager.setAchievementProgress("miss_shots", 4);
        Launcher.boot();
        HitInTheWind();
        Assert.Equal(1, progress("bathroom_reach_x6"));
        Assert.Equal(0, progress("miss_shots"));

        // One miss after the reset brings miss_shots to 1.
        miss();
        Assert.Equal(1, progress("miss_shots"));
    }
}
