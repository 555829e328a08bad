using UnityEngine;

using UnityEngine.UI;
using UnityEngine.SceneManagement;


using DarkTonic.MasterAudio;

/// <summary>
///     Represents a button in the menu and knows how to communicate with the 
///     gameplay level to alert it of when a button was pressed.
/// </summary>
///
/// @ingroup hud
public class MenuButtonRelay : MonoBehaviour {

    //
    //  ******************************  ENUMERATION  ******************************
    //

    /// <summary>
    ///     A type of button bound by a concrete inventory.
    /// </summary>
    [System.Serializable]
    public enum ButtonType {
        Level,
        Powerup,
        Throwable,
        PaperPoints,
        AdBuyout
    }

    //
    //  ******************************  INSTANCE VARIABLES  ******************************
    //

    // The icon to use based on the container asset
    public Image m_icon_image;

    // Where the metadata text will be displayed
    public LocalizedText m_title;
    public LocalizedText m_description;
    public LocalizedText m_cost;
    public LocalizedText m_pp_cost;

    public Image[] m_active_indicators;
    public Image m_paperpoints_icon;
    public Image m_disabled_overlay;
    public Image m_sale_sticker;
    public ButtonType m_button_type;
    public Image m_locked_icon;
    public Image m_special_highlight;


    // The argument identifying what this button acts on
    private string m_button_argument = "";
    // Level arg = scene_name, powerup arg = name
    private HUDRelay m_hud_relay;

    // For access to M&M info
    private int       m_cost_value    = 0;     // Cost of the object this button spawns, in game currency.
    private HUDRelay.closeMenu  m_close_callback;   // What to do when we need to close the HUD
    private GameManager       m_manager;
    // For accessing info
    private static bool level_loading_in_progress = false;

    // for IAP
    private float m_dollar_value = 0.0f;

    GameInformation.PowerupEntry m_powerup_entry;
    bool locked_behind_prerequisite = false;
    string prerequisite_achievement;
    string m_purchase_sfx;

    //
    // Ad Buyout info has to be tracked here because the button stops existing after the purchase is complete. 
    // This means we can't get it from m_powerup_entry or m_throwable_entry
    //
    bool offered_for_free = false;
    
    //
    //  ******************************  CONSTRUCTORS  ******************************
    //

	private void Start () {
        getHUDRelayReference();
    }

    /// <summary>
    ///     Sets up this button to hold a given type of acceptable parameters.
    /// </summary>
    /// <param name="type">The type of button this will hold.</param>
    /// <param name="iap_entry">The purchase entry to store.</param>
    /// <param name="close_callback">What to do when the menu needs to close.</param>
    /// <returns>This object.</returns>
    public MenuButtonRelay setupButton(ButtonType type, GameInformation.IAPEntry iap_entry, HUDRelay.closeMenu close_callback) {
        // Store the button information
        m_button_type       = type;
        m_button_argument   = iap_entry.iap_name; // name of the IAP as set in the iap manager
        m_purchase_sfx      = iap_entry.purchase_sfx;

        // Set the texts
        m_icon_image.sprite = Resources.Load< Sprite >(iap_entry.icon);

        m_title.setLocalizedString(iap_entry.title);
        name = iap_entry.title.Key;

        m_description.setLocalizedString(iap_entry.description);

        // Set the 1 PP graphic
        m_cost.gameObject       .SetActive(false);
        m_pp_cost.gameObject    .SetActive(true);
        // The wildcard key shows the store price string passed in as its argument. If no price is
        // known, the key is switched to an unavailable message and no arguments are set.
        m_pp_cost.localization_key = "wildcard";
        // For currency packs, m_cost_value holds the payout granted, not a price. buttonPressed
        // passes it on to purchasePaperPoints.
        m_cost_value = iap_entry.payout;

        // grab the appropriate price
        string costString = IAPManager.getCostString(iap_entry.iap_name);
        if (!string.IsNullOrEmpty(costString)) {
            m_pp_cost.setTextArguments(costString);
        } else {
            m_pp_cost.localization_key = "purchasing_unavailable_title";
        }

        // The dollar value of the purchase
        m_dollar_value = iap_entry.dollar_value;

        // Handle the close callback
        m_close_callback    += close_callback;

        // Identify that a level load is not in progress if it were
        level_loading_in_progress = false;
        m_locked_icon.gameObject.SetActive(false);

        return this;
    }

