/*
 * Connects the gameplay managers to the HUD canvas in both directions. GameManager,
 * MissionManager, TimedBoostManager and the ad, purchase and game-service managers call the public
 * methods here to update the score, paper points, wind and swipe indicators, mission panels,
 * popups and store menus. UI buttons call the other public methods to report player actions back
 * to those managers. Start finds the camera and GameManager, subscribes to the boost clock,
 * applies the ad-buyout visuals and builds every store and level-select button into
 * m_menu_buttons, the list that later button refreshes, highlights and free offers walk. Private
 * bool flags link the tutorial tab, mission panels, offer tabs and ad preloading, so one panel
 * stays hidden while another is open and a second ad request is not started while one is pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using Dalrovik.Platform.Coroutines;
using DarkTonic.MasterAudio;

using Dalrovik;

/**
 * Interface between the game managers (in the Level scene) and the HUD (in the HUD scene)
 * 
 */
public class HUDRelay : MonoBehaviour
{
    /// <summary>
    /// Minutes of a paper-points boost won from the multiplier picker; also passed as the text
    /// argument of the multiplier confirmation body.
    /// </summary>
    private const int PP_BOOST_MINUTES = 15; //Note that this may need to be accessed by GameManager, or they may both be rewritten to see this from Swrve
    /// <summary>
    /// The same 15 minutes as a TimeSpan, handed to TimedBoostManager.beginMultiplierBoostPeriod
    /// when a picker ball is chosen.
    /// </summary>
    private TimeSpan PP_BOOST_DURATION = TimeSpan.FromMinutes(PP_BOOST_MINUTES);

    [Header("Score and Wind")]
	public LocalizedText m_wind_indicator_text;
	public LocalizedText m_current_score_text;
	public LocalizedText m_hi_score_text;
	public LocalizedText[] m_paper_points_texts;
    public GameObject m_score_root;
    public GameObject m_hiscore_root;
    public GameObject m_paper_points_root;
    public BoostMeterBehavior m_boost_meter;

    [Header("Major Buttons")]
    public Button m_stuff_button;
    public Button m_close_button;
    public Button m_generic_popup_close_button;
    public Button m_infunds_popup_close_button;
    public Button m_ia_rewind_popup_close_button;
    public Button m_ia_multi_popup_close_button;
    public Button m_alt_paper_points_button;
    public Button m_alt_leaderboards_button;

    [Header("Animators")]
    public GameObject m_swipe_path_base;
    public Animator m_wind_arrow_animator;
    public Animator m_boost_meter_animator;
    public Animator m_multiplier_text_animator;
    public Image m_wind_arrow;
    public GameObject m_swipe_arrow_base;

    [Header("Menu Specs and Functions")]
    public GameObject m_menu_root_paper_points;
    public GameObject m_menu_root_powerups;
    public GameObject m_menu_root_items;
    public GameObject m_menu_root_level_select;
    public Button m_level_select_tab;
    public Button m_store_tab;
    public Image m_watercooler_tab_image;

    [Header("Basket Hit FX")]
    /// <summary>
    /// First element is the basket effect, second is the mission effect
    /// </summary>
	public GameObject[] basket_hit_effect;
    /// <summary>
    /// Holds the BasketHitEffect component of each basket_hit_effect object at the same index,
    /// filled once in Start so the paper-points effect methods skip a GetComponent call per basket.
    /// </summary>
    private BasketHitEffect[] m_basket_hit_effect_behavior;
    
    [Header("Secondary HUD Buttons and Effects")]
    public ProtoButtonMessenger m_main_menu;
    public ProtoButtonMessenger m_top_hud;
    public ProtoButtonMessenger m_store_tabs;
    public ProtoButtonMessenger m_iap_tab_mask;
    public ProtoButtonMessenger m_powerup_tab_mask;
    public ProtoButtonMessenger m_throwables_tab_mask;

    public Animator m_insufficient_funds_animator;
    public Animator m_generic_popup_animator;
    public LocalizedText m_generic_popup_title;
    public LocalizedText m_generic_popup_body;
    public LocalizedText m_generic_popup_secondary_body;
    public LocalizedText m_generic_popup_button;
    public Button m_store_button;
    public GameObject m_store_button_icon;
    public GameObject m_store_hider;

    public GameObject m_hud_privacy_policy;
    public GameObject m_pt1_credits;
    public GameObject m_pt2_credits;


    [Header("Achievements and Leaderboards")]
    public Animator m_achievements_popup;
    public Image m_achievements_icon;
    public LocalizedText m_achievements_title;

    [Header("Mission Notifications and Functions")]
    public MissionUIStructure[] m_mission_structures;
    [System.Serializable]
    public class MissionUIStructure {
        public ProtoButtonMessenger m_mission_animator;
        public LocalizedText m_mission_title_text;
        public LocalizedText m_mission_body_text;
        public LocalizedText m_mission_reward_text;
        public LocalizedText m_confirmation_text;
        public Image m_icon_image;
    }
    /// <summary>
    /// Index into m_mission_structures of the panel last filled by showMissionObjective; the
    /// replay, dismiss and tutorial-tab paths all act on this index.
    /// </summary>
    private int active_mission_display = 0;

    public ProtoButtonMessenger m_mission_reward_animator;
    public LocalizedText m_mission_reward_reward_text;
    public ProtoButtonMessenger m_tutorial_tab;
    public Image m_level_select_tab_icon;
    /// <summary>
    /// True while the rewind offer tab is on screen; presentRewindOffer returns early when it is
    /// set so a second offer is not stacked on the first.
    /// </summary>
    private bool m_incent_ad_rewind_tab_showing = false;
    public Animator m_incent_ad_rewind_tab;
    public Animator m_rewind_attention_animator;
    public Animator m_rewind_confirmation_root;
    /// <summary>
    /// True while the paper-points boost tab is on screen; presentPPBoostOffer returns early when
    /// it is set.
    /// </summary>
    private bool m_incent_ad_ppboost_tab_showing = false;
    public Animator m_incent_ad_ppboost_tab;
    public Animator m_incent_ad_ppboost_display;
    public Animator m_multiplier_picker_root;
    public Animator m_multiplier_confirmation_root;
    public Animator[] m_picker_ball_choices;
    public LocalizedText m_multiplier_confirmation_body_text;

    public Text m_ia_ppboost_multiplier_display;
    public Text m_ia_ppboost_time_display;
    public LocalizedText m_multiplier_picker_text;
    public Animator m_multiplier_attention_animator;

	[Header("Debugging Functions")]
    public GameObject m_debug_root;
	public Text m_aim_assist_display;



    [Header("Controls, Settings, and Links")]
    public Toggle m_sound_toggle;
    public Toggle m_swipe_toggle;
    public Button m_level_select_button;
    public Button m_hud_stuff_button;
    public Button m_throwable_tab_button;
    public GameObject[] m_google_play_button_root;

    [Header("Animators")]
    public Animator m_menu_tab_animator;
    public Animator m_stuff_tab_animator;
    public Animator m_levels_tab_animator;
    public Animator m_powerup_tab_animator;
    public Animator m_throwables_tab_animator;
    

    [Header("Menu Components")]
    public GameObject m_store_item_prefab;
    public GameObject m_level_select_item_prefab;
    public GameObject m_item_unlock_prefab;

    [Header("Tutorial")]
    public GameObject[] m_button_guides;
    public ScrollRect[] m_store_scrollrects;

    public Button m_rewind_popup_pp_button;
    public LocalizedText m_rewind_popup_cost_text;

    /// <summary>
    /// Stops executeShowTutorialTab from re-triggering the tab animator while the tab is already
    /// out.
    /// </summary>
    private bool tutorial_tab_showing = false;

    /// <summary>
    /// True while a mission objective panel is open; executeShowTutorialTab will not show the tab
    /// while it is set.
    /// </summary>
    private bool m_mission_notification_showing = false;
    /// <summary>
    /// True from the start of executeShowMissionReward until dismissMissionReward; it blocks both
    /// the tutorial tab and tutorialTabPressed.
    /// </summary>
    private bool m_mission_reward_showing = false;

    /// <summary>
    /// Current swipe arrow angle in radians, eased toward the target by transitionSwipeArrow and
    /// converted to degrees only when applied to the transform.
    /// </summary>
    private float swipe_angle = 0;
    /// <summary>
    /// Current wind arrow Y rotation in degrees: 0 for negative wind, 180 for positive, with
    /// intermediate values only during an eased transition.
    /// </summary>
    private float wind_rotation = 0;
    private Camera m_world_camera;

    private bool privacy_policy_hidden = false;

    private GameManager m_game_manager;

    public delegate void closeMenu();
    /// <summary>
    /// Every MenuButtonRelay built by constructMenuScrollviews, in build order: throwables,
    /// powerups, IAPs, then levels. It is null until Start has run, so the button refresh,
    /// highlight and free-offer methods depend on Start having completed.
    /// </summary>
    private List<MenuButtonRelay> m_menu_buttons;

    /// <summary>
    /// Multiplier value rolled by rollRandomMultiplierPick and applied when the player confirms a
    /// picker ball.
    /// </summary>
    private int picker_multiplier_value = 0;

    /// <summary>
    /// True while a rewind or boost offer popup is open; updatePPBoostClock skips its ad preload
    /// while it is set.
    /// </summary>
    private bool m_ia_offer_showing = false;
    private bool m_first_rewind_offer;

    /// <summary>
    /// Handle to the running wind arrow tween so setWind can stop it before starting another; two
    /// tweens would otherwise both write wind_rotation each frame.
    /// </summary>
    private Coroutine m_wind_arrow_coroutine;

    /// <summary>
    /// Close button of the popup currently open, recorded by setActivePopupButton so
    /// forceClosePopup can press it programmatically.
    /// </summary>
    private Button m_visible_popup_close_button;

    /// <summary>
    /// Set by showButtonForcer and consumed by onMenuTransitionCompleted; the guide appears only
    /// after the menu has finished sliding in.
    /// </summary>
    private bool show_enforcer;
    private string forcer_button_name;
    private bool forcer_level_select;

    /// <summary>
    /// Set when an ad preload is requested and cleared only in the loaded callback, so at most one
    /// preload from this object is outstanding.
    /// </summary>
    private bool preloading_in_progress = false;

    #region Instance
    /// <summary>
    /// Filled lazily by the static ShowGenericPopup through FindObjectOfType; the instance methods
    /// never assign it.
    /// </summary>
    private static HUDRelay s_instance;
    #endregion

