/*
 * Plays games to their end and checks what comes after. The first game's end screen must show its
 * stats, and the shop must open on the car that game unlocked. A later game offers a continue:
 * left alone, it counts down to the menu through an interstitial; accepted, a rewarded ad resumes
 * the run with the same stats. The rate dialog appears from a last score of 30 and stops for good
 * after any answer but remind. Each test starts from Game.Fresh, and Die ends the player's game
 * through Game.DriveIntoTrail. The ad, analytics and dialog checks match the text that Game.Do and
 * Game.Out return.
 */
using System.Linq;
using PeldeLix.Module.Cache;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameEndTests
{
    /// <summary>
    /// xUnit makes a new instance for every test, so each test begins with Game.Fresh.
    /// </summary>
    public GameEndTests() { Game.Fresh(); }

    /// <summary>
    /// Returns the output of DriveIntoTrail so callers can check what the end printed. It first
    /// asserts that Game.Me is cleared and the status is End, so no end-screen check runs on a live
    /// game.
    /// </summary>
    static string Die()
    {
        var said = Game.DriveIntoTrail(Game.Me, Game.Bots[0]);
        Assert.Null(Game.Me);
        Assert.Equal(GameStatus.End, Game.GM.gameStatus);
        return said;
    }

    [Fact]
    public void TheFirstGameSavesItsStatsForTheMenuAndOpensTheShopOnTheUnlockedCar()
    {
        Game.ToMenu();
        Game.Play();
        Game.DriveToFood();
        // The stats object is kept before Die, because Game.Me is null afterwards.
        var stats = Game.Me.stats;
        Die();
        var ui = Game.GM.uiManager;
        Assert.True(ui.EndCanvas.activeSelf);
        Assert.Equal(stats.score.ToString(), ui.lastScore.text);
        Assert.Equal(stats.score.ToString(), ui.bestScore.text);
        Assert.Equal("0", ui.lastKills.text);
        // The time text is checked as "00:0" plus the whole seconds, which only fits a game
        // shorter than ten seconds; for example, 7.4 seconds played gives (int)7 and reads 00:07.
        Assert.Equal("00:0" + (int)stats.timePlayed, ui.lastTime.text);
        // The first game's car unlocks off screen: the shop's new marker lights up.
        var rookie = Game.GM.shopManager.shopCars[5];
        Assert.True(rookie.unlocked);
        Assert.True(ui.shopNewMarker.activeSelf);

        Game.Do("run 2.1");
        Assert.Equal(GameStatus.Shop, Game.GM.gameStatus);
        // Page 5 is the same index as the unlocked car in shopCars, so the shop opens scrolled to
        // that car, and its counter reads 2 of 9.
        Assert.Equal(5, ui.shopScrollView.CurrentPage);
        Assert.Equal("2 / 9", ui.skinsUnlockedText.text);
        // Seen in the shop, its unlock animation breaks the chains and the marker goes out.
        Assert.True(rookie.chains.activeSelf);
        // Another 2.5 seconds in the shop must hide both the chains and the lock image.
        Game.Do("run 2.5");
        Assert.False(rookie.chains.activeSelf || rookie.lockImg.activeSelf);
        Assert.False(ui.shopNewMarker.activeSelf);
        Game.Do("tap Back");
        // Back on the menu, the BestScore text carries the first game's score.
        Assert.Equal(stats.score.ToString(), Game.Text<Text>("BestScore").text);
    }

    [Fact]
    public void LaterGamesOfferAContinue_ItCountsDownToHomeThroughAnInterstitial_ARewardedAdContinuesWithTheStats()
    {
        // A first game was played before; the ads' longest delay has passed.
        DataCache.CacheValue(1, "NDIO_FirstGame");
        Game.ToMenu();
        Game.Do("run 28");
        Game.Play();
        var said = Die();
        var cont = ContinueManager.Instance;
        Assert.True(cont.continueUI.activeSelf);
        // While the continue offer is up, no EndGame event appears; it turns up only after the
        // offer has closed.
        Assert.DoesNotContain("EndGame", said);
        Game.Do("run 2");
        // Two seconds into the offer, the fill must lie between 0.5 and 0.7; the range leaves room
        // for frame steps.
        Assert.InRange(cont.progress.fillAmount, 0.5f, 0.7f);
        said = Game.Do("run 3.6");
        Assert.False(cont.continueUI.activeSelf);
        // In the second after the offer closes, the interstitial, its PRINT_ADS event and EndGame
        // are printed, and the game is back on the menu.
        said += Game.Do("run 1");
        Assert.Contains("AdinCube: interstitial shown", said);
        Assert.Contains("Analytics.CustomEvent: PRINT_ADS {Type=Interstitial, Location=EndGame}", said);
        Assert.Contains("Analytics.CustomEvent: EndGame {", said);
        Assert.Equal(GameStatus.Menu, Game.GM.gameStatus);

        Game.Play();
        Game.DriveToFood();
        var stats = Game.Me.stats;
        Die();
        // Score, total score and food eaten are taken before the continue so they can be compared
        // after it.
        var (score, total, eaten) = (stats.score, stats.totalScore, stats.foodEaten);
        Assert.True(score > 0);
        said = Game.Do("tap Accept");
        // Steps of 0.033 seconds, at most 30 of them (about one second), until Game.Me is set
        // again.
        for (int i = 0; i < 30 && Game.Me == null; i++) said += Game.Do("run 0.033");
        Assert.Contains("AdinCube: rewarded video shown", said);
        Assert.Contains("PRINT_ADS {Type=Rewarded, Location=Continue}", said);
        Assert.Equal(GameStatus.Playing, Game.GM.gameStatus);
        // The resumed player holds the very same stats object, marked as continued and with its
        // old score.
        Assert.Same(stats, Game.Me.stats);
        Assert.True(stats.continued);
        Assert.Equal(score, Game.Me.score);
        // Carried over, the score is not food eaten again.
        Assert.Equal((total, eaten), (stats.totalScore, stats.foodEaten));
        Game.Do("run 3.2");
        // Passing 6 seconds after only 3.2 more needs the time from before the continue to be
        // kept.
        Assert.True(stats.timePlayed > 6f);

        // One continue a game: the next end goes home.
        Die();
        // A second death gives no offer, and 2.5 seconds later the status is Menu.
        Assert.False(cont.continueUI.activeSelf);
        Game.Do("run 2.5");
        Assert.Equal(GameStatus.Menu, Game.GM.gameStatus);
    }

    [Fact]
    public void TheRateDialogComesAboveItsScore_AnAnswerOtherThanRemindStopsItForGood()
    {
        Game.ToMenu();
        // A last score of 29 gives no dialog while 30 does, so the dialog starts at a score of 30.
        SaveManager.Instance.SaveLastStats(new SessionStats { score = 29 });
        var said = Game.Do("run 0.1") + Game.Out(Game.GM.ShowRankPopup);
        Assert.DoesNotContain("Rate dialog", said);
        SaveManager.Instance.SaveLastStats(new SessionStats { score = 30 });
        said = Game.Out(Game.GM.ShowRankPopup);
        Assert.Contains("Rate dialog: Enjoying the game? - Tell us with a rating!", said);
        said = Game.Do("answer remind", "run 0.1");
        Assert.Contains("Analytics.CustomEvent: ShowRatePopup", said);
        Assert.Contains("FB.LogAppEvent: ShowRatePopup", said);
        // GetInt is read with a default of 1, so the check passes whether the flag is unset or
        // left at 1; the dialog still does not come back in this session.
        Assert.Equal(1, DataCache.GetInt("NDIO_ShouldShowRatePopup", 1));
        Assert.DoesNotContain("Rate dialog", Game.Out(Game.GM.ShowRankPopup));

        // Game.Fresh starts over, so the rated answer is tried from the same start as remind.
        Game.Fresh();
        Game.ToMenu();
        SaveManager.Instance.SaveLastStats(new SessionStats { score = 30 });
        Assert.Contains("Rate dialog", Game.Out(Game.GM.ShowRankPopup));
        // The rated answer opens the store page and sets the flag to 0.
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=", Game.Do("answer rated", "run 0.1"));
        Assert.Equal(0, DataCache.GetInt("NDIO_ShouldShowRatePopup", 1));
        // After Restart the flag of 0 still holds, so even a score of 300 brings no dialog.
        Game.Restart();
        Game.ToMenu();
        SaveManager.Instance.SaveLastStats(new SessionStats { score = 300 });
        Assert.DoesNotContain("Rate dialog", Game.Out(Game.GM.ShowRankPopup));
    }
}