    public MenuButtonRelay setupButton(ButtonType type, GameInformation.PowerupEntry powerup_entry, HUDRelay.closeMenu close_callback) {
        m_powerup_entry = powerup_entry;

        // Get the powerup information
        string powerup_name         = powerup_entry.powerup_name;
        string icon                 = powerup_entry.icon;
        LocalizationManager.LocalizedString title      = powerup_entry.title;
        LocalizationManager.LocalizedString description= powerup_entry.description;
        int cost;

        // M&M's cost can be affected by the number of M&Ms you currently have.
        // We access that information here
        if(powerup_name == "multiplier_boost") {
            // Start may not have run yet when the menu builds this button, so the HUD relay is
            // looked up here before the boost meter is read.
            getHUDRelayReference();

            int level = m_hud_relay.m_boost_meter.m_state.level;
            cost = powerup_entry.getTieredCost(level);
        }
        else {
            cost = powerup_entry.cost;
        }

        // Store the button information
        m_button_type       = type;
        m_button_argument   = powerup_name;

        // Set the texts
        m_icon_image.sprite = Resources.Load< Sprite >(icon);

        m_title.setLocalizedString(title);
        name = title.Key;

        m_description.setLocalizedString(description);
        m_cost.localization_key = "wildcard";
        m_cost.setTextArguments(cost.ToString());
        m_cost_value  = cost;

        // Handle the close callback
        m_close_callback    += close_callback;

        // Identify that a level load is not in progress if it were
        level_loading_in_progress = false;
        m_locked_icon.gameObject.SetActive(false);

        return this;
    }

    public MenuButtonRelay setupButton(ButtonType type, GameInformation.ThrowableEntry throwable_entry, HUDRelay.closeMenu close_callback) {

        // Get the throwable information
        string throwable_name       = throwable_entry.throwable_name;
        string icon                 = throwable_entry.icon;
        LocalizationManager.LocalizedString title      = throwable_entry.title;
        LocalizationManager.LocalizedString description = throwable_entry.description;
        int cost                    = throwable_entry.cost;

        // Store the button information
        m_button_type       = type;
        m_button_argument   = throwable_name;

        // Set the texts
        m_icon_image.sprite = Resources.Load< Sprite >(icon);

        m_title.setLocalizedString(title);
        name = title.Key;

        m_description.setLocalizedString(description);
        m_cost.localization_key = "wildcard";
        m_cost.setTextArguments(cost.ToString());
        m_cost_value        = cost;

        // Handle the close callback
        m_close_callback    += close_callback;

        // Identify that a level load is not in progress if it were
        level_loading_in_progress = false;

        // check whether this throwable should be locked because of some achievement requirement
        prerequisite_achievement = throwable_entry.prerequisite_achievement;
        // The remote flag turns achievement locking on or off for all throwables. When it is off,
        // prerequisites are ignored.
        bool lock_throwables = SwrveManager.getResourceAttributeBool("achievement_info", "lock_throwables");
        if( lock_throwables) {
            if (!string.IsNullOrEmpty(throwable_entry.prerequisite_achievement)) {
                float progress = UserdataManager.getAchievementProgress(throwable_entry.prerequisite_achievement);
                // Progress of 1.0 or more counts as complete. Anything lower keeps the throwable
                // locked while the remote lock_throwables flag is on.
                if ( progress >= 1.0f) {
                    locked_behind_prerequisite = false;
                } else {
                    locked_behind_prerequisite = true;
                }
            } else {
                locked_behind_prerequisite = false;
            }
        } else {
            locked_behind_prerequisite = false;
        }
        m_locked_icon.gameObject.SetActive( locked_behind_prerequisite);

        return this;
    }

    public MenuButtonRelay setupButton(ButtonType type, GameInformation.LevelEntry level_entry, HUDRelay.closeMenu close_callback) {
        
        // Store the button information
        m_button_type       = type;
        m_button_argument   = level_entry.scene_name;
        name                = level_entry.title.Key;

        // Set the texts
        m_icon_image.sprite = Resources.Load< Sprite >(level_entry.icon);

        // Level buttons set only the localization key. Description, cost and lock state are left
        // as they are in the prefab.
        m_title.localization_key = level_entry.title.Key;

        return this;
    }

    //
    //  ******************************  FUNCTIONS  ******************************
    //

    public void activateSpecialHighlight(bool on) {
        m_special_highlight.gameObject.SetActive(on);
    }

    public void offerForFree() {
        // Refreshes with a null manager, which makes setButtonState fall back to
        // GameManager.getInstance().
        offered_for_free = true;
        setButtonState( null);
    }

    public void restoreAfterFreeOffer() {
        // Only restores the numeric cost when a free offer was actually made. The flag is cleared
        // in either case.
        if( offered_for_free && m_cost != null) {
            m_cost.setEmpty();
            m_cost.setTextArguments(m_cost_value.ToString());
        }
        offered_for_free = false;
    }