    #region Boost Meter

    /// <summary>
    /// Triggers the pulse on the boost meter display for 3 seconds
    /// </summary>
    public void pulseBoostMeter()
    {
        // The attention flag stays true until endPulseBoostMeter clears it; nothing in this method
        // resets it.
        m_boost_meter_animator.GetComponent<Animator>().SetBool("attention" , true);
    }

    public void endPulseBoostMeter()
    {
        m_boost_meter_animator.GetComponent<Animator>().SetBool("attention", false);
    }

    public void pulseWindDisplay()
    {
        // Same pattern as the boost meter: the flag is left on until endPulseWindDisplay is
        // called.
        m_wind_arrow_animator.GetComponent<Animator>().SetBool("attention", true);
    }

    public void endPulseWindDisplay()
    {
        m_wind_arrow_animator.GetComponent<Animator>().SetBool("attention", false);
    }
    #endregion

    #region Mission Notification and Mission Reward
    public void goToMissionDestination()
    {
        // Reports the tap before routing so MissionManager sees the press even if the destination
        // changes scenes.
        MissionManager.reportMissionButtonPressed();
        MissionManager.goToMissionDestination();
    }

    /// <summary>
    /// Fills a mission panel and, unless the call only repopulates after a level change, slides it
    /// in. minimal blanks the title and reward lines; shots &gt; 0 is passed as the body's format
    /// argument; mission_display picks which structure in m_mission_structures to use.
    /// </summary>
    public void showMissionObjective(string title,  string body,
                                     bool minimal,
                                     int reward, int shots,
                                     bool repopulating_after_level_change,
                                     string image_file,
                                     string confirmation_text,
                                     int mission_display = 0
                                    )
    {
        MissionUIStructure mission_display_structure = m_mission_structures[mission_display];
        // Only panels other than index 0 load an icon from Resources; panel 0 keeps whatever
        // sprite it already has.
        if( mission_display > 0 ) //Doing this for backwards comaptibility with SDI
        {
            mission_display_structure.m_icon_image.sprite = Resources.Load<Sprite>(image_file);   
        }
        active_mission_display = mission_display;
        m_mission_notification_showing = true;

        LocalizationManager.LocalizedString title_ls = new LocalizationManager.LocalizedString(title);
        LocalizationManager.LocalizedString body_ls = new LocalizationManager.LocalizedString(body);
        // The reward line is built from the "pp_award_for_mission" key with the reward number as
        // its argument, for example reward 50 fills "50" into that localized template.
        LocalizationManager.LocalizedString reward_ls = new LocalizationManager.LocalizedString("pp_award_for_mission", reward.ToString());

        if (minimal )
        {
            m_mission_structures[active_mission_display].m_mission_title_text.setEmpty();
        }
        else
        {
            m_mission_structures[active_mission_display].m_mission_title_text.setLocalizedString(title_ls);
        }

        // An empty or null confirmation_text leaves the previous confirmation label in place
        // rather than clearing it.
        if( !String.IsNullOrEmpty(confirmation_text) )
        {
            mission_display_structure.m_confirmation_text.setLocalizedString(confirmation_text );
        }
        m_mission_structures[active_mission_display].m_mission_body_text.setLocalizedString(body_ls);
        // With shots == 0 no argument is supplied, so a body that needs a shot count should always
        // be shown with a positive shots value.
        if (shots > 0)
            m_mission_structures[active_mission_display].m_mission_body_text.setTextArguments(shots.ToString());

        // The reward line is written only for panel 0 when not minimal; other panels keep whatever
        // reward text they already showed.
        if(minimal)
        {
            m_mission_structures[active_mission_display].m_mission_reward_text.setEmpty();
        }
        else if( mission_display == 0 )
        {
            m_mission_structures[active_mission_display].m_mission_reward_text.setLocalizedString(reward_ls);
        }

        // A fresh objective animates in and hides the tutorial tab. On repopulation the panel is
        // filled but not shown, the showing flag is cleared again, and the tutorial tab is offered
        // instead so the player can reopen it.
        if( !repopulating_after_level_change )
        {
            m_mission_structures[active_mission_display].m_mission_animator.SetBoolTrue("on");
            hideTutorialTab();
        }
        else
        {
            m_mission_notification_showing = false;
            showTutorialTab();

        }
    }

    /// <summary>
    /// Called by GameManager 
    /// </summary>
    public void forceMissionDisplayAfterConsecutiveMisses()
    {
        // Invoked by name after 0.01 seconds so the call lands on a later frame;
        // tutorialTabPressed then applies its own tossing and reward checks, so the forced display
        // can still be refused.
        this.Invoke( "tutorialTabPressed", 0.01f);
    }

    public void tutorialTabPressed()
    {
        // The objective is reopened only while throwing is allowed, no reward animation is running
        // and MissionManager is not waiting on a completion.
        if (m_game_manager.TossingPermitted && !m_mission_reward_showing && !MissionManager.MissionAwaitingCompletion())
        {
            showMissionObjective();
        }
    }

    /// <summary>
    /// Replays the panel at active_mission_display with the text it already holds; nothing is
    /// repopulated here.
    /// </summary>
    public void showMissionObjective()
    {
        MasterAudio.PlaySoundAndForget("short_grunt");
        m_mission_notification_showing = true;
        m_mission_structures[active_mission_display].m_mission_animator.SetBoolTrue("on");
        hideTutorialTab();
    }

    public void dismissMissionNotification(bool opening_store = false)
    {
        MissionManager.reportMissionButtonPressed();
        m_mission_notification_showing = false;
        // opening_store true keeps the tutorial tab hidden because the menu is taking over the
        // screen; onMenuOpened relies on this.
        m_mission_structures[active_mission_display].m_mission_animator.SetBoolFalse("on");
        if( !opening_store)
        {
            showTutorialTab();  
        }
    }

    public void showTutorialTab()
    {
        StartCoroutine(showTutorialTabAfterDelay());
    }

    /// <summary>
    /// After 0.75 seconds the tab is shown only if GameManager reports the menu hidden, so a menu
    /// opened during the delay cancels the tab.
    /// </summary>
    private IEnumerator showTutorialTabAfterDelay()
    {
        yield return new WaitForSeconds(0.75f);
        if (m_game_manager.MenuHidden)
        {
            executeShowTutorialTab();
        }
    }

    private void executeShowTutorialTab()
    {
        // The three flags make the tab mutually exclusive with both mission panels; if either is
        // open the call does nothing.
        if (!tutorial_tab_showing && !m_mission_reward_showing && !m_mission_notification_showing)
        {
            tutorial_tab_showing = true;
            m_tutorial_tab.SetBoolTrue("on");
        }
    }

    public void hideTutorialTab()
    {
        tutorial_tab_showing = false;
        m_tutorial_tab.SetBoolFalse("on");
    }

    public void showMissionReward( int pp_reward )
    {
        StartCoroutine(executeShowMissionReward(pp_reward));
    }

    /// <summary>
    /// Timeline: the reward panel appears at once, the paper points are awarded half a second later
    /// from the label's position, and the panel is dismissed one second after that, 1.5 seconds in
    /// total.
    /// </summary>
    private IEnumerator executeShowMissionReward(int pp_award)
    {
        MasterAudio.PlaySoundAndForget("short_grunt");
        m_mission_reward_reward_text.setLocalizedString(new LocalizationManager.LocalizedString("pp_awarded"));
        m_mission_reward_reward_text.setTextArguments(pp_award.ToString());
        m_mission_reward_animator.SetBoolTrue("on");
        m_mission_reward_showing = true;

        hideTutorialTab();
        yield return new WaitForSeconds(0.5f);
        m_game_manager.awardMissionPaperPoints(m_mission_reward_reward_text.gameObject, pp_award);
        yield return new WaitForSeconds(1f);

        dismissMissionReward();
    }

    /// <summary>
    /// Guarded by the flag so dismissing twice, once from the coroutine and once from onMenuOpened,
    /// only animates out once.
    /// </summary>
    public void dismissMissionReward()
    {
        if( m_mission_reward_showing )
        {
            m_mission_reward_showing = false;
            m_mission_reward_animator.SetBoolFalse("on");
        }
    }

    public bool isMissionRewardShowing()
    {
        return m_mission_reward_showing;
    }
    #endregion

    /// <summary>
    /// Static entry for callers that hold no reference; the first call searches the scene, and
    /// later calls reuse s_instance.
    /// </summary>
    public static void ShowGenericPopup(LocalizationManager.LocalizedString title, LocalizationManager.LocalizedString body, LocalizationManager.LocalizedString button_text )
    {
        if (s_instance == null)
        {
            // If no HUDRelay exists in the scene, s_instance stays null and the next line throws.
            s_instance = FindObjectOfType<HUDRelay>();
        }
        s_instance.showGenericPopup(title, body, button_text);
    }

