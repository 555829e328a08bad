/*
 * Runs one level of a ball-tossing game. Start loads the Audio scene (if MasterAudio is absent)
 * and the HUD scene additively, loads ball prefabs and hit effects, restores the saved state for
 * the level, spawns the first ball and rolls the wind. swipeComplete marks a toss as in progress.
 * The result comes back through recordHit, recordDeferredHit or recordMiss, which update score,
 * multiplier and paper points, save the state, and notify missions, analytics, achievements and
 * ads. tossComplete then resets basket powerups, spawns the next ball and rolls new wind. A
 * current/previous GameState pair backs the rewind powerup, and private flags set by the powerup
 * methods feed powerupIsAvailable and TossingPermitted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DarkTonic.MasterAudio;

/// <summary>
/// Needs LevelInformation and FireManager on the same GameObject. The loaded scenes must also
/// contain a MaterialsManager, an InputManager, a PlaylistController and a Camera, all of which
/// Start and calculateBallStartPos look up.
/// </summary>
public class GameManager : MonoBehaviour
{
    //============General variables============
    private static int levels_this_session = 0;

    [SerializeField]
    public BasketBehavior[] m_baskets;

    [SerializeField]
    public GameState m_current_state;

    [SerializeField]
    public GameState m_previous_state;

    [SerializeField]
    public RewindBallState m_rewind_state;

    private GameObject pt1_ball;    //The actual launched ball gameobject in the scene
    /// <summary>
    /// Filled by buildBallPrefabReferences, keyed by each prefab's BallBehavior ball_type;
    /// setupPrototypeBall falls back to the "paper_ball" entry.
    /// </summary>
    private Dictionary<string, GameObject> pt2_ball_dictionary;     //Ball Prototypes that can be fetched at need
    /// <summary>
    /// The prefab that createNewBall and createRewindBall instantiate; setupPrototypeBall swaps it.
    /// </summary>
    private GameObject active_prototype_ball;

    /// <summary>
    /// Hands out a PhysicsMaterial2D per ball in createNewBall; each material goes back through
    /// returnPhysicsMaterialToPool before its ball is destroyed.
    /// </summary>
    private MaterialsManager m_material_manager;
    private LevelInformation m_level_info;

    // Setting up local variables to clean up my code
    const float REWIND_ROLL_PROBABILITY = .5f;
    /// <summary>
    /// A new ball spawns this far below BALL_LAUNCH_POS, and introduceNewBall slides it up over
    /// INTRO_TIME seconds.
    /// </summary>
    const float INTRO_Y_OFFSET = 1f;
    const float INTRO_TIME = .1f;
    /// <summary>
    /// When a new ball pushes the count above this, createNewBall destroys the oldest one at index
    /// 0, so at most 20 stay in the list.
    /// </summary>
    const int MAX_BALLS = 20;    //Max balls allowed in score (affects performance)

    //============Handles to external components============
    private FireManager fire_manager;


    //============Dynamic gameplay variables============
    private List<GameObject> m_active_balls;
    /// <summary>
    /// Set by recordHit; the LastHitBasket property is only usable after the first hit.
    /// </summary>
    private BasketBehavior last_hit_basket;
    /// <summary>
    /// Six effect prefabs; index i serves multiplier level i + 1.
    /// </summary>
    private GameObject[] post_it_effects;
    /// <summary>
    /// Found by the tags FanLeft and FanRight. setWind toggles these fans only when both exist.
    /// </summary>
    private GameObject m_left_fan;
    private GameObject m_right_fan;

    /// <summary>
    /// Randomly rolled values lie between -6 and 6. A positive value shows the left fan and a
    /// negative value shows the right fan.
    /// </summary>
    private float m_wind = 0;
    private HUDRelay m_hud;

    private string m_current_level_name;
    private string m_active_ball_name;

    /// <summary>
    /// Local copy of the saved balance, always replaced by the value incrementPaperPoints returns
    /// rather than updated by hand.
    /// </summary>
    private int m_paper_points;

    [HideInInspector]
    public bool m_vacuum_active = false;

    [HideInInspector]
    public float m_forced_endpoint;

    //Powerup-related internal state tracking
    private bool m_rewind_in_progress;
    /// <summary>
    /// True from swipeComplete until tossComplete, which keeps TossingPermitted false for the whole
    /// flight.
    /// </summary>
    private bool m_toss_in_progress;
    /// <summary>
    /// Cleared by tossComplete; it blocks a second bigger basket on the same shot.
    /// </summary>
    private bool m_enlarged_basket;
    /// <summary>
    /// Set by getPerfectSwipeAngle and cleared by tossComplete.
    /// </summary>
    private bool m_showing_swipe_path;
    /// <summary>
    /// Set by executeFreeze; tossComplete calls unfreezeBasket when it is true.
    /// </summary>
    private bool m_basket_frozen;
    /// <summary>
    /// Set when a different throwable is picked and cleared on the next swipe; while it is set,
    /// powerupIsAvailable refuses rewind.
    /// </summary>
    private bool m_changed_throwable_since_swipe;
    // Generic access stuff
    private bool m_popup_showing;
    /// <summary>
    /// Starts true; only the TossingPermitted setter writes it.
    /// </summary>
    private bool m_menu_hidden = true;

    // T119589: debug override wind control variable
    private bool force_zero_wind;

    // Keep track of consecutive misses for the mission notification system
    private int consecutive_misses;

    // T180792, 210480 - 23Sept16 (v7.44) more wind overrides.
    private bool force_nonzero_wind;


    // Analytics time-keeping
    private float time_spent_pondering;

    /// <summary>
    /// Assigned in Start, so getInstance returns null until this manager's Start has run.
    /// </summary>
    private static GameManager s_instance = null;

    public static GameManager getInstance()
    {
        return s_instance;
    }

    public static void newLevelLoaded()
    {
        levels_this_session++;
    }

    public static int levelsPlayedThisSession()
    {
        return levels_this_session;
    }

    public float Wind { get { return m_wind; } set { m_wind = value; } }

    /// <summary>
    /// Reads the name of last_hit_basket, so it needs at least one recordHit before use.
    /// </summary>
    public string LastHitBasket { get { return last_hit_basket.name; } }

    /// <summary>
    /// Asks LevelLoader on every call instead of using the cached m_current_level_name.
    /// </summary>
    public string Level { get { return LevelLoader.incomingLevel(); } }

    public string BallName { get { return m_active_ball_name; } }

    /// <summary>
    /// Returns the launch point that Start cached from calculateBallStartPos.
    /// </summary>
    public Vector3 BALL_START_POS { get { return BALL_LAUNCH_POS; } }
    /// <summary>
    /// The most recently created ball is the one ready to throw; it returns null when the list is
    /// empty.
    /// </summary>
    public GameObject ReadyBall
    {
        get
        {
            if (m_active_balls.Count == 0)
            {
                return null;
            }

            return m_active_balls[m_active_balls.Count - 1];
        }
    }

    public bool MenuHidden { get { return m_menu_hidden; } }

    /// <summary>
    /// Tossing needs all five conditions at once. The setter writes only m_menu_hidden, so setting
    /// true re-enables tossing only if the other four allow it.
    /// </summary>
    public bool TossingPermitted
    {
        get
        {
            bool permitted = !m_rewind_in_progress
                && !m_toss_in_progress
                && m_menu_hidden
                && !m_popup_showing
                && !transient_input_block;
            return permitted;
        }
        set { m_menu_hidden = value; }
    }

    // T183998 - Removing some frames on Android by forcing Unity to aim for 60fps
    //Call as soon as possible in script execution
    IEnumerator Start()
    {
        // These run first because setupPrototypeBall, createNewBall and createHitBasketEffect read
        // the dictionary and effect array they build.
        buildBallPrefabReferences();
        buildPostItReferences();
        Application.targetFrameRate = 60;

        // Assigned before the first yield, so other scripts can reach the manager while the extra
        // scenes are still loading.
        s_instance = this;


        m_level_info = GetComponent<LevelInformation>();
        m_material_manager = GameObject.FindObjectOfType<MaterialsManager>();

        //Attempp to cache where our balls will start from  
        BALL_LAUNCH_POS = calculateBallStartPos();


        // setWind forwards each wind change to this component, so it must be set before setupLevel
        // runs.
        fire_manager = GetComponent<FireManager>();

        // The UnityEngine.Object converts to false when no MasterAudio exists, so the Audio scene
        // is loaded only once per session.
        bool audio_loaded = GameObject.FindObjectOfType<MasterAudio>();
        if (!audio_loaded)
        {
            var audio_op = SceneManager.LoadSceneAsync("Audio", LoadSceneMode.Additive);

            // Polls once per end-of-frame until the additive load finishes; saved audio settings
            // are applied only after that.
            while (!audio_op.isDone)
            {
                yield return new WaitForEndOfFrame();
            }

            UserdataManager.setAudio();
        }

        // A leftover loading camera has its AudioListener turned off so that it does not compete
        // with the one in the level.
        GameObject loading_camera = GameObject.Find("LoadingCamera");
        if (loading_camera != null)
        {
            AudioListener loading_listener = loading_camera.GetComponent<AudioListener>();
            loading_listener.enabled = false;
        }

        MasterAudio.PlaySoundAndForget("Crumple");

        InputManager input_manager = FindObjectOfType<InputManager>();
        // OnDestroy removes this subscription.
        input_manager.m_backbutton_delegate += backbuttonPressed;

        // HUDRelay lives in this scene, so m_hud can only be looked up after the load completes.
        var op = SceneManager.LoadSceneAsync("HUD", LoadSceneMode.Additive);
        while (!op.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        LevelLoader.levelLoadCompleted();

        m_hud = GameObject.FindObjectOfType<HUDRelay>();

        //Initialize local throwables so we are guaranteed to have at least one in the game. This fixes a bug where the IAP event that grants this might not fire in some circumstances
        UserdataManager.purchaseThrowable("paper_ball");

        if (m_hud == null)
        {
            Debug.LogError("HUDRelay not found! All HUD components will be broken!");
        }

        // The HUD wind arrow is placed where this level's LevelInformation says.
        Vector2 wind_arrow_position = m_level_info.wind_arrow_position;
        m_hud.setWindArrowPosition(wind_arrow_position);

        // Created here, so ReadyBall and createNewBall cannot be used before this point of Start.
        m_active_balls = new List<GameObject>();

        //Load player's last ball type
        m_active_ball_name = UserdataManager.getCurrentThrowable();
        // The prototype must be chosen before createNewBall instantiates it.
        setupPrototypeBall(m_active_ball_name);
        createNewBall();

        // Loads the saved score, multiplier and wind, which needs m_hud and fire_manager already
        // set.
        setupLevel();

        string level = LevelLoader.incomingLevel();
        if (level == string.Empty)
        {
            level = m_current_level_name;
        }

        PlaylistController m_playlist_controller = GameObject.FindObjectOfType<PlaylistController>();
        // The music playlist is picked by level name.
        m_playlist_controller.ChangePlaylist(level, true);

        //Save the AB test group the player is in
        string ab_test_group = SwrveManager.getResourceAttributeString("ab_info", "ab_group_name");
        UserdataManager.recordABTestGroup(ab_test_group);
        float aim_assist = SwrveManager.getResourceAttributeFloat("aim_assist", "assist_amount");

        // Stores the group name and aim-assist amount read from the remote resource attributes.
        UserdataManager.recordAimAssist(aim_assist);

        AdManager.attemptShowBannerAd("gameplay");

        IAPManager.consumeOutstandingPurchases(false);

        MissionManager.startMissionSystem();
    }

    private static Dictionary<string, int> gb;

    /// <summary>
    /// Removes the back button handler so that InputManager no longer calls into a destroyed
    /// manager; it is skipped when InputManager is gone or has no subscribers.
    /// </summary>
    public void OnDestroy()
    {
        InputManager input_manager = FindObjectOfType<InputManager>();
        if (input_manager && input_manager.m_backbutton_delegate != null)
        {
            input_manager.m_backbutton_delegate -= backbuttonPressed;
        }
    }

    /// <summary>
    /// The popup flag blocks tossing and makes backbuttonPressed close only the popup.
    /// </summary>
    public void showPopup()
    {
        m_popup_showing = true;
    }

    public void hidePopup()
    {
        m_popup_showing = false;
    }

    public void returnToMenu()
    {
        SceneManager.LoadScene("RootScene");
    }

    /// <summary>
    /// Starts a toss. The pondering time is read only when toss reporting is on, and recordHit or
    /// recordMiss later send it with the analytics event.
    /// </summary>
    public void swipeComplete(float swipe_angle)
    {
        UserdataManager.incrementTotalObjectsThrown();

        if (UserdataManager.shouldReportTossEvents())
        {
            time_spent_pondering = TimeTracker.endShotPonderingTime();
        }

        m_hud.dismissMissionNotification(false);

        m_hud.setSwipeDirection(swipe_angle);

        // Stays true until tossComplete, so no second swipe is accepted mid-flight.
        m_toss_in_progress = true;
        m_hud.hidePrivacyPolicy();
        m_hud.disablePauseMenuAccess();
        m_hud.hideRewindTab();
        // Clearing this lets rewind become available again for the shot just thrown.
        m_changed_throwable_since_swipe = false;
        m_hud.hideSwipePath();
    }

    /// <summary>
    /// Ends a toss. A scored or explicitly discarded ball is destroyed, and a missed ball stays in
    /// the scene and counts toward MAX_BALLS until createNewBall prunes it.
    /// </summary>
    public void tossComplete(bool ball_in_basket, BallBehavior old_ball, bool destroy_immediately = false)
    {
        //Restore any basket changes so the next shot starts with a fresh state
        for (int i = 0; i < m_baskets.Length; i++)
        {
            if (m_baskets[i].m_upsized)
            {
                m_baskets[i].restore();
            }

            if (m_baskets[i].m_vacuum_active)
            {
                m_baskets[i].deactivateVacuum();
            }
        }

        MissionManager.reportShotTaken();

        //Disable all active basket powerups, as position has been returned to default
        m_enlarged_basket = false;
        m_vacuum_active = false;
        m_showing_swipe_path = false;

        if (m_basket_frozen)
        {
            unfreezeBasket();
        }

        if (ball_in_basket || destroy_immediately)
        {
            // The ball being finished is taken to be the last entry of m_active_balls. Its physics
            // material is returned via old_ball before the list entry is destroyed.
            int last_index = m_active_balls.Count - 1;

            returnPhysicsMaterialToPool(old_ball.gameObject);

            GameObject.Destroy(m_active_balls[last_index]);
            m_active_balls.RemoveAt(last_index);
        }
        createNewBall();
        // A fresh random wind is rolled for every shot, subject to the force flags.
        setWind();

        m_toss_in_progress = false;
        m_hud.enablePauseMenuAccess();
    }

    /// <summary>
    /// The current ready ball is dropped from m_active_balls, and a ball of the chosen type takes
    /// its place at the launch point.
    /// </summary>
    public void newBallSelected(string ball_name)
    {
        if (ReadyBall != null)
        {
            //Remove random toss position seed from prior ball
            ReadyBall.GetComponent<BallBehavior>().removeFromTossPosition();
            m_active_balls.Remove(ReadyBall);
        }

        TimeTracker.endShotPonderingTime();

        // Only an actual change of type reports to missions and blocks rewind; picking the same
        // ball again does neither.
        if (ball_name != m_active_ball_name)
        {
            MissionManager.reportThrowableChosen();
            m_changed_throwable_since_swipe = true;
        }
        m_active_ball_name = ball_name;
        setupPrototypeBall(ball_name);
        createNewBall();

        //Persist this player's new most recently used ball
        UserdataManager.setCurrentThrowable(ball_name);
    }

    /// <summary>
    /// The old balance goes to the HUD so it can animate from the previous value to the new one.
    /// </summary>
    public void awardMissionPaperPoints(GameObject start_go, int total_points)
    {
        int previous_paper_points = m_paper_points;
        m_paper_points = UserdataManager.incrementPaperPoints(total_points);

        m_hud.createPaperPointsHUDEffectForMission(start_go.transform.position, previous_paper_points, total_points);
    }

    /// <summary>
    /// Awards points without changing score, streak or multiplier progress, and removes the ball
    /// from m_active_balls so later pruning leaves it alone.
    /// </summary>
    public void recordDeferredHit(BasketBehavior hit_basket, int points_multiplier, BallBehavior ball)
    {
        GameObject ball_go = ball.gameObject;

        // For example, a ball multiplier of 2, basket value 5, multiplier level 3 and boost 1 give
        // 30 points.
        int total_points = getPaperPointBasketValue(points_multiplier, hit_basket);

        int previous_paper_points = m_paper_points;
        m_paper_points = UserdataManager.incrementPaperPoints(total_points);

        createHitBasketEffect(hit_basket.transform.position,
                                previous_paper_points,
                                total_points,
                                m_current_state.multiplier_state.level);

        m_active_balls.Remove(ball_go);

        UserdataManager.incrementShotsMadeByObject(ball.m_properties.ball_type);
    }

    public void returnPhysicsMaterialToPool(GameObject ball_go)
    {
        m_material_manager.returnMaterial(ball_go.GetComponent<Collider2D>().sharedMaterial);
    }

    public void recordHit(BasketBehavior hit_basket, BallBehavior ball)
    {
        int points_multiplier = ball.m_properties.point_multiplier;
        last_hit_basket = hit_basket;

        // The snapshot is taken before any change, so a rewind restores the state from before this
        // hit.
        pushLocalState();
        m_current_state.score++;

        m_hud.setScore(m_current_state.score);
        m_hud.endPulseWindDisplay();

        // Report streak to the mission system
        MissionManager.reportStreak(m_current_state.score);
        MissionManager.reportShotMade(m_current_level_name, m_active_ball_name);

        // Only a score beyond the stored high score raises the event, plays applause and updates
        // the HUD.
        if (m_current_state.score > m_current_state.hi_score)
        {
            //trigger event for achievements
            if (onNewHighScore != null)
            {
                onNewHighScore.Invoke();
            }
            MasterAudio.PlaySoundAndForget("applause");
            m_current_state.hi_score = m_current_state.score;

            m_hud.setHiScore(m_current_state.hi_score);
        }

        int previous_paper_points = m_paper_points;

        // Points use the multiplier level at the moment of the hit; only progress is incremented
        // here, never the level.
        int total_points = getPaperPointBasketValue(points_multiplier, hit_basket);
        
        m_paper_points = UserdataManager.incrementPaperPoints(total_points);

        m_current_state.multiplier_state.progress++;
        m_hud.transitionMultiplier(m_current_state.multiplier_state);

        // After pushLocalState, the previous state's multiplier level equals the level before this
        // hit, and that level selects the post-it effect.
        createHitBasketEffect(hit_basket.transform.position,
                                previous_paper_points,
                                total_points,
                                m_previous_state.multiplier_state.level);

        UserdataManager.incrementShotsMadeByObject(ball.m_properties.ball_type);
        pushGameStateToUserdata();

        if (UserdataManager.shouldReportTossEvents())
        {
            AnalyticsManager.sendObjectTossedEvent(m_wind,
                                                    true,
                                                    total_points,
                                                    ball.m_properties.ball_type,
                                                    time_spent_pondering);
        }

        AnalyticsManager.sendQueuedPowerupUsedEvent(true);

        UserdataManager.reportShotMade();
        GameServiceManager.reportScoresToLeaderboards(m_current_state.score, this.Level);

        // Check achievements
        AchievementsManager.checkAchievementsOnHit(this, ball);
        AchievementsManager.resetMissAchievementsOnShot(this);

        // T175361: interstitial reporting
        string interstitial_info = SwrveManager.getResourceAttributeString("interstitial_info", "interstitial_location");
        if (interstitial_info == "anywhere")
        {
            AdManager.attemptShowInterstitialAd("gameplay_interstitial");
        }

        // A hit breaks the run of misses that the popup threshold in recordMiss counts.
        consecutive_misses = 0;
    }

    private int getPaperPointBasketValue(int points_multiplier, BasketBehavior hit_basket)
    {
      // All four factors are multiplied, so any zero factor gives zero points.
      int total_points = points_multiplier * hit_basket.point_value * m_current_state.multiplier_state.level * TimedBoostManager.PPBoostMultiplier;
      return total_points;
    }

    public void recordMiss(BallBehavior ball)
    {
        // The snapshot is taken before the score reset, so a rewind can give the streak back.
        pushLocalState();

        bool using_bogus_swrve = false;
        if (m_current_state.score > 0)
        {
            if (onStreakLost != null)
            {
                onStreakLost.Invoke();
            }

            // Test whether player has lost their Hi-Score streak
            if (m_current_state.score == UserdataManager.getHighScoreForLevel(m_current_level_name))
            {
                MasterAudio.PlaySoundAndForget("Aww");

                //Record the streak loss for future reporting
                UserdataManager.reportRecordBreakingStreakLoss();

                // T174959: when the player has blown a record streak, show the rating prompt
                //          instead of the interstitial.
                if (UserdataManager.getRewindOffersMade() > 0)
                {
                    string rating_prompt_control = SwrveManager.getResourceAttributeString("rating_prompt", "prompt_location");
                    if (rating_prompt_control == "streak_loss")
                    {
                        // Respect the number of streaks that must be lost before showing a
                        // rating prompt.
                        int prompt_frequency = UserdataManager.getRecordBreakingStreaksLost();
                        if (prompt_frequency >= 5)
                        {
                            using_bogus_swrve = true;
                            UtilityPlatformManager.attemptShowRatingsDialog();
                        }
                    }
                }
            }

            //Present the user with the ability to rewind, but only for the first time they
            //get to the floating rewind mission, and only if they are close to a hi-score

            //Bugfix: Rewind doesn't work in the tutorial
            if (m_current_state.score > 1 &&
                UserdataManager.floatingMissionHasBeenPresented("use_a_powerup_floating") &&
                m_current_state.score >= (m_current_state.hi_score - 2))
            {
                float random_roll = Random.Range(0f, 1f);

                if (random_roll < REWIND_ROLL_PROBABILITY)
                {
                    m_hud.presentRewindOffer();
                }
            }

            // Only a positive score reaches this reset; a score of zero needs none.
            m_current_state.score = 0;
        }

        // Report the streak to the mission system
        MissionManager.reportStreak(m_current_state.score);

        m_hud.setScore(m_current_state.score);

        // Every miss drops the multiplier back to level 1 with no progress.
        m_current_state.multiplier_state.level = 1;
        m_current_state.multiplier_state.progress = 0;
        m_hud.transitionMultiplier(m_current_state.multiplier_state);

        pushGameStateToUserdata();

        if (UserdataManager.shouldReportTossEvents())
        {
            AnalyticsManager.sendObjectTossedEvent(m_wind,
                                                    false,
                                                    0,
                                                    ball.m_properties.ball_type,
                                                    time_spent_pondering);
        }

        AnalyticsManager.sendQueuedPowerupUsedEvent(false);

        UserdataManager.reportShotMissed();
        AchievementsManager.resetShotAchievementsOnMiss(this);
        AchievementsManager.checkAchievementsOnMiss(this);

        if (!using_bogus_swrve)
        {
            // T175361: interstitial reporting
            string interstitial_info = SwrveManager.getResourceAttributeString("interstitial_info", "interstitial_location");
            if (interstitial_info == "anywhere")
            {
                AdManager.attemptShowInterstitialAd("gameplay_interstitial");
            }
        }

        // T170350, 19July16, added x2 misses explainer mission popup
        consecutive_misses++;
        // The check is for exact equality, so the popup fires once when the run reaches the
        // threshold and not again until a hit resets the count.
        if (consecutive_misses == m_level_info.missed_shots_to_show_mission)
        {
            m_hud.forceMissionDisplayAfterConsecutiveMisses();
        }
    }

    //============Powerup support methods============

    //Returns true if the player could afford the amount
    public bool spendPaperPoints(int amount, bool spent_on_throwables)
    {
        if (m_paper_points >= amount)
        {
            m_paper_points = UserdataManager.incrementPaperPoints(-amount);
            m_hud.setPaperPoints(m_paper_points);

            if (spent_on_throwables)
            {
                UserdataManager.incrementPaperPointsSpentOnThrowables(amount);
            }
            else
            {
                UserdataManager.incrementPaperPointsSpentOnPowerups(amount);
            }

            return true;
        }

        return false;
    }

    public void purchasePaperPoints(int amount)
    {
        m_paper_points = UserdataManager.incrementPaperPoints(amount);

        // The HUD may not be loaded yet when a purchase arrives, so only the balance is updated
        // then.
        if (m_hud != null)
        {
            m_hud.setPaperPoints(m_paper_points);
        }
    }

    /// <summary>
    /// Uses the same emptiness test as powerupIsAvailable. A rewind granted by an ad reward is not
    /// reported to missions.
    /// </summary>
    public void executeRewind(bool incentivized_ad_reward = false)
    {
        if (m_previous_state == null)
        {
            Debug.Log("No previous state to rewind to");
            return;
        }
        else if (m_previous_state.wind == 0 && m_previous_state.hi_score == 0 && m_previous_state.score == 0)
        {
            Debug.Log("Previous state is completely empty, aborting");
            return;
        }

        if (!incentivized_ad_reward)
        {
            MissionManager.reportPowerupUsed();
        }

        MasterAudio.PlaySoundAndForget("Rewind");

        m_hud.disablePauseMenuAccess();
        m_rewind_in_progress = true;

        // popLocalState also resets the previous state, so an immediate second rewind finds it
        // empty and aborts.
        popLocalState();

        m_wind = m_current_state.wind;
        // The restored wind goes through setWind, which saves it, moves the fans and redraws any
        // swipe path.
        setWind(m_wind);
        m_hud.setWind(m_wind);

        m_hud.setScore(m_current_state.score);
        m_hud.setHiScore(m_current_state.hi_score);

        m_hud.transitionMultiplier(m_current_state.multiplier_state, true);

        pushGameStateToUserdata();

        if (m_rewind_state.original_ball != null)
        {
            m_active_balls.Remove(m_rewind_state.original_ball);
            returnPhysicsMaterialToPool(m_rewind_state.original_ball);
            GameObject.Destroy(m_rewind_state.original_ball);
        }

        // The replay ball appears at the launch point and is not added to m_active_balls.
        GameObject rewind_ball_go = createRewindBall();
        BallBehavior rewind_ball = rewind_ball_go.GetComponent<BallBehavior>();

        // Callback to show HUD after rewind completes
        VoidCallback hudCallback = () =>
        {
            m_rewind_in_progress = false;
            m_hud.enablePauseMenuAccess();
        };

        rewind_ball.showRewind(m_rewind_state, hudCallback);
    }

    /// <summary>
    /// An unknown powerup name logs an error and returns false.
    /// </summary>
    public bool powerupIsAvailable(string powerup)
    {
        switch (powerup)
        {
            case "rewind":
                {
                    if (m_previous_state == null)
                    {
                        Debug.Log("No previous state to rewind to");
                        return false;
                    }
                    else if (m_previous_state.wind == 0 && m_previous_state.hi_score == 0 && m_previous_state.score == 0)
                    {
                        return false;
                    }
                    // T183382 Bug: Player can rewind after switching to new ball type
                    else if(m_changed_throwable_since_swipe)
                    {
                        return false;
                    }

                    return true;
                }
            case "bigger_basket":
                {
                    if (m_enlarged_basket)
                    {
                        return false;
                    }

                    return true;
                }
            case "swipe_path":
                {
                    if (m_showing_swipe_path)
                    {
                        return false;
                    }

                    // T186539 vacuum and swipe Path are not meant to be stacked.
                    if (m_vacuum_active)
                    {
                        return false;
                    }

                    //Bugfix: Swipe path can't be enabled on the tutorial if the basket is locked
                    //Bugfix: if player somehow enables it and chair then moves, inputs aren't honored
                    if (this.Level == "Intern")
                    {
                        if (m_basket_frozen)
                        {
                            return true;
                        }

                        return false;
                    }

                    return true;
                }
            case "vacuum":
                {
                    if (m_vacuum_active)
                    {
                        return false;
                    }

                    //Bugfix: Powerup can't be enabled on the tutorial if the basket is locked
                    if (this.Level == "Intern")
                    {
                        if (m_basket_frozen)
                        {
                            return true;
                        }

                        return false;
                    }

                    return true;
                }
            case "multiplier_boost":
                {
                    // Levels up to 5 may be boosted, so a boost tops out at 6, matching the six
                    // post-it effect prefabs.
                    if (m_current_state.multiplier_state.level > 5)
                    {
                        return false;
                    }

                    return true;
                }
            case "off_switch":
                {
                    if (m_wind == 0)
                    {
                        return false;
                    }

                    return true;
                }
            case "freeze":
                {
                    if (m_basket_frozen)
                    {
                        return false;
                    }
                    else if (m_basket_frozen == false)
                    {
                        GameObject intern_chair = GameObject.Find("intern_chair");
                        float chair_x_pos = intern_chair.transform.position.x;
                        // Freeze is refused when the intern_chair object is more than 4 units from
                        // x = 0 on either side.
                        if (Mathf.Abs(chair_x_pos) > 4f)
                        {
                            return false;
                        }
                    }

                    return true;
                }
            default:
                {
                    Debug.LogError("Powerup " + powerup + " not found");
                    break;
                }
        }

        return false;
    }

    public void executeBiggerBasket()
    {
        if (m_enlarged_basket)
        {
            Debug.LogError("Basket is already enlarged");
            return;
        }

        MissionManager.reportPowerupUsed();

        // Only basket 0 is enlarged; tossComplete restores it through its m_upsized flag.
        BasketBehavior basket = m_baskets[0];
        basket.enlarge();
        m_enlarged_basket = true;
    }

    public void showSwipePath()
    {
        // While this is set, every setWind call recomputes and redraws the swipe path.
        show_swipe_path_for_each_shot = true;
    }

    public void hideSwipePath()
    {
        show_swipe_path_for_each_shot = false;
    }

    // T183120 - fix persistent swipe path
    public void executeSwipePath()
    {
        float perfect_angle = getPerfectSwipeAngle();
        // getPerfectSwipeAngle returns radians; multiplying by 180/π converts them to degrees, so
        // π/4 becomes 45.
        m_hud.showSwipePathAtAngle(perfect_angle * 180f / Mathf.PI);          // Convert to degrees for HUD
    }

    public void executeVacuumBasket()
    {
        if (m_vacuum_active)
        {
            Debug.LogError("vacuum is already active");
            return;
        }

        MissionManager.reportPowerupUsed();

        BasketBehavior basket = m_baskets[0];
        basket.activateVacuum();
        m_vacuum_active = true;

        // Stored for code that reads this public field; it is cleared only by the next vacuum use
        // overwriting it.
        m_forced_endpoint = basket.transform.parent.parent.position.x;
    }

    public void executeMultiplierBoost()
    {
        if (m_current_state.multiplier_state.level > 5)
        {
            Debug.LogError("MultiplierState is already maxxed");
            return;
        }

        MissionManager.reportPowerupUsed();

        m_current_state.multiplier_state.level++;
        m_current_state.multiplier_state.progress = 0;
        // Progress restarts at 0 on the new level, and the state is saved straight away.
        m_hud.forceMultiplier(m_current_state.multiplier_state, true);

        pushGameStateToUserdata();
    }

    public void executeOffSwitch()
    {
        if (m_wind == 0)
        {
            Debug.Log("Wind is already zero");
            return;
        }

        MasterAudio.PlaySoundAndForget("OffSwitch");

        MissionManager.reportPowerupUsed();

        // Zero wind hides the indicator and both fans; tossComplete rolls new wind for the next
        // shot.
        setWind(0);
    }

    public void executeFreeze()
    {
        if (m_basket_frozen)
        {
            Debug.Log("Basket already frozen");
            return;
        }

        MissionManager.reportPowerupUsed();

        MasterAudio.PlaySoundAndForget("freeze");

        m_basket_frozen = true;
        // The basket stays frozen until tossComplete calls unfreezeBasket.
        FindObjectOfType<MovingBasketManager>().freeze();
    }

    //============Utility methods============
    private void unfreezeBasket()
    {
        m_basket_frozen = false;

        MasterAudio.PlaySoundAndForget("unfreeze");

        FindObjectOfType<MovingBasketManager>().unfreeze();
    }

    /// <summary>
    /// If tossing is allowed, a quit confirmation is shown. If a popup is open, only that popup
    /// closes. Otherwise, for example mid-throw, all menus close.
    /// </summary>
    private void backbuttonPressed()
    {
        if (TossingPermitted)
        {
            UtilityPlatformManager.attemptShowQuitConfirmation();
        }
        else if (m_popup_showing)
        {
            // If our backbuttonPressed() was executed while a popup window was active
            // close only the popup window (aka default behavior of UtilityPlatformManager.attemptShowQuitConfirmation()


            m_hud.forceClosePopup();
        }
        else
        {
            // If active menu_popup window was not active but a player triggered the back button while shotmaking,
            // close all menus, but take no other actions *(e.g. allow certain boosts to be activated).
            m_hud.forceCloseAllMenus();
        }
    }

    /// <summary>
    /// The viewport point is horizontally centred, 8% up from the bottom. The z coordinate is then
    /// forced to 0 so that balls sit on the 2D plane.
    /// </summary>
    private Vector3 calculateBallStartPos()
    {
        // T182509
        float intro_y_normalized = 0.08f;    // 0.12 default thumb good!
        Vector3 screen_point = new Vector3(0.5f, intro_y_normalized, 0);

        Camera cam = GameObject.FindObjectOfType<Camera>();
        Vector3 world_point = cam.ViewportToWorldPoint(screen_point);
        world_point = new Vector3(world_point.x, world_point.y, 0);
        return world_point;
    }

    private void createHitBasketEffect(Vector3 basket_position, int previous_points, int total_points, int multiplier)
    {
        // multiplier must be 1 to 6 to index the effect array. The effect is placed 0.25 above and
        // 0.5 behind the basket, rotated -90 degrees about x, and destroyed after one second.
        GameObject post_it_effect = Instantiate(post_it_effects[multiplier - 1], basket_position + new Vector3(0, 0.25f, 0.5f), Quaternion.Euler(-90, 0, 0)) as GameObject;
        Destroy(post_it_effect, 1f);

        m_hud.createPaperPointsHUDEffectForBasket(basket_position, previous_points, total_points, multiplier);
    }

    private void createNewBall()
    {
        Vector3 start_pos = BALL_LAUNCH_POS + new Vector3(0, -INTRO_Y_OFFSET, 0);
        GameObject new_ball = Instantiate(active_prototype_ball, start_pos, Quaternion.identity) as GameObject;
        m_active_balls.Add(new_ball);

        // Each ball gets its own material, so setting bounciness from that ball's restitution does
        // not change any other ball.
        PhysicsMaterial2D new_material = m_material_manager.getFreshMaterial();
        new_material.friction = 1f;
        new_material.bounciness = new_ball.GetComponent<BallBehavior>().m_properties.restitution;

        new_ball.GetComponent<Collider2D>().sharedMaterial = new_material;

        // Pruning happens after the add, so the brand-new ball is never the one removed.
        if (m_active_balls.Count > MAX_BALLS)
        {
            returnPhysicsMaterialToPool(m_active_balls[0]);
            GameObject.Destroy(m_active_balls[0]);
            m_active_balls.RemoveAt(0);
        }

        StartCoroutine(introduceNewBall(new_ball.GetComponent<BallBehavior>()));
    }

    /// <summary>
    /// Moves the ball in 0.016 s steps. With INTRO_TIME at 0.1 this runs seven steps, and the last
    /// step's t of about 1.12 is clamped by Vector3.Lerp.
    /// </summary>
    private IEnumerator introduceNewBall(BallBehavior new_ball)
    {
        Vector3 start_pos = BALL_LAUNCH_POS + new Vector3(0, -INTRO_Y_OFFSET, 0);
        Vector3 final_pos = BALL_LAUNCH_POS;

        float elapsed_intro_time = 0f;
        new_ball.m_entering_scene = true;
        while (elapsed_intro_time < INTRO_TIME)
        {
            elapsed_intro_time += 0.016f;

            Vector3 pos = Vector3.Lerp(start_pos, final_pos, elapsed_intro_time / INTRO_TIME);
            new_ball.transform.position = pos;

            yield return new WaitForSeconds(0.016f);
        }

        if (UserdataManager.shouldReportTossEvents())
        {
            // The pondering timer starts only once the ball has reached its launch point.
            TimeTracker.beginShotPonderingTime();
        }

        // The final snap guarantees the exact launch position whatever step rounding left.
        new_ball.transform.position = final_pos;
        new_ball.m_entering_scene = false;

        // T173396 - Preload video ad
        m_hud.preloadVideoAd();
    }
    private GameObject createRewindBall()
    {
        GameObject new_ball = Instantiate(active_prototype_ball, BALL_LAUNCH_POS, Quaternion.identity) as GameObject;
        return new_ball;
    }

    private void setupPrototypeBall(string ball_name = "paper_ball")
    {
        // An unknown name logs an error and falls back to "paper_ball"; if that key is also
        // absent, the dictionary indexer throws.
        if (!pt2_ball_dictionary.TryGetValue(ball_name, out active_prototype_ball))
        {
            Debug.LogError("No ball prototype with found with name " + ball_name + " reverting to standard paper ball");
            active_prototype_ball = pt2_ball_dictionary["paper_ball"];
        }
    }

    private void setupLevel()
    {
        // The level name is cached here and keys every later load and save of state and wind.
        m_current_level_name = Level;

        pullGameStateFromUserdata();
        m_paper_points = UserdataManager.getPaperPoints();

        m_left_fan = GameObject.FindGameObjectWithTag("FanLeft");
        m_right_fan = GameObject.FindGameObjectWithTag("FanRight");

        m_hud.setScore(m_current_state.score);
        m_hud.setHiScore(m_current_state.hi_score);
        m_hud.setPaperPoints(m_paper_points);

        //Moved multiplier state get to GameManager Start method; no longer need player to beat a level to see their
        //current score
        if(m_current_state.multiplier_state.level < 1)
        {
            // A freshly created state has level 0, which would give zero points and an invalid
            // effect index, so it is raised to 1.
            m_current_state.multiplier_state.level = 1;
        }
        m_hud.forceMultiplier(m_current_state.multiplier_state, false);               

        float wind = UserdataManager.getCurrentWindForLevel(m_current_level_name);
        // A saved wind of exactly 0 is treated as no saved wind and triggers a new random roll.
        if (wind == 0)
        {
            m_current_state.wind = setWind();
        }
        else
        {
            m_current_state.wind = setWind(wind);
        }
    }

    // T119589: debug override wind control method
    public void ceaseZeroWind()
    {
        force_zero_wind = false;
        if (m_wind == 0)
        {
            setWind();
        }
    }

    public void forceNonzeroWind()
    {
        force_nonzero_wind = true;
        // Sets the override and immediately rolls a wind at least 2 in magnitude.
        setWind();
    }

    public void ceaseNonzeroWind()
    {
        force_nonzero_wind = false;
    }

    public void setZeroWindForFirstShot()
    {
        force_zero_wind = true;
        // Wind stays zero on every roll until ceaseZeroWind clears the flag.
        setWind();
    }


    /// <summary>
    /// Forced zero wins over forced non-zero. Under the non-zero force, a roll of 1.3 becomes 3.3,
    /// and a roll of -0.5 or exactly 0 becomes -2.5 or -2.
    /// </summary>
    private float setWind()
    {
        float wind = Random.Range(-6f, 6f);

        // T119589: debug override wind control method && T180792
        if (force_zero_wind)
        {
            wind = 0;
        }
        else if (force_nonzero_wind && Mathf.Abs(wind) < 2f)
        {
            if (wind > 0)
            {
                wind += 2f;
            }
            else
            {
                wind -= 2f;
            }
        }

        return setWind(wind);
    }
    /// <summary>
    /// Saves the wind for the level and updates the fire, HUD and fans. Only a non-zero value is
    /// copied into the current state, so turning the wind off leaves the last wind there.
    /// </summary>
    private float setWind(float new_wind)
    {
        m_wind = new_wind;
        fire_manager.setWind(new_wind);

        if (m_wind != 0)
        {
            m_current_state.wind = m_wind;
            m_hud.showWindIndicator();
        }
        else
        {
            m_hud.hideWindIndicator();
        }

        UserdataManager.setCurrentWindForLevel(m_current_level_name, new_wind);

        m_hud.setWind(new_wind);
        if (m_left_fan && m_right_fan)
        {
            // Values within 0.01 of zero count as zero here, so both fans are hidden.
            if (Mathf.Abs(m_wind) < .01f) //FP Precision is occuring from setting Wind directly from UserdataManager?
            {
                m_left_fan.SetActive(false);
                m_right_fan.SetActive(false);
            }
            else if (m_wind < 0)
            {
                m_left_fan.SetActive(false);
                m_right_fan.SetActive(true);
            }
            else
            {
                m_left_fan.SetActive(true);
                m_right_fan.SetActive(false);
            }
        }

        // If we are currently set to show swipe path for every shot when the wind is reset, then 
        // recalculate the angle to show the swipe path display to the player if not recalculate, the 
        // line drawn on the screen will be inaccurate. v7.31 updated logic. 
        if (show_swipe_path_for_each_shot)
        {
            executeSwipePath();
        }

        return new_wind;
    }

    /// <summary>
    /// With weightings [1, 3], the total is 4, so a selection of 0.5 returns 0 and 2.5 returns 1.
    /// With all-zero weights the selection is 0 and index 0 is returned; an empty array logs an
    /// error and returns 0.
    /// </summary>
    public int weightedRandomChoice(float[] weightings)
    {
        //Determine the total of the weightings
        float total = 0;
        for (int i = 0; i < weightings.Length; i++)
        {
            total += weightings[i];
        }

        //Generate a random nubmer from 0-total
        float selection = Random.Range(0, total);
        float last_increment = 0f;

        //Loop through each pair of weightings, summing them together, until we find a region that we fall into
        for (int i = 0; i < weightings.Length; i++)
        {
            last_increment += weightings[i];

            if (selection <= last_increment)
            {
                return i;
            }
        }

        Debug.LogError("SOmething went wrong in the weightedRandomChoice");
        return 0;
    }

    /// <summary>
    /// While true, TossingPermitted is false.
    /// </summary>
    bool transient_input_block = false;
    /// <summary>
    /// Blocks swipes for duration seconds through a coroutine; the flag clears when the wait ends.
    /// </summary>
    public void temporarilyBlockSwipeInput(float duration)
    {
        StartCoroutine(EtemporarilyBlockSwipeInput(duration));
    }

    private IEnumerator EtemporarilyBlockSwipeInput(float duration)
    {
        transient_input_block = true;
        yield return new WaitForSeconds(duration);
        transient_input_block = false;
    }

    bool show_swipe_path_for_each_shot = false;
    /// <summary>
    /// Cached once in Start by calculateBallStartPos and used for every spawn and rewind ball.
    /// </summary>
    private Vector3 BALL_LAUNCH_POS;    //Where balls enter the scene from

    // T180449 - implement tolerance / aim assist for basket : 7.38 -- showSwipePath angle calculation
    public float getPerfectSwipeAngle()
    {
        BasketBehavior basket = m_baskets[0];
        BallBehavior ready_ball = ReadyBall.GetComponent<BallBehavior>();

        m_showing_swipe_path = true;

        float relative_wind = m_wind * ready_ball.m_properties.wind_effectiveness;
        float x_adjustment = 4.5f * relative_wind / 6.0f;
        float perfect_cosine = (basket.transform.position.x - x_adjustment) / 6.0f;

        float perfect_angle = Mathf.Acos(perfect_cosine);

        return perfect_angle - (Mathf.PI / 2f); //Flip the angle so it uses the downwards convention
    }

    //============Game state persistence============
    private void pushLocalState()
    {
        // Copies field by field into the previous state, so the two states never share a
        // MultiplierState.
        copyGameState(m_current_state, m_previous_state);
    }

    private void popLocalState()
    {
        // After restoring, the previous state is replaced by an empty one, which disables further
        // rewinds until the next hit or miss.
        copyGameState(m_previous_state, m_current_state);
        m_previous_state = new GameState();
    }

    private void copyGameState(GameState source, GameState target)
    {
        // The fresh object exists only inside this method; the caller's reference is unchanged.
        if (target == null)
        {
            target = new GameState();
        }

        target.score = source.score;
        target.hi_score = source.hi_score;
        target.wind = source.wind;
        target.active_ball = source.active_ball;
        target.multiplier_state.level = source.multiplier_state.level;
        target.multiplier_state.progress = source.multiplier_state.progress;
    }

    private void pushGameStateToUserdata()
    {
        UserdataManager.saveGameState(m_current_level_name, m_current_state);
    }

    private void pullGameStateFromUserdata()
    {
        // The loaded state becomes current, and the rewind history starts empty.
        m_current_state = UserdataManager.loadGameState(m_current_level_name);
        m_previous_state = new GameState();
    }

    /// <summary>
    /// Serializable snapshot of one level's progress, saved and loaded through UserdataManager. The
    /// constructor allocates the MultiplierState so that copyGameState can write into it.
    /// </summary>
    [System.Serializable]
    public class GameState
    {
        public int score;
        public int hi_score;
        public float wind;
        public string active_ball;
        public MultiplierState multiplier_state;

        public GameState()
        {
            multiplier_state = new MultiplierState();
        }
    }

    /// <summary>
    /// level scales paper points and selects the post-it effect; progress counts hits since the
    /// last level change and is reset on a miss or boost.
    /// </summary>
    [System.Serializable]
    public class MultiplierState
    {
        public int level;
        public int progress;

        public MultiplierState()
        {
        }
    }

    /// <summary>
    /// Describes a shot to replay; executeRewind hands it to BallBehavior.showRewind after
    /// destroying original_ball.
    /// </summary>
    [System.Serializable]
    public class RewindBallState
    {
        public Vector3 release_position;
        public Vector3 final_position;
        public float wind;

        public float mid_x;
        public float end_x;

        public GameObject original_ball;

        //Indicates which direction to start rewinding in
        public string launch_direction;
    }

    public delegate void GameEvent();
    /// <summary>
    /// Both events are null-checked before each invoke, so having no subscribers is allowed.
    /// </summary>
    public GameEvent onNewHighScore;
    public GameEvent onStreakLost;

    public delegate void VoidCallback();


    //Prepare references to post-it hit effects
    void buildPostItReferences()
    {
        post_it_effects = new GameObject[6];

        for (int i = 0; i < post_it_effects.Length; i++)
        {
            // Loads PostItParticles_1 to PostItParticles_6 from Resources/Effects into slots 0 to
            // 5.
            post_it_effects[i] = Resources.Load<GameObject>("Effects/PostItParticles_" + (i + 1));
        }
    }

    //Dynamically load ball prefabs and populate dictionary for runtime access.
    void buildBallPrefabReferences()
    {
        pt2_ball_dictionary = new Dictionary<string, GameObject>();


        // Every GameObject under Resources/Throwables is loaded, including sub-assets, which the
        // name filter below skips.
        Object[] candidate_balls = Resources.LoadAll("Throwables/", typeof(GameObject));


        //Weed out meshes and effects and ensure only one of each type is cached
        foreach (Object temp_object in candidate_balls)
        {
            if (temp_object.name == "mesh" ||
                temp_object.name == "impact_effect" ||
                temp_object.name == "destruction_effect")
            {
                continue;
            }

            GameObject ball = temp_object as GameObject;
            BallBehavior prototype_behavior = ball.GetComponent<BallBehavior>();
            string type = prototype_behavior.m_properties.ball_type;

            // Dictionary.Add throws if two prefabs share a ball_type, and a prefab without a
            // BallBehavior fails at the lookup above.
            pt2_ball_dictionary.Add(type, ball);
        }
    }
}
