// The HUD scene: a HUDRelay with what it reads, and the buttons wired to the handlers the scene wires. Panels are
// shown by their Animator's bools, as the game drives them: "on" (top HUD, popups, missions, tabs, store masks),
// "hidden" (the main menu) and "tab 1".."tab 4" (the main menu's pages, objects named after the bool).
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds the HUD scene by hand. It wires each button straight to a HUDRelay handler or to
    /// lambdas that flip the panels' Animator bools, and stores every panel, text and animator the
    /// relay reads in the relay's own fields.
    /// </summary>
    static class HudScene
    {
        public static void register ()
        {
            // Only registers the builder under the scene name "HUD"; build runs when that scene is
            // loaded, not now.
            EngineHost.RegisterScene ("HUD", build);
        }

        static void build ()
        {
            // The root carries the HUDRelay, and every panel below hangs from it, so unloading the
            // scene takes all of them along.
            GameObject root = Build.ui ("HUD", null);
            HUDRelay hud = root.AddComponent<HUDRelay> ();

            // mainMenu must run before topHud: topHud copies hud.m_main_menu into a local that its
            // button lambdas capture, and would capture null if the menu did not exist yet.
            mainMenu (root, hud);
            topHud (root, hud);
            missions (root, hud);
            popups (root, hud);
            incentiveOffers (root, hud);

            // The swipe arrow stays active and the swipe path starts hidden.
            hud.m_swipe_arrow_base = Build.ui ("SwipeArrow", root);
            hud.m_swipe_path_base = Build.ui ("SwipePath", root);
            hud.m_swipe_path_base.SetActive (false);

            // The privacy notice is a messenger so its "on" bool can be driven like the other
            // panels; a click on it calls showPrivacyPolicy, the same handler as the settings
            // page's button.
            ProtoButtonMessenger privacy = Build.messenger ("PrivacyPolicy", root, "on", true);
            privacy.gameObject.AddComponent<Button> ().onClick.AddListener (hud.showPrivacyPolicy);
            hud.m_hud_privacy_policy = privacy.gameObject;

            // Index 0 is the basket's hit effect and index 1 the mission's; both are built by
            // hitEffect with a Points text.
            hud.basket_hit_effect = new[] { hitEffect ("BasketHitEffect", root), hitEffect ("MissionHitEffect", root) };

            // The debug root starts inactive, so the aim-assist text inside it is not shown until
            // something activates the root.
            hud.m_debug_root = Build.ui ("Debug", root);
            hud.m_debug_root.SetActive (false);
            hud.m_aim_assist_display = Build.plainText ("AimAssist", hud.m_debug_root);

            // These read the statics that Prefabs.register fills; Launcher.register calls that
            // before any scene loads, and without it these fields would be null.
            hud.m_store_item_prefab = Prefabs.s_store_item;
            hud.m_level_select_item_prefab = Prefabs.s_level_item;
            hud.m_item_unlock_prefab = Prefabs.s_item_unlock;
        }

        // Score, best, paper points, wind and the multiplier meter, with the buttons that open the menu.
        static void topHud (GameObject root, HUDRelay hud)
        {
            // The top HUD is a messenger whose "on" bool the menu buttons clear and the close
            // button sets.
            hud.m_top_hud = Build.messenger ("TopHUD", root, "on", false);
            GameObject top = hud.m_top_hud.gameObject;
            hud.m_current_score_text = Build.text ("Score", top, "hud_score");
            hud.m_hi_score_text = Build.text ("HiScore", top, "hud_hi_score");
            hud.m_paper_points_texts = new[] { Build.text ("PaperPoints", top, "hud_paper_points") };

            // The wind arrow and its speed text are children of the Wind animator's object, so
            // that animator moves both.
            hud.m_wind_arrow_animator = Build.animator ("Wind", top);
            hud.m_wind_arrow = Build.image ("WindArrow", hud.m_wind_arrow_animator.gameObject);
            hud.m_wind_indicator_text = Build.text ("WindSpeed", hud.m_wind_arrow_animator.gameObject, "hud_wind");

            hud.m_boost_meter_animator = Build.animator ("BoostMeter", top);
            // The meter gets a back-reference to the relay and two fresh MultiplierState objects,
            // so it has a current and a previous state to compare from its first frame.
            BoostMeterBehavior meter = hud.m_boost_meter_animator.gameObject.AddComponent<BoostMeterBehavior> ();
            hud.m_boost_meter = meter;
            meter.m_hud_relay = hud;
            meter.m_state = new GameManager.MultiplierState ();
            meter.m_previous_state = new GameManager.MultiplierState ();
            // Six fill colours, white first, then green, blue, purple, orange and red; which entry
            // applies at a given moment is decided inside BoostMeterBehavior.
            meter.FILL_COLOR = new[] {
                new Color (1f, 1f, 1f, 1f), new Color (0.3f, 0.8f, 0.3f, 1f), new Color (0.3f, 0.5f, 1f, 1f),
                new Color (0.7f, 0.3f, 1f, 1f), new Color (1f, 0.6f, 0.1f, 1f), new Color (1f, 0.2f, 0.2f, 1f),
            };
            meter.m_multiplier_text = Build.text ("Multiplier", meter.gameObject, "multiplier_number");
            hud.m_multiplier_text_animator = meter.m_multiplier_text.gameObject.AddComponent<Animator> ();
            meter.m_fill_bar = Build.image ("FillBar", meter.gameObject);
            meter.m_circle = Build.image ("Circle", meter.gameObject);
            // Creates Pulse2x to Pulse6x: entry i is named (i + 2)x, so pulses[0] is 2x and
            // pulses[4] is 6x. All start inactive.
            GameObject[] pulses = new GameObject[5];
            for (int i = 0; i < 5; i++) {
                pulses[i] = Build.ui ("Pulse" + (i + 2) + "x", meter.gameObject);
                pulses[i].SetActive (false);
            }
            meter.m_2x_pulse_effect = pulses[0];
            meter.m_3x_pulse_effect = pulses[1];
            meter.m_4x_pulse_effect = pulses[2];
            meter.m_5x_pulse_effect = pulses[3];
            meter.m_6x_pulse_effect = pulses[4];
            // Prefabs builds MultiplierExplosion_(i + 2)x at index i, so index 0 is the 2x
            // explosion, matching the pulse order above.
            meter.m_2x_multiplier_effect = Prefabs.s_multiplier_effects[0];
            meter.m_3x_multiplier_effect = Prefabs.s_multiplier_effects[1];
            meter.m_4x_multiplier_effect = Prefabs.s_multiplier_effects[2];
            meter.m_5x_multiplier_effect = Prefabs.s_multiplier_effects[3];
            meter.m_6x_multiplier_effect = Prefabs.s_multiplier_effects[4];

            // Captured once here, which is why mainMenu has to have run first; m_top_hud, in
            // contrast, is read inside each lambda at click time.
            ProtoButtonMessenger menu = hud.m_main_menu;
            // Opening the menu clears the top HUD's "on", clears the menu's "hidden", then calls
            // onMenuOpened. The close button in mainMenu does the reverse.
            hud.m_stuff_button = Build.button ("MenuButton", top, () => hud.m_top_hud.SetBoolFalse ("on"),
                () => menu.SetBoolFalse ("hidden"), hud.onMenuOpened);
            hud.m_menu_tab_animator = hud.m_stuff_button.gameObject.AddComponent<Animator> ();
            // Opens the menu like the menu button does, then goes straight to tab 3 (the store),
            // shows only the paper-points mask and calls visitIAPStore.
            hud.m_alt_paper_points_button = Build.button ("PaperPointsButton", top, () => hud.m_top_hud.SetBoolFalse ("on"),
                () => menu.SetBoolFalse ("hidden"), hud.onMenuOpened, () => showTab (menu, 3), () => storeMask (hud, hud.m_iap_tab_mask),
                hud.visitIAPStore);
            hud.m_alt_leaderboards_button = Build.button ("LeaderboardsButton", top, hud.showLeaderboards);
        }

        // The menu: level select (tab 1), settings (tab 2), the store (tab 3) and the game services (tab 4).
        static void mainMenu (GameObject root, HUDRelay hud)
        {
            // The menu is shown by clearing its "hidden" bool rather than by setting an "on" bool.
            ProtoButtonMessenger menu = Build.messenger ("MainMenu", root, "hidden", true);
            hud.m_main_menu = menu;
            GameObject page = menu.gameObject;
            menu.gameObject.AddComponent<ForcerRelay> ().m_hud = hud;

            // This lambda reads hud.m_top_hud only when clicked, so it works even though topHud
            // builds that panel after this method returns.
            hud.m_close_button = Build.button ("CloseButton", page, () => menu.SetBoolTrue ("hidden"),
                () => hud.m_top_hud.SetBoolTrue ("on"), hud.onMenuClosed);
            hud.m_level_select_tab = Build.button ("LevelsTab", page, () => showTab (menu, 1));
            hud.m_levels_tab_animator = hud.m_level_select_tab.gameObject.AddComponent<Animator> ();
            hud.m_level_select_tab_icon = Build.image ("Icon", hud.m_level_select_tab.gameObject);
            Build.button ("SettingsTab", page, () => showTab (menu, 2));
            hud.m_store_tab = Build.button ("StoreTab", page, () => showTab (menu, 3), hud.visitStore);
            hud.m_stuff_tab_animator = hud.m_store_tab.gameObject.AddComponent<Animator> ();
            // Besides switching to tab 4, a click asks the relay to set the login button state, so
            // the Login or Logout row can be chosen when the page opens.
            Button services_tab = Build.button ("GameServicesTab", page, () => showTab (menu, 4), hud.setLoginButtonState);
            hud.m_watercooler_tab_image = Build.image ("Icon", services_tab.gameObject);

            // Each tab's page is a child named "tab N" under the menu, created with that bool set
            // to false.
            GameObject levels = tabPage (menu, 1);
            hud.m_menu_root_level_select = scrollContent ("LevelSelect", levels);

            GameObject settings = tabPage (menu, 2);
            // The toggles' new value is dropped; the handlers are called with no arguments.
            hud.m_sound_toggle = Build.toggle ("SoundToggle", settings, on => hud.soundToggleChanged ());
            hud.m_swipe_toggle = Build.toggle ("SwipeArrowToggle", settings, on => hud.swipeToggleChanged ());
            Build.button ("RestorePurchasesButton", settings, hud.restorePurchases);
            Build.button ("SupportButton", settings, hud.contactCustomerSupport);
            Build.button ("RateButton", settings, hud.showRatingsDialog);
            Build.button ("PrivacyPolicyButton", settings, hud.showPrivacyPolicy);
            hud.m_pt1_credits = Build.ui ("Credits", settings);
            // The debug hooks the HUD offers: the user data reset.
            Build.button ("ResetUserDataButton", Build.ui ("DebugButtons", settings), hud.resetUserData);

            GameObject store = tabPage (menu, 3);
            // The store's own tab strip is a messenger driven by an "items" bool, separate from
            // the three masks below it.
            hud.m_store_tabs = Build.messenger ("StoreTabs", store, "items", true);
            GameObject tabs = hud.m_store_tabs.gameObject;
            // Of the three masks, only the throwables mask is given true; storeMask later keeps
            // exactly one of them on.
            hud.m_throwables_tab_mask = Build.messenger ("ThrowablesMask", tabs, "on", true);
            hud.m_powerup_tab_mask = Build.messenger ("PowerupsMask", tabs, "on", false);
            hud.m_iap_tab_mask = Build.messenger ("PaperPointsMask", tabs, "on", false);
            hud.m_throwable_tab_button = Build.button ("ThrowablesTab", tabs, () => storeMask (hud, hud.m_throwables_tab_mask));
            hud.m_throwables_tab_animator = hud.m_throwable_tab_button.gameObject.AddComponent<Animator> ();
            hud.m_powerup_tab_animator = Build.button ("PowerupsTab", tabs, () => storeMask (hud, hud.m_powerup_tab_mask))
                .gameObject.AddComponent<Animator> ();
            Build.button ("PaperPointsTab", tabs, () => storeMask (hud, hud.m_iap_tab_mask), hud.visitIAPStore);
            hud.m_menu_root_items = scrollContent ("Throwables", hud.m_throwables_tab_mask.gameObject);
            hud.m_menu_root_powerups = scrollContent ("Powerups", hud.m_powerup_tab_mask.gameObject);
            hud.m_menu_root_paper_points = scrollContent ("PaperPoints", hud.m_iap_tab_mask.gameObject);
            // scrollContent returns the content object, whose parent is the view holding the
            // ScrollRect; the order is throwables, powerups, then paper points.
            hud.m_store_scrollrects = new[] {
                hud.m_menu_root_items.transform.parent.GetComponent<ScrollRect> (),
                hud.m_menu_root_powerups.transform.parent.GetComponent<ScrollRect> (),
                hud.m_menu_root_paper_points.transform.parent.GetComponent<ScrollRect> (),
            };

            GameObject services = tabPage (menu, 4);
            // Row 0 holds the Login button and row 1 the Logout button.
            hud.m_google_play_button_root = new[] { Build.ui ("LoginRow", services), Build.ui ("LogoutRow", services) };
            Build.button ("LoginButton", hud.m_google_play_button_root[0], hud.manualGameServiceLogin);
            Build.button ("LogoutButton", hud.m_google_play_button_root[1], hud.manualGameServiceLogout);
            Build.button ("AchievementsButton", services, hud.showAchievements);
            Build.button ("LeaderboardsListButton", services, hud.showLeaderboards);
            Build.button ("SyncButton", services, hud.syncAchievements);

            // Entry 0 is the store guide and entry 1 the level guide; both start inactive.
            hud.m_button_guides = new[] { Build.image ("StoreGuide", page).gameObject, Build.image ("LevelGuide", page).gameObject };
            foreach (GameObject guide in hud.m_button_guides)
                guide.SetActive (false);
        }

        // The tutorial and mission notices: [0] the mission of the moment, [1] the floating missions' modal.
        static void missions (GameObject root, HUDRelay hud)
        {
            // Both displays are built the same way, except that only the one named "Mission" gets
            // a Reward text.
            hud.m_mission_structures = new[] { missionDisplay ("Mission", root, hud), missionDisplay ("MissionModal", root, hud) };
            hud.m_mission_reward_animator = Build.messenger ("MissionReward", root, "on", false);
            hud.m_mission_reward_reward_text = Build.text ("Reward", hud.m_mission_reward_animator.gameObject, "pp_awarded");
            hud.m_tutorial_tab = Build.messenger ("MissionTab", root, "on", false);
            // The mission tab is a messenger panel that is also clickable; clicks go to
            // tutorialTabPressed.
            hud.m_tutorial_tab.gameObject.AddComponent<Button> ().onClick.AddListener (hud.tutorialTabPressed);
        }

        static HUDRelay.MissionUIStructure missionDisplay (string name, GameObject root, HUDRelay hud)
        {
            HUDRelay.MissionUIStructure display = new HUDRelay.MissionUIStructure ();
            display.m_mission_animator = Build.messenger (name, root, "on", false);
            GameObject panel = display.m_mission_animator.gameObject;
            display.m_mission_title_text = Build.text ("Title", panel, "wildcard");
            display.m_mission_body_text = Build.text ("Body", panel, "wildcard");
            // Only the mission of the moment shows its reward; the code never fills the modal's.
            if (name == "Mission")
                display.m_mission_reward_text = Build.text ("Reward", panel, "wildcard");
            display.m_icon_image = Build.image ("Icon", panel);
            // Button names are prefixed with the panel's name, so the two displays' Go and Dismiss
            // buttons can be told apart by name.
            Button go = Build.button (name + "GoButton", panel, hud.goToMissionDestination);
            display.m_confirmation_text = Build.text ("Label", go.gameObject, "show_me");
            Build.button (name + "DismissButton", panel, () => hud.dismissMissionNotification ());
            return display;
        }

        static void popups (GameObject root, HUDRelay hud)
        {
            hud.m_generic_popup_animator = Build.popup ("Popup", root);
            GameObject popup = hud.m_generic_popup_animator.gameObject;
            // A messenger is added to the popup's object so the close button's lambda can clear
            // its "on" bool the way the other panels are driven.
            ProtoButtonMessenger popup_messenger = popup.AddComponent<ProtoButtonMessenger> ();
            hud.m_generic_popup_title = Build.text ("Title", popup, "wildcard");
            hud.m_generic_popup_body = Build.text ("Body", popup, "wildcard");
            hud.m_generic_popup_secondary_body = Build.text ("Details", popup, "wildcard");
            hud.m_generic_popup_close_button = Build.button ("PopupButton", popup, () => popup_messenger.SetBoolFalse ("on"),
                hud.onPopupDismissed);
            // m_generic_popup_button is the close button's label text (key "okay"), not a Button.
            hud.m_generic_popup_button = Build.text ("Label", hud.m_generic_popup_close_button.gameObject, "okay");

            hud.m_insufficient_funds_animator = Build.popup ("InsufficientFunds", root);
            ProtoButtonMessenger funds = hud.m_insufficient_funds_animator.gameObject.AddComponent<ProtoButtonMessenger> ();
            hud.m_infunds_popup_close_button = Build.button ("InsufficientFundsButton", funds.gameObject,
                () => funds.SetBoolFalse ("on"), hud.onPopupDismissed);

            // The achievement popup has an icon and a title but no button of its own.
            hud.m_achievements_popup = Build.popup ("Achievement", root);
            hud.m_achievements_icon = Build.image ("Icon", hud.m_achievements_popup.gameObject);
            hud.m_achievements_title = Build.text ("Title", hud.m_achievements_popup.gameObject, "wildcard");
        }

        // The rewarded-video offers: a rewind after a lost streak, and a paper-point boost.
        static void incentiveOffers (GameObject root, HUDRelay hud)
        {
            // The rewind tab is a clickable popup that opens the rewind offer; the offer can be
            // taken with paper points through the powerup store, or by watching, or it can be
            // closed.
            hud.m_incent_ad_rewind_tab = Build.popup ("RewindTab", root);
            hud.m_incent_ad_rewind_tab.gameObject.AddComponent<Button> ().onClick.AddListener (hud.rewindTabPressed);
            hud.m_rewind_confirmation_root = Build.popup ("RewindOffer", root);
            GameObject rewind = hud.m_rewind_confirmation_root.gameObject;
            hud.m_rewind_popup_cost_text = Build.text ("Cost", rewind, "rewind_offer_cost");
            hud.m_rewind_popup_pp_button = Build.button ("RewindForPaperPointsButton", rewind, hud.gotoPowerupStoreForRewindPurchase);
            Build.button ("RewindWatchButton", rewind, hud.freeRewindConfirmed);
            hud.m_ia_rewind_popup_close_button = Build.button ("RewindCloseButton", rewind, hud.freeRewindCancelled);

            hud.m_incent_ad_ppboost_tab = Build.popup ("BoostTab", root);
            hud.m_incent_ad_ppboost_tab.gameObject.AddComponent<Button> ().onClick.AddListener (hud.ppBoostTabPressed);
            // The Attention animator is a child of the boost tab, so it is active only while the
            // tab's object is.
            hud.m_multiplier_attention_animator = Build.animator ("Attention", hud.m_incent_ad_ppboost_tab.gameObject);
            hud.m_incent_ad_ppboost_display = Build.popup ("BoostClock", root);
            hud.m_ia_ppboost_multiplier_display = Build.plainText ("Multiplier", hud.m_incent_ad_ppboost_display.gameObject);
            hud.m_ia_ppboost_time_display = Build.plainText ("TimeLeft", hud.m_incent_ad_ppboost_display.gameObject);

            hud.m_multiplier_confirmation_root = Build.popup ("BoostOffer", root);
            GameObject boost = hud.m_multiplier_confirmation_root.gameObject;
            hud.m_multiplier_confirmation_body_text = Build.text ("Body", boost, "pp_boost_offer");
            Build.button ("BoostWatchButton", boost, hud.ppBoostConfirmed);
            hud.m_ia_multi_popup_close_button = Build.button ("BoostCloseButton", boost, hud.ppBoostCancelled);

            hud.m_multiplier_picker_root = Build.popup ("BoostPicker", root);
            ProtoButtonMessenger picker = hud.m_multiplier_picker_root.gameObject.AddComponent<ProtoButtonMessenger> ();
            hud.m_multiplier_picker_text = Build.text ("Result", picker.gameObject, "multiplier_number");
            hud.m_picker_ball_choices = new Animator[3];
            // Makes PickerBall1 to PickerBall3. Each click calls selectPickerBall, then
            // multiplierPickerChosen, then clears the picker's "on" bool. Entry i of
            // m_picker_ball_choices is ball i + 1's Animator.
            for (int i = 0; i < 3; i++) {
                Button ball = Build.button ("PickerBall" + (i + 1), picker.gameObject, hud.selectPickerBall, hud.multiplierPickerChosen,
                    () => picker.SetBoolFalse ("on"));
                hud.m_picker_ball_choices[i] = ball.gameObject.AddComponent<Animator> ();
            }
        }

        static GameObject hitEffect (string name, GameObject root)
        {
            GameObject effect = Build.ui (name, root);
            effect.AddComponent<Animator> ();
            effect.AddComponent<BasketHitEffect> ().m_points_text = Build.plainText ("Points", effect);
            return effect;
        }

        /// <summary>
        /// Uses the Animator that Build.messenger put on the menu, and sets "tab N" off before
        /// creating the page, so every page starts with its bool cleared.
        /// </summary>
        static GameObject tabPage (ProtoButtonMessenger menu, int tab)
        {
            menu.GetComponent<Animator> ().SetBool ("tab " + tab, false);
            return Build.ui ("tab " + tab, menu.gameObject);
        }

        // A scroll view and its content, the parent of the buttons.
        static GameObject scrollContent (string name, GameObject parent)
        {
            // The view is named name + "Scroll" and the content name + "Content"; the caller's
            // buttons go under the content.
            GameObject view = Build.ui (name + "Scroll", parent);
            view.AddComponent<ScrollRect> ();
            return Build.ui (name + "Content", view);
        }

        static void showTab (ProtoButtonMessenger menu, int tab)
        {
            // Loops over "tab 1" to "tab 5" and turns on only the chosen one. For example,
            // showTab(menu, 3) sets "tab 3" true and tabs 1, 2, 4 and 5 false.
            for (int i = 1; i <= 5; i++)
                if (i == tab)
                    menu.SetBoolTrue ("tab " + i);
                else
                    menu.SetBoolFalse ("tab " + i);
        }

        static void storeMask (HUDRelay hud, ProtoButtonMessenger shown)
        {
            // Compared by reference, so at most one mask is on; if shown is none of the three, all
            // three are turned off.
            foreach (ProtoButtonMessenger mask in new[] { hud.m_throwables_tab_mask, hud.m_powerup_tab_mask, hud.m_iap_tab_mask })
                if (mask == shown)
                    mask.SetBoolTrue ("on");
                else
                    mask.SetBoolFalse ("on");
        }
    }
}