    /// <summary>
    /// Order matters here: the camera and GameManager are looked up before anything that uses them,
    /// and constructMenuScrollviews must run before any path that walks m_menu_buttons.
    /// </summary>
    void Start () 
    {
        m_world_camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        m_game_manager = FindObjectOfType<GameManager>();

        m_swipe_arrow_base.SetActive( false );

        // Debug overlay text showing the remote "aim_assist" resource value.
        m_aim_assist_display.text = "aim assist = " + SwrveManager.getResourceAttributeFloat("aim_assist", "assist_amount").ToString();

        //Get ball hit references
        m_basket_hit_effect_behavior = new BasketHitEffect[basket_hit_effect.Length];
        // One BasketHitEffect is cached per basket_hit_effect entry; index 0 is used for baskets
        // and index 1 for missions.
        for (int i = 0; i < basket_hit_effect.Length; i++)
        {
            m_basket_hit_effect_behavior[i] = basket_hit_effect[i].GetComponent<BasketHitEffect>();
        }

        setForAdBuyout();

        setDefaultMenuState();
        // The boost clock callback is added here and removed in OnDestroy; without the removal a
        // destroyed HUD would still receive clock ticks.
        TimedBoostManager.m_clock_updater += updatePPBoostClock;
        // Called after subscribing so an already running boost can push its time into
        // updatePPBoostClock straight away.
        TimedBoostManager.checkForExistingBoost();
        // Starts the first rewarded-video preload; when it loads, the callback may present the
        // boost offer.
        preloadVideoAd(); //Preload when first getting into the game

        if( IAPManager.adBuyoutPurchased() )
        {
            for (int i = 0; i < m_mission_structures.Length; i++)
            {
                m_mission_structures[i].m_mission_animator.SetBoolTrue("noAds");
            }
            m_mission_reward_animator.SetBoolTrue("noAds");
            m_tutorial_tab.SetBoolTrue("noAds");
        }

        // Tells GameManager a level has loaded; this runs before the levels-played count below is
        // read.
        GameManager.newLevelLoaded();

        // The privacy policy banner shows only on the first level of a session and is hidden for
        // good from the second level on.
        if (GameManager.levelsPlayedThisSession() > 1)
        {
            privacy_policy_hidden = true;
            m_hud_privacy_policy.SetActive(false);
        }
        else
        {
            if (IAPManager.adBuyoutPurchased())
            {
                m_hud_privacy_policy.GetComponent<ProtoButtonMessenger>().SetBoolTrue("noAds");
            }
        }

        if (UserdataManager.getAudioOn())
        {
            m_sound_toggle.isOn = true;
        }
        else
        {
            m_sound_toggle.isOn = false;
        }

        if (UserdataManager.getSwipeArrowVisible())
        {
            m_swipe_toggle.isOn = true;
        }
        else
        {
            m_swipe_toggle.isOn = false;
        }

        // The level-select tab icon is loaded from "LevelIconsSmall/" plus the incoming level
        // name, before the HUD animates in.
        setLevelSelectIcon();
        transitionHUDIn();
        constructMenuScrollviews();

        m_pt1_credits.SetActive(false);

        // Every sign-in button root is activated, and the water cooler tab uses a fixed icon from
        // Resources.
        for (int i = 0; i < m_google_play_button_root.Length; i++ )
        {
            m_google_play_button_root[i].SetActive(true);
        }
        m_watercooler_tab_image.sprite = Resources.Load<Sprite>("MiscIcons/ui_menuTray_icon_googleplay");
	}

	void OnDestroy()
	{
        // Matches the subscription in Start.
        TimedBoostManager.m_clock_updater -= updatePPBoostClock;
	}

    void OnApplicationPause(bool pauseStatus)
    {
        // Runs on both pause and resume (the flag is ignored) so TimedBoostManager can correct its
        // clocks for time spent suspended.
        TimedBoostManager.updateClocksAfterSuspension();
    }

    public void setLoginButtonState()
    {

        // Root 0 holds the log-in button, usable only while logged out; root 1 holds the log-out
        // button, usable only while logged in.
        bool login_state = GameServiceManager.isLoggedIn();
        m_google_play_button_root[0].GetComponentInChildren<Button>().interactable = !login_state;
        m_google_play_button_root[1].GetComponentInChildren<Button>().interactable = login_state;


    }

    /// <summary>
    /// Reads the saved preference rather than the toggle, so it is called after the toggle has been
    /// written back to UserdataManager.
    /// </summary>
    private void setSwipeArrowVisibility()
    {
        bool swipe_preview = UserdataManager.getSwipeArrowVisible();
        m_swipe_arrow_base.SetActive(swipe_preview);
    }

    /// <summary>
    /// Switches the mission, reward, tutorial and achievement animators to their no-ads layouts
    /// when the ad buyout is owned; does nothing otherwise.
    /// </summary>
    private void setForAdBuyout()
    {
        if (IAPManager.adBuyoutPurchased())
        {
            for (int i = 0; i < m_mission_structures.Length; i++)
            {
                m_mission_structures[i].m_mission_animator.SetBoolTrue("noAds");
            }
            m_mission_reward_animator.SetBoolTrue("noAds");
            m_tutorial_tab.SetBoolTrue("noAds");
            m_achievements_popup.SetBool("noAds", true);
        }
    }

    private void setDefaultMenuState()
    {
        //Find out which menu to open by default
        string menu_default = SwrveManager.getResourceAttributeString("menu_info", "default_menu_screen");

        // "level_select" opens menu tab 1, "store" opens tab 3; any other remote value leaves the
        // menu on its scene default.
        if (menu_default == "level_select")
        {
            m_main_menu.SetBoolTrue("tab 1");
        }
        else if (menu_default == "store")
        {
            m_main_menu.SetBoolTrue("tab 3");
        }
    }

    private void setLevelSelectIcon()
    {
        m_level_select_tab_icon.sprite = Resources.Load<Sprite>("LevelIconsSmall/" + LevelLoader.incomingLevel());
    }

    /// <summary>
    /// The top HUD enters in its no-ads layout when the buyout is owned, then its "on" flag starts
    /// the slide-in.
    /// </summary>
    private void transitionHUDIn()
    {
        if (IAPManager.adBuyoutPurchased())
        {
            m_top_hud.SetBoolTrue ("noAds");
            m_mission_reward_animator.SetBoolTrue("noAds");
            m_tutorial_tab.SetBoolTrue("noAds");
            m_achievements_popup.SetBool("noAds", true);
        }

        m_top_hud.SetBoolTrue("on");
    }

	private IEnumerator transitionSwipeArrow( float target_angle )
	{
		// Each step moves a quarter of the remaining gap, so from 0 to 1.0 rad the angle goes
		// 0.25, 0.4375, 0.578… and stops once within 0.01 rad.
		while( Mathf.Abs (swipe_angle - target_angle) > 0.01f )
		{
			swipe_angle = Mathf.Lerp(swipe_angle, target_angle, 0.25f);

			// swipe_angle is in radians; multiplying by 180/π gives the Z rotation in degrees, so
			// the clamped range ±π/2 becomes ±90°.
			m_swipe_arrow_base.transform.rotation = Quaternion.Euler(0, 0, swipe_angle*180/3.1415927f);

			yield return new WaitForSeconds(0.016f);
		}
		// Snaps to the exact target after the loop so the arrow does not rest a hundredth of a
		// radian off.
		swipe_angle = target_angle;
		m_swipe_arrow_base.transform.rotation = Quaternion.Euler(0, 0, swipe_angle*180/3.1415927f);
	}
	
	private IEnumerator transitionWindArrow( float target_rotation )
	{
        // Stops once within 1 degree; from 0 to 180 the steps are 45, 78.75, 104.06…, about 18
        // steps of roughly 0.016 seconds.
        while (Mathf.Abs(wind_rotation - target_rotation) > 1.0f)
		{
            wind_rotation = Mathf.Lerp(wind_rotation, target_rotation, 0.25f);

            m_wind_arrow.transform.rotation = Quaternion.Euler(0, wind_rotation, 0);

            // Slides the label across the arrow as it flips: rotation 0 puts it at x = 17, 90 at x
            // = 0, 180 at x = -17.
            m_wind_indicator_text.transform.localPosition = new Vector3(17 - wind_rotation / 180 * 34, -4, 0);

            yield return new WaitForSeconds(0.016f);
		}
        // Snaps the rotation to the target; the label keeps its last eased position, which is
        // within a fraction of a unit of the end value.
        wind_rotation = target_rotation;

        m_wind_arrow.transform.rotation = Quaternion.Euler(0, wind_rotation, 0);
	}
    #region Multiplier Picker Game
    /// <summary>
    /// The player accepted a free rewind. The confirmation closes, the rewarded video is requested,
    /// and the popup state is cleared at once without waiting for the video result.
    /// </summary>
    public void freeRewindConfirmed()
    {
        m_rewind_confirmation_root.SetBool("on", false);
        // On a completed video the rewind runs as a free rewind, aim assist gets a 1.5 multiplier
        // and another ad is preloaded.
        AdManager.adCallback success_handler = delegate
        {
            AnalyticsManager.sendIncentVideoServedEvent("REWIND", true);
            m_game_manager.executeRewind(true);
            UserdataManager.injectAimAssistMultiplier(1.5f);
            preloadVideoAd();
        };

        AdManager.adCallback failure_handler = delegate
        {
            AnalyticsManager.sendIncentVideoServedEvent("REWIND", false);
            preloadVideoAd();
        };

        // The offer is logged as accepted and counted as an ad interaction for missions before the
        // video is requested.
        AnalyticsManager.sendIncentVideoOfferedEvent("REWIND", true);
        MissionManager.reportIncentAdViewOrOffer();
        IncentAdManager.attemptShowIncentVideo(success_handler, failure_handler);
        // Pause menu access was disabled by presentRewindOffer and is restored here in both the
        // accept and cancel paths.
        m_ia_offer_showing = false;
        clearActivePopup();
        m_game_manager.hidePopup();
        enablePauseMenuAccess();
    }

    public void freeRewindCancelled()
    {
        // Declining leaves the rewind tab on screen so the player can still take the offer later.
        showRewindTab();
        preloadVideoAd();
        m_rewind_confirmation_root.SetBool("on", false);
        AnalyticsManager.sendIncentVideoOfferedEvent("REWIND", false);
        m_ia_offer_showing = false;
        clearActivePopup();
        m_game_manager.hidePopup();
        enablePauseMenuAccess();

    }

    /// <summary>
    /// Opens the rewind offer after a miss. The store price of the rewind powerup is shown on the
    /// popup's pay-with-points button, and the offer is opened straight away on the first time, or
    /// as a tab afterward.
    /// </summary>
    public void presentRewindOffer()
    {
        //We can't proceed if the tab is already showing because we don't want to double load the ad
        if( m_incent_ad_rewind_tab_showing )
        {
            return;
        }
        // The pause menu buttons stay disabled until the offer is confirmed or cancelled.
        disablePauseMenuAccess();

        List<GameInformation.PowerupEntry> powerups = GameInformation.getPowerups();
        float cost = 0;
        // The cost comes from the last powerup entry named "rewind", or stays 0 if there is none,
        // which leaves the button always affordable.
        for (int i = 0; i < powerups.Count; i++)
        {
            if (powerups[i].powerup_name == "rewind" )
            {
                cost = powerups[i].cost;
            }
        }
        m_rewind_popup_cost_text.setTextArguments(cost.ToString());
        int player_pp = UserdataManager.getPaperPoints();
        // Example: cost 30 with 25 points disables the pay-with-points button; with 30 or more it
        // is enabled.
        m_rewind_popup_pp_button.interactable = player_pp >= cost;
        
        //Attempt to show the ad if it is available.  Note that this method won't even be called unless the rewind ad is fully loaded due to above check in GameManager

        if (rewindOfferIsAvalable() )
        {
            AnalyticsManager.sendIncentVideoAvailableEvent("REWIND");
            // When UserdataManager reports this offer as the first one, the confirmation opens at
            // once; otherwise only the tab appears.
            if ( UserdataManager.reportRewindOffer() )
            {
                m_first_rewind_offer = true;
                rewindTabPressed();
            }
            else
            {
                m_first_rewind_offer = false;
                showRewindTab();
            }
        }
    }

