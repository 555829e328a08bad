using System;
using System.Globalization;
using Host;
using UnityEngine;
using Xunit;
using static TestHost;

// Power-ups and throwables, bought in the store with the menu's buttons and used in play, from a first boot on a new
// device (the tutorial's first throw has no wind).
public class PowerupTests
{
    public PowerupTests()
    {
        TestHost.Reset();
        Launcher.boot();
    }

    static GameManager game { get { return GameManager.getInstance(); } }
    static int score { get { return game.m_current_state.score; } }

    // Paper points through the game's own purchase of them.
    static void give(int paper_points)
    {
        game.purchasePaperPoints(paper_points);
    }

    static void buyPowerup(string button)
    {
        Run("click MenuButton", "click StoreTab", "click PowerupsTab", "click " + button);
    }

    static void chooseThrowable(string button)
    {
        Run("click MenuButton", "click StoreTab", "click ThrowablesTab", "click " + button);
    }

    static void hitThenMiss()
    {
        Run("swipe 0 3", "wait 2", "swipe 5 0", "wait 4");
    }

    // The swipe along the path the HUD shows: straight up turned by the path's rotation.
    static void followSwipePath()
    {
        Quaternion turn = Hud.m_swipe_path_base.transform.rotation;
        Run(string.Format(CultureInfo.InvariantCulture, "swipe {0} {1}", -6f * turn.z * turn.w, 3f * (turn.w * turn.w - turn.z * turn.z)));
    }

    static bool notAvailableShown()
    {
        return Hud.m_generic_popup_animator.GetBool("on") && Hud.m_generic_popup_title.text == "Not available";
    }

    [Fact]
    public void RewindUndoesTheMissOneLevelDeep()
    {
        hitThenMiss();
        give(100);

        buyPowerup("rewind_name");
        Run("wait 2");
        Assert.Equal(1, score);
        Assert.Equal("Score: 1", Hud.m_current_score_text.text);

        int paper_points = UserdataManager.getPaperPoints();
        buyPowerup("rewind_name");
        Assert.True(notAvailableShown());
        Assert.Equal(paper_points, UserdataManager.getPaperPoints());
    }

    [Fact]
    public void RewindToAFullMeterAtX6StaysAtX6()
    {
        give(400);
        for (int level = 1; level < 6; level++)
            buyPowerup("multiplier_boost_name");
        while (game.m_current_state.multiplier_state.progress < 7)
            HitInTheWind();
        int hits = score;
        Run("swipe 5 0", "wait 4");

        buyPowerup("rewind_name");
        Run("wait 2");
        Assert.Equal(6, game.m_current_state.multiplier_state.level);
        HitInTheWind();

        Assert.Equal(hits + 1, score);
        Assert.Equal(6, game.m_current_state.multiplier_state.level);
    }

    [Fact]
    public void BiggerBasketCatchesAThrowBesideTheRimThenShrinks()
    {
        give(100);
        buyPowerup("bigger_basket_name");
        Transform basket = game.m_baskets[0].transform;
        Assert.Equal(1.5f, basket.localScale.x);

        Run("swipe 0.45 3", "wait 2");

        Assert.Equal(1, score);
        Assert.Equal(1f, basket.localScale.x);
    }

    [Fact]
    public void SwipePathShowsTheSwipeThatBeatsTheWind()
    {
        // The tutorial: two throws without wind, one along its own swipe path into the wind, then one more.
        Run("swipe 0 3", "wait 2", "swipe 0 3", "wait 2");
        followSwipePath();
        Run("wait 2", "swipe 5 0", "wait 4");
        Assert.NotEqual(0f, game.Wind);
        give(100);

        buyPowerup("swipe_path_name");
        Assert.True(Hud.m_swipe_path_base.activeSelf);
        followSwipePath();
        Run("wait 2");

        Assert.Equal(1, score);
    }

    [Fact]
    public void VacuumDrawsASideThrowIntoTheBasket()
    {
        give(150);
        buyPowerup("vacuum_name");
        Run("swipe 5 0", "wait 2");

        Assert.Equal(1, score);
    }

    [Fact]
    public void MultiplierBoostRaisesTheMeterAtThePriceOfItsLevel()
    {
        give(100);
        buyPowerup("multiplier_boost_name");
        Run("wait 1");
        Assert.Equal(2, game.m_current_state.multiplier_state.level);

        int paper_points = UserdataManager.getPaperPoints();
        buyPowerup("multiplier_boost_name");

        Assert.Equal(3, game.m_current_state.multiplier_state.level);
        Assert.Equal(paper_points - 50, UserdataManager.getPaperPoints());
    }

    [Fact]
    public void OffSwitchStopsTheWindForAStraightThrow()
    {
        game.Wind = 3f;
        give(50);

        buyPowerup("off_switch_name");
        Assert.Equal(0f, game.Wind);
        Run("swipe 0 3", "wait 2");

        Assert.Equal(1, score);
    }

