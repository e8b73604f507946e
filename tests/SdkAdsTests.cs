/*
 * Exercises the SDK's ad scheduling, rewarded videos, analytics delivery, A/B groups and in-app
 * products. Host.Run advances time, Sdk.Settle gives a promise's settled value, Sdk.Fails gives
 * its rejection, and Sdk.Out gives the text printed while its action runs. Tests often clear a
 * static singleton by reflection so the next use builds a new one, and call Sdk.Restart to check
 * what survives between runs.
 */
using System;
using System.Collections.Generic;
using PeldeLix.Libs.JSON;
using PeldeLix.Module.AdsCenter;
using PeldeLix.Module.AnalyticsModule;
using PeldeLix.Module.Cache;
using PeldeLix.Module.IAPModule;
using PeldeLix.Module.Notification;
using UnityEngine.Purchasing;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

public class SdkAdsTests
{
    public SdkAdsTests() { Sdk.Fresh(); }

    /// <summary>
    /// The static Instance is cleared so Init builds a new center with these limits. The helper
    /// waits until an interstitial is ready so display calls are judged by the rules alone.
    /// </summary>
    static AdsCenter NewAdsCenter(float min, float max, int games, bool firstAds = false)
    {
        Sdk.Clear(typeof(AdsCenter), "Instance");
        AdsCenter.Init(min, max, games, firstAds);
        var ads = AdsCenter.Instance;
        Sdk.Until(() => ads.IsInterstitialReady);
        return ads;
    }

    [Fact]
    public void InterstitialsFollowTheDelayAndGamesRules()
    {
        // With a 5 s minimum, 30 s maximum and 3 games: nothing plays before 6 s. After that, the
        // first two end-game calls resolve false and the third resolves true.
        var ads = NewAdsCenter(5, 30, 3);
        Assert.False(ads.ShouldPlayInterstitial());
        Host.Run(6);
        Assert.False(Sdk.Settle(ads.DisplayEndGameInterstitial()));
        Assert.False(Sdk.Settle(ads.DisplayEndGameInterstitial()));
        Assert.True(Sdk.Settle(ads.DisplayEndGameInterstitial()));
        Sdk.Until(() => ads.IsInterstitialReady);
        // Just after a shown interstitial another one is refused. 10 s later it is still refused,
        // and 35 s later it is allowed with no games counted in between.
        Assert.False(Sdk.Settle(ads.DisplayInterstitial()));
        Host.Run(10);
        Assert.False(ads.ShouldPlayInterstitial());
        Host.Run(25);
        Assert.True(ads.ShouldPlayInterstitial());
    }

    [Fact]
    public void TheGamesCountSurvivesARestartAndFirstAdsSkipTheMaximumDelay()
    {
        var ads = NewAdsCenter(0, 30, 3);
        ads.AddGamePlayedToCount();
        ads.AddGamePlayedToCount();
        Assert.True(ads.ShouldPlayInterstitial());
        Sdk.Restart();
        Assert.True(NewAdsCenter(0, 30, 3).ShouldPlayInterstitial());
        // Writing the cache key directly sets the saved games count back to zero. Only the center
        // built with firstAds true then allows an interstitial.
        DataCache.CacheValue(0, "MJNbGamesSinceLastInterstitial");
        Assert.False(NewAdsCenter(0, 30, 3).ShouldPlayInterstitial());
        Assert.True(NewAdsCenter(0, 30, 3, true).ShouldPlayInterstitial());
    }

    [Fact]
    public void RewardedVideosResolveWhetherWatched()
    {
        var ads = NewAdsCenter(0, 30, 3);
        Sdk.Until(() => ads.IsRewardedReady);
        ads.AddGamePlayedToCount();
        // A watched rewarded video resolves true and also resets the games count to 0. An
        // immediate second one resolves false instead of rejecting.
        Assert.True(Sdk.Settle(ads.DisplayRewarded()));
        Assert.Equal(0, DataCache.GetInt("MJNbGamesSinceLastInterstitial"));
        Assert.False(Sdk.Settle(ads.DisplayRewarded()));
    }

    [Fact]
    public void AnalyticsEventsWaitForEveryProviderThenReachThemAll()
    {
        string printed;
        try
        {
            // With analytics off, the event is not printed within 1 s. After turning analytics
            // back on, 0.2 s delivers it to both providers.
            Analytics.enabled = false;
            printed = Sdk.Out(() =>
            {
                AnalyticsCenter.SendEvent("SDK_TEST", new Dictionary<string, object> { { "Level", 3 } });
                Host.Run(1);
            });
            Assert.DoesNotContain("SDK_TEST", printed);
            Analytics.enabled = true;
            printed = Sdk.Out(() => Host.Run(0.2f));
        }
        finally
        {
            // finally turns analytics back on even if an assertion fails, so later tests start
            // with it on.
            Analytics.enabled = true;
        }
        Assert.Contains("Analytics.CustomEvent: SDK_TEST {Level=3}", printed);
        Assert.Contains("FB.LogAppEvent: SDK_TEST {Level=3}", printed);
        printed = Sdk.Out(() =>
        {
            AnalyticsCenter.PrintAds(AnalyticsCenter.ADS_TYPE.Rewarded, "menu");
            AnalyticsCenter.SendShowPage("Shop");
            Host.Run(0.2f);
        });
        Assert.Contains("PRINT_ADS {Type=Rewarded, Location=menu}", printed);
        Assert.Contains("SHOW_PAGE {Page=Shop}", printed);
    }

