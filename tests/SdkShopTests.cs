/*
 * Tests the online shop through ShopAPI calls, the generic ShopManager singleton with its bundle
 * preloading, and the ShopBuilder that turns products into clickable lines. The constructor resets
 * state and settles SDK initialisation, so every test starts against the local backend with
 * nothing owned. Purchases, activation and use are checked both in the owned list and in a
 * refreshed product list. Refusals are checked through the message of the PeldeLixError that the
 * promise rejects with.
 */
using System.Collections.Generic;
using System.Linq;
using PeldeLix.API;
using PeldeLix.API.NET;
using PeldeLix.Module.Cache;
using PeldeLix.Module.ShopOnline;
using PeldeLix.Tools.Shop.Unity;
using RSG;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SdkShopTests
{
    public SdkShopTests()
    {
        Sdk.Fresh();
        Sdk.Settle(SDK.Instance.Init());
    }

    /// <summary>
    /// Waits for the promise to reject and requires the error to be a PeldeLixError.
    /// </summary>
    static PeldeLixError Refusal<T>(IPromise<T> promise) => Assert.IsType<PeldeLixError>(Sdk.Fails(promise));

    [Fact]
    public void OnlineShopProductsAreFetchedCachedBoughtActivatedAndUsed()
    {
        var all = Sdk.Settle(ShopAPI.GetAllProducts<Product>(false));
        // Refreshed with true, the first boost shows quantity 0 while nothing has been bought.
        Assert.Equal(0, Sdk.Settle(ShopAPI.GetAllProducts<Product>(true))["boosts"][0].Quantity);
        Assert.Equal(new[] { "cars", "boosts" }, all.Keys);
        Assert.Equal(new[] { "car_red", "car_blue", "car_gold", "car_neon" }, all["cars"].Select(p => p.ProductId));
        var blue = all["cars"][1];
        var boost = all["boosts"][0];
        Assert.Equal("Blue Car", blue.Name);
        Assert.Equal(300, blue.PriceCoins);
        bool atOnce = false;
        // Then runs before this line ends only if the promise has already resolved, so a read with
        // false must answer from what the first call stored.
        ShopAPI.GetAllProducts<Product>(false).Then(cached => atOnce = cached["cars"].Count == 4);
        Assert.True(atOnce);

        Assert.Equal("Gold Car", Sdk.Settle(ShopAPI.GetOneProduct<Product>("cars", "car_gold")).Name);
        Assert.Equal(4, Sdk.Settle(ShopAPI.GetCategory<Product>("cars")).Count);
        // Level 2 of the cars category holds the last two cars, in list order.
        Assert.Equal(new[] { "car_gold", "car_neon" }, Sdk.Settle(ShopAPI.GetCategoryLevel<Product>("cars", 2)).Select(p => p.ProductId));
        Assert.Empty(Sdk.Settle(ShopAPI.GetMine<Product>()));

        Sdk.Settle(ShopAPI.BuyProduct(blue, TRANSACTION_TYPE.COINS));
        // Cars are owned once, while boosts stack: buying 2 gives quantity 2.
        Sdk.Settle(ShopAPI.BuyProduct(boost, TRANSACTION_TYPE.COINS, 2));
        var mine = Sdk.Settle(ShopAPI.GetMine<Product>());
        Assert.Equal("car_blue", mine["cars"].Single().ProductId);
        Assert.Equal(2, mine["boosts"].Single().Quantity);
        Assert.Equal(2, Sdk.Settle(ShopAPI.GetAllProducts<Product>(true))["boosts"][0].Quantity);
        Sdk.Settle(ShopAPI.ActivateProduct(blue));
        Assert.Equal("car_blue", Sdk.Settle(ShopAPI.GetMineCategoryActivated<Product>("cars")).Single().ProductId);
        Assert.True(Sdk.Settle(ShopAPI.GetAllProducts<Product>(true))["cars"][1].Activated);
        Assert.Equal(2, Sdk.Settle(ShopAPI.GetAllProducts<Product>(true))["boosts"][0].Quantity);
        // Using a boost takes one off its quantity, so 2 becomes 1 in both the owned list and the
        // refreshed products.
        Sdk.Settle(ShopAPI.UseProduct(boost));
        Assert.Equal(1, Sdk.Settle(ShopAPI.GetMineCategory<Product>("boosts")).Single().Quantity);
        Assert.Equal(1, Sdk.Settle(ShopAPI.GetAllProducts<Product>(true))["boosts"][0].Quantity);

        // Each refusal is matched by its exact message: rebuying an owned car, paying premium
        // without enough, using a car, activating a car not owned.
        Assert.Equal("Product already owned.", Refusal(ShopAPI.BuyProduct(blue, TRANSACTION_TYPE.COINS)).Message);
        Assert.Equal("Not enough premium.", Refusal(ShopAPI.BuyProduct(all["cars"][3], TRANSACTION_TYPE.PREMIUM)).Message);
        Assert.Equal("Product can't be used.", Refusal(ShopAPI.UseProduct(blue)).Message);
        Assert.Equal("Product not owned.", Refusal(ShopAPI.ActivateProduct(all["cars"][2])).Message);
    }

    [Fact]
    public void TheShopManagerLoadsProductsAndPreloadsTheirBundles()
    {
        // The singleton is reset so Instance builds a new manager, which loads the products until
        // isReady.
        Sdk.Clear(typeof(ShopManager<Product>), "_instance");
        var manager = ShopManager<Product>.Instance;
        Sdk.Until(() => manager.isReady);
        // Loading stores the app version under AssetVersion.
        Assert.Equal(Application.version, DataCache.GetString("AssetVersion"));
        var bundles = Sdk.Settle(manager.PreloadAllAssetBundles()).ToList();
        // Six bundles, one per product: four cars and two boosts.
        Assert.Equal(6, bundles.Count);
        Assert.All(bundles, Assert.NotNull);
        var asset = manager.CategorizedProducts["cars"][0].GetAsset<ShopAsset>();
        Assert.Equal(Sdk.Url("/bundles/car_red"), asset.url);
        // The product's asset hands back the same bundle object that was preloaded.
        Assert.Same(bundles[0], Sdk.Settle(asset.AssetBundle));

        // The next launch, the manager first: it reads the stored version, so the cached bundles stay.
        Sdk.Unloaded();
        Sdk.Clear(typeof(ShopManager<Product>), "_instance");
        manager = ShopManager<Product>.Instance;
        Sdk.Until(() => manager.isReady);
        Assert.NotEmpty(Cached());
    }

    /// <summary>
    /// Reads Caching's private static bundles dictionary by reflection.
    /// </summary>
    static System.Collections.IDictionary Cached() =>
        (System.Collections.IDictionary)typeof(Caching).GetField("bundles", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);

    [Fact]
    public void ShopBuilderLinesShowTheirProductAndBuyItOnClick()
    {
        Sdk.Clear(typeof(ShopManager<Product>), "_instance");
        var manager = ShopManager<Product>.Instance;
        Sdk.Until(() => manager.isReady);
        var prefab = new GameObject("line").AddComponent<ShopLine>();
        Sdk.Set(prefab, "nameText", Sdk.Child<Text>(prefab, "name"));
        Sdk.Set(prefab, "priceText", Sdk.Child<Text>(prefab, "price"));
        Sdk.Set(prefab, "icon", Sdk.Child<Image>(prefab, "icon"));
        var cars = new GameObject("cars").transform;
        var boosts = new GameObject("boosts").transform;
        var builder = new GameObject("builder").AddComponent<ShopBuilder>();
        Sdk.Set(builder, "prefab", prefab);
        Sdk.Set(builder, "contentsPerCategories", new[] { cars, boosts });
        // Init is expected to build four lines under cars and two under boosts, one per product of
        // each category.
        builder.Init(manager);
        Assert.Equal(4, cars.childCount);
        Assert.Equal(2, boosts.childCount);
        var line = boosts.GetChild(0);
        Assert.Equal("Small Boost", line.Find("name").GetComponent<Text>().text);
        Assert.Equal("50", line.Find("price").GetComponent<Text>().text);
        Sdk.Until(() => line.Find("icon").GetComponent<Image>().sprite != null);

        var button = line.GetComponent<Button>();
        // Two quick clicks must buy only one boost: once settled, the quantity is 1.
        button.onClick.Invoke();
        button.onClick.Invoke();
        Sdk.Until(() => Sdk.Settle(ShopAPI.GetMine<Product>()).ContainsKey("boosts"));
        Host.Run(0.5f);
        Assert.Equal(1, Sdk.Settle(ShopAPI.GetMine<Product>())["boosts"].Single().Quantity);
        button.onClick.Invoke();
        Sdk.Until(() => Sdk.Settle(ShopAPI.GetMine<Product>())["boosts"].Single().Quantity == 2);

        // A click whose purchase fails leaves the line clickable.
        var car = cars.GetChild(0).GetComponent<Button>();
        // With the backend unreachable the first click fails; the loop keeps clicking until the
        // car shows as owned.
        Sdk.Reach(false);
        car.onClick.Invoke();
        Sdk.Reach(true);
        Sdk.Until(() => { car.onClick.Invoke(); return Sdk.Settle(ShopAPI.GetMine<Product>()).ContainsKey("cars"); });

        // A category without a product list gets no lines.
        manager.CategorizedProducts["cars"] = null;
        // After the second Init, cars keeps its four lines while boosts goes from two to four, so
        // new lines are added beside the old ones rather than replacing them.
        builder.Init(manager);
        Assert.Equal(4, cars.childCount);
        Assert.Equal(4, boosts.childCount);
    }
}
