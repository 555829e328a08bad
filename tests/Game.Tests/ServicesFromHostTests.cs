/*
 * Each test starts from a wiped device through TestHost.Reset and drives the game with
 * Commands.run strings: clicks by object name, swipes, waits and the back key. It then checks what
 * the native "game" library recorded, reading analytics lines through Sent and other lines through
 * Events or stub_events_last, along with HUD and manager state. The constructor runs Reset and
 * stub_events_clear before every test, and Dispose sets the dialog answer back afterwards, so one
 * test's scripted answer does not reach the next. Restart inside a test keeps the saved
 * preferences, which is how the session count and the previous version carry over to the next
 * boot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestHost;

// Analytics, game services, the rating prompt, the quit confirmation, the privacy policy and the support mail, from
// the host.
public class ServicesFromHostTests : IDisposable
{
    /// <summary>
    /// Reads only the most recent recorded line, so callers must check it right after the action
    /// whose line they expect.
    /// </summary>
    [DllImport("game")] private static extern string stub_events_last();
    [DllImport("game")] private static extern void stub_events_clear();
    /// <summary>
    /// Sets the button index the next dialog returns: in the quit test 1 picks Cancel and 0 picks
    /// Exit, the same index the recorded dialog line ends with ("-&gt; 1").
    /// </summary>
    [DllImport("game")] private static extern void stub_ui_set_answer(int button);

    public ServicesFromHostTests()
    {
        // Reset deletes the preferences file and marks how many analytics lines exist, so Sent in
        // this test sees only lines sent after this point.
        TestHost.Reset();
        stub_events_clear();
    }

    public void Dispose()
    {
        // Puts back -1 so a later test showing a dialog does not inherit this test's scripted
        // answer.
        stub_ui_set_answer(-1);
    }

    [Fact]
    public void TheSessionStartIsSentWithThePreviousVersionAndTheSessionCount()
    {
        // On a wiped device no earlier version is stored, so USER_UPDATE_VERSION is empty and
        // SESSION_COUNT is 1.
        Launcher.boot();
        Assert.StartsWith("[analytics] SESSION_START USER_UPDATE_VERSION= REMOVED_ADS=FALSE ", Sent("SESSION_START").Last());
        Assert.Contains(" SESSION_COUNT=1 ", Sent("SESSION_START").Last());

        // Restart keeps PlayerPrefs, so the second boot reports the version saved by the first
        // (1.0.0) and a count of 2.
        TestHost.Restart();
        Launcher.boot();
        Assert.StartsWith("[analytics] SESSION_START USER_UPDATE_VERSION=1.0.0 ", Sent("SESSION_START").Last());
        Assert.Contains(" SESSION_COUNT=2 ", Sent("SESSION_START").Last());
    }

    [Fact]
    public void AThrowIsSentWithItsParametersCountingTheThrowsSinceTheLastHighScore()
    {
        Launcher.boot();
        // The flag makes tosses send PAPER_TOSSED; both counters are preset to 10 so the
        // assertions can show which one the hit resets.
        PlayerPrefs.SetInt("report_toss_events", 1);
        PlayerPrefs.SetInt("throws_since_last_hiscore", 10);
        PlayerPrefs.SetInt("throws_since_last_throwable_purchased", 10);
        Commands.run("swipe 0 3");
        Commands.run("wait 2");

        // Single requires exactly one toss line. The hit beats a best of 0, so the high-score
        // counter drops from 10 to 0 while the upgrade counter keeps its preset 10.
        string thrown = Sent("PAPER_TOSSED").Single();
        Assert.StartsWith("[analytics] PAPER_TOSSED FAN_SPEED=0.00 SCORED=true PAPER_POINT_AWARD=1 LEVEL=Cubicle BALL_TYPE=paper_ball ", thrown);
        Assert.Contains(" THROWS_SINCE_LAST_HIGH_SCORE=0 TIME_SINCE_LAST_HIGH_SCORE=0 THROWS_SINCE_LAST_UPGRADE=10 ", thrown);
    }

    [Fact]
    public void APowerUpIsSentWithTheNextShot()
    {
        Launcher.boot();
        // Grants 100 points; the bigger basket costs 75, leaving the AMOUNT_LEFT=25 that
        // SOFT_CURRENCY_SPEND reports.
        GameManager.getInstance().purchasePaperPoints(100);
        Commands.run("click MenuButton");
        Commands.run("click StoreTab");
        Commands.run("click PowerupsTab");
        Commands.run("click bigger_basket_name");
        // The power-up is reported only with the shot that follows its purchase; this straight
        // swipe hits, hence HIT_AFTER_USED=true.
        Commands.run("swipe 0 3");
        Commands.run("wait 2");

        Assert.StartsWith("[analytics] SOFT_CURRENCY_SPEND CURRENCY_AMOUNT=75 CURRENCY_NAME=PaperPoints ITEM_BOUGHT=bigger_basket ITEM_TYPE=powerup AMOUNT_LEFT=25 ",
            Sent("SOFT_CURRENCY_SPEND").Single());
        Assert.StartsWith("[analytics] BONUS_USED LEVEL=Cubicle ITEM_BOUGHT=bigger_basket HIT_AFTER_USED=true ", Sent("BONUS_USED").Single());
    }

    [Fact]
    public void TheWindTutorialDoneSetsTheTutorialCustomDimensions()
    {
        Launcher.boot();
        // A first hit, then six seconds of play before HitInTheWind aims along the perfect swipe
        // angle for whatever wind is then rolled.
        Commands.run("swipe 0 3");
        Commands.run("wait 6");
        HitInTheWind();

        // Dimensions are sent more than once, so Last takes the newest line, the one sent after
        // the wind hit; slot 6 reads TRUE there and in UserdataManager.
        string dimensions = Events().Last(line => line.StartsWith("[localytics] custom_dimensions "));
        Assert.StartsWith("[localytics] custom_dimensions 0=False 1=0 2=0 3=NO_TEST_GROUP 4=Cubicle 5=0 6=TRUE 7=", dimensions);
        Assert.Equal("TRUE", UserdataManager.getCustomDimensions()[6]);
    }

    [Fact]
    public void TheTutorialCompleteIsSentOnceAllFourFloatingTutorialsWereShown()
    {
        // The Easy level, two completed missions and three of the four floating tutorials already
        // presented, so the boot presents the fourth and TUTORIAL_COMPLETE is sent once.
        PlayerPrefs.SetString("current_level", "Easy");
        PlayerPrefs.SetInt("completed_mission_count", 2);
        PlayerPrefs.SetString("floating_missions_presented", "use_a_powerup_floating,try_a_new_throwable_floating,get_your_first_streak_floating");
        Launcher.boot();

        Assert.StartsWith("[analytics] TUTORIAL_COMPLETE TIME_TO_COMPLETE=0 TUTORIAL_ID=floating_tutorial ", Sent("TUTORIAL_COMPLETE").Single());
    }

    [Fact]
    public void SignInAndOutFromTheMenuSwitchTheButtonsAndSignedOutTheScreensAskToSignIn()
    {
        Launcher.boot();
        Commands.run("click MenuButton");
        Commands.run("click GameServicesTab");
        Button login = GameObject.Find("LoginButton").GetComponent<Button>(), logout = GameObject.Find("LogoutButton").GetComponent<Button>();
        // A fresh boot is already signed in, so the login button starts disabled.
        Assert.True(GameServiceManager.isLoggedIn());
        Assert.False(login.interactable);

        Commands.run("click LogoutButton");
        Assert.False(GameServiceManager.isLoggedIn());
        Assert.True(login.interactable);
        Assert.False(logout.interactable);
        // While signed out, the achievements button raises the generic "Sign in" popup.
        Commands.run("click AchievementsButton");
        Assert.True(Hud.m_generic_popup_animator.GetBool("on"));
        Assert.Equal("Sign in", Hud.m_generic_popup_title.text);

        // PopupButton closes that popup first; once signed in again, opening leaderboards leaves
        // the popup off.
        Commands.run("click PopupButton");
        Commands.run("click LoginButton");
        Assert.True(GameServiceManager.isLoggedIn());
        Assert.False(login.interactable);
        Commands.run("click LeaderboardsListButton");
        Assert.False(Hud.m_generic_popup_animator.GetBool("on"));
    }

    [Fact]
    public void AHitPostsTheScoresToTheLeaderboardsAndReportsTheAchievement()
    {
        Launcher.boot();
        Commands.run("swipe 0 3");
        Commands.run("wait 2");

        List<string> events = Events();
        // A single hit of 1 point posts 1 to the Cubicle streak board and to both lifetime boards,
        // and unlocks the first-shot achievement.
        Assert.Contains("[game services] score 1 posted to streak_CUBICLE", events);
        Assert.Contains("[game services] score 1 posted to ldr_total_lifetime_hits", events);
        Assert.Contains("[game services] score 1 posted to ldr_total_lifetime_paper_points", events);
        Assert.Contains("[game services] achievement firstshot unlocked", events);
    }

    [Fact]
    public void TheRatingPromptComesAtTheFifthRecordStreakLostOnceARewindWasOffered()
    {
        // One rewind already offered meets the prompt's precondition; with 4 streaks already
        // counted, the miss below is the fifth, and the asserted counter reads 0 once the prompt
        // has come.
        PlayerPrefs.SetInt("rewind_offer_count", 1);
        PlayerPrefs.SetInt("streaks_lost_since_rating", 4);
        Launcher.boot();
        Commands.run("swipe 0 3");
        Commands.run("wait 2");
        Commands.run("swipe 5 0");
        Commands.run("wait 4");

        // Last picks the newest UI line, so an earlier dialog cannot satisfy the check.
        Assert.StartsWith("[ui] rating \"Rate the game\": Enjoying the game? Please rate it. [Rate now] [No thanks]", Events().Last(line => line.StartsWith("[ui] ")));
        Assert.Single(Sent("RATING_PROMPT"));
        Assert.Equal(0, UserdataManager.getRecordBreakingStreaksLost());
    }

    [Fact]
    public void BackAsksToQuitCancelKeepsPlayingAndExitQuits()
    {
        Launcher.boot();
        // Answer 1 (Cancel) is scripted before back is pressed; the half-second wait lets the
        // dialog be handled before its line is read.
        stub_ui_set_answer(1);
        Commands.run("back");
        Commands.run("wait 0.5");
        Assert.Equal("[ui] dialog \"Quit\": Do you want to quit the game? [Exit] [Cancel] -> 1", stub_events_last());
        Assert.False(EngineHost.QuitRequested);

        // Answer 0 (Exit) on the second back sets QuitRequested.
        stub_ui_set_answer(0);
        Commands.run("back");
        Commands.run("wait 0.5");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void ThePrivacyPolicyOpensInAWebView()
    {
        Launcher.boot();
        // The wait lets the web view request be recorded before the last line is read.
        Commands.run("click PrivacyPolicy");
        Commands.run("wait 0.5");

        Assert.Equal("[ui] web view http://www.example-studio.example/help/privacy-policy-3/", stub_events_last());
    }

    [Fact]
    public void SupportMailIsComposedWithTheDiagnostics()
    {
        Launcher.boot();
        Commands.run("click MenuButton");
        Commands.run("click SettingsTab");
        Commands.run("click SupportButton");

        // Only fixed fragments of the mail are checked, by StartsWith and Contains, so the text
        // between them, such as the device and OS values, stays unchecked.
        string mail = stub_events_last();
        Assert.StartsWith("[ui] mail to support@support-desk.example \"[Support][", mail);
        Assert.Contains("] " + UtilityPlatformManager.getProductName() + "\": \n\n\n app_version: 1.0.0 \nDevice: ", mail);
        Assert.Contains(" \nMissions_completed: 0 \nOS: ", mail);
        Assert.Contains(" \nobjects: pap1 cru0 ", mail);
        Assert.Contains(" \npp: 0 [Cancel] [Save] [Send]", mail);
    }
}
