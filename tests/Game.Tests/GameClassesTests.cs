using System;
using System.Collections.Generic;
using System.Reflection;
using Dalrovik.Platform.Core;
using Dalrovik.Platform.Swrve;
using UnityEngine;
using Xunit;

public class GameClassesTests
{
    [Fact]
    public void MultiplierBoostCostRisesWithTheMeterLevel()
    {
        GameInformation.PowerupEntry boost = GameInformation.getPowerups().Find(p => p.powerup_name == "multiplier_boost");

        Assert.Equal(boost.cost, boost.getTieredCost(1));
        Assert.Equal(5 * boost.cost, boost.getTieredCost(5));
    }

    [Fact]
    public void BoostMultipliesUntilItEndsAndComesBackAfterARestart()
    {
        PlayerPrefs.DeleteAll();
        TimedBoostManager.beginMultiplierBoostPeriod(3, TimeSpan.FromMinutes(15));
        Assert.Equal(3, TimedBoostManager.PPBoostMultiplier);

        // A restart: the manager's memory is gone, the user data stays.
        typeof(TimedBoostManager).GetField("s_multiplier", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1);
        typeof(TimedBoostManager).GetField("s_expiration_time", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, DateTime.MinValue);
        Assert.Equal(1, TimedBoostManager.PPBoostMultiplier);
        TimedBoostManager.checkForExistingBoost();
        Assert.Equal(3, TimedBoostManager.PPBoostMultiplier);

        TimedBoostManager.beginMultiplierBoostPeriod(2, TimeSpan.FromMilliseconds(50));
        System.Threading.Thread.Sleep(100);
        Assert.False(TimedBoostManager.PPBoostEnabled);
        Assert.Equal(1, TimedBoostManager.PPBoostMultiplier);
    }

    [Fact]
    public void SwrveAttributeComesFromTheServiceOrElseFromTheDefaults()
    {
        ServiceRegistry.Register<ISwrveService>(new StoredSwrve());
        try
        {
            Assert.Equal(2.5f, SwrveManager.getResourceAttributeFloat("aim_assist", "assist_amount"));
            Assert.Equal("level_select", SwrveManager.getResourceAttributeString("menu_info", "default_menu_screen"));
        }
        finally
        {
            ServiceRegistry.Register<ISwrveService>(null);
        }
    }

    [Fact]
    public void EnlargedBasketIsRestored()
    {
        BasketBehavior basket = new GameObject("main_basket").AddComponent<BasketBehavior>();
        basket.half_width = 1f;

        basket.enlarge();
        Assert.True(basket.m_upsized);
        Assert.Equal(1.5f, basket.half_width);
        Assert.Equal(1.5f, basket.transform.localScale.x);

        basket.restore();
        Assert.False(basket.m_upsized);
        Assert.Equal(1f, basket.half_width);
        Assert.Equal(Vector3.one, basket.transform.localScale);
    }

    // A Swrve service holding one attribute from the server; every other lookup answers an error.
    private class StoredSwrve : ISwrveService
    {
        private static PlatformError<SwrveResponseCode> NotFound()
        {
            return PlatformError<SwrveResponseCode>.MakeFromInternal(new PlatformErrorInternal { code = (int)SwrveResponseCode.DefaultAttributeKeyNotFound });
        }

        public PlatformError<SwrveResponseCode> GetResourceAttributeAsFloat(string resourceName, string attributeName, out float attribute)
        {
            attribute = 2.5f;
            return resourceName == "aim_assist" && attributeName == "assist_amount" ? null : NotFound();
        }
        public PlatformError<SwrveResponseCode> GetResourceAttributeAsString(string r, string a, out string attribute) { attribute = null; return NotFound(); }
        public PlatformError<SwrveResponseCode> GetResourceAttributeAsInt(string r, string a, out int attribute) { attribute = 0; return NotFound(); }
        public PlatformError<SwrveResponseCode> GetResourceAttributeAsBool(string r, string a, out bool attribute) { attribute = false; return NotFound(); }
        public void SetResouceDefaults(string resourceName, Dictionary<string, string> attributes) { }

        public Action<DeepLinkData[]> MessageDismissedHandler { get; set; }
        public void StartSession() { throw new NotSupportedException(); }
        public bool IsSessionActive() { throw new NotSupportedException(); }
        public PlatformError<SwrveResponseCode> StartSessionForUser(string userID) { throw new NotSupportedException(); }
        public ServiceResponse<SwrveResponseCode> RefreshResources() { throw new NotSupportedException(); }
        public PlatformError<SwrveResponseCode> CanShowInAppMessageForEvent(string eventName, out bool can) { throw new NotSupportedException(); }
        public PlatformError<SwrveResponseCode> DismissInAppMessage() { throw new NotSupportedException(); }
        public PlatformError<SwrveResponseCode> SendEvent(string eventName) { throw new NotSupportedException(); }
        public PlatformError<SwrveResponseCode> SendEvent(string eventName, Dictionary<string, string> payload) { throw new NotSupportedException(); }
        public PlatformError<SwrveResponseCode> SendPurchasedItemEvent(string itemID, string currencyID, float cost, int quantity) { throw new NotSupportedException(); }
        public PlatformError<SwrveResponseCode> SendCurrencyGivenEvent(string currencyID, float quantity) { throw new NotSupportedException(); }
        public PlatformError<SwrveResponseCode> SendUnvalidatedIAPEvent(Dictionary<string, long> rewards, Dictionary<string, long> currencies, double premiumCost, string currencyID, string productID, int quantity) { throw new NotSupportedException(); }
        public PlatformError<SwrveResponseCode> AssociateUserId(string userId) { throw new NotSupportedException(); }
        public PlatformError<SwrveResponseCode> AssociateUserInformation(ParameterSet user_information) { throw new NotSupportedException(); }
        public PlatformError<SwrveResponseCode> DisassociateUserInformation(List<string> keys) { throw new NotSupportedException(); }
    }
}
