/*
 * Drives the shop screen with scripted commands passed to Game.Do, then checks the shop's UI
 * objects and saved state. Each test opens the menu and taps Shop. The tests cover the
 * unlocked-car counter, paging, choosing a car, rewarded-ad countdowns, achievement progress and
 * paid packs. Game.Do returns text that the tests search for logged side effects such as opened
 * links, haptics and analytics lines. The static helpers find a car by name, read a label under
 * one of its buttons, and test the three visual states that together mean a car is chosen.
 */
using System;
using System.Linq;
using PeldeLix.Module.Cache;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class GameShopTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so Game.Fresh runs before every test.
    /// </summary>
    public GameShopTests() { Game.Fresh(5); }

    /// <summary>
    /// Single throws if no car, or more than one car, has the name, so a renamed or duplicated car
    /// fails at the lookup.
    /// </summary>
    static ShopCar Car(string name) { return Game.GM.shopManager.shopCars.Single(c => c.name == name); }

    /// <summary>
    /// Transform.Find returns null for a missing child, so a wrong button or text name ends in an
    /// exception rather than an empty label.
    /// </summary>
    static string Label(ShopCar car, string button, string text = "Text")
    {
        return car.GetButton(button).transform.Find(text).GetComponent<Text>().text;
    }

    /// <summary>
    /// All three must hold: the selected marker shows, the select button is hidden and the outline
    /// shows. A car where only some of them have switched does not count as chosen.
    /// </summary>
    static bool Selected(ShopCar car)
    {
        return car.selectedButton.activeSelf && !car.selectButton.activeSelf && car.outLineSelected.activeSelf;
    }

    [Fact]
    public void TheShopCountsUnlockedCars_PagesByArrowsAndKeys_AnUnlockedCarIsChosen_AURLUnlocks()
    {
        Game.ToMenu();
        Game.Do("tap Shop");
        var ui = Game.GM.uiManager;
        // One of nine cars is unlocked at the start, so the text reads "1 / 9" and the bar fill is
        // 1/9 ≈ 0.1111, compared to four decimals.
        Assert.Equal("1 / 9", ui.skinsUnlockedText.text);
        Assert.Equal(1f / 9f, ui.skinsUnlockedBar.fillAmount, 4);
        Assert.False(ui.shopNewMarker.activeSelf);
        Assert.True(Selected(Car("Classic")));
        var rocket = Car("Rocket");
        Assert.True(rocket.chains.activeSelf && rocket.lockImg.activeSelf);
        // Rocket needs three rewarded ads; the second test watches the label count down from this
        // value.
        Assert.Equal("x 3", Label(rocket, "Rewarded"));
        Assert.Equal(rocket.lockedColorMask, rocket.carHolder.color);

        // Pages are zero-based: the arrow goes from 0 to 1, the right key to 2, and two left keys
        // return to 0. Each key is followed by a short run before the page is read.
        var pages = ui.shopScrollView;
        Game.Do("tap NextArrow");
        Assert.Equal(1, pages.CurrentPage);
        Game.Do("key right", "run 0.04");
        Assert.Equal(2, pages.CurrentPage);
        Game.Do("key left", "run 0.04", "key left", "run 0.04");
        Assert.Equal(0, pages.CurrentPage);

        // The URL car opens its link and unlocks a second later, chosen.
        var follow = Car("Follow");
        // After 0.5 s the link has opened but the car is still locked; after another 0.6 s it is
        // unlocked, chosen in place of Classic, counted as 2 / 9 and saved under its name.
        var said = Game.Do("tap Follow", "run 0.5");
        Assert.Contains("OpenURL: https://example.com/follow", said);
        Assert.False(follow.unlocked);
        Game.Do("run 0.6");
        Assert.True(follow.unlocked && Selected(follow) && !Selected(Car("Classic")));
        Assert.Equal("2 / 9", ui.skinsUnlockedText.text);
        Assert.Equal(follow.carImage, ui.selectedCar.sprite);
        Assert.Equal("Follow", DataCache.GetString(ShopManager.selectedKey));

        // Tapping an unlocked car chooses it; a locked one by other means buzzes.
        said = Game.Do("tap Classic", "tap Phone", "tap Hunter");
        Assert.True(Selected(Car("Classic")) && !Selected(follow));
        Assert.Equal(Car("Classic").carImage, ui.selectedCar.sprite);
        Assert.Equal(2, said.Split("Haptic: Failure").Length - 1);
        Assert.False(Car("Phone").unlocked || Car("Hunter").unlocked);
        Assert.True(Car("Phone").GetButton("Mobile").activeSelf);
    }

    [Fact]
    public void RewardedAdsCountDownToAnUnlock_AchievementsShowProgressAndUnlockWhenReached()
    {
        // Each of the first two taps shows an ad and lowers the label from "x 3" to "x 2" and then
        // to "x 1", without unlocking. The third tap logs the ad and unlocks and chooses Rocket.
        Game.ToMenu();
        Game.Do("tap Shop");
        var rocket = Car("Rocket");
        foreach (var left in new[] { "x 2", "x 1" })
        {
            Assert.Contains("AdinCube: rewarded video shown", Game.Do("tap Rocket", "run 0.3"));
            Assert.Equal(left, Label(rocket, "Rewarded"));
            Assert.False(rocket.unlocked);
        }
        Assert.Contains("PRINT_ADS {Type=Rewarded, Location=Shop, Car=Rocket, RemainingBeforeVideo=1}", Game.Do("tap Rocket", "run 0.3"));
        Assert.True(rocket.unlocked && Selected(rocket));
        Assert.Equal("2 / 9", Game.GM.uiManager.skinsUnlockedText.text);
        // Play drives the chosen car (Car2, with windows).
        Game.Do("tap Back", "tap Play");
        Assert.NotNull(Game.Me.obj.transform.Find("WindowsPos"));

        // Hunter shows kills out of 3, and Marathon shows time as mm:ss out of 05:00. The test
        // calls updateAllAchievements after each save, before reading the labels.
        var (hunter, marathon) = (Car("Hunter"), Car("Marathon"));
        Assert.Equal("0 / 3", Label(hunter, "ProgressChallenge", "ProgressText"));
        Assert.Equal("00:00 / 05:00", Label(marathon, "ProgressChallenge", "ProgressText"));
        SaveManager.Instance.SaveLastStats(new SessionStats(150f, 0, 0, 0, 2, 0, 0f, 0));
        Game.GM.shopManager.updateAllAchievements();
        // After one session with 150 s and 2 kills, Hunter reads 2 / 3 (bar ≈ 0.667) and Marathon
        // 02:30. After a second session, kills reach 3 and the time adds up to 300 s, so both
        // unlock.
        Assert.Equal("2 / 3", Label(hunter, "ProgressChallenge", "ProgressText"));
        Assert.Equal(2f / 3f, hunter.GetButton("ProgressChallenge").transform.Find("ProgressBG/Bar").GetComponent<Image>().fillAmount, 3);
        Assert.Equal("02:30 / 05:00", Label(marathon, "ProgressChallenge", "ProgressText"));
        Assert.False(hunter.unlocked || marathon.unlocked);
        // Best kills reach 3, total time 300 s.
        SaveManager.Instance.SaveLastStats(new SessionStats(150f, 0, 0, 0, 3, 0, 0f, 0));
        Game.GM.shopManager.updateAllAchievements();
        Assert.True(hunter.unlocked && marathon.unlocked);
        // Unlocking through achievements leaves the choice on Rocket, while the counter goes from
        // 2 to 4.
        Assert.True(Selected(rocket));
        Assert.Equal("4 / 9", Game.GM.uiManager.skinsUnlockedText.text);
    }

    [Fact]
    public void APremiumPackIsRefusedWhileUnpaid_PaidItUnlocksItsCar_RestorePurchasesIsRefused()
    {
        Game.ToMenu();
        Game.Do("tap Shop");
        // The pack is shown and its car is hidden until the pack is bought. An unpaid tap buzzes
        // and changes nothing.
        var (pack, gold) = (Car("GoldPack"), Car("Gold"));
        Assert.True(pack.gameObject.activeSelf);
        Assert.False(gold.gameObject.activeSelf);
        Assert.NotEqual("", Label(pack, "PremiumPack"));
        Assert.Contains("Haptic: Failure", Game.Do("tap GoldPack", "run 0.2"));
        Assert.False(gold.unlocked || gold.gameObject.activeSelf);

        // Once the next purchase is paid, the tap unlocks Gold, shows it and hides the pack. Gold
        // is counted but not chosen until it is tapped.
        UnityPurchasing.PayNextPurchase();
        Game.Do("tap GoldPack", "run 0.2");
        Assert.True(gold.unlocked && gold.gameObject.activeSelf && !pack.gameObject.activeSelf);
        Assert.Equal("2 / 9", Game.GM.uiManager.skinsUnlockedText.text);
        Assert.False(Selected(gold));
        Game.Do("tap Gold");
        Assert.True(Selected(gold));

        // refused is read right after the call, so the assertion needs the rejection to reach
        // Catch before restorePurchases returns. Otherwise refused stays null and reading its
        // Message throws.
        Exception refused = null;
        Game.GM.inApManager.restorePurchases().Catch(e => refused = e);
        Assert.Contains("does not support", refused.Message);
    }
}
