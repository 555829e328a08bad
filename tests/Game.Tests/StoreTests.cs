/*
 * Tests open the store and ad screens through Commands.run after setting native behaviour with the
 * stub_ calls: which product the next purchase pays for, and whether a video or an interstitial is
 * ready. They then check paper points, ad state, popups and analytics lines. Dispose empties the
 * purchase history held by the IAP service and resets the ad and video flags, so no test starts
 * with something bought or ready. Helpers open the paper-points tab, read a button's price label
 * and set up a lost streak for the rewind tests, and Restart checks what a second start keeps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Dalrovik.Platform.Core;
using Dalrovik.Platform.IAP;
using Dalrovik.Platform.Swrve;
using Host;
using UnityEngine;
using Xunit;
using static TestHost;

// The store and the ads from the host: the paper-point packs and the ad buyout with their prices, a purchase unpaid or
// paid by the test's own stand-in call, restore; the banner, the interstitials and the rewarded video offers.
public class StoreTests : IDisposable
{
    /// <summary>
    /// Marks the named product as paid for the next purchase or restore; without it a purchase
    /// fails and the "Store unavailable" popup shows.
    /// </summary>
    [DllImport("game")] private static extern void stub_iap_set_purchase(string productId);
    [DllImport("game")] private static extern void stub_video_ad_set_ready(int ready);
    [DllImport("game")] private static extern void stub_ads_set_interstitial_ready(int ready);
    /// <summary>
    /// Reports 1 while the banner for the tag is shown and 0 once it is hidden, as the tests
    /// assert.
    /// </summary>
    [DllImport("game")] private static extern int stub_ads_banner_shown(string tag);
    [DllImport("game")] private static extern void stub_ads_reset();

    public StoreTests()
    {
        TestHost.Reset();
    }

    // What a test bought or made ready stays out of the next one.
    public void Dispose()
    {
        // TestHost.Reset deletes the preferences file and restores statics of global-namespace
        // types only, so the namespaced IAP service's history has to be cleared here.
        ServiceRegistry.GetService<IIAPService>().ClearPurchaseHistory();
        stub_ads_reset();
        stub_video_ad_set_ready(0);
    }

    private static void OpenPaperPointsStore()
    {
        // The three clicks must come in this order, since each button belongs to the screen the
        // previous click opened.
        Commands.run("click MenuButton");
        Commands.run("click StoreTab");
        Commands.run("click PaperPointsTab");
    }

    private static string Price(string button)
    {
        // The price is the text of the button's MenuButtonRelay cost label, found by its object
        // name, such as pp_tier1_name.
        return GameObject.Find(button).GetComponent<MenuButtonRelay>().m_pp_cost.text;
    }

    // A video is ready from the start: the boost offer it brings is declined, then a hit and a miss end a streak.
    private static void MissAfterAHitWithAVideoReady()
    {
        // The video is made ready before boot so the boost offer appears at start; closing it
        // frees the screen for the throws.
        stub_video_ad_set_ready(1);
        Launcher.boot();
        Commands.run("click BoostCloseButton");
        Commands.run("swipe 0 3");
        Commands.run("wait 2");
        Commands.run("swipe 5 0");
        Commands.run("wait 4");
        // Checks the setup: the miss left the streak at 0, the state the rewind tests start from.
        Assert.Equal(0, GameManager.getInstance().m_current_state.score);
    }

    [Fact]
    public void ThePacksAndTheAdBuyoutShowTheirPrices()
    {
        Launcher.boot();
        OpenPaperPointsStore();

        // Tier 1 and the ad buyout share the same price; tier 5 is the top pack.
        Assert.Equal("$0.99", Price("pp_tier1_name"));
        Assert.Equal("$19.99", Price("pp_tier5_name"));
        Assert.Equal("$0.99", Price("ad_buyout_name"));
    }

    [Fact]
    public void AnUnpaidPurchaseLeavesPaperPointsAndAdsAsTheyWereAndShowsTheFailure()
    {
        Launcher.boot();
        OpenPaperPointsStore();
        // No product is marked paid, so both purchases fail: points stay 0, the buyout stays off
        // and the gameplay banner stays shown.
        Commands.run("click pp_tier1_name");
        Commands.run("click ad_buyout_name");

        Assert.Equal(0, UserdataManager.getPaperPoints());
        Assert.False(IAPManager.adBuyoutPurchased());
        Assert.Equal(1, stub_ads_banner_shown("gameplay"));
        Assert.True(Hud.m_generic_popup_animator.GetBool("on"));
        Assert.Equal("Store unavailable", Hud.m_generic_popup_title.text);
    }

    [Fact]
    public void APaidPackPaysItsPaperPointsOnceAndIsSentToAnalytics()
    {
        // Set before boot, so the first purchase of pp_tier1 succeeds and pays 500 points, with
        // ITEM_AMOUNT_PREV=0 before it.
        stub_iap_set_purchase("pp_tier1");
        Launcher.boot();
        OpenPaperPointsStore();
        Commands.run("click pp_tier1_name");

        Assert.Equal(500, UserdataManager.getPaperPoints());
        Assert.StartsWith("[analytics] IAP_SUCCESS IAP_ID=" + IAPManager.getProductSKU("pp_tier1") + " IAP_NAME=500 Paper Points VALUE=0.99 "
            + "ITEM_TYPE=PaperPoints ITEM_NAME=pp_tier1 CURRENCY_BOUGHT=500 ITEM_AMOUNT=500 ITEM_AMOUNT_PREV=0 ", Sent("IAP_SUCCESS").Last());

        // The next start consumes what is still outstanding: the pack is not paid again.
        TestHost.Restart();
        // A second boot on the same saved data still shows 500.
        Launcher.boot();
        Assert.Equal(500, UserdataManager.getPaperPoints());
    }

    [Fact]
    public void ThePaidAdBuyoutHidesTheBannerShownInPlayAndTurnsAdsOff()
    {
        // The banner is shown at boot (1) before the paid buyout hides it (0).
        stub_iap_set_purchase("ad_buyout");
        Launcher.boot();
        Assert.Equal(1, stub_ads_banner_shown("gameplay"));

        OpenPaperPointsStore();
        Commands.run("click ad_buyout_name");

        // The buyout also removes its own store button and sets custom dimension 0 to TRUE.
        Assert.Equal(0, stub_ads_banner_shown("gameplay"));
        Assert.True(IAPManager.adBuyoutPurchased());
        Assert.Null(GameObject.Find("ad_buyout_name"));
        Assert.Equal("TRUE", UserdataManager.getCustomDimensions()[0]);
    }

    [Fact]
    public void RestoreFindingNothingSaysSoThenGivesBackTheAdBuyoutPaidFor()
    {
        Launcher.boot();
        // With nothing paid, restore shows "No purchases to restore" and a body carrying the key
        // from getOvermindID.
        Run("click MenuButton", "click SettingsTab", "click RestorePurchasesButton", "wait 0.5");
        Assert.Equal("No purchases to restore", Hud.m_generic_popup_title.text);
        Assert.Equal("Your restore key is " + IAPManager.getOvermindID() + ".", Hud.m_generic_popup_body.text);

        // Marking the buyout paid afterwards makes the second restore find it: one purchase
        // restored, ads off, banner hidden.
        stub_iap_set_purchase("ad_buyout");
        // PopupButton closes the first result before the menu is opened again.
        Run("click PopupButton", "click MenuButton", "click SettingsTab", "click RestorePurchasesButton", "wait 0.5");

        Assert.True(IAPManager.adBuyoutPurchased());
        Assert.Equal(0, stub_ads_banner_shown("gameplay"));
        Assert.Equal("1 purchases restored", Hud.m_generic_popup_title.text);
    }

    [Fact]
    public void NoInterstitialIsShownAfterAThrowEvenWithOneReadyAndNoTimeGate()
    {
        Launcher.boot();
        // These defaults set the interstitial location to "anywhere" and the timeout to 0, with
        // one interstitial ready; the hit still leaves the served count at 0.
        ServiceRegistry.GetService<ISwrveService>().SetResouceDefaults("interstitial_info",
            new Dictionary<string, string> { { "interstitial_location", "anywhere" }, { "interstitial_timeout", "0" } });
        stub_ads_set_interstitial_ready(1);
        Commands.run("swipe 0 3");
        Commands.run("wait 2");

        Assert.Equal(1, GameManager.getInstance().m_current_state.score);
        Assert.Equal(0, UserdataManager.getInterstitialsServed());
    }

    [Fact]
    public void WithNoVideoReadyNoRewardedVideoIsOffered()
    {
        Launcher.boot();
        // The rewind offer is asked for directly with no video ready; none of the four rewind or
        // boost panels turns on.
        Hud.presentRewindOffer();
        Commands.run("wait 0.5");

        Assert.False(Hud.m_rewind_confirmation_root.GetBool("on"));
        Assert.False(Hud.m_incent_ad_rewind_tab.GetBool("on"));
        Assert.False(Hud.m_multiplier_confirmation_root.GetBool("on"));
        Assert.False(Hud.m_incent_ad_ppboost_tab.GetBool("on"));
    }

    [Fact]
    public void AVideoWatchedForTheBoostOfferBeginsTheBoostPeriod()
    {
        // A video ready at boot brings up the boost offer at once.
        stub_video_ad_set_ready(1);
        Launcher.boot();
        Assert.True(Hud.m_multiplier_confirmation_root.GetBool("on"));

        // Watch, pick a ball, wait 1.5 s: the boost starts at 4x and shows 15m left.
        Commands.run("click BoostWatchButton");
        Commands.run("click PickerBall1");
        Commands.run("wait 1.5");

        Assert.Equal(4, TimedBoostManager.PPBoostMultiplier);
        Assert.Equal("4X", Hud.m_ia_ppboost_multiplier_display.text);
        Assert.Equal("15m", Hud.m_ia_ppboost_time_display.text);
    }

    [Fact]
    public void AVideoWatchedForTheRewindOfferRewindsTheMissedShot()
    {
        MissAfterAHitWithAVideoReady();
        // After the hit and miss, watching the rewind video restores the streak of 1 and its score
        // text.
        Hud.presentRewindOffer();
        Commands.run("click RewindWatchButton");
        Commands.run("wait 2");

        Assert.Equal(1, GameManager.getInstance().m_current_state.score);
        Assert.Equal("Score: 1", Hud.m_current_score_text.text);
    }

    [Fact]
    public void UnderTheVideoSettingARewardedVideoIsReadyEachTime()
    {
        // The native library reads this variable from the process environment; unsetenv in finally
        // keeps it from reaching later tests even when an assertion fails.
        setenv("GAME_STUB_VIDEO_READY", "1", 1);
        try
        {
            Launcher.boot();
            Run("click BoostWatchButton", "click PickerBall1", "wait 1.5");
            Assert.Equal(4, TimedBoostManager.PPBoostMultiplier);

            // A hit then a miss ends the streak; the rewind video still plays without any
            // stub_video_ad_set_ready call.
            Run("swipe 0 3", "wait 2", "swipe 5 0", "wait 4");
            Hud.presentRewindOffer();
            Run("click RewindWatchButton", "wait 2");
            Assert.Equal(1, GameManager.getInstance().m_current_state.score);
        }
        finally
        {
            unsetenv("GAME_STUB_VIDEO_READY");
        }
    }

    [Fact]
    public void AVideoThatFailsToShowGivesNoRewindAndIsSentAsNotPresented()
    {
        MissAfterAHitWithAVideoReady();
        // Readiness is turned off after setup, so the watched video fails: the score stays 0 and
        // INCENT_VIDEO_SERVED reports PRESENTED=false.
        stub_video_ad_set_ready(0);
        Hud.presentRewindOffer();
        Commands.run("click RewindWatchButton");
        Commands.run("wait 2");

        Assert.Equal(0, GameManager.getInstance().m_current_state.score);
        Assert.StartsWith("[analytics] INCENT_VIDEO_SERVED PRESENTED=false ADS_VIEWED=0 AD_ID=YOUR_AD_UNIT_ID PLACEMENT_ID=REWIND ", Sent("INCENT_VIDEO_SERVED").Last());
    }
}