    /// <summary>
    /// If this method returns true, the caller knows that it is safe to proceed with an IAVideo style ad offer. This method will also trigger a demand for a new Incent Ad, so it should only be called at times suitable for that event to take place.
    /// </summary>
    /// <returns></returns>
    public bool rewindOfferIsAvalable()
    {
        // Returns the remote "rewind_incent" switch, but reports false while that switch is on and
        // no video is ready, starting a preload in that case.
        bool incent_rewind_offer_available = SwrveManager.getResourceAttributeBool("rewind_incent", "show_ads");

        if (incent_rewind_offer_available && !IncentAdManager.isVideoAvailable())
        {
            preloadVideoAd();
            return false;
        }
        return incent_rewind_offer_available;
    }
    #endregion

    public void updatePPBoostClock(TimeSpan display_time)
    {
        // While a boost runs, the display shows the multiplier (for example "3X") and the minutes
        // left; when none runs, it hides and tries to preload the next ad.
        if (TimedBoostManager.PPBoostEnabled)
        {
            m_incent_ad_ppboost_display.SetBool("on", true);
            m_ia_ppboost_multiplier_display.text = TimedBoostManager.PPBoostMultiplier.ToString() + "X";
            // TimeSpan.Minutes is the minutes component, 0 to 59, so adding one rounds up: 14:30
            // remaining shows "15m", 0:20 shows "1m".
            int minutes = display_time.Minutes + 1; //Note that we want it to display off by one, because we want it to state how much time remains until the boost expires.
            
            
            //This is backup to prevent the clock from showing more than 1 hour on the display
            if( minutes > 59 )
            {
                // Minutes 59 plus one would show 60; the cap holds the display at 59.
                minutes = 59;
            }
            string minutes_string = minutes.ToString() + "m";
            m_ia_ppboost_time_display.text = minutes_string;
        }
        else
        {
            m_incent_ad_ppboost_display.SetBool ("on", false);

            // No preload while an offer popup is open, so an ad loaded now does not present a
            // second offer over it.
            if( !m_ia_offer_showing )
            {
                preloadVideoAd();
            }
        }
    }

    private void rollRandomMultiplierPick()
    {
        // Index is the multiplier value. The weights add up to 100 and give 0 to values 0 and 1,
        // so the possible picks are 2, 3 and 4 with weights 75, 20 and 5.
        float[] roll_weights = new float[5];
        roll_weights[0] = 0;
        roll_weights[1] = 0;
        roll_weights[2] = 75;
        roll_weights[3] = 20;
        roll_weights[4] = 5;

        int roll = m_game_manager.weightedRandomChoice(roll_weights);
        // When UserdataManager.reportMultiplerIncentView returns true, the roll is replaced by 4,
        // the largest multiplier.
        if ( UserdataManager.reportMultiplerIncentView())
        {
            roll = 4;
        }

        picker_multiplier_value = roll;

        // The picker label shows the rolled value through the "multiplier_number" template.
        LocalizationManager.LocalizedString ls = new LocalizationManager.LocalizedString("multiplier_number", roll.ToString());
        m_multiplier_picker_text.setLocalizedString(ls);
    }

    public void selectPickerBall()
    {
        MasterAudio.PlaySoundAndForget("Crumple");
    }

    /// <summary>
    /// Commits the rolled multiplier as a timed boost of PP_BOOST_DURATION and preloads the next
    /// ad.
    /// </summary>
    public void multiplierPickerChosen()
    {
        m_game_manager.hidePopup();
        TimedBoostManager.beginMultiplierBoostPeriod(picker_multiplier_value, PP_BOOST_DURATION);
        m_ia_offer_showing = false;
        m_game_manager.hidePopup();
        preloadVideoAd();
    }

    /// <summary>
    /// The player accepted the boost offer. If the video completes, the multiplier is rolled and
    /// the picker opens; if it fails, the popup is hidden and a new ad is preloaded.
    /// </summary>
    public void ppBoostConfirmed()
    {
        m_multiplier_confirmation_root.SetBool("on", false);

        clearActivePopup();

        AdManager.adCallback success_handler = delegate
        {
            AnalyticsManager.sendIncentVideoServedEvent("PP_BOOST", true);
            // The roll happens before the picker shows, so the picker balls only reveal a value
            // already chosen.
            rollRandomMultiplierPick();
            m_multiplier_picker_root.SetBool("on", true);
            for ( int i = 0; i < m_picker_ball_choices.Length; i++ )
            {
                m_picker_ball_choices[i].SetBool("on", true);
            }
            m_game_manager.showPopup();
        };

        AdManager.adCallback failure_handler = delegate
        {
            AnalyticsManager.sendIncentVideoServedEvent("PP_BOOST", false);
            m_game_manager.hidePopup();
            
            preloadVideoAd();
        };

        AnalyticsManager.sendIncentVideoOfferedEvent("PP_BOOST", true);
        MissionManager.reportIncentAdViewOrOffer();
        IncentAdManager.attemptShowIncentVideo(success_handler, failure_handler);
    }

    public void ppBoostCancelled()
    {
        // Declining suppresses further multiplier offers through TimedBoostManager for 5 (seconds
        // or whatever unit it uses) before closing the popup.
        TimedBoostManager.suppressMultiplierOffer(5f);
        m_multiplier_confirmation_root.SetBool("on", false);
        AnalyticsManager.sendIncentVideoOfferedEvent("PP_BOOST", false);
        m_ia_offer_showing = false;
        clearActivePopup();
        m_game_manager.hidePopup();
    }
    #region Interior View Code - Stuff and Pause
    #endregion

    #region Secondary Ad Code
    public void ppBoostTabPressed()
    {
        // Returns without doing anything while throwing is blocked, for example while the menu is
        // open.
        if (!m_game_manager.TossingPermitted)
        {
            return; //Don't let them pick a multiplier mission while in the game
        }
        AnalyticsManager.sendIncentVideoEngagedEvent("PP_BOOST");
        // Both offer tabs are hidden so only the multiplier confirmation remains on screen.
        hidePPBoostTab();
        hideRewindTab();
        m_multiplier_confirmation_root.SetBool("on", true);
        m_multiplier_confirmation_body_text.setTextArguments(PP_BOOST_MINUTES.ToString());
        m_ia_offer_showing = true;
        m_game_manager.showPopup();
        MissionManager.reportIncentAdViewOrOffer();
        // Records the multiplier popup's close button for forceClosePopup.
        setActivePopupButton("ia_multiplier");
    }

    public void rewindTabPressed()
    {
        // Mirrors ppBoostTabPressed for the rewind confirmation but has no tossing check, because
        // presentRewindOffer calls it directly.
        AnalyticsManager.sendIncentVideoEngagedEvent("REWIND");
        hideRewindTab();
        hidePPBoostTab(); //We kill the boost tab since we pretended to provide the player with an error that they were receiving the wrong ad.

        m_rewind_confirmation_root.SetBool("on", true);
        m_multiplier_confirmation_body_text.setTextArguments(PP_BOOST_MINUTES.ToString());
        m_ia_offer_showing = true;
        m_game_manager.showPopup();
        MissionManager.reportIncentAdViewOrOffer();
        setActivePopupButton("ia_rewind");
    }

    public void confirmationWindowDismissedByBlocker()
    {
        // Tapping the blocker behind a confirmation closes it without an analytics decline and
        // starts the next preload.
        preloadVideoAd();
        clearActivePopup();
        m_game_manager.hidePopup();
    }

    public void preloadVideoAd()
    {
        // A second call while a preload is pending returns at once; the flag clears only on a
        // successful load.
        if( preloading_in_progress)
        {
            return;
        }

        AdManager.adCallback loaded_handler = delegate
        {
            // Clears the flag before presenting the offer so a preload triggered from the offer
            // path is not blocked.
            preloading_in_progress = false;
            if (TimedBoostManager.ppBoostRewardIsAvailable())
            {
                presentPPBoostOffer();
            }
            //NOTE: We don't worry about the failed preload. It is up to the Ad Manager to bring new ads attention
        };
        preloading_in_progress = true;
        IncentAdManager.preloadAd(loaded_handler);
    }

    private void presentPPBoostOffer()
    {
        // No offer while TimedBoostManager suppresses it (set by ppBoostCancelled) or while the
        // tab is already showing.
        if( TimedBoostManager.MultiplierOfferSuppressed )
        {
            return;
        }
        
        if (m_incent_ad_ppboost_tab_showing)
        {
            return;
        }

        // The remote "bonus_pp_incent" switch decides whether the boost offer appears at all.
        bool incent_multiplier_offer_available = SwrveManager.getResourceAttributeBool("bonus_pp_incent", "show_ads");
        
        if( incent_multiplier_offer_available )
        {
            AnalyticsManager.sendIncentVideoAvailableEvent("PP_BOOST");
            // When reportMultiplierOffer returns true, the confirmation opens at once; otherwise
            // the tab appears with a 3-second attention pulse.
            if ( UserdataManager.reportMultiplierOffer() )
            {
                ppBoostTabPressed();
            }
            else
            {
                showPPBoostTab();
                m_multiplier_attention_animator.SetBool("attention", true);
                // Invoked by name, so renaming ceaseMultiplierAttentionAnimation breaks the pulse
                // stop silently.
                Invoke("ceaseMultiplierAttentionAnimation", 3f);
            }
        }
    }

    private void ceaseMultiplierAttentionAnimation()
    {
        m_multiplier_attention_animator.SetBool("attention", false);
    }

    private void showRewindTab()
    {
        // Each tab's flag and animator are always set together, so the flag matches what is on
        // screen.
        m_incent_ad_rewind_tab_showing = true;
        m_incent_ad_rewind_tab.SetBool("on", true);
    }

    public void hideRewindTab()
    {
        m_incent_ad_rewind_tab_showing = false;
        m_incent_ad_rewind_tab.SetBool("on", false);
    }

    private void showPPBoostTab()
    {
        m_incent_ad_ppboost_tab_showing = true;
        m_incent_ad_ppboost_tab.SetBool("on", true);

    }