    public void setButtonState(GameManager manager) {
        // A null manager falls back to the singleton. The result is stored for buttonPressed,
        // which reads m_manager without a null check.
        if(manager == null) {
            manager = GameManager.getInstance();
        }
        m_manager = manager;

        if (m_button_type == ButtonType.Throwable) {
            // Active indicator if the ball is selected
            bool isOwned    = UserdataManager.throwableIsOwned(m_button_argument);
            if (isOwned) {
                string currentBall = manager.BallName;
                if(m_button_argument == currentBall) {
                    showActiveIndicators(true);
                } else {
                    showActiveIndicators(false);
                }

                // Hide the purchasing items
                m_cost                  .gameObject.SetActive(false);
                m_paperpoints_icon      .gameObject.SetActive(false);
                m_disabled_overlay      .gameObject.SetActive(false);
                m_sale_sticker          .gameObject.SetActive(false);
                m_locked_icon           .gameObject.SetActive(false);
            }
            else if( offered_for_free) {
                m_cost            .gameObject.SetActive( true );
                // Only the free text and overlays change here. Active indicators and the sale
                // sticker keep whatever state they had before.
                m_cost.setLocalizedString(new LocalizationManager.LocalizedString("free"));
                // Greyed-out and lock visuals are turned off so the free offer can always be
                // pressed.
                m_disabled_overlay.gameObject.SetActive( false);
                m_locked_icon     .gameObject.SetActive( false);
            } else {
                showActiveIndicators(false);
                m_sale_sticker.gameObject.SetActive(true);

                bool canAfford = UserdataManager.canAfford(m_cost_value);
                if (canAfford) {
                    m_disabled_overlay.gameObject.SetActive(false);
                } else {
                    m_disabled_overlay.gameObject.SetActive(true);
                }


                // see if this entry has been locked by the achievement requirement
                bool lock_throwables = SwrveManager.getResourceAttributeBool("achievement_info", "lock_throwables");
                if( lock_throwables) {
                    if( !string.IsNullOrEmpty( prerequisite_achievement)) {
                        float progress = UserdataManager.getAchievementProgress(prerequisite_achievement);
                        if( progress >= 1.0f) {
                            locked_behind_prerequisite = false;
                        } else {
                            locked_behind_prerequisite = true;
                            // A locked throwable hides its sale sticker. The disabled overlay
                            // still follows affordability alone.
                            m_sale_sticker.gameObject.SetActive( false);
                        }
                    } else {
                        locked_behind_prerequisite = false;
                    }
                } else {
                    locked_behind_prerequisite = false;
                }
                m_locked_icon.gameObject.SetActive( locked_behind_prerequisite);
            }

        }
        else if (m_button_type == ButtonType.Powerup) {
            // It should never be selected
            showActiveIndicators(false);

            // Check if it's available (M&M isn't because it won't spawn)
            // that also indicates that this is a second purchase
            bool available = manager.powerupIsAvailable(m_button_argument);
            // A free offer counts as available, so the sale sticker shows and the button is not
            // greyed out even when the powerup could not otherwise be bought.
            if(offered_for_free) {
                available = true;
            }

            // Cost
            m_cost.setEmpty();
            m_cost.setTextArguments(m_cost_value.ToString());

            // Allow purchase
            bool canAfford = UserdataManager.canAfford(m_cost_value);
            if (canAfford || offered_for_free) {
                m_disabled_overlay.gameObject.SetActive(false);
            } else {
                m_disabled_overlay.gameObject.SetActive(true);
            }

            // Sale sticker
            if(available) {
                m_sale_sticker.gameObject.SetActive(true);
            } else {
                m_sale_sticker.gameObject.SetActive(false);
                m_disabled_overlay.gameObject.SetActive(true);
            }

            // Update the m&m cost
            if (m_button_argument == "multiplier_boost") {
                // Unlike setupButton, this does not look up the relay first. It relies on Start or
                // setupButton having already set m_hud_relay.
                int level = m_hud_relay.m_boost_meter.m_state.level;

                // If the meter isn't max, we can spawn
                if(level < 6) {
                    int cost = m_powerup_entry.getTieredCost(level);
                    m_cost_value = cost;

                    m_cost.setTextArguments(cost.ToString());
                } else {
                    m_cost.setTextArguments("--");
                }
            } else if (offered_for_free) {
                m_cost.setLocalizedString(new LocalizationManager.LocalizedString("free") );
            }

        }
        else if (m_button_type == ButtonType.Level) {
            string level = LevelLoader.incomingLevel();

            // Active indicator if the level is selected
            if (level == m_button_argument) {
                showActiveIndicators(true);
            }
            else {
                showActiveIndicators(false);
            }
        }
        else if (m_button_type == ButtonType.PaperPoints || m_button_type == ButtonType.AdBuyout) {
            // It should never be selected
            showActiveIndicators(false);

            // Hide the paper points icon
            m_disabled_overlay.gameObject.SetActive(false);
            m_paperpoints_icon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    ///     Handles a button in the hud menu being pressed.  If the level is already
    ///     loading, the press button will be ignored.
    /// </summary>
    public void buttonPressed() {
        if (m_button_type == ButtonType.Powerup) {
            // Red X
            if (!m_manager.powerupIsAvailable(m_button_argument)) {
                LocalizationManager.LocalizedString title = new LocalizationManager.LocalizedString("powerup_not_available_title");
                LocalizationManager.LocalizedString body = new LocalizationManager.LocalizedString("powerup_not_available_body");
                LocalizationManager.LocalizedString button = new LocalizationManager.LocalizedString("okay");
                HUDRelay.ShowGenericPopup(title, body, button);
                return;
            } else {
                // Passes the cost held on this button, which for the multiplier boost is the
                // tiered cost last shown by setButtonState, so the price charged matches the price
                // displayed.
                bool success = m_hud_relay.activatePowerup(m_button_argument, m_cost_value, offered_for_free);
                if (success) {
                    m_close_callback();
                } else {
                    m_hud_relay.showInsufficientFunds();
                }
            }

        }
        else if (m_button_type == ButtonType.Throwable) {
            // If it's locked by achievement and not already owned, show popup
            // powerups don't need this check because they disappear once earned
            if( locked_behind_prerequisite && !UserdataManager.throwableIsOwned( m_button_argument) && !offered_for_free) {
                m_hud_relay.showInsufficientAchievement( prerequisite_achievement);
                return;
            }

            bool success = m_hud_relay.chooseNewThrowable(m_button_argument, m_cost_value, offered_for_free);
            if (success) {
                m_close_callback();
            } else {
                m_hud_relay.showInsufficientFunds();
            }
        }
        else if (m_button_type == ButtonType.PaperPoints) {
            // Fire off the purchase event.  Most of this is handled in the HUD manager.
            m_hud_relay.purchasePaperPoints( m_cost_value, m_button_argument, m_dollar_value, m_purchase_sfx);
        }
        else if (m_button_type == ButtonType.AdBuyout) {

            IAPManager.purchaseCallback purchase_callback = delegate() {

                m_close_callback();
                MasterAudio.PlaySoundAndForget( m_purchase_sfx);
                // Runs only after the purchase succeeds, and may run after this button is gone, so
                // it reads the sound name captured in this instance and checks the ad state
                // through IAPManager, not through entry data.
                if( IAPManager.adBuyoutPurchased()) {
                    m_hud_relay.destroyRemoveAdsButton();
                }
            };

            // Fire off the purchase event.  Most of this is handled in the HUD manager.
            // This callback is to clean up the HUD once the purchase goes through.
            m_hud_relay.purchaseAdBuyout( purchase_callback );
        }
        else if (m_button_type == ButtonType.Level && LevelLoader.incomingLevel() != m_button_argument
                && !level_loading_in_progress) { 

            // Load the scene and start the HUD transition
            PlaylistController hud_music_manager = GameObject.FindObjectOfType< PlaylistController >();
            // Music stops before the interstitial ad and scene load so the menu playlist does not
            // keep playing through them.
            hud_music_manager.StopPlaylist( false);
            
            // Handle showing the Interstitial Ad
            string interstitial_loc = SwrveManager.getResourceAttributeString("interstitial_info", "interstitial_location");
            // An interstitial ad is tried only when the remote setting names level_change as its
            // location.
            if( interstitial_loc == "level_change") {
                AdManager.attemptShowInterstitialAd( "gameplay_interstitial");
            }

            level_loading_in_progress = true;
            LevelLoader.loadLevelWithLoadScreen(m_button_argument);

            // Update boss missions
            MissionManager.reportLevelSelected();
        }

        // refresh all buttons
        m_hud_relay.updateAllButtons( 0.5f);
    }


    //
    //  ******************************  INTERNAL FUNCTIONS  ******************************
    //

    /// <summary>
    ///     Helper method to shutoff/display the active indicators
    /// </summary>
    /// <param name="is_enabled">Whether or not to turn them on.</param>
    private void showActiveIndicators(bool is_enabled) {
        for (int i = 0; i < m_active_indicators.Length; ++i) {
           m_active_indicators[i].enabled = is_enabled;
        }
    }

    private void getHUDRelayReference() {
        // Finds the relay once and reuses it. FindObjectOfType returns null if no HUDRelay is in
        // the scene.
        if (m_hud_relay == null) {
            m_hud_relay = FindObjectOfType< HUDRelay >();
        }
    }
}
