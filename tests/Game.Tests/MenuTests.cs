/*
 * Drives the booted host with command strings given to TestHost.Run ("click", "wait", "swipe",
 * "back"), then checks the HUD, the GameManager and UserdataManager. Native stub functions preset
 * imported user data and the button that the next dialog is answered with. Dispose clears both and
 * restores LC_ALL, so one test's setup doesn't leak into the next. Restart boots again after
 * TestHost.Restart, which lets tests check what the next start reads from the saved data.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestHost;

// Levels, menus and the back button, localized texts and the saved user data, from a first start on a new device.
public class MenuTests : IDisposable
{
    /// <summary>
    /// Native stubs that preset the data imported on a first run, and the button index that the
    /// next UI dialog is answered with.
    /// </summary>
    [DllImport("game")] private static extern void stub_pt2_set_level(string name, int score, int hi);
    [DllImport("game")] private static extern void stub_pt2_set_paper_points(int points);
    [DllImport("game")] private static extern void stub_pt2_set_owned(string name);
    [DllImport("game")] private static extern void stub_pt2_clear();
    [DllImport("game")] private static extern void stub_ui_set_answer(int button);

    /// <summary>
    /// Read once when the type loads, so Dispose can restore the LC_ALL the process started with,
    /// or unset it if there was none.
    /// </summary>
    private static readonly string s_locale = Environment.GetEnvironmentVariable("LC_ALL");

    public MenuTests()
    {
        TestHost.Reset();
    }

    public void Dispose()
    {
        stub_pt2_clear();
        stub_ui_set_answer(-1);
        if (s_locale == null)
            unsetenv("LC_ALL");
        else
            setenv("LC_ALL", s_locale, 1);
    }

    private static void Restart()
    {
        TestHost.Restart();
        Launcher.boot();
    }

    [Fact]
    public void LevelChosenInTheMenuLoadsBehindTheLoadingScreenAndIsTheLevelOfTheNextStart()
    {
        Launcher.boot();
        Run("click MenuButton", "click LevelsTab");
        // Another level's button tapped while the load starts is ignored.
        GameObject.Find("easy_level_name").GetComponent<Button>().onClick.Invoke();
        // The medium button is clicked after the easy one has already started a load, so Easy is
        // still the level that gets loaded.
        Run("click medium_level_name");
        Assert.NotNull(GameObject.Find("PT2_logo"));

        // After two seconds the loading screen is gone and a ball is ready on the new level.
        Run("wait 2");
        Assert.Equal("Easy", GameManager.getInstance().Level);
        Assert.Null(GameObject.Find("LoadingScreen"));
        Assert.NotNull(Launcher.readyBall());

        GameManager left = GameManager.getInstance();
        // Going home replaces the GameManager with a new instance on the same level, and this
        // sends only one SESSION_START.
        Run("click HomeButton", "wait 3");
        Assert.NotSame(left, GameManager.getInstance());
        Assert.Equal("Easy", GameManager.getInstance().Level);
        Assert.Single(Sent("SESSION_START"));

        // The chosen level is saved, so the next start opens on Easy.
        Restart();
        Assert.Equal("Easy", GameManager.getInstance().Level);
    }

    [Fact]
    public void OnlyAShownButtonCanBeClicked()
    {
        Launcher.boot();
        // The level buttons: on the closed menu, then on the menu's page not shown.
        Run("click easy_level_name", "click MenuButton", "click StoreTab", "click easy_level_name", "wait 2");
        // Neither click counted, so the first level is still the one loaded.
        Assert.Equal("Cubicle", GameManager.getInstance().Level);
    }

    [Fact]
    public void MenuTabsPopupAndBackButtonClosingPopupThenMenuThenAskingToQuit()
    {
        Launcher.boot();
        GameManager game = GameManager.getInstance();
        Animator menu = Hud.m_main_menu.GetComponent<Animator>();
        Run("click MenuButton", "click SettingsTab");
        Assert.False(menu.GetBool("hidden"));
        Assert.True(menu.GetBool("tab 2"));
        // While the menu is open, tossing is not permitted.
        Assert.False(game.TossingPermitted);

        Run("click StoreTab", "click PowerupsTab", "click rewind_name", "wait 0.2");
        Assert.True(Hud.m_generic_popup_animator.GetBool("on"));
        Assert.Equal("Not available", Hud.m_generic_popup_title.text);
        // Clicking the throwable opens the insufficient-funds popup and closes the generic one.
        Run("click PopupButton", "click ThrowablesTab", "click crushedcola_name");
        Assert.False(Hud.m_generic_popup_animator.GetBool("on"));
        Assert.True(Hud.m_insufficient_funds_animator.GetBool("on"));

        // Each back press closes the topmost layer: first the popup, then the menu, which permits
        // tossing again. A third press, with nothing left open, asks to quit.
        Run("back");
        Assert.False(Hud.m_insufficient_funds_animator.GetBool("on"));
        Assert.False(menu.GetBool("hidden"));
        Run("back");
        Assert.True(menu.GetBool("hidden"));
        Assert.True(game.TossingPermitted);

        // The quit dialog is answered with button 0, and that answer leads to a quit request.
        stub_ui_set_answer(0);
        Run("back", "wait 0.5");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void SoundAndSwipeArrowTogglesAreKeptForTheNextStart()
    {
        Launcher.boot();
        Assert.True(Hud.m_sound_toggle.isOn);
        Assert.False(Hud.m_swipe_toggle.isOn);
        // Both toggles are flipped once and saved, so after the restart each shows the opposite of
        // its default.
        Run("click MenuButton", "click SettingsTab", "click SoundToggle", "click SwipeArrowToggle");

        Restart();
        Assert.False(Hud.m_sound_toggle.isOn);
        Assert.True(Hud.m_swipe_toggle.isOn);
    }

    [Fact]
    public void ShownTextsAreResolvedFromTheTableWithTheirArguments()
    {
        Launcher.boot();
        Run("click MenuButton", "click LevelsTab", "click StoreTab", "click PowerupsTab", "wait 0.2");

        // The multiplier, the level title and the power-up's name and cost are all resolved from
        // the localization table, with their arguments filled in.
        Assert.Equal("x1", Hud.m_boost_meter.m_multiplier_text.text);
        Assert.Equal("Boss's Office", GameObject.Find("boss_level_name").GetComponent<MenuButtonRelay>().m_title.text);
        MenuButtonRelay vacuum = GameObject.Find("vacuum_name").GetComponent<MenuButtonRelay>();
        Assert.Equal("Vacuum", vacuum.m_title.text);
        Assert.Equal("150", vacuum.m_cost.text);
    }

    [Fact]
    public void EntriesAddedFromAnotherTableBeforeAnyTextIsShownJoinTheTable()
    {
        string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", "added_strings.csv");
        // The file goes under the output's Resources/Localization folder, so
        // "Localization/added_strings" names it without the extension. The finally block deletes
        // it even if an assert fails.
        File.WriteAllText(file, "key,en\nadded_title,Added\n");
        try
        {
            LocalizationManager.addLocalizationEntriesByFilename("Localization/added_strings");
            Assert.Equal("Added", LocalizationManager.getResolvedText("added_title"));
            // Entries from the main table are still found after the addition; for example, okay
            // still resolves to OK.
            Assert.Equal("OK", LocalizationManager.getResolvedText("okay"));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void DeviceLanguageTheTableLacksFallsBackToItsFirstLanguageAndAMissingKeyIsMarked()
    {
        // A locale that has no column in the table, so texts have to resolve through the table's
        // first language.
        setenv("LC_ALL", "xx_XX.UTF-8", 1);
        Launcher.boot();

        Assert.Equal("Score: 0", Hud.m_current_score_text.text);
        Hud.m_generic_popup_title.setLocalizedString("no_such_key");
        // A key missing from the table is shown as this marker rather than as an empty string.
        Assert.Equal("!!! STRING NOT FOUND !!!", Hud.m_generic_popup_title.text);
    }

    [Fact]
    public void FirstRunImportsTheOlderVersionsDataAndANewRunReadsWhatWasSaved()
    {
        // The imported data is preset before the first boot, so the first run reads it as its
        // starting state.
        stub_pt2_set_paper_points(120);
        stub_pt2_set_level("Cubicle", 3, 7);
        stub_pt2_set_owned("football");
        Launcher.boot();
        Assert.Equal("Score: 3", Hud.m_current_score_text.text);
        Assert.Equal("Best: 7", Hud.m_hi_score_text.text);
        Assert.Equal(120, UserdataManager.getPaperPoints());
        Assert.True(UserdataManager.throwableIsOwned("football"));
        Assert.False(UserdataManager.throwableIsOwned("banana"));
        Assert.True(UserdataManager.getAudioOn());

        // The hit raises the score from 3 to 4 and earns paper points, and both must be saved for
        // the next start.
        Run("swipe 0 3", "wait 2");
        int paper_points = UserdataManager.getPaperPoints();
        Assert.True(paper_points > 120);

        Restart();
        GameManager.GameState state = GameManager.getInstance().m_current_state;
        Assert.Equal(4, state.score);
        Assert.Equal(7, state.hi_score);
        // The multiplier progress from that one hit is kept across the restart as well.
        Assert.Equal(1, state.multiplier_state.progress);
        Assert.Equal(paper_points, UserdataManager.getPaperPoints());
        Assert.True(UserdataManager.throwableIsOwned("football"));
    }

    [Fact]
    public void DebugResetInTheSettingsMakesTheNextStartAFirstRun()
    {
        Launcher.boot();
        // ResetUserDataButton clears the initialized flag. After the restart it is a first run
        // again: one session and no hi score.
        Run("swipe 0 3", "wait 2", "click MenuButton", "click SettingsTab", "click ResetUserDataButton");
        Assert.False(UserdataManager.hasBeenInitialized());

        Restart();
        Assert.Equal(1, UserdataManager.getSessionCount());
        Assert.Equal(0, GameManager.getInstance().m_current_state.hi_score);
    }
}