    public void hidePPBoostTab()
    {
        m_incent_ad_ppboost_tab_showing = false;
        m_incent_ad_ppboost_tab.SetBool("on", false);
    }
    #endregion

    #region Rewind Popup Menu Faking - Simple Store Redirect
    /// <summary>
    /// Sends the player from the rewind popup to the powerups store with the rewind button
    /// highlighted. If they cannot afford it, the insufficient-funds popup is shown as well so the
    /// store jump does not look unexplained.
    /// </summary>
    public void gotoPowerupStoreForRewindPurchase()
    {
        AnalyticsManager.sendIncentVideoOfferedEvent("REWIND", false);

        List<GameInformation.PowerupEntry> powerups = GameInformation.getPowerups();
        // Same lookup as presentRewindOffer: the last "rewind" entry sets the cost, 0 if none.
        float cost = 0;
        for (int i = 0; i < powerups.Count; i++)
        {
            if (powerups[i].powerup_name == "rewind")
            {
                cost = powerups[i].cost;
            }
        }

        bool user_has_funding = cost <= UserdataManager.getPaperPoints();
        if (!user_has_funding)
        {
            showInsufficientFunds(); //We want to indicate to the player that it would have worked if they had the power points. Otherwise, it will seem like a bug.
        }
        // onMenuOpened runs after the top HUD is hidden; it dismisses mission panels and blocks
        // throwing before the menu tabs change.
        m_top_hud.SetBoolFalse("on");
        onMenuOpened();
        // Forces tab 3 and clears the other four so the store opens regardless of the previously
        // selected tab.
        m_main_menu.SetBoolFalse("tab 1");
        m_main_menu.SetBoolFalse("tab 2");
        m_main_menu.SetBoolTrue("tab 3");
        m_main_menu.SetBoolFalse("tab 4");
        m_main_menu.SetBoolFalse("tab 5");
        m_store_tabs.SetBoolTrue("items");
        m_iap_tab_mask.SetBoolFalse("on");
        m_throwables_tab_mask.SetBoolFalse("on");
        m_powerup_tab_mask.SetBoolTrue("on");
        m_game_manager.hidePopup();
        // The highlight is looked up by button GameObject name and cleared again in onMenuClosed.
        activateSpecialHighlight("rewind_name", true);
        // The powerups tab trigger is sent half a second later through delayThenPowerupsTab, after
        // the menu has had time to build.
        CoroutineManager.AddCoroutine( delayThenPowerupsTab() );

        m_main_menu.SetBoolFalseAfterWait ("hidden");
    }
    #endregion

    public void syncAchievements()
    {
        // Achievements are checked for service sync first, then every level's stored high score is
        // reported.
        AchievementsManager.checkAllAchievementsForGameServiceSync();
        syncAllLeaderboards();
    }

    public void forceClosePopup()
    {
        Debug.Log("forceClosePopup");
        
        // Invokes the recorded close button's listeners as if tapped, then forgets it; with no
        // popup recorded nothing happens.
        if( m_visible_popup_close_button != null )
        {
            m_visible_popup_close_button.onClick.Invoke();
            m_visible_popup_close_button = null;
        }
    }

    public void forceCloseAllMenus()
    {
        Debug.Log("forceCloseAllMenus");
        // Closes all menus by invoking the main close button's click listeners.
        m_close_button.onClick.Invoke();
    }

    public void onPopupDismissed()
    {
        clearActivePopup();
        m_game_manager.hidePopup();
    }

    public void visitStore()
    {
        // The first-visit analytics event fires only before the first reported visit, because the
        // visit is recorded afterward.
        if( !UserdataManager.hasOpenedStore())
        {
            AnalyticsManager.sendFirstOpenStoreEvent();
        }
        UserdataManager.reportStoreVisit();
    }

    public void visitIAPStore()
    {
        if (!UserdataManager.hasOpenedIAPStore())
        {
            AnalyticsManager.sendFirstOpenIAPStoreEvent();
        }
        UserdataManager.reportIAPStoreVisit();
    }

    public void consumeOutstandingPurchases()
    {
        
        IAPManager.consumeOutstandingPurchases(false); //This method handles its own callbacks and tracking
    }

    public void contactCustomerSupport()
    {
        UtilityPlatformManager.openSupportMailInterface("support@support-desk.example");
    }

    public void soundToggleChanged()
    {
        // Writes the toggle's current state straight into the saved audio setting.
        UserdataManager.setAudioOn(m_sound_toggle.isOn);
    }

    public void swipeToggleChanged()
    {
        // Saves the preference, then shows or hides the arrow to match it.
        UserdataManager.setSwipeArrowVisible(m_swipe_toggle.isOn);
        setSwipeArrowVisibility();
    }

    /// <summary>
    /// Shows the achievement popup. When the remote "lock_throwables" switch is on and the
    /// achievement unlocks a throwable, it shows that item's icon with an unlock tag; otherwise it
    /// shows the achievement's own icon.
    /// </summary>
    public void showAchievementPopup(AchievementsManager.AchievementSpecification achievement)
    {
        string path = "PT2/";

        // The no-ads flag is only ever set here, never cleared.
        if( IAPManager.adBuyoutPurchased() )
        {
            m_achievements_popup.SetBool("noAds", true);
        }

        m_achievements_popup.SetBool("on", true);

        bool throwable_callout_enabled = SwrveManager.getResourceAttributeBool("achievement_info", "lock_throwables");
        if( throwable_callout_enabled && !String.IsNullOrEmpty( achievement.throwable_to_unlock ) )
        {
            string icon_name = AchievementsManager.getAchievementIconName(achievement);
            m_achievements_icon.sprite = Resources.Load<Sprite>(icon_name);

            //Create Overlay
            GameObject unlocked_tag = Instantiate(m_item_unlock_prefab) as GameObject;
            // The unlock tag is parented to the icon with unit scale and placed 8 units above its
            // anchor.
            unlocked_tag.transform.SetParent(m_achievements_icon.transform);
            unlocked_tag.transform.localScale = Vector3.one;
            unlocked_tag.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 8, 1);
            Animator unlocked_animator = unlocked_tag.GetComponent<Animator>();
            unlocked_animator.SetBool("on", true);
            // The tag is destroyed after 4 seconds, so repeated popups do not pile up tags.
            GameObject.Destroy(unlocked_tag, 4);

        }
        else
        {
            // Builds the sprite path from the fixed "Achievements/PT2/achievement_icons_" prefix
            // and the achievement's icon field.
            m_achievements_icon.sprite = Resources.Load<Sprite>("Achievements/" + path + "achievement_icons_" + achievement.icon);    
        }