    [Fact]
    public void ABTestGroupsAreDrawnOnceAndKeptForcedByTheConfigOrRejected()
    {
        // The static instance is cleared so the first call draws a group. Its "bots" value tells
        // the group apart: 8 means group 0, anything else group 1. The logged group must match.
        Sdk.Clear(typeof(ABTesting), "_instance");
        JSONObject first = null;
        var printed = Sdk.Out(() =>
        {
            first = Sdk.Settle(ABTesting.GetGroupWithParameters("difficulty", 2));
            Host.Run(0.2f);
        });
        int group = first["bots"].AsInt == 8 ? 0 : 1;
        Assert.Contains("ABTEST_difficulty {GROUP=" + group, printed);
        for (int i = 0; i < 4; i++)
            Assert.Equal(first["bots"].AsInt, Sdk.Settle(ABTesting.GetGroupWithParameters("difficulty", 2))["bots"].AsInt);
        // After a restart with the instance cleared, the same group comes back, so the draw is
        // saved.
        Sdk.Restart();
        Sdk.Clear(typeof(ABTesting), "_instance");
        for (int i = 0; i < 4; i++)
            Assert.Equal(first["bots"].AsInt, Sdk.Settle(ABTesting.GetGroupWithParameters("difficulty", 2))["bots"].AsInt);
        // shop_layout answers 3 columns. daily_reward is rejected with a message naming group 2,
        // and an unknown name is rejected with the exact message.
        Assert.Equal(3, Sdk.Settle(ABTesting.GetGroupWithParameters("shop_layout", 2))["columns"].AsInt);
        Assert.Contains("group 2", Sdk.Fails(ABTesting.GetGroupWithParameters("daily_reward", 2)).Message);
        Assert.Equal("No configuration missing.", Sdk.Fails(ABTesting.GetGroupWithParameters("missing", 2)).Message);
    }

    [Fact]
    public void InAppProductsAreRegisteredWithTheirInfoAndRefusedWhileUnpaid()
    {
        // Clearing the three static fields leaves IAPManager uninitialized, so a purchase is
        // rejected before Init.
        foreach (var field in new[] { "instance", "m_StoreController", "m_StoreExtensionProvider" })
            Sdk.Clear(typeof(IAPManager), field);
        Assert.Contains("Not initialized", Sdk.Fails(IAPManager.Instance.BuyProductID("noads")).Message);
        var vip = new IAPProduct("vip", ProductType.Subscription);
        vip.SetSubscription("apple.vip", "google.vip");
        Sdk.Settle(IAPManager.Init(new List<IAPProduct> { new IAPProduct("noads", ProductType.NonConsumable), vip }));

        // After Init, known ids give localized info and unknown ids give null. Buying an unknown
        // id is rejected.
        var info = IAPManager.Instance.GetLocalizedInfos("noads");
        Assert.Equal("noads", (string)info["title"]);
        Assert.Equal("$0.99", (string)info["localizedPriceString"]);
        Assert.Equal("USD", (string)info["isoCurrencyCode"]);
        Assert.Null(IAPManager.Instance.GetLocalizedInfos("unknown"));
        Assert.Contains("not found", Sdk.Fails(IAPManager.Instance.BuyProductID("unknown")).Message);
        Product failed = null;
        NotificationCenter.Default.SubscribeUntilDestroy<Product>(IAPManager.ProductPurchaseFailNotification, new GameObject("listener"), p => failed = p);
        // The vip purchase is rejected with a message naming its store id and also posts the fail
        // notification carrying the product.
        Assert.Contains("'google.vip'", Sdk.Fails(IAPManager.Instance.BuyProductID("vip")).Message);
        Assert.Equal("vip", failed.definition.id);
        Sdk.Fails(IAPManager.Instance.RestorePurchases());

        // A paid purchase, the session's first analytics call, reaches the attribution provider.
        Sdk.Clear(typeof(AnalyticsCenter), "_instance");
        UnityPurchasing.PayNextPurchase();
        var printed = Sdk.Out(() => Assert.Equal(PurchaseProcessingResult.Complete, Sdk.Settle(IAPManager.Instance.BuyProductID("noads"))));
        Assert.Contains("Tenjin.Transaction: noads x1", printed);
    }
}
