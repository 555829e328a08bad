using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using static TestHost;

// The level props (host/Scenes/Props.cs): fire, water and aquarium, the boss and his coffee cup, and the characters
// (the moving basket and its freeze: PowerupTests). Each test starts a new device on the prop's level with the throwable it needs, and throws with no
// wind, so that a swipe lands where Props.cs says.
public class PropsTests
{
    static void start(string level, string throwable = "paper_ball")
    {
        TestHost.Reset();
        UserdataManager.setCurrentLevel(level);
        UserdataManager.purchaseThrowable(throwable);
        UserdataManager.setCurrentThrowable(throwable);
        Launcher.boot();
    }

    static void runUntil(Func<bool> done)
    {
        for (int i = 0; i < 600 && !done(); i++)
            Launcher.step();
    }

    static string[] states(string name)
    {
        return GameObject.Find(name).GetComponent<PropAnimator>().m_entered.ToArray();
    }

    static string material(string name)
    {
        return GameObject.Find(name).GetComponent<MeshRenderer>().material.name;
    }

    static int progress(string achievement)
    {
        return UserdataManager.getAchievementProgress(achievement);
    }

    [Fact]
    public void BurningBallSetsTheComputerOnFireThatGrowsIntoPlaceFollowsTheWindAndGrantsItsAchievement()
    {
        start("Medium", "burning_ball");
        Throw("3 4");

        GameObject fire = GameObject.Find("Fire(Clone)");
        Assert.Equal(new Vector3(1f, 1f, 1.5f), fire.transform.localScale);
        Assert.Equal(2.86f, fire.transform.position.x, 3);
        Assert.Equal(2f, fire.transform.position.y, 3);
        Assert.Equal(1, progress("overclocked_cpu"));

        FireManager.getInstance().setWind(3f);
        Launcher.run(3f);
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[8];
        fire.GetComponent<ParticleSystem>().GetParticles(particles);
        Assert.Equal(0.99f, particles[0].velocity.x, 2);
    }

    [Fact]
    public void ObjectCatchesFireOnlyFromABurningBallAndOnlyOnce()
    {
        start("Medium");
        Throw("3 4");
        Assert.Null(GameObject.Find("Fire(Clone)"));

        GameManager.getInstance().newBallSelected("burning_ball");
        Throw("3 4");
        PT2Ball again = (PT2Ball)Throw("3 4");
        Assert.Contains("cpu_tower", again.m_objects_hit);
        Assert.NotNull(GameObject.Find("Fire(Clone)"));
        Assert.Equal(1, progress("overclocked_cpu"));
    }

    [Fact]
    public void HittingTheFilingCabinetFilesTheBurningPapersAwayAndPutsTheirFireOut()
    {
        start("Medium", "burning_ball");
        GameObject papers = GameObject.Find("paper_stack");
        Throw("-1 0");
        GameObject fire = GameObject.Find("Fire(Clone)");
        Assert.NotNull(fire);

        Throw("-3 4");
        Assert.True(fire == null);
        Assert.False(papers.activeSelf);
        Assert.True(GameObject.Find("paper_stack_filed").activeSelf);
        Assert.Equal("drawer_open", material("drawer"));
        Assert.Equal(new[] { "Open" }, states("filing_cabinet"));
        Assert.Equal(1, progress("file_this"));
    }

    [Fact]
    public void FilingCabinetReactsOnlyOnce()
    {
        start("Medium");
        Throw("-3 4");
        PT2Ball again = (PT2Ball)Throw("-3 4");
        Assert.Contains("filing_cabinet", again.m_objects_hit);

        Assert.Equal(new[] { "Open" }, states("filing_cabinet"));
        Assert.Equal(1, progress("file_this"));
    }

    [Fact]
    public void BallEnteringTheAquariumWaterSplashesSlowsAndUnlocksItsAchievementThenScoresInTheChestLeavingTheAquariumWhole()
    {
        start("Boss");
        BallBehavior ball = Throw("4 3", 0f);
        runUntil(() => ball.m_rigidbody.drag == 10f);

        Assert.Equal(2f, ball.m_rigidbody.angularDrag);
        Assert.True(ball.m_rigidbody.velocity.magnitude < 2f);
        Assert.NotNull(GameObject.Find("splash_small(Clone)"));

        Launcher.run(3f);
        Assert.Equal(1, GameManager.getInstance().m_current_state.score);
        Assert.NotNull(GameObject.Find("aquarium_glass"));
        // The fish tank's achievement, unlocked by the first ball in it only.
        Assert.Equal("Here Fishy", Hud.m_achievements_title.text);
        Func<int> unlocks = () => Events().Count(e => e == "[game services] achievement here_fishy unlocked");
        int unlocked = unlocks();
        Throw("4 3");
        Assert.Equal(unlocked, unlocks());
    }

    [Fact]
    public void GrenadeBreaksTheAquariumByItsGlassThroughItsSideAndFromTheChest()
    {
        foreach (string swipe in new[] { "3 4", "1 0", "4 3" })
        {
            start("Boss", "grenade");
            AquariumBehavior aquarium = UnityEngine.Object.FindObjectOfType<AquariumBehavior>();
            Throw(swipe);

            Assert.False(aquarium.m_intact_pieces[0].activeSelf);
            Assert.False(aquarium.m_intact_pieces[1].activeSelf);
            Assert.True(aquarium.m_destroyed_pieces[0].activeSelf);
        }
    }

