/*
 * Tests local persistence in the SDK: the typed data cache with lifetimes and logout rules,
 * version patches, the rate pop-up, module saves and local shop products. Most tests write, call
 * Sdk.Restart, then read back to see what lasts beyond one run. Singletons are cleared by
 * reflection so each test builds its own. Rank builds ranking entries from JSON used as cache
 * payloads.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PeldeLix.Libs.JSON;
using PeldeLix.Module.Cache;
using PeldeLix.Module.Patching;
using PeldeLix.Module.Rank;
using PeldeLix.Module.Rating;
using PeldeLix.Module.SaveModule;
using PeldeLix.Module.ShopLocal;
using UnityEngine;
using Xunit;

public class SdkCacheTests
{
    public SdkCacheTests() { Sdk.Fresh(); }

    /// <summary>
    /// The id is also written unquoted as the rank, so it must be numeric text or the JSON does not
    /// parse. For example, Rank("3", 30) gives user "3", username "u3", score 30 and rank 3.
    /// </summary>
    static PeldeLixRank Rank(string id, int score) =>
        new PeldeLixRank(JSONNode.Parse("{\"user_id\":\"" + id + "\",\"username\":\"u" + id + "\",\"best_score\":" + score + ",\"rank\":" + id + "}").AsObject);

    [Fact]
    public void DataCacheKeepsValuesObjectsListsAndDictionariesAcrossARestart()
    {
        DataCache.CacheValue(true, "b");
        DataCache.CacheValue(7, "i");
        DataCache.CacheValue("text", "s");
        DataCache.CacheValue(1.5f, "f");
        DataCache.CacheJSONObject(JSONNode.Parse("{\"a\":1}").AsObject, "o");
        DataCache.CacheJSONArray(JSONNode.Parse("[1,2,3]").AsArray, "arr");
        DataCache.CacheList(new List<JSONBasedClass> { Rank("1", 10), Rank("2", 20) }, "list");
        DataCache.CacheOne(Rank("3", 30), "one");
        DataCache.CacheDictionary(new Dictionary<string, PeldeLixRank> { { "k", Rank("4", 40) } }, "dict");
        DataCache.CacheListedDictionary(new Dictionary<string, List<PeldeLixRank>> { { "k", new List<PeldeLixRank> { Rank("5", 50), Rank("6", 60) } } }, "ldict");
        Assert.Equal(7, DataCache.GetInt("i"));
        // Reads before the restart check the live cache. The reads after the restart check what
        // was persisted, including list order.
        Assert.Equal(20, DataCache.GetList<PeldeLixRank>("list")[1].score);
        Assert.Equal(30, DataCache.GetOne<PeldeLixRank>("one").score);
        Sdk.Restart();

        Assert.True(DataCache.GetBool("b"));
        Assert.Equal(7, DataCache.GetInt("i"));
        Assert.Equal("text", DataCache.GetString("s"));
        Assert.Equal(1.5f, DataCache.GetFloat("f"));
        Assert.Equal(1, DataCache.GetJSONObject("o")["a"].AsInt);
        Assert.Equal(3, DataCache.GetJSONArray("arr").Count);
        var list = DataCache.GetList<PeldeLixRank>("list");
        Assert.Equal(new[] { "1", "2" }, list.ConvertAll(r => r.userId));
        Assert.Equal(20, list[1].score);
        Assert.Equal(30, DataCache.GetOne<PeldeLixRank>("one").score);
        Assert.Equal(40, DataCache.GetDictionary<PeldeLixRank>("dict")["k"].score);
        Assert.Equal(new[] { 50, 60 }, DataCache.GetListedDictionary<PeldeLixRank>("ldict")["k"].ConvertAll(r => r.score));
        // Missing keys give the defaults.
        Assert.False(DataCache.GetBool("none"));
        Assert.Equal(-1, DataCache.GetInt("none"));
        Assert.Null(DataCache.GetString("none"));
        Assert.True(float.IsNaN(DataCache.GetFloat("none")));
        Assert.Null(DataCache.GetList<PeldeLixRank>("none"));
        Assert.Null(DataCache.GetOne<PeldeLixRank>("none"));
    }

    [Fact]
    public void DataCacheEntriesExpireAfterTheirLifetimeOrOnForcedReset()
    {
        // "short" lives 50 units of the default unit, and it is gone after a real 100 ms sleep,
        // which also removes its PlayerPrefs key. "hours" lives one hour and "forever" has no
        // lifetime, so both remain.
        DataCache.CacheValue(1, "short", 50);
        DataCache.CacheValue(2, "hours", 1, TIME_UNIT.Hours);
        DataCache.CacheValue(3, "forever");
        DataCache.CacheValue(4, "reset");
        Sdk.Restart();
        Thread.Sleep(100);
        Assert.Equal(-1, DataCache.GetInt("short"));
        Assert.False(PlayerPrefs.HasKey("short"));
        Assert.Equal(2, DataCache.GetInt("hours"));
        Assert.Equal(3, DataCache.GetInt("forever"));
        // Passing true forces a reset: the call returns the default -1 and deletes the key.
        Assert.Equal(-1, DataCache.GetInt("reset", -1, true));
        Assert.False(PlayerPrefs.HasKey("reset"));
    }

    [Fact]
    public void RemoveAllSparesWhatIsKeptOnLogout()
    {
        DataCache.CacheValue(1, "dropped");
        // The last argument marks the entry as kept on logout, so RemoveAll spares it now and
        // after a restart, while the unmarked entry is dropped.
        DataCache.CacheValue(2, "kept", -1, TIME_UNIT.Milliseconds, true);
        Host.Step(0.01f);
        DataCache.RemoveAll();
        Assert.Equal(-1, DataCache.GetInt("dropped"));
        Assert.Equal(2, DataCache.GetInt("kept"));
        Sdk.Restart();
        Assert.Equal(-1, DataCache.GetInt("dropped"));
        Assert.Equal(2, DataCache.GetInt("kept"));
    }

    [Fact]
    public void RemoveAllAfterARestartDropsWhatAnEarlierRunCached()
    {
        // Here both entries come from a run before the restart, and RemoveAll still drops only the
        // unmarked one.
        DataCache.CacheValue(1, "dropped");
        DataCache.CacheValue(2, "kept", -1, TIME_UNIT.Milliseconds, true);
        Sdk.Restart();
        DataCache.RemoveAll();
        Assert.Equal(-1, DataCache.GetInt("dropped"));
        Assert.Equal(2, DataCache.GetInt("kept"));
    }

    [Fact]
    public void PatchesNewerThanTheSavedVersionRunOnceInVersionOrder()
    {
        var ran = new List<string>();
        var patches = new Dictionary<string, Action>();
        foreach (var v in new[] { "0.10", "0.0.9", "0.2", "0.1", "0.9" })
        {
            var version = v;
            patches[version] = () => ran.Add(version);
        }
        // With no saved version given, nothing runs.
        PatchingApplier.RegisterPatches(patches);
        Assert.Empty(ran);
        // From "0.1", only newer versions run, in numeric order per part: 0.2, 0.9, 0.10. So 0.10
        // counts as newer than 0.9, and 0.0.9 and 0.1 are skipped.
        PatchingApplier.RegisterPatches(patches, "0.1");
        Assert.Equal(new[] { "0.2", "0.9", "0.10" }, ran);
        Sdk.Restart();
        // After a restart the same call runs nothing more, so the applied version is saved.
        PatchingApplier.RegisterPatches(patches, "0.1");
        Assert.Equal(3, ran.Count);
    }

    [Fact]
    public void RatePopUpIsRefusedTheFirstTimesThenShownOnceThenNever()
    {
        // After Init(2) the first request is refused with "Not Yet.". After Sdk.Unloaded and
        // Init(2) again, one more request is refused and the next is shown.
        RatingPopUp.Init(2);
        Assert.Equal("Not Yet.", Sdk.Fails(RatingPopUp.ShowRatePopUp("Rate", "Please")).Message);
        Sdk.Unloaded();
        RatingPopUp.Init(2);
        Sdk.Fails(RatingPopUp.ShowRatePopUp("Rate", "Please"));
        var shown = RatingPopUp.ShowRatePopUp("Rate", "Please");
        NativeRateUS.Answer(MESSAGE_STATE.RATED);
        Assert.Equal(MESSAGE_STATE.RATED, Sdk.Settle(shown));
        // Once answered RATED, later requests are refused, and still are after a restart.
        Sdk.Fails(RatingPopUp.ShowRatePopUp("Rate", "Please"));
        Sdk.Restart();
        RatingPopUp.Init(2);
        Sdk.Fails(RatingPopUp.ShowRatePopUp("Rate", "Please"));
    }

    [Fact]
    public void PlayerSavesCacheAndRestoreTheModules()
    {
        Sdk.Clear(typeof(PlayerSaves), "Instance");
        var shop = new ShopModule();
        var score = new ScoreModule();
        var iap = new IAPModule();
        PlayerSaves.Init(new Dictionary<string, SaveModule> { { "shop", shop }, { "score", score }, { "iap", iap } });
        // The shop module is found only under SHOPMODULE_KEY, not under the "shop" key it was
        // passed with.
        Assert.Same(shop, PlayerSaves.Instance.GetModule<ShopModule>(PlayerSaves.SHOPMODULE_KEY));
        Assert.Null(PlayerSaves.Instance.GetModule<ShopModule>("shop"));
        score.Score = 12;
        score.BestScore = 40;
        shop.Unlock("red");
        shop.Unlock("blue");
        shop.Activate("blue");
        // Activating green, which was never unlocked, does not unlock it, and blue stays active.
        shop.Activate("green");
        // The shop module is cached on its own first. The later Cache() call saves after NoAds is
        // set.
        PlayerSaves.Instance.Cache(shop);
        iap.NoAds = true;
        PlayerSaves.Instance.Cache();

        Sdk.Restart();
        Sdk.Clear(typeof(PlayerSaves), "Instance");
        var score2 = new ScoreModule();
        var iap2 = new IAPModule();
        // The restart passes no shop module, yet Restore brings one back under SHOPMODULE_KEY with
        // its unlocks and active car.
        PlayerSaves.Init(new Dictionary<string, SaveModule> { { "score", score2 }, { "iap", iap2 } });
        PlayerSaves.Instance.Restore();
        var shop2 = PlayerSaves.Instance.GetModule<ShopModule>(PlayerSaves.SHOPMODULE_KEY);
        Assert.Equal(12, score2.Score);
        Assert.Equal(40, score2.BestScore);
        Assert.True(iap2.NoAds);
        Assert.True(shop2.IsUnlocked("red") && shop2.IsUnlocked("blue") && !shop2.IsUnlocked("green"));
        Assert.True(shop2.IsActive("blue"));
    }

    /// <summary>
    /// Gives ScriptableObject.CreateInstance a concrete product type.
    /// </summary>
    public class SdkCar : ILocalProduct { }

    [Fact]
    public void LocalProductsUnlockAndActivateThroughTheShopModule()
    {
        Sdk.Clear(typeof(PlayerSaves), "Instance");
        // Clearing PlayerSaves and the static module field makes the products bind to the shop
        // module of this test's PlayerSaves.
        Sdk.Clear(typeof(ILocalProduct), "module");
        PlayerSaves.Init(new Dictionary<string, SaveModule>());
        var red = ScriptableObject.CreateInstance<SdkCar>();
        red.Id = "red";
        red.Init();
        var blue = ScriptableObject.CreateInstance<SdkCar>();
        blue.Id = "blue";
        // DefaultActivation is set by reflection before Init, so blue starts unlocked.
        Sdk.Set(blue, "DefaultActivation", true);
        blue.Init();

        Assert.False(red.IsUnlocked);
        // Activating before unlocking has no effect. Activating blue later turns red off, so only
        // one product is active.
        red.Activate();
        Assert.False(red.IsActivated);
        red.Unlock();
        red.Activate();
        Assert.True(red.IsUnlocked && red.IsActivated);
        Assert.True(blue.IsUnlocked);
        blue.Activate();
        Assert.True(blue.IsActivated);
        Assert.False(red.IsActivated);
        Assert.True(PlayerSaves.Instance.GetModule<ShopModule>(PlayerSaves.SHOPMODULE_KEY).IsUnlocked("blue"));
    }
}
