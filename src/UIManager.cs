/*
 * Drives the game's UI from GameManager state. UpdateCanvases shows the canvas matching
 * gameStatus, reports page views, and opens the tutorial on the first menu visit using a cached
 * flag. UpdateScoreBoard copies the room's players, sorts them by score then name, and fills the
 * rank rows and the personal row. It also moves the leader's crown, records the third-place score
 * and writes the local player's stats. Other methods fill menu stats, the name field and the shop
 * scroll, set the boost fill and toggle the banner ad.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Com.LuisPedroFonseca.ProCamera2D;
using PeldeLix.Module.Cache;
using PeldeLix.Module.AdsCenter;
using UnityEngine.UI;
using System;

public class UIManager : MonoBehaviour {

    public GameManager gameManager;

    [Header("Canvases")]
    public GameObject SplashCanvas;
    public GameObject MenuCanvas;
    public GameObject ShopCanvas;
    public GameObject GameCanvas;
    public GameObject EndCanvas;
    public GameObject tutorialCanvas;

    [Header("Boost FX")]
    public Animator boostUI;
    public ConstantShakePreset boostPreset;
    public Image BoostButtonImage;

    [Header("In Game Kill UI")]
    public GameObject killUI;

    [Header("InGameRanks")]
    public List<GameObject> rankLines;
    public GameObject myLine;
    public List<Color> colors;
    [HideInInspector]
    public string previousFirstPlayer = "";

    [Header("InGameStats")]
    public TextMeshProUGUI kills;
    public TextMeshProUGUI score;
    public TextMeshProUGUI time;


    [Header("ShopMenu")]
    public Text skinsUnlockedText;
    public Image skinsUnlockedBar;
    public UnityEngine.UI.Extensions.HorizontalScrollSnap shopScrollView;
    public GameObject shopNewMarker;

    [Header("Main menu")]
    public InputField nameInput;

    public Text bestKills;
    public Text bestScore;
    public Text bestTime;

    public Text lastKills;
    public Text lastScore;
    public Text lastTime;

    public Image selectedCar;

    public Button playButton;

    [HideInInspector]
    public int currentThirdPositionScore = 1000;

    void Start() {
        UpdateCanvases();
    }

    public void UpdateCanvases() {
        // Each canvas is shown only when its status matches, so at most one of these five is
        // active.
        SplashCanvas.SetActive(gameManager.gameStatus == GameStatus.Splash);
        MenuCanvas.SetActive(gameManager.gameStatus == GameStatus.Menu);
        GameCanvas.SetActive(gameManager.gameStatus == GameStatus.Playing);
        ShopCanvas.SetActive(gameManager.gameStatus == GameStatus.Shop);
        EndCanvas.SetActive(gameManager.gameStatus == GameStatus.End);
        if (gameManager.gameStatus == GameStatus.Playing) {
            // Puts the kill popup back at the world origin whenever this runs during play.
            killUI.GetComponent<RectTransform>().position = Vector3.zero;
        }
        if (gameManager.gameStatus == GameStatus.Menu) {
            gameManager.analyticsManager.ShowPage(Page.Menu);

            // The flag reads 0 until it is cached as 1, so the tutorial opens automatically only
            // on the first menu visit.
            string key = "NDIO_TUTORIAL";
            if (DataCache.GetInt(key, 0) == 0) {
                showTutorial();
                DataCache.CacheValue(1, key);
                return;
            }else {
                if(tutorialCanvas.activeSelf) {
                    return;
                }
            }
        }
        if (gameManager.gameStatus == GameStatus.Shop) {
            gameManager.analyticsManager.ShowPage(Page.Shop);
        }

    }
    /// <summary>
    /// Showing the tutorial hides the banner ad and logs the page; passing false hides it and shows
    /// the banner again.
    /// </summary>
    public void showTutorial(bool b = true) {
        tutorialCanvas.SetActive(b);
        showAds(!b);
        if(b) {
            GameManager.Instance.analyticsManager.ShowPage(Page.Tutorial);
        }
    }

    public void UpdatePlayerName() {
        // Leaves the field empty when the saved name equals the default name; otherwise it shows
        // the playerName field.
        nameInput.text = (SaveManager.Instance.GetPlayerName() == SaveManager.Instance.defaultPlayerName) ? "" : SaveManager.Instance.playerName;
    }

    public void UpdateStats() {
        SessionStats last = SaveManager.Instance.GetLastStats();
        SessionStats best = SaveManager.Instance.GetBestStats();
        bestKills.text = best.killed.ToString();
        bestScore.text = best.score.ToString();
        bestTime.text = timeFormat(best.timePlayed);

        lastKills.text = last.killed.ToString();
        lastScore.text = last.score.ToString();
        lastTime.text = timeFormat(last.timePlayed);
    }

    public void UpdateSelectedCar(ShopCar sc) {
        selectedCar.sprite = sc.carImage;
    }

    public void scrollToShopCar(ShopCar sc) {
        if (shopScrollView == null) return;
        // Finds the snap page that holds the car's world position and scrolls to it.
        int page = shopScrollView.GetPageforPosition(sc.transform.position);
        shopScrollView.GoToScreen(page);
    }

    public void UpdateScoreBoard() {
        if (GameManager.Instance.gameStatus != GameStatus.Playing || GameManager.Instance.player == null) return;
        List<Player> players = new List<Player>(GameManager.Instance.roomManager.players.Values);
        // The comparer puts null entries first, then orders by descending score, breaking ties by
        // ordinal name. For scores 50 and 80, -(50.CompareTo(80)) is 1, so 80 comes first.
        players.Sort(delegate (Player x, Player y) {
            if (x == null) return -1;
            if (y == null) return 1;

            int ret = -x.score.CompareTo(y.score);
            if (ret != 0) return ret;

            return String.Compare(x.name, y.name, StringComparison.Ordinal);
        });
        if (players.Count > 2 && players[2] != null) currentThirdPositionScore = players[2].score;
        // This check matters because the comparer sorts null players to the front.
        if (players[0] != null) {
            // Marks the one-time first-place achievement when the local player leads, matching by
            // name.
            if(players[0].name == GameManager.Instance.player.name && !Achievement.checkAchievementKey(OneTimeAchievementKey.FirstPlace)) {
                Achievement.markAchivementKey(OneTimeAchievementKey.FirstPlace);
            }
            // The crown moves only when the leader's name changes: the new leader is crowned, and
            // the previous one, if still found, is uncrowned.
            if (previousFirstPlayer != players[0].name) {
                players[0].activateCrown(true);
                Player other = GameManager.Instance.roomManager.getPlayerFromName(previousFirstPlayer);
                if (other != null) other.activateCrown(false);
                previousFirstPlayer = players[0].name;
            }
        }
        for (int i = 0; i < players.Count; i++) {
            if (players[i] == null) continue;
            // Rows are filled by rank up to the number of rank lines; updateLine also skips ranks
            // above 10.
            if (i < rankLines.Count && rankLines[i] != null) updateLine(rankLines[i], i + 1, players[i]);
            // Each non-bot player's rank is also written to myLine, so with one human player this
            // row shows the local player.
            if (!players[i].isBot) updateLine(myLine, i + 1, players[i]);
        }
        // Without stats the personal row is hidden and the stat texts keep their old values.
        if(GameManager.Instance.player.stats == null) {
            myLine.SetActive(false);
            return;
        }
        myLine.SetActive(true);
        SessionStats stats = GameManager.Instance.player.stats;
        kills.text = stats.killed.ToString();
        score.text = stats.score.ToString();
        float t = stats.timePlayed;
        time.text = timeFormat(t);
    }

    void updateLine(GameObject line, int nb, Player p) {
        // Ranks above 10 are drawn only on the personal row.
        if (nb > 10 && line != myLine) return;
        GameObject name = Tools.getChildWithName(line, "Name");
        GameObject scoreT = Tools.getChildWithName(line, "Score");
        if (line == myLine) {
            GameObject crown = Tools.getChildWithName(line, "Crown");

            // The colour index is the rank capped at 3, so colors needs at least four entries:
            // rank 1 uses colors[1], and ranks 3 and beyond share colors[3]. The crown shows only
            // for ranks 1 and 2.
            Color c = colors[Mathf.Min(nb, 3)];
            crown.SetActive(nb < 3);
            crown.GetComponent<Image>().color = c;
            name.GetComponent<TextMeshProUGUI>().color = c;
            scoreT.GetComponent<TextMeshProUGUI>().color = c;
        }
        name.GetComponent<TextMeshProUGUI>().text = nb + ". " + p.name;
        scoreT.GetComponent<TextMeshProUGUI>().text = "" + p.score;
    }

    public static string timeFormat(float t) {
        // Truncates to whole seconds, then splits them into minutes and seconds: 125.7 gives 2 and
        // 5, shown as 02:05. Minutes above 99 show three digits.
        int minute = ((int)t) / 60;
        int seconde = ((int)t) % 60;
        return minute.ToString("00") + ":" + seconde.ToString("00");
    }

    public void setBoostPercentage(float percentage) {
        // Image.fillAmount works on a 0 to 1 range, so the value is a fraction, not a 0 to 100
        // percentage.
        BoostButtonImage.fillAmount = percentage;
    }

    public void showAds(bool b) {
        if (b) AdsCenter.Instance.DisplayBanner();
        else AdsCenter.Instance.HideBanner();
    }
}