    [Fact]
    public void GrenadeOnTheBossMakesHimReactExplosivelyBurnsHimAndGrantsItsAchievement()
    {
        start("Boss", "grenade");
        string printed = Printed(() => Throw("-3 4"));

        // The grenade is gone, and its throw is told all the same.
        Assert.Contains("[ball] grenade thrown at main_basket explodes at x = -3.", printed);

        Assert.Equal(new[] { "HitExplosive" }, states("character_boss"));
        Assert.Equal("boss_burned", material("boss_body"));
        Assert.Equal(1, progress("no_you_come_in"));
    }

    [Fact]
    public void BossTakesAStaplerHeavilyAndABurningBallLightlyEachWithItsAchievement()
    {
        start("Boss", "stapler");
        Throw("-3 4");
        GameManager.getInstance().newBallSelected("burning_ball");
        Throw("-3 4");

        Assert.Equal(new[] { "HitHeavy", "HitLight" }, states("character_boss"));
        Assert.Equal("boss", material("boss_body"));
        Assert.Equal(1, progress("stapling_it_to_the_man"));
        Assert.Equal(1, progress("no_youre_fired"));
    }

    [Fact]
    public void BossCoffeeCycleAndSleepRunOnHisAnimationEvents()
    {
        start("Boss");
        GameObject cup = GameObject.Find("coffee_cup_root");

        Commands.run("event character_boss decideOnCoffee");
        Assert.Contains(Assert.Single(states("character_boss")), new[] { "CoffeeTime", "FallAsleep" });
        Commands.run("event character_boss removeCup");
        Assert.False(cup.activeSelf);
        Commands.run("event character_boss replaceCup");
        Assert.True(cup.activeSelf);

        Assert.Contains("[sound] boss_Snoring", Printed(() => Commands.run("event character_boss snoreCycle")));
    }

    [Fact]
    public void BallLandingInTheCoffeeScoresAndFloatsThereUntilTheBossRemovesIt()
    {
        start("Boss");
        Animator boss = GameObject.Find("character_boss").GetComponent<Animator>();
        Throw("-1 3");

        Assert.Equal(1, GameManager.getInstance().m_current_state.score);
        Assert.True(boss.GetBool("FloaterInTheBowl"));
        Commands.run("event character_boss removeBallFromCoffee");
        Assert.False(boss.GetBool("FloaterInTheBowl"));
    }

    [Fact]
    public void JerkReactsToATomatoWithToughCrowd()
    {
        start("Easy", "tomato");
        Throw("3 4");

        Assert.Equal(new[] { "HitLight" }, states("character_jerk"));
        Assert.Empty(states("character_sjp"));
        Assert.Equal(1, progress("tough_crowd"));
    }

    [Fact]
    public void GrenadeWrecksTheJerksChairStartlingTheCoworker()
    {
        start("Easy", "grenade");
        Throw("3 4");

        Assert.Equal(new[] { "HitExplosive" }, states("character_jerk"));
        Assert.Equal(new[] { "HitExplosive" }, states("character_sjp"));
        Assert.Equal("burned", material("jerk_chair"));
        Assert.Equal("burned", material("character_jerk"));
        Assert.Equal(1, progress("destroy_chair"));
    }

    [Fact]
    public void AccountantCheersANewBestAndSighsAtTheLostStreak()
    {
        start("Medium");
        Throw("0 3");
        Throw("5 0");

        Assert.Equal(new[] { "NewBest", "StreakEnd" }, states("character_accountant"));
    }

    [Fact]
    public void AccountantsStatesShowTheCalculatorSpinningAndHideIt()
    {
        start("Medium");
        GameObject calculator = GameObject.Find("calculator");
        Throw("0 3");
        Assert.Equal(new[] { "Spin" }, states("calculator"));

        // The calculator's toggles are valid events, with no Animator parameter of their name.
        GameObject.Find("character_accountant").GetComponent<Dragonvale.ChildStateController>().RemoveInvalidEvents();
        Throw("5 0");
        Assert.False(calculator.activeSelf);
    }

    [Fact]
    public void AccountantStopsTypingWhileHeSighs()
    {
        start("Medium");
        Animator accountant = GameObject.Find("character_accountant").GetComponent<Animator>();
        int typing = accountant.GetLayerIndex("Typing");
        Throw("0 3");
        Throw("5 0", 0f);
        runUntil(() => states("character_accountant").Length == 2);

        Assert.Equal(0f, accountant.GetLayerWeight(typing));
        Launcher.run(1f);
        Assert.Equal(1f, accountant.GetLayerWeight(typing));
    }

    [Fact]
    public void ClickingTheAccountantMakesHimWaveHalfASecondLater()
    {
        start("Medium");
        Commands.run("click character_accountant");
        Assert.Empty(states("character_accountant"));

        Launcher.run(0.5f);
        Assert.Equal(new[] { "Wave" }, states("character_accountant"));
    }
}
