/*
 * Checks the game's outside services by what the game prints to the console: analytics events, old
 * PlayerPrefs values moved into the cache and kept across two child processes, bot names fetched
 * from a local backend and cached for a day, and a set of UI parts (URL button, platform hider,
 * joystick resizer, boost bar, rewarded button, billboard, haptic example). Each test starts fresh
 * with the fixture's default seed.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using PeldeLix.Module.AdsCenter;
using PeldeLix.Module.Cache;
using PeldeLix.Module.Notification;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class GameServicesTests
{
    public GameServicesTests() { Game.Fresh(); }

    /// <summary>
    /// An event counts as sent only when both the Analytics.CustomEvent and FB.LogAppEvent lines
    /// carry the same text.
    /// </summary>
    static void Sent(string said, string e)
    {
        Assert.Contains("Analytics.CustomEvent: " + e, said);
        Assert.Contains("FB.LogAppEvent: " + e, said);
    }

    /// <summary>
    /// Pieces minus one: "a x a" split on "a" gives 3 pieces, so 2 occurrences.
    /// </summary>
    static int Count(string said, string part) { return said.Split(part).Length - 1; }

    [Fact]
    public void PagesGamesUnlocksAndAdsReachBothAnalyticsProvidersWithTheirParameters()
    {
        DataCache.CacheValue(1, "NDIO_FirstGame");
        // Menu to shop, next page, unlock Follow, tap Rocket (a rewarded car, 3 videos left),
        // back, then play past the invincibility.
        var said = Game.ToMenu() + Game.Do("tap Shop", "tap NextArrow", "tap Follow", "run 1.1", "tap Rocket", "run 0.3", "tap Back", "tap Play", "run 3.2");
        var stats = Game.Me.stats;
        // The player drives into a bot's trail and dies; declining the offer ends the game.
        said += Game.DriveIntoTrail(Game.Me, Game.Bots[0]) + Game.Do("tap Decline", "run 0.2");
        foreach (var e in new[] { "ShowPage {Page=Tutorial}", "ShowPage {Page=Menu}", "ShowPage {Page=Shop}", "ShowPage {Page=ShopPage0}",
            "ShowPage {Page=ShopPage1}", "UnlockCar {Car=Follow, CarsUnlocked=2}", "StartGame {Car=Follow, PlayerName=Player}",
            "PRINT_ADS {Type=Rewarded, Location=Shop, Car=Rocket, RemainingBeforeVideo=3}" })
            Sent(said, e);
        var end = said.Split('\n').Where(l => l.Contains(": EndGame {")).ToList();
        // One EndGame line per provider; with a single game played, best and total equal the
        // score, nobody was killed, and the declined offer leaves continued False.
        Assert.Equal(2, end.Count);
        Assert.All(end, l => Assert.Contains("score=" + stats.score + ", killed=0, foodEaten=" + stats.foodEaten, l));
        Assert.All(end, l => Assert.Contains("best_score=" + stats.score, l));
        Assert.All(end, l => Assert.Contains("total_score=" + stats.score, l));
        Assert.All(end, l => Assert.Contains("continued=False}", l));
    }

    [Fact]
    public void OldSavedValuesMoveIntoTheCacheOnce_EverythingSurvivesARestart()
    {
        // A unique temp file per run, deleted at the end whatever the outcome.
        var prefs = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid() + ".json");
        // Old-format values: plain JSON numbers and strings, not cache entries.
        File.WriteAllText(prefs, "{\"NDIO_PlayerName\": \"Oldie\", \"NDIO_SelectedCar\": \"Follow\", \"NDIO_UnlockedCar_Follow\": 1, "
            + "\"NDIO_RemainingRewared_Rocket\": 1, \"NDIO_ScoreKey\": 12, \"NDIO_TimePlayedKey\": 65.5, \"NDIO_ScoreKey_best\": 42, "
            + "\"NDIO_KilledKey_best\": 2, \"NDIO_TimePlayedKey_total\": 200}");
        try
        {
            var said = Game.Child(prefs, "run 2.5", "show", "tap CloseTutorial", "tap Shop", "show", "tap Rocket", "run 0.5",
                "tap Back", "type Neo", "tap Play", "run 1");
            // Worked values: 65.5 s last time shows 01:05, 200 s total shows 03:20 of the
            // Marathon's 05:00, best kills 2 give Hunter 2 / 3, one remaining video shows x 1.
            foreach (var shown in new[] { "TutorialCanvas", "NameInput: Oldie", "LastScore: 12", "LastTime: 01:05", "BestScore: 42", "BestKills: 2",
                "UnlockedText: 2 / 9", "Follow/SelectButton/Selected/Text: Selected", "Rocket/SelectButton/Rewarded/Text: x 1",
                "Hunter/SelectButton/ProgressChallenge/ProgressText: 2 / 3", "Marathon/SelectButton/ProgressChallenge/ProgressText: 03:20 / 05:00" })
                Assert.Contains(shown, said);
            var saved = JsonNode.Parse(File.ReadAllText(prefs)).AsObject();
            // After the run these keys hold the cache's wrapped form, a string starting with
            // {"data", not the raw value.
            Assert.All(new[] { "NDIO_PlayerName", "NDIO_UnlockedCar_Follow", "NDIO_ScoreKey_best", "NDIO_TimePlayedKey" },
                key => Assert.StartsWith("{\"data\"", (string)saved[key]));

            // A second process on the same file: tutorial gone, name Neo, and Rocket, tapped with
            // one video left, now unlocked and selected, so 3 / 9.
            said = Game.Child(prefs, "run 2.5", "show", "tap Shop", "show");
            Assert.DoesNotContain("TutorialCanvas", said);
            foreach (var shown in new[] { "NameInput: Neo", "BestScore: 42", "LastTime: 01:05", "UnlockedText: 3 / 9",
                "Rocket/SelectButton/Selected/Text: Selected", "Follow/SelectButton/Select/Text: Select" })
                Assert.Contains(shown, said);
        }
        finally { File.Delete(prefs); }
    }

    /// <summary>
    /// Steps frames for up to 10 s of wall time, 5 ms apart, until the list holds Iris, a served
    /// name the scene's own list lacks.
    /// </summary>
    static string[] Names()
    {
        var names = new string[0];
        for (var clock = DateTime.Now; DateTime.Now - clock < TimeSpan.FromSeconds(10) && !names.Contains("Iris"); Thread.Sleep(5))
        {
            Host.Step(Game.Frame);
            names = Game.GM.botVars.botNames.ToArray();
        }
        return names;
    }

    [Fact]
    public void BotNamesAreFetchedFromTheBackendOnce_CachedForADay_UsedForTheBots()
    {
        // Expected: the first 100 usernames of data.json, as the backend serves them.
        var served = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")))["usernames"].AsArray()
            .Select(n => (string)n).Take(100).ToArray();
        var ours = Game.GM.botVars.botNames.ToArray();
        Assert.DoesNotContain("Iris", ours);
        var server = Backend.Server.Start(0);
        try
        {
            // The port is read back from the server's first URL.
            Game.Backend("127.0.0.1:" + new Uri(server.Urls.First()).Port);
            Assert.Equal(served, Names());
        }
        finally { server.DisposeAsync().AsTask().Wait(); }
        // One more frame lets the cache write land in PlayerPrefs.
        Game.Do("run 0.04");
        var stored = JsonNode.Parse(PlayerPrefs.GetString("NDIO_RANDOM_NAMES")).AsObject();
        // A day in milliseconds: 24 × 3600 × 1000 = 86,400,000.
        Assert.Equal(24L * 3600 * 1000, (long)stored["lifetime"]);

        // The next start reads them from the cache, with no backend, and names its bots with them.
        Game.Restart();
        Game.Do("run 0.1");
        Assert.Equal(served, Game.GM.botVars.botNames);
        Assert.All(Game.Bots, b => Assert.Contains(b.name, served));

        // A day later they are gone: the bots keep the scene's names.
        stored["date"] = (double)stored["date"] - 24 * 3600 * 1000 - 1;
        PlayerPrefs.SetString("NDIO_RANDOM_NAMES", stored.ToJsonString());
        Game.Restart();
        Game.Do("run 0.1");
        Assert.Equal(ours, Game.GM.botVars.botNames);
        Assert.False(PlayerPrefs.HasKey("NDIO_RANDOM_NAMES"));
    }

    [Fact]
    public void TheUrlButtonOpensOncePerSecond_PressDownBoosts_ResizerHiderAndTutorialVideo()
    {
        Game.ToMenu();
        var said = Game.Do("tap Instagram", "tap Instagram", "run 0.5", "tap Instagram");
        // Two taps in one frame and a third 0.5 s later open the link once.
        Assert.Equal(1, Count(said, "OpenURL: https://example.com/instagram"));
        Sent(said, "ClickSocial {Network=Instagram}");
        // 1.1 s after the first tap, a tap opens it again.
        Assert.Equal(1, Count(Game.Do("run 0.6", "tap Instagram"), "OpenURL"));
        var video = Game.GM.uiManager.tutorialCanvas.transform.Find("Video").GetComponent<VideoPlayer>();
        Assert.Equal(Path.Combine(Application.streamingAssetsPath, "Tuto.mp4"), video.url);

        // The Android build keeps what shows on Android, and drops what does not.
        var hider = MainScene.Find("Instagram").GetComponent<PlatformHidder>();
        hider.showOnAndroid = false;
        // Awake is run again with the flag off; the object is gone after the next frame.
        hider.Awake();
        Game.Do("run 0.04");
        Assert.Null(MainScene.Find("Instagram"));

        var joystick = Game.GM.joystick;
        Assert.Equal(Vector3.one, joystick.transform.localScale);
        Game.Do("tap Play", "run 3.2");
        // Scale 1 in the menu, 1.5 in play, with no MobileResizer left on the joystick.
        Assert.Equal(Vector3.one * 1.5f, joystick.transform.localScale);
        Assert.Null(joystick.GetComponent<MobileResizer>());
        var bar = Game.GM.uiManager.BoostButtonImage;
        Assert.Equal(1f, bar.fillAmount);
        // The bar starts full and is below 0.8 after a press and 0.2 s.
        Game.Do("tap BoostButton", "run 0.2");
        Assert.True(bar.fillAmount < 0.8f);
    }

    [Fact]
    public void TheRewardedButtonIsGreyedWhileAVideoPlays_BillboardFacesTheCamera_HapticExampleButtons()
    {
        DataCache.CacheValue(1, "NDIO_FirstGame");
        Game.ToMenu();
        Game.Play();
        Game.DriveIntoTrail(Game.Me, Game.Bots[0]);
        var accept = MainScene.Find("Accept").GetComponent<Button>();
        var icon = accept.transform.Find("VideoIcon").GetComponent<Image>();
        Assert.True(accept.interactable);
        Assert.Equal(1f, icon.color.a);
        // Shown again and again, the button answers each fetched video once.
        var panel = accept.transform.parent.gameObject;
        // Enabled three times, the panel must still print a fetched video once, not once per
        // enabling.
        for (int i = 0; i < 3; i++) { panel.SetActive(false); panel.SetActive(true); }
        Assert.Equal(1, Count(Game.Out(() => NotificationCenter.Default.SetValueAndForceNotify(AdsCenter.rewardedVideoFetchedNotification, true)), "Rewarded fetched"));
        Game.Do("tap Accept");
        Assert.False(accept.interactable);
        // Greyed, icon at half alpha, while the video plays; interactable again 0.3 s later.
        Assert.Equal(0.5f, icon.color.a);
        Game.Do("run 0.3");
        Assert.True(accept.interactable);
        // Gone, the button answers no fetched video.
        UnityEngine.Object.Destroy(icon.gameObject);
        // The destroy takes effect after a frame; after that a fetch prints nothing.
        Game.Do("run 0.04");
        Assert.Equal(0, Count(Game.Out(() => NotificationCenter.Default.SetValueAndForceNotify(AdsCenter.rewardedVideoFetchedNotification, true)), "Rewarded fetched"));

        var name = Game.Bots[0].obj.transform.Find("UI/Name");
        name.gameObject.AddComponent<Billboard>();
        Game.Do("run 0.04");
        var way = Camera.main.transform.position - name.position;
        // Dot above 0.999 means facing the camera within about 2.6 degrees, with up's y negative.
        Assert.True(Vector3.Dot(name.rotation * Vector3.forward, way.normalized) > 0.999f);
        Assert.True((name.rotation * Vector3.up).y < 0f);

        new GameObject("Haptics").AddComponent<iOSHapticFeedbackExample>();
        Game.Do("run 0.04");
        // A click at (10, 190) must print exactly one haptic line, ImpactHeavy; one at (10, 55)
        // prints none.
        GUI.Click(new Vector2(10f, 3 * 60 + 10));
        var said = Game.Do("run 0.04");
        Assert.Equal(1, Count(said, "Haptic:"));
        Assert.Contains("Haptic: ImpactHeavy", said);
        GUI.Click(new Vector2(10f, 55f));
        Assert.DoesNotContain("Haptic", Game.Do("run 0.04"));
    }
}