        // The title key is the achievement name plus "_title".
        LocalizationManager.LocalizedString ach_title = new LocalizationManager.LocalizedString(achievement.achievement_name + "_title");
        m_achievements_title.setLocalizedString (ach_title);
    }

    public void hideAchievementPopup()
    {
        // Null check on the animator, so calls made while the HUD is being torn down are
        // tolerated.
        if( m_achievements_popup != null )
        {
            m_achievements_popup.SetBool("on", false);
        }
    }

    public void manualGameServiceLogin()
    {
        GameServiceManager.showInterfaceCallback login_callback = delegate
        {
            // Whatever the login result, the sign-in buttons are refreshed from the current state.
            setLoginButtonState();
        };
        GameServiceManager.attemptLogIn(false, login_callback);
    }

    public void manualGameServiceLogout()
    {
        GameServiceManager.showInterfaceCallback logout_callback = delegate
        {
            setLoginButtonState();
        };
        GameServiceManager.attemptLogOut(logout_callback);
    }

    /// <summary>
    /// Hook for HUD to call
    /// </summary>
    public void showLeaderboards()
    {
        GameServiceManager.showInterfaceCallback show_callback = delegate {
            Debug.LogError ("SHOW FAILED");
        };

        // Opens the leaderboard for the current level; the callback only logs a failure.
        GameServiceManager.attemptShowLeaderboards(m_game_manager.Level, show_callback);
    }

    public void showAchievements()
    {
        GameServiceManager.showInterfaceCallback show_callback = delegate {
            Debug.LogError ("SHOW FAILED");
        };
        GameServiceManager.attemptShowAchievements(show_callback);
        MasterAudio.PlaySoundAndForget("menu_slide");
    }


	public void hidePrivacyPolicy()
	{
		// Hides the banner once and records it; later calls do nothing.
		if (!privacy_policy_hidden)
        {
            privacy_policy_hidden = true;
            m_hud_privacy_policy.GetComponent<ProtoButtonMessenger>().SetBoolFalse("on");
        }
    }

    /// <summary>
    /// Puts the game into menu mode: closes mission panels without bringing back the tutorial tab,
    /// stops throwing and freezes the Intern level's animated props. It then shows a rating prompt
    /// or an interstitial depending on remote settings, and refreshes every store button.
    /// </summary>
    public void onMenuOpened()
    {
        dismissMissionNotification(true);
        dismissMissionReward();
        hideTutorialTab();
        // GameManager can be missing when the HUD runs on its own scene, so throwing and the
        // Intern props are only touched if it exists.
        if (m_game_manager)
        {
            m_game_manager.TossingPermitted = false;
            // The Intern level's character and chair animators are paused by scene object name
            // while the menu is open.
            if(m_game_manager.Level == "Intern" )
            {
                Animator animator_two = GameObject.Find("character_intern").GetComponent<Animator>() as Animator;
                animator_two.enabled = false;
                Animator animator_one = GameObject.Find("intern_chair").GetComponent<Animator>() as Animator;
                animator_one.enabled = false;
            }

        }

        // With the remote location "menu_open", a rating prompt is tried once five or more
        // record-breaking streaks have been lost.
        string prompt_location = SwrveManager.getResourceAttributeString("rating_prompt", "prompt_location");
        bool rating_prompt_made = false;

        if( prompt_location == "menu_open" )
        {
            int streaks_lost = UserdataManager.getRecordBreakingStreaksLost();
            if( streaks_lost >= 5 )
            {
                rating_prompt_made = true;
                UtilityPlatformManager.attemptShowRatingsDialog();
            }
        }

        // Interstitial only when no rating prompt was made, so one menu opening never shows both.
        if( !rating_prompt_made )
        {
            string interstitial_location = SwrveManager.getResourceAttributeString("interstitial_info", "interstitial_location");
            if(interstitial_location == "menu_open" )
            {
                AdManager.attemptShowInterstitialAd("gameplay_interstitial");
            }
        }

        hidePrivacyPolicy();

        // Refreshes all store buttons with no delay so prices and affordability match the current
        // paper points.
        updateAllButtons(0);
        MasterAudio.PlaySoundAndForget("top_banner_slide_up");
    }

    public void onMenuClosed()
    {
        // Reverses onMenuOpened: throwing is allowed again, the tutorial tab is scheduled and the
        // Intern props resume. It does not touch the interstitial.
        m_game_manager.TossingPermitted = true;
        showTutorialTab();
        if( m_game_manager.Level == "Intern")
        {
            Animator animator_two = GameObject.Find("character_intern").GetComponent<Animator>() as Animator;
            animator_two.enabled = true;

            Animator animator_one = GameObject.Find("intern_chair").GetComponent<Animator>() as Animator;
            animator_one.enabled = true;
               
        }

        // Same five-streak rule as onMenuOpened, for the "menu_close" location.
        string prompt_location = SwrveManager.getResourceAttributeString("rating_prompt", "prompt_location");
        if( prompt_location == "menu_close" )
        {
            int streaks_lost = UserdataManager.getRecordBreakingStreaksLost();
            if( streaks_lost >= 5 )
            {
                UtilityPlatformManager.attemptShowRatingsDialog();
            }
        }

        // Clears the rewind highlight set by gotoPowerupStoreForRewindPurchase.
        activateSpecialHighlight("rewind_name", false);
        MasterAudio.PlaySoundAndForget("top_banner_slide_down");
        MasterAudio.PlaySoundAndForget("menu_slide");
    }

	public void showPrivacyPolicy()
	{
        UtilityPlatformManager.attemptShowPrivacyPolicy();
    }

    public void updateAllButtons( float delay )
    {
        StartCoroutine(waitThenUpdateButtons(delay));
    }

    private IEnumerator waitThenUpdateButtons(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Each relay refreshes itself from GameManager after the delay.
        for (int i = 0; i < m_menu_buttons.Count; i++)
        {
            m_menu_buttons[i].setButtonState(m_game_manager);
        }
    }

    public void restorePurchases()
    {
        // After a restore, an owned buyout switches the HUD to no-ads and removes the buyout
        // button; then the menu is hidden and onMenuClosed runs.
        IAPManager.purchaseCallback restore_callback = delegate {
            if(IAPManager.adBuyoutPurchased())
            {
                m_top_hud.SetBoolTrue ("noAds");
                m_mission_reward_animator.SetBoolTrue ("noAds");
                m_tutorial_tab.SetBoolTrue ("noAds");
                m_achievements_popup.SetBool("noAds", true);

                //Since this may change the functioning of the level's tutorial and power up availability,
                //it makes sense to immediately destroy the button here
                destroyRemoveAdsButton();
            }
        

            // The menu is closed the same way as close_delegate in constructMenuScrollviews.
            m_main_menu.SetBoolTrue ("hidden");
            m_top_hud.SetBoolTrue ("on");
            
            onMenuClosed ();

        };

        IAPManager.attemptRestorePurchases(restore_callback);
    }
    
    public void purchaseAdBuyout( IAPManager.purchaseCallback additional_callback = null )
    {
        // The dollar value is fixed here and sent both to the IAP records and the success
        // analytics.
        string iap_key = "ad_buyout";
        float dollar_value = 0.99f;
        // The callback runs only on a successful purchase: records, analytics, no-ads layout, then
        // the caller's extra callback if one was given.
        IAPManager.purchaseCallback success_callback = delegate {
            UserdataManager.incrementIAPRecords(dollar_value);
            AnalyticsManager.sendIAPSuccessEvent(iap_key, false, dollar_value, 0);
            setForAdBuyout();
            if( additional_callback != null )
            {
                additional_callback();
            }
        };

        IAPManager.attemptPurchase(iap_key, success_callback); // ad buyout marks the flag in user data
    }
    
    public void purchasePaperPoints( int amount, string iap_key, float dollar_value, string purchase_sfx)
    {
        // On success the spend is recorded, the purchase sound plays and the buttons refresh half
        // a second later.
        IAPManager.purchaseCallback success_callback = delegate {
            Debug.Log("Purchase callback - successful!");
            UserdataManager.incrementIAPRecords(dollar_value);
            AnalyticsManager.sendIAPSuccessEvent(iap_key, true, dollar_value, amount);
            MasterAudio.PlaySoundAndForget(purchase_sfx);
            updateAllButtons(0.5f); //Simulate a quick cash flow to help defer attention from PP Change to button Change
        };
        
        IAPManager.attemptPurchase(iap_key, success_callback);
    }
    
    public void showGenericPopup( LocalizationManager.LocalizedString title, LocalizationManager.LocalizedString body, LocalizationManager.LocalizedString button_text, LocalizationManager.LocalizedString secondary_body = null )
    {
        // Every popup text is rewritten on each call; a null secondary_body empties that label so
        // text from an earlier popup does not remain.
        m_generic_popup_animator.SetBool("on", true);
        m_generic_popup_title.setLocalizedString(title);
        m_generic_popup_body.setLocalizedString(body);
        m_generic_popup_button.setLocalizedString(button_text);
        if( secondary_body != null )
        {
            m_generic_popup_secondary_body.setLocalizedString(secondary_body);
        }
        else
        {
            m_generic_popup_secondary_body.setEmpty();
        }
        
        // Puts GameManager in popup mode and records the generic close button for forceClosePopup.
        m_game_manager.showPopup();
        setActivePopupButton("generic");
    }

    public void showRatingsDialog()
    {
        UtilityPlatformManager.attemptShowRatingsDialog();
    }

    /// <summary>
    /// Attempts to choose a new ball. Note that this method will return true immediately if the ball is free. 
    /// </summary>
    /// <param name="ball"></param>
    /// <param name="cost"></param>
    /// <param name="offered_for_free"></param>
    /// <returns></returns>
    public bool chooseNewThrowable( string ball, int cost, bool offered_for_free )
    {
        // Order of checks: an owned ball is selected for free, then a free offer grants and
        // selects it, and only otherwise are paper points spent.
        bool is_owned = UserdataManager.throwableIsOwned(ball);

        if( is_owned )
        {
            m_game_manager.newBallSelected(ball);
            return true;
        }
        if( offered_for_free )
        {
            UserdataManager.purchaseThrowable(ball); //Buy it.
            m_game_manager.newBallSelected(ball);
            return true;
        }

        // Returns false when the points cannot be spent, with nothing purchased or selected.
        if ( m_game_manager.spendPaperPoints(cost, true) )
        {
            UserdataManager.recordPPPurchase();
            UserdataManager.purchaseThrowable(ball); //Buy it.
            AnalyticsManager.sendPaperPointsSpentEvent(cost, ball, true); //The true here indicates that it was a ball
            m_game_manager.newBallSelected(ball);
            return true;
        }
        return false;
        //If it fails, we should get a false here
    }

    public void showInsufficientAchievement( string achievement )
    {
        LocalizationManager.LocalizedString title = new LocalizationManager.LocalizedString("throwable_is_locked");
        // The achievement's display name is resolved once, then used both in the body and in the
        // "_description" text.
        string unresolved_achievement_name = achievement + "_title";
        string resolved_achievement_name = LocalizationManager.getResolvedText(unresolved_achievement_name);
        LocalizationManager.LocalizedString body = new LocalizationManager.LocalizedString("achievement_to_unlock", resolved_achievement_name);
        LocalizationManager.LocalizedString button = new LocalizationManager.LocalizedString("okay");
        LocalizationManager.LocalizedString secondary_body = new LocalizationManager.LocalizedString( achievement + "_description", resolved_achievement_name );
        showGenericPopup(title, body, button, secondary_body);
        // showGenericPopup already calls showPopup, so GameManager receives it twice here.
        m_game_manager.showPopup();
    }

    public void showInsufficientFunds()
    {
        // Records the insufficient-funds close button as the active popup.
        m_insufficient_funds_animator.SetBool("on", true);
        m_game_manager.showPopup();
        setActivePopupButton("insufficient_funds");
    }


    /// <summary>
    /// Attempts to activate a new power up
    /// </summary>
    /// <param name="powerup"></param>
    /// <param name="cost">Cost in Paper Points to execute this power up.</param>
    /// <returns>boolean indication of whether the power-up executed. If the player attempts to use a power-up they can't afford, it will return false.</returns>
    public bool activatePowerup( string powerup, int cost, bool offered_for_free )
    {
        //Sanity check
        if (m_game_manager == null)
        {
            // Returns false when no GameManager exists, for example when running the HUD scene by
            // itself.
            Debug.LogError("No game manager available. Ignore if running from HUD scene.");
            return false;
        }

        //Transact the fee to obtain the powerup
        if( !offered_for_free )
        {
            // For a paid powerup, a failed spend returns false before any analytics, achievements
            // or effects run.
            bool purchase_successful = m_game_manager.spendPaperPoints(cost, false);
            if (!purchase_successful)
            {
                return false;
            }
        }


        //Record purchase events
        if( !offered_for_free )
        {
            // Purchase records and spend analytics are made only for paid activations; the usage
            // event below is queued for free ones too.
            UserdataManager.recordPPPurchase();
            AnalyticsManager.sendPaperPointsSpentEvent(cost, powerup, false);
        }

        AnalyticsManager.queuePowerupUsedEvent(powerup);

        //Update achievements
        AchievementsManager.checkAchievementsOnPowerup(powerup);

        //Execute the powerup
        if( powerup == "rewind" )
        {
            // The powerup name picks the GameManager effect; this rewind is the paid one, unlike
            // the true passed by freeRewindConfirmed.
            m_game_manager.executeRewind(false);
        }
        else if ( powerup == "bigger_basket" )
        {
            m_game_manager.executeBiggerBasket();
        }
        else if ( powerup == "swipe_path" )
        {
            m_game_manager.executeSwipePath();
        }
        else if ( powerup == "vacuum" )
        {
            m_game_manager.executeVacuumBasket();
        }
        else if ( powerup == "multiplier_boost" )
        {
            m_game_manager.executeMultiplierBoost();
        }
        else if ( powerup == "off_switch" )
        {
            m_game_manager.executeOffSwitch();
        }
        else if( powerup == "freeze" )
        {
            m_game_manager.executeFreeze();
        }
        else
        {
            // An unrecognized name only logs an error; the method still returns true below, after
            // any fee was taken.
            Debug.LogError("Powerup " + powerup + " not found");
        }

        // True means the fee was paid or waived and the name was dispatched.
        return true;
    }

    public void createPaperPointsHUDEffectForMission(Vector3 basket_position, int previous_points, int total_points )
    {
        // Index 1 is the mission effect. Its position uses the given vector as screen coordinates,
        // with no camera conversion.
        GameObject mission_complete_effect = basket_hit_effect[1];
        Animator animator = mission_complete_effect.GetComponent<Animator>();
        animator.SetTrigger("activate");

        Vector3 position_of_basket = basket_position;
        mission_complete_effect.transform.position = new Vector3(position_of_basket.x, position_of_basket.y, 0);
        // The flying points head to the first paper-points label, with a fixed multiplier of 1.
        m_basket_hit_effect_behavior[1].activate(total_points, m_paper_points_texts[0].transform.position, 1);

        // The counter starts rolling after 0.9 seconds, over 0.366 seconds, from the old total to
        // the old total plus the award.
        StartCoroutine(animatePaperPoints(previous_points, previous_points + total_points, 0.9f, 0.366f));
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="basket_position"></param>
    /// <param name="previous_points"></param>
    /// <param name="total_points"></param>
    /// <param name="multiplier">Passes the multiplier that was in effect when the basket was scored</param>
    public void createPaperPointsHUDEffectForBasket(Vector3 basket_position, int previous_points, int total_points, int multiplier )
    {
        GameObject mission_complete_effect = basket_hit_effect[0];
        Animator animator = mission_complete_effect.GetComponent<Animator>();
        animator.SetTrigger("activate");

        // A basket is in world space, so its position is projected through the main camera to
        // place the effect in screen space.
        Vector3 position_of_basket = m_world_camera.WorldToScreenPoint(basket_position);
        mission_complete_effect.transform.position = new Vector3(position_of_basket.x, position_of_basket.y, 0);
        m_basket_hit_effect_behavior[0].activate(total_points, m_paper_points_texts[0].transform.position, multiplier);

        StartCoroutine(animatePaperPoints(previous_points, previous_points + total_points, 0.9f, 0.366f));
    }

    public void setWindArrowPosition( Vector2 pos )
    {
        // Moves the arrow's parent rect, which carries both the arrow and its label.
        m_wind_arrow.transform.parent.GetComponent<RectTransform>().anchoredPosition = pos;

    }

    public void setScore( int new_score )
    {
        // Format "0" writes the whole number with no separators.
        m_current_score_text.setTextArguments(new_score.ToString("0"));
    }

    public void setHiScore( int new_score)
    {
        m_hi_score_text.setTextArguments(new_score.ToString("0"));
    }


    /// <summary>
    /// Counts the paper-points labels up from start_value to end_value. Example: 100 to 150 over
    /// 0.366 seconds shows 125 at 0.183 seconds.
    /// </summary>
    public IEnumerator animatePaperPoints( int start_value, int end_value, float delay, float duration )
    {
        float time = 0;
        yield return new WaitForSeconds(delay);
        while( time < duration )
        {
            float progress = time / duration;
            // Rounds each eased value so the labels only ever show whole points.
            int lerped_int = Mathf.RoundToInt(Mathf.Lerp(start_value, end_value, progress));
            setPaperPoints(lerped_int);
            yield return new WaitForEndOfFrame();
        	time += Time.deltaTime;
        }
        // The loop ends before progress reaches 1, so the final value is written explicitly.
        setPaperPoints(end_value);
    }

    public void setPaperPoints( int points )
    {
        // Every paper-points label shows the same number.
        for (int i = 0; i < m_paper_points_texts.Length; i++)
        {
            m_paper_points_texts[i].setTextArguments( points.ToString() );
        }
    }

    public void setSwipeDirection(float new_angle )
    {
        // Does nothing while the player has the swipe arrow turned off.
        if( !UserdataManager.getSwipeArrowVisible() )
        {
            return;
        }

        m_swipe_arrow_base.SetActive(true);
        // Clamped to ±π/2 radians, so the arrow never points below horizontal; the tween converts
        // to degrees.
        new_angle = ( Mathf.Clamp(new_angle, -0.5f * Mathf.PI, 0.5f * Mathf.PI) );
        StartCoroutine( transitionSwipeArrow( new_angle ) );
    }

	public void hideWindIndicator()
	{
        // Hides the label's parent and the arrow; setWind later turns on the arrow and label but
        // not the parent.
        m_wind_indicator_text.transform.parent.gameObject.SetActive(false);
        m_wind_arrow.gameObject.SetActive(false);
    }

    public void showWindIndicator()
    {
        m_wind_indicator_text.transform.parent.gameObject.SetActive(true);
        m_wind_arrow.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the wind positive
    /// </summary>
    /// <param name="wind"></param>
    public void setWind(float wind)
    {
        m_wind_arrow.gameObject.SetActive(true);
        m_wind_indicator_text.gameObject.SetActive(true);

        // Only the magnitude is printed, to two decimals: -1.234 shows "1.23"; direction is shown
        // by the arrow.
        m_wind_indicator_text.setTextArguments(Mathf.Abs(wind).ToString("0.00"));

        if (m_wind_arrow_coroutine != null)
        {
            StopCoroutine(m_wind_arrow_coroutine);
        }
        // Negative wind eases the arrow to 0°, positive to 180°; exactly 0 hides both arrow and
        // label and starts no tween.
        if (wind < 0)
        {
            m_wind_arrow_coroutine = StartCoroutine(transitionWindArrow(0.0f));
        }
        else if (wind > 0)
        {
            m_wind_arrow_coroutine = StartCoroutine(transitionWindArrow(180));
        }
        else
        {
            m_wind_arrow.gameObject.SetActive(false);
            m_wind_indicator_text.gameObject.SetActive(false);
        }
    }

    public void forceMultiplier(GameManager.MultiplierState state, bool trigger_increase_sound=false )
    {
        // Sets the boost meter straight to the state; transitionMultiplier animates the change
        // instead.
        m_boost_meter.forceState(state, trigger_increase_sound);
    }

    public void transitionMultiplier(GameManager.MultiplierState state, bool rewinding = false)
    {
        m_boost_meter.transitionState(state, rewinding);
    }

    public void showSwipePathAtAngle( float angle )
    {
        // The ball's start position is projected to screen space, and the path is rotated by the
        // given angle in degrees around Z.
        Vector3 ball_worldspace = m_game_manager.BALL_START_POS;
        m_swipe_path_base.SetActive (true);
        m_swipe_path_base.transform.position = m_world_camera.WorldToScreenPoint (ball_worldspace);
        m_swipe_path_base.transform.rotation = Quaternion.Euler (0, 0, angle);
    }

    public void hideSwipePath()
    {
        m_swipe_path_base.SetActive (false);
    }

    public void enablePauseMenuAccess()
    {
        // The three buttons that open the pause menu are enabled and disabled together.
        m_stuff_button.interactable = true;
        m_alt_paper_points_button.interactable = true;
        m_alt_leaderboards_button.interactable = true;
    }

    public void disablePauseMenuAccess()
    {
        m_stuff_button.interactable = false;
        m_alt_paper_points_button.interactable = false;
        m_alt_leaderboards_button.interactable = false;
    }

    public void destroyRemoveAdsButton()
    {

        // Removes each buyout relay from the list as well as destroying it, so later loops over
        // m_menu_buttons do not reach a destroyed object.
        for (int i = 0; i < m_menu_buttons.Count; i++ )
        {
            if( m_menu_buttons[i].m_button_type == MenuButtonRelay.ButtonType.AdBuyout )
            {
                Destroy( m_menu_buttons[i].gameObject );
                m_menu_buttons.RemoveAt(i); //Remove button so that if the HUD is interated after a purchase, the button doesn't throw a null pointer exception
            }   
        }
    }

    public void debugIncentAd()
    {
        // Requests a rewarded video with no result handlers.
        IncentAdManager.attemptShowIncentVideo(null, null);
    }

    public void testMultiplier()
    {
        Debug.Log("test");
        Transform t = m_menu_buttons[999].GetComponent<Transform>();
        if (t != null)
            Debug.Log("This should never happen, its just to suppress warnings");
    }

    #region Debugging

    ////DEBUG FUNCTIONS
    public void triggerAllAchievements()
    {
        // Debug hooks for achievements: trigger all locally, or reset them on the game service.
        AchievementsManager.debugTriggerAllAchievements();
    }

    public void resetAllAchievements()
    {
        GameServiceManager.resetAllAchievements();
    }

    public void artificiallyCompleteMission()
    {
        // Imports achievement data, closes the current mission panel, then makes MissionManager
        // complete the mission.
        AchievementsManager.importData();

        dismissMissionNotification();
        MissionManager.foceMissionCompletion();
    }

	public void freePaperPoints()
	{
		// Debug grant of one million paper points through GameManager.
		m_game_manager.purchasePaperPoints(1000000);
	}
    #endregion

    public void resetUserData()
    {
        // Deletes every PlayerPrefs key, not just this game's progress keys.
        PlayerPrefs.DeleteAll();
    }

    public void importUserdata()
    {
        Debug.Log("Import User Data in HUDRelay");
        // Debug hook that calls UserdataMigrationManager.importUserdataFromPapertoss2.
        UserdataMigrationManager.importUserdataFromPapertoss2();
    }

	private void constructMenuScrollviews()
    {
        //Callback closure to close the pause menu once leveling is complete
        closeMenu close_delegate = delegate
        {
            // close_delegate is handed to every store and level button; it hides the menu, brings
            // back the top HUD (in no-ads layout if owned) and runs onMenuClosed.
            m_main_menu.SetBoolTrue("hidden");
            if( IAPManager.adBuyoutPurchased() )
            {
                m_top_hud.SetBoolTrue("noAds");
            }

            m_top_hud.SetBoolTrue("on");

            onMenuClosed();
        };

        // Rebuilt from scratch, so calling this twice drops the old relays from the list while
        // their GameObjects stay in the scene.
        m_menu_buttons = new List<MenuButtonRelay>();

        //Throwable Items
        List<GameInformation.ThrowableEntry> throwables = GameInformation.getThrowables();
        // Throwables are sorted before building, so their order in the scroll view follows the
        // entry type's comparison.
        throwables.Sort();
        for (int i = 0; i < throwables.Count; i++)
        {
            GameObject button = Instantiate(m_store_item_prefab, Vector3.zero, Quaternion.identity) as GameObject;
            MenuButtonRelay button_relay = button.GetComponent<MenuButtonRelay>();
            MenuButtonRelay returned_relay =button_relay.setupButton(MenuButtonRelay.ButtonType.Throwable, throwables[i], close_delegate);
            m_menu_buttons.Add(returned_relay);
            button.transform.SetParent(m_menu_root_items.transform);
            button.transform.localScale = Vector3.one;
        }

        //Powerups Items
        List<GameInformation.PowerupEntry> powerups = GameInformation.getPowerups();
        // freeze is skipped on levels without a MovingBasketManager, so a level with no moving
        // baskets never lists it.
        for (int i = 0; i < powerups.Count; i++ )
        {
            //The freeze powerup is accessible when there are moving baskets. This test facilitates this.
            if( powerups[i].powerup_name == "freeze" && FindObjectOfType<MovingBasketManager>() == null )
            {
                continue;
            }
            
            GameObject button = Instantiate(m_store_item_prefab, Vector3.zero, Quaternion.identity) as GameObject;
            MenuButtonRelay button_relay = button.GetComponent<MenuButtonRelay>();
            MenuButtonRelay new_relay = null;
            new_relay = button_relay.setupButton(MenuButtonRelay.ButtonType.Powerup, powerups[i], close_delegate);
            m_menu_buttons.Add(new_relay);
            button.transform.SetParent(m_menu_root_powerups.transform);
            button.transform.localScale = Vector3.one;
        }

        //IAPs
        List<GameInformation.IAPEntry> iaps = GameInformation.getIAPs();
        for (int i = 0; i < iaps.Count; i++)
        {
            GameObject button = Instantiate(m_store_item_prefab, Vector3.zero, Quaternion.identity) as GameObject;
            MenuButtonRelay button_relay = button.GetComponent<MenuButtonRelay>();
            string relay_name = iaps[i].iap_name;
            // The button is instantiated before the skip check, so a culled ad-buyout is destroyed.
            if( relay_name == "ad_buyout" && IAPManager.adBuyoutPurchased() ) //If the player already owns remove ads, we cull it from the scrollview 
            {
                Destroy(button);
                continue;
            }
            // Every IAP entry other than "ad_buyout" is treated as a paper-points pack.
            MenuButtonRelay.ButtonType menu_type = MenuButtonRelay.ButtonType.PaperPoints; //Default to paper point button
            if( relay_name == "ad_buyout" )
            {
                menu_type = MenuButtonRelay.ButtonType.AdBuyout;
            }
            
            MenuButtonRelay new_relay = button_relay.setupButton(menu_type, iaps[i], close_delegate);
            m_menu_buttons.Add(new_relay);
            button.transform.SetParent(m_menu_root_paper_points.transform);
            button.transform.localScale = Vector3.one;

        }

        //Level Select Items
        List<GameInformation.LevelEntry> levels = GameInformation.getLevels();
        // Level buttons use their own prefab and go under the level-select root; the relay list
        // keeps the build order.
        for (int i = 0; i < levels.Count; i++)
        {
            GameObject button = Instantiate(m_level_select_item_prefab, Vector3.zero, Quaternion.identity) as GameObject;
            MenuButtonRelay button_relay = button.GetComponent<MenuButtonRelay>();
            MenuButtonRelay new_relay = button_relay.setupButton(MenuButtonRelay.ButtonType.Level, levels[i], close_delegate);
            m_menu_buttons.Add(new_relay);
            button.transform.SetParent(m_menu_root_level_select.transform);
            button.transform.localScale = Vector3.one;
        }
    }

    public void activateSpecialHighlight( string button_name, bool on )
    {
        for( int i = 0; i < m_menu_buttons.Count; i ++)
        {
            // Matches on the button's GameObject name and stops at the first match; an unknown
            // name changes nothing.
            if( m_menu_buttons[i].gameObject.name == button_name )
            {
                MenuButtonRelay relay = m_menu_buttons[i];
                relay.activateSpecialHighlight(on);
                break ;
            }   
        }
    }

    public void offerFreeAtTopOfList( string button_name )
    {
        // Every button before the match in list order is hidden, the match is offered for free,
        // and buttons after it are left as they were; restoreHiddenButtons undoes this.
        for (int i = 0; i < m_menu_buttons.Count; i++)
        {
            if (m_menu_buttons[i].gameObject.name == button_name)
            {
                MenuButtonRelay target_relay = m_menu_buttons[i];
                target_relay.offerForFree();
                break;
            }
            else
            {
                m_menu_buttons[i].gameObject.SetActive(false);
            }
        }
    }

    public void restoreHiddenButtons()
    {
        // Scrolling, which pendingShowButtonForcer locks, is turned back on for every store scroll
        // view, and every button is shown again and reset from its free offer.
        for (int i = 0; i < m_store_scrollrects.Length; i++)
        {
            m_store_scrollrects[i].vertical = true;
        }

        for (int i = 0; i < m_menu_buttons.Count; i++ )
        {
            m_menu_buttons [i].gameObject.SetActive(true);
            m_menu_buttons [i].restoreAfterFreeOffer();
        }
    }

    public void hideButtonForcer()
    {
        // Fades out whichever guide is active over 0.5 seconds, then deactivates both.
        StartCoroutine(pendingHideButtonForcer());
    }

    public void onMenuTransitionCompleted()
    {
        // The guide waits for the menu's slide-in to finish, because the target button's position
        // is read when it appears.
        if(show_enforcer )
        {
            StartCoroutine(pendingShowButtonForcer());
        }
    }

    private IEnumerator pendingShowButtonForcer()
    {
        // Waits a frame so the scroll view has settled before the target's position is read.
        yield return new WaitForEndOfFrame();//We need to wait for the scrollview to transition before finding the button position.

        show_enforcer = false;
        GameObject button_guide;
        // Guide 1 is used for level-select targets and guide 0 for store targets.
        if (forcer_level_select)
        {
            button_guide = m_button_guides[1];
        }
        else
        {
            button_guide = m_button_guides[0];
        }
        button_guide.SetActive(true);

        float elapsed = 0;
        float total_wait = 0.5f;
        Image blocker_image = button_guide.GetComponent<Image>();
        blocker_image.color = new Color(1, 1, 1, 0);

        // The target is found by name anywhere in the scene; if no object has that name, the
        // parent lookup below throws.
        GameObject target = GameObject.Find(forcer_button_name);

        for( int i = 0; i < m_store_scrollrects.Length; i++)
        {
            // The scroll view whose transform is the target's grandparent is locked and scrolled
            // to the top (normalized y = 1), so the guide stays over the button.
            if (target.transform.parent.parent == m_store_scrollrects[i].transform)
            {
                m_store_scrollrects[i].vertical = false;
                m_store_scrollrects[i].normalizedPosition = new Vector2( m_store_scrollrects[i].normalizedPosition.x, 1f );
            }
        }

        // Placed after scrolling, so the guide sits on the button's scrolled position.
        button_guide.transform.position = target.transform.position;

        // Alpha rises from 0 to 1 over 0.5 seconds; at 0.25 seconds the guide is half visible.
        while (elapsed< total_wait)
        {
            elapsed += Time.deltaTime;
            float alpha = elapsed / total_wait;
            blocker_image.color = new Color(1, 1, 1, alpha);
            yield return new WaitForEndOfFrame();
        }


    }

    public void showButtonForcer(string button_name, bool level_select )
    {
        // Only stores the request; the guide appears on the next onMenuTransitionCompleted.
        forcer_button_name = button_name;
        forcer_level_select = level_select;
        show_enforcer = true;
    }

    private IEnumerator pendingHideButtonForcer()
    {
        float elapsed = 0;
        float total_wait = 0.5f;
        Image blocker_image;
        // Fades guide 0 if it is active, otherwise guide 1; alpha goes from 1 to 0 over 0.5
        // seconds.
        if( m_button_guides[0].gameObject.activeSelf )
        {
            blocker_image = m_button_guides[0].GetComponent<Image>();
        }
        else
        {
            blocker_image = m_button_guides[1].GetComponent<Image>();
        }
        while (elapsed < total_wait)
        {
            elapsed += Time.deltaTime;
            float alpha = 1-(elapsed / total_wait);
            blocker_image.color = new Color(1, 1, 1, alpha);
            yield return new WaitForEndOfFrame();
        }

        // Both guides are deactivated after the fade, whichever one was showing.
        m_button_guides[0].SetActive(false);
        m_button_guides[1].SetActive(false);
    }

    /// <summary>
    /// Simulates a user tapping on the powerups tab. Used by tutorial. This is delayed to give the menu root time to actualize the level select scrollview before scrolling to the target button.
    /// </summary>
    /// <returns></returns>
    private IEnumerator delayThenPowerupsTab()
    {
        // Waits 0.5 seconds before sending the "power ups" trigger to the store tabs.
        yield return new TimeRoutine( 0.5f );
        m_store_tabs.SendTrigger("power ups");
    }

    private void clearActivePopup()
    {
        // Forgets the recorded close button, so a later forceClosePopup does nothing.
        m_visible_popup_close_button = null;
    }

    private void setActivePopupButton( string popup_name )
    {
        // An unrecognized name leaves the previously recorded close button in place.
        if( popup_name == "generic" )
        {
            m_visible_popup_close_button = m_generic_popup_close_button;
        }
        else if( popup_name == "insufficient_funds" )
        {
            m_visible_popup_close_button = m_infunds_popup_close_button;
        }
        else if( popup_name == "ia_rewind" )
        {
            m_visible_popup_close_button = m_ia_rewind_popup_close_button;
        }
        else if( popup_name == "ia_multiplier" )
        {
            m_visible_popup_close_button = m_ia_multi_popup_close_button;
        }
    }

    /// <summary>
    /// Backup solution to reporting scores to leaderboards. We really shouldn't need to do this, but it has been requested by clients
    /// </summary>
    private static void syncAllLeaderboards()
    {
        // Reports every level's stored high score to its leaderboard, one call per level.
        List<GameInformation.LevelEntry> levels = GameInformation.getLevels();
        for (int i = 0; i < levels.Count; i++)
        {
            int high_score = UserdataManager.getHighScoreForLevel(levels[i].scene_name);
            GameServiceManager.reportScoresToLeaderboards(high_score, levels[i].scene_name);
        }
    }
}
