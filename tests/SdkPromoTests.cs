/*
 * Checks the cross-promotion views, the parsing of links and offers, and the hub's rank and apps
 * pages end to end. Components are built in code, their fields filled through Sdk.Set while their
 * objects are inactive, and the objects then switched on so their start-up code sees the full
 * setup. Data comes from the local loopback backend that Sdk.Fresh points the SDK at. Sdk.Until
 * steps frames until sprites, list rows or pages appear, and Sdk.Out captures the printed OpenURL
 * and event lines that show what a tap did.
 */
using System.Collections.Generic;
using System.Linq;
using PeldeLix.API.NET;
using PeldeLix.Hub;
using PeldeLix.Hub.Apps;
using PeldeLix.Hub.Rank;
using PeldeLix.Libs.JSON;
using PeldeLix.Module.CrossPromotion;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SdkPromoTests
{
    public SdkPromoTests() { Sdk.Fresh(); }

    /// <summary>
    /// Creates the component on an inactive RectTransform object and reuses any Image or Button
    /// already there. It then sets the type and any extra (name, value) fields, and activates the
    /// object so loading starts with every field in place. An unknown field name makes Sdk.Set
    /// throw MissingFieldException.
    /// </summary>
    static T Promotion<T>(CROSSPROMOTION_TYPE type, params (string name, object value)[] fields) where T : CrossPromotionBehaviour
    {
        var go = new GameObject(type.ToString(), typeof(RectTransform));
        go.SetActive(false);
        var promotion = go.AddComponent<T>();
        Sdk.Set(promotion, "AdsType", type);
        Sdk.Set(promotion, "Image", go.GetComponent<Image>() ?? go.AddComponent<Image>());
        Sdk.Set(promotion, "Button", go.GetComponent<Button>() ?? go.AddComponent<Button>());
        foreach (var field in fields)
            Sdk.Set(promotion, field.name, field.value);
        go.SetActive(true);
        return promotion;
    }

    [Fact]
    public void CrossPromotionsShowTheirSpriteSizedToTheScreenAndOpenTheirLinkOnTap()
    {
        // The popup gets a panel and a close button, and the hub feature gets the object it shows
        // or hides.
        var banner = Promotion<CrossPromotionBanner>(CROSSPROMOTION_TYPE.BANNER);
        var panel = new GameObject("panel");
        var popup = Promotion<CrossPromotionPopUp>(CROSSPROMOTION_TYPE.POPUP, ("Panel", panel), ("CrossButton", new GameObject("cross")));
        var field = new GameObject("feature");
        var feature = Promotion<HUBFeatureImage>(CROSSPROMOTION_TYPE.HUB_FEATURE, ("FeatureField", field));
        // Before loading finishes the banner's Image is disabled, and both the popup panel and the
        // feature field are hidden.
        Assert.False(panel.activeSelf || field.activeSelf || banner.GetComponent<Image>().enabled);

        // Waits for both sprites and for the feature to stop loading, because they finish
        // independently.
        Sdk.Until(() => banner.GetComponent<Image>().sprite != null && popup.GetComponent<Image>().sprite != null && !feature.IsLoading);
        Assert.False(banner.IsLoading || popup.IsLoading);
        Assert.True(banner.GetComponent<Image>().enabled && banner.GetComponent<Button>().enabled);
        // Sizes are compared within 0.01 because they are float results. Banner 864 by 135 and
        // popup 864 by 1296 are what the test expects once scaled to the host screen.
        Assert.True((((RectTransform)banner.transform).sizeDelta - new Vector2(864, 135)).magnitude < 0.01f);
        Assert.True((((RectTransform)popup.transform).sizeDelta - new Vector2(864, 1296)).magnitude < 0.01f);
        Assert.True(panel.activeSelf && field.activeSelf);
        Assert.NotNull(feature.GetComponent<Image>().sprite);
        // Sdk.Out captures what the taps print; Host.Run lets follow-up frames finish inside the
        // capture.
        var printed = Sdk.Out(() =>
        {
            banner.GetComponent<Button>().onClick.Invoke();
            feature.GetComponent<Button>().onClick.Invoke();
            Host.Run(0.2f);
        });
        // Which platform link is opened follows the GetURL priority checked in the next test:
        // android for the banner's app, branch for the feature's.
        Assert.Contains("OpenURL: " + Sdk.Url("/apps/tower-stack/android"), printed);
        Assert.Contains("OpenURL: " + Sdk.Url("/apps/jelly-jump/branch"), printed);
        Assert.Contains("CLICK_ON_POPUP_CROSSPROMO", printed);
    }

    [Fact]
    public void APromotionThatCannotLoadIsHiddenAndOffersWithoutAKnownLinkAreRejected()
    {
        var field = new GameObject("feature");
        // A cast value 9 serves as the type. Its load is expected to fail, so the feature field
        // stays hidden and GetPromotion rejects with UNKNOWN_ERROR.
        var feature = Promotion<HUBFeatureImage>((CROSSPROMOTION_TYPE)9, ("FeatureField", field));
        Sdk.Until(() => !feature.IsLoading);
        Assert.False(field.activeSelf);
        Assert.Equal(ERROR_STATUS.UNKNOWN_ERROR, Assert.IsType<PeldeLixError>(Sdk.Fails(CrossPromotionManager.GetPromotion((CROSSPROMOTION_TYPE)9))).Status);

        // Read from the cases: branch wins over android, android over web, and each of these over
        // ios. An object with only an unrecognised key gives null.
        string Url(string links) => new CrossPlaterformLinks(JSONNode.Parse(links).AsObject).GetURL();
        Assert.Equal("b", Url("{\"ios\":\"i\",\"web\":\"w\",\"android\":\"a\",\"branch\":\"b\"}"));
        Assert.Equal("a", Url("{\"ios\":\"i\",\"web\":\"w\",\"android\":\"a\"}"));
        Assert.Equal("w", Url("{\"ios\":\"i\",\"web\":\"w\"}"));
        Assert.Null(Url("{\"store\":\"s\"}"));
        // An app passes InitWithCheck only with icon_url and a cross_promotion whose links hold a
        // known platform. Each false case removes one of these: icon_url, the whole
        // cross_promotion, the links, or every known platform.
        bool Valid(string app) => new CrossPromotionModel().InitWithCheck(JSONNode.Parse(
            "{\"slug\":\"s\",\"organization\":{}" + app + "}").AsObject);
        Assert.True(Valid(",\"icon_url\":\"u\",\"cross_promotion\":{\"links\":{\"ios\":\"i\"},\"medias\":{}}"));
        Assert.False(Valid(",\"cross_promotion\":{\"links\":{\"ios\":\"i\"},\"medias\":{}}"));
        Assert.False(Valid(",\"icon_url\":\"u\""));
        Assert.False(Valid(",\"icon_url\":\"u\",\"cross_promotion\":{\"medias\":{}}"));
        Assert.False(Valid(",\"icon_url\":\"u\",\"cross_promotion\":{\"links\":{\"store\":\"s\"},\"medias\":{}}"));
    }

    /// <summary>
    /// Selected buttons are expected to show ButtonSelect's green and the others ButtonUnSelect's
    /// grey, as the tab and page checks below assert.
    /// </summary>
    static HUBButton HubButton(string name)
    {
        var button = new GameObject(name).AddComponent<HUBButton>();
        Sdk.Set(button, "button", button.gameObject.AddComponent<Image>());
        Sdk.Set(button, "ButtonSelect", Color.green);
        Sdk.Set(button, "ButtonUnSelect", new Color(0.5f, 0.5f, 0.5f));
        return button;
    }

    /// <summary>
    /// Position colours expected for ranks 1, 2 and 3 and for the player's own line.
    /// </summary>
    static readonly Color Gold = new Color(1, 1, 0), Grey = new Color(0.5f, 0.5f, 0.5f), Coper = Color.red, MySelf = Color.blue;

    /// <summary>
    /// Gives the line name, score and position Text children and a Colors set filled from the
    /// constants above, so colour checks compare against known values.
    /// </summary>
    static T Line<T>(string name) where T : RankLine
    {
        var line = new GameObject(name).AddComponent<T>();
        Sdk.Set(line, "Fields", new RankLineFields { UserName = Sdk.Child<Text>(line, "name"), Score = Sdk.Child<Text>(line, "score"), Position = Sdk.Child<Text>(line, "position") });
        var colors = new Colors();
        Sdk.Set(colors, "Gold", Gold);
        Sdk.Set(colors, "Grey", Grey);
        Sdk.Set(colors, "Coper", Coper);
        Sdk.Set(colors, "MySelf", MySelf);
        Sdk.Set(line, "colors", colors);
        return line;
    }

    static Text Field(Component line, string name) => line.transform.Find(name).GetComponent<Text>();

    /// <summary>
    /// A tab gets three podium lines, an empty list parent and an inactive line prefab. Ranks from
    /// 4 on are expected as prefab copies under the list, so list child 0 shows position 4.
    /// </summary>
    static TabController Tab(string name, out List<PodiumElement> podiums, out Transform list)
    {
        var tab = new GameObject(name).AddComponent<TabController>();
        podiums = Enumerable.Range(1, 3).Select(i => Line<PodiumElement>("podium" + i)).ToList();
        list = new GameObject("list").transform;
        var prefab = Line<RankLine>("line");
        prefab.gameObject.SetActive(false);
        Sdk.Set(tab, "podiums", podiums);
        Sdk.Set(tab, "RankLinePrefab", prefab);
        Sdk.Set(tab, "List", list);
        return tab;
    }

    [Fact]
    public void TheHubSwitchesPagesShowsRankPagesAndListsTheOtherApps()
    {
        // Both static app caches are reset to null as after a restart, and the SDK is initialised
        // before any page loads.
        Sdk.Clear(typeof(GlobalAppManager), "apps");
        Sdk.Clear(typeof(GlobalAppManager), "thisApp");
        Sdk.Settle(PeldeLix.API.SDK.Instance.Init());
        var global = Tab("global", out var podiums, out var list);
        var friends = Tab("friends", out var friendPodiums, out var friendList);
        var your = new GameObject("your").AddComponent<YourController>();
        var yourLine = Line<RankLine>("me");
        Sdk.Set(your, "yourLine", yourLine);
        var rankButtons = new List<HUBButton> { HubButton("globalButton"), HubButton("friendsButton") };
        var ranksObject = new GameObject("ranks");
        ranksObject.SetActive(false);
        var ranks = ranksObject.AddComponent<RankPage>();
        Sdk.Set(ranks, "tabs", new List<TabController> { global, friends });
        Sdk.Set(ranks, "buttons", rankButtons);
        Sdk.Set(ranks, "YourLine", your);
        Sdk.Set(ranks, "Loader", new GameObject("ranksLoader"));

        var appsObject = new GameObject("apps");
        appsObject.SetActive(false);
        var apps = appsObject.AddComponent<AppsPage>();
        var grid = new GameObject("appList", typeof(RectTransform)).AddComponent<GridLayoutGroup>();
        grid.cellSize = new Vector2(200, 200);
        grid.spacing = new Vector2(20, 20);
        grid.padding.top = 10;
        // The height is read before any apps are added. With three apps it should grow by 210,
        // which equals one 200 cell plus the 10 top padding.
        float height = ((RectTransform)grid.transform).sizeDelta.y;
        var appLine = new GameObject("app").AddComponent<AppLineBehaviour>();
        Sdk.Set(appLine, "Icon", appLine.gameObject.AddComponent<Image>());
        Sdk.Set(appLine, "button", appLine.gameObject.AddComponent<Button>());
        var container = new GameObject("container");
        container.SetActive(false);
        Sdk.Set(apps, "AppIconPrefab", appLine);
        Sdk.Set(apps, "AppList", grid.transform);
        Sdk.Set(apps, "AppContainer", container);
        Sdk.Set(apps, "FeatureImage", Promotion<HUBFeatureImage>(CROSSPROMOTION_TYPE.HUB_FEATURE, ("FeatureField", new GameObject("feature"))));
        Sdk.Set(apps, "Loader", new GameObject("appsLoader"));

        var hubButtons = new List<HUBButton> { HubButton("ranksButton"), HubButton("appsButton") };
        var hubObject = new GameObject("hub");
        hubObject.SetActive(false);
        var hub = hubObject.AddComponent<HubPageController>();
        Sdk.Set(hub, "pages", new List<AbstractPage> { ranks, apps });
        Sdk.Set(hub, "buttons", hubButtons);
        Sdk.Set(hub, "Loader", new GameObject("loader"));
        // IndexPage is static, so it is set to open the ranks page first whatever earlier tests
        // left behind.
        HubPageController.IndexPage = 0;
        hubObject.SetActive(true);

        // Three podiums plus seven rows make the first page, ranks 1 to 10.
        Sdk.Until(() => list.childCount == 7 && your.gameObject.activeSelf);
        Host.Run(0.3f);
        Assert.True(ranksObject.activeSelf && !appsObject.activeSelf);
        Assert.Equal(new[] { "Ace", "Blaze", "Comet" }, podiums.Select(p => Field(p, "name").text));
        Assert.Equal(new[] { Gold, Grey, Coper }, podiums.Select(p => Field(p, "position").color));
        Assert.Equal("4", Field(list.GetChild(0), "position").text);
        Assert.Equal("Dash", Field(list.GetChild(0), "name").text);
        Assert.Equal(MySelf, Field(yourLine, "position").color);
        Assert.StartsWith("Guest", Field(yourLine, "name").text);

        // Fetches the next page of ten, ranks 11 to 20, so the list reaches 17 rows and row index
        // 7 holds rank 11.
        ranks.LazyLoading();
        Sdk.Until(() => list.childCount == 17);
        Host.Run(0.3f);
        Assert.Equal("Kodiak", Field(list.GetChild(7), "name").text);
        Assert.Equal("11", Field(list.GetChild(7), "position").text);
        // A page that fails to load is asked for again by the next scroll.
        Sdk.Reach(false);
        // This request goes to a port where nothing answers, so that page load fails.
        ranks.LazyLoading();
        Sdk.Reach(true);
        // LazyLoading runs on every step, so the scroll is retried until rows beyond 17 appear;
        // row index 17 then holds rank 21.
        Sdk.Until(() => { ranks.LazyLoading(); return list.childCount > 17; });
        Host.Run(1f);
        Assert.Equal("21", Field(list.GetChild(17), "position").text);
        // The friends tab loads its first page when it is first shown.
        ranks.SwitchTab(1);
        Assert.True(friends.gameObject.activeSelf && !global.gameObject.activeSelf);
        // Switching tab recolours the tab buttons: green for the shown tab, grey for the other.
        Assert.Equal(Color.green, rankButtons[1].GetComponent<Image>().color);
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f), rankButtons[0].GetComponent<Image>().color);
        // Two rows after the three podiums make up the friends list.
        Sdk.Until(() => friendList.childCount == 2);
        Assert.Equal(new[] { "Comet", "Hawk", "Orbit" }, friendPodiums.Select(p => Field(p, "name").text));

        // The container turns on once the app list has loaded, and three apps fill the grid.
        Sdk.Until(() => container.activeSelf);
        Assert.Equal(3, grid.transform.childCount);
        Assert.Equal(height + 210, ((RectTransform)grid.transform).sizeDelta.y);
        hub.SwitchPage(1);
        Assert.True(appsObject.activeSelf && !ranksObject.activeSelf);
        Assert.Equal(Color.green, hubButtons[1].GetComponent<Image>().color);
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f), hubButtons[0].GetComponent<Image>().color);
        var first = grid.transform.GetChild(0).GetComponent<AppLineBehaviour>();
        Sdk.Until(() => first.GetComponent<Image>().sprite != null);
        // Tapping an app icon opens its android link on the backend.
        Assert.Contains("OpenURL: " + Sdk.Url("/apps/tower-stack/android"), Sdk.Out(() => first.GetComponent<Button>().onClick.Invoke()));
    }
}