    [Fact]
    public void FreezeStopsTheInternsMovingBasketForOneThrow()
    {
        Run("click MenuButton", "click LevelsTab", "click intern_level_name", "wait 3");
        Assert.Equal("Intern", game.Level);
        Transform basket = game.m_baskets[0].transform;
        give(100);

        buyPowerup("freeze_name");
        float x = basket.position.x;
        Run("wait 1");
        Assert.Equal(x, basket.position.x);

        Run("swipe 5 0", "wait 4");
        x = basket.position.x;
        Run("wait 0.5");
        Assert.NotEqual(x, basket.position.x);
    }

    [Fact]
    public void PowerupIsRefusedWhenPaperPointsAreShort()
    {
        buyPowerup("multiplier_boost_name");

        Assert.True(Hud.m_insufficient_funds_animator.GetBool("on"));
        Assert.Equal(1, game.m_current_state.multiplier_state.level);
    }

    [Fact]
    public void RewindIsRefusedAfterTheThrowableChanged()
    {
        hitThenMiss();
        give(150);
        chooseThrowable("crushedcola_name");
        int paper_points = UserdataManager.getPaperPoints();

        buyPowerup("rewind_name");

        Assert.True(notAvailableShown());
        Assert.Equal(0, score);
        Assert.Equal(paper_points, UserdataManager.getPaperPoints());
    }

    [Fact]
    public void OwnedThrowableIsSwitchedToForFree()
    {
        UserdataManager.purchaseThrowable("football");

        chooseThrowable("football_name");

        Assert.Equal("football", game.BallName);
        Assert.Equal("football", game.ReadyBall.GetComponent<BallBehavior>().m_properties.ball_type);
        Assert.Equal(0, UserdataManager.getPaperPoints());
    }

    [Fact]
    public void BoughtThrowableStaysOwnedAndChosenAfterARestart()
    {
        give(250);
        Run("wait 1");
        int paper_points = UserdataManager.getPaperPoints();
        chooseThrowable("football_name");
        Assert.Equal(paper_points - 200, UserdataManager.getPaperPoints());

        TestHost.Restart();
        Launcher.boot();

        Assert.True(UserdataManager.throwableIsOwned("football"));
        Assert.Equal("football", game.BallName);
    }

    [Fact]
    public void ThrowableTooDearIsRefused()
    {
        give(50);
        chooseThrowable("crushedcola_name");

        Assert.True(Hud.m_insufficient_funds_animator.GetBool("on"));
        Assert.False(UserdataManager.throwableIsOwned("crushedcola"));
        Assert.Equal("paper_ball", game.BallName);
    }

    [Fact]
    public void LockedThrowableStaysLockedUntilItsAchievementIsDone()
    {
        give(250);
        chooseThrowable("tomato_name");
        Assert.Equal("Locked", Hud.m_generic_popup_title.text);
        Assert.False(UserdataManager.throwableIsOwned("tomato"));

        UserdataManager.setAchievementProgress("miss_shots", 1);
        Run("click PopupButton", "click CloseButton");
        chooseThrowable("tomato_name");

        Assert.Equal("tomato", game.BallName);
    }

    [Fact]
    public void HeavyThrowableIsSwipedAsHeavy()
    {
        UserdataManager.purchaseThrowable("football");
        chooseThrowable("football_name");
        string printed = Printed(() => Run("swipe 0 3"));

        Assert.Contains("[sound] swipe_heavy_object", printed);
    }

    // The highest rebound of a ball thrown to the side onto the floor.
    static float rebound(string throwable)
    {
        UserdataManager.purchaseThrowable(throwable);
        chooseThrowable(throwable + "_name");
        Run("wait 1");
        BallBehavior ball = Launcher.readyBall();
        Run("swipe 5 0");
        float fall = 0f, rise = 0f;
        for (int i = 0; i < 180; i++)
        {
            Launcher.step();
            float speed = ball.m_rigidbody.velocity.y;
            fall = Math.Min(fall, speed);
            if (fall < 0f)
                rise = Math.Max(rise, speed);
        }
        Run("wait 3");
        return rise;
    }

    [Fact]
    public void BouncyThrowableReboundsFromTheFloorWhereAPaperBallBarelyDoes()
    {
        float paper = rebound("paper_ball");
        float bouncy = rebound("bouncy_ball");

        Assert.True(bouncy > 2f * paper, "bouncy " + bouncy + ", paper " + paper);
    }

    [Fact]
    public void BurningThrowableSetsThePaperBallItLandsOnAlight()
    {
        BallBehavior paper = Launcher.readyBall();
        game.Wind = 0f;
        Run("swipe 5 0", "wait 4");
        UserdataManager.purchaseThrowable("burning_ball");
        chooseThrowable("burning_ball_name");
        Run("wait 1");
        Assert.True(Launcher.readyBall().m_fire_particles[0].gameObject.activeSelf);
        Assert.False(paper.m_fire_particles[0].gameObject.activeSelf);

        game.Wind = 0f;
        Run("swipe 5 0", "wait 2");

        Assert.True(paper.m_fire_particles[0].gameObject.activeSelf);
    }
}
