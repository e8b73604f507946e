/*
 * Central coordinator that holds the scene's manager references and the current GameStatus, whose
 * setter refreshes the UI canvases on every assignment. StartGame replaces any earlier player with
 * a new one registered in the room manager. goBackHome tears the player down, resets the camera
 * and switches to Menu, where StartCycling moves the camera between random room players at a fixed
 * interval. Instance is assigned only in Start, so a component that reads GameManager.Instance
 * before this Start runs finds it null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;

public enum GameStatus {
    Splash,
    Menu,
    Shop,
    Playing,
    End
}

public class GameManager : MonoBehaviour {
    
    public static GameManager Instance;

	[Header("Managers")]
	public UIManager uiManager;
	public ShopManager shopManager;
	public RoomManager roomManager;
	public FoodSpawner foodSpawner;
	public ZoneManager zoneManager;
    public AdsManager adsManager;
    public AnalyticsManager analyticsManager;
    public InApManager inApManager;

	public GameObject playersHolder;
	public CnControls.SensitiveJoystick joystick;

    GameObject currentCameraTarget;

	[Header("Scriptable objects")]
	public PlayersVars playerVars;
	public BotVars botVars;
	public GameVars gameVars;

	[Header("Tire trails")]
    public float tireTrailDuration;

    [Header("Non persistent prefabs")]
    public Transform tempObjectsHolder;
    public GameObject explosionPrefab;
    public GameObject tireTrailPrefab;
    public GameObject sparksPrefab;
	
	[Header("Map")]
	public float mapBounds = 150f;

    public float cameraCycleDelay = 2f;

    [HideInInspector]
    public Player player;

    [HideInInspector]
    public GameStatus gameStatus {
        get {
            return _gs;
        }
        set {
            _gs = value;
            // This runs even when the new value equals the old one, so every assignment triggers a
            // canvas update.
            uiManager.UpdateCanvases();
        }
    }
    GameStatus _gs;

	// Use this for initialization
	void Start () {
        Instance = this;
        uiManager.gameManager = this;
        // The setter calls uiManager.UpdateCanvases at this point, so uiManager must already be
        // assigned.
        gameStatus = GameStatus.Splash;
        Camera.main.orthographicSize = playerVars.cameraStartZoom;
        GetComponent<SaveManager>().fetchRandomNames();
    }

    public void Play () {
        StartGame();
    }

    public void StartGame (SessionStats stats = null) {
        gameStatus = GameStatus.Playing;
        // Removes the earlier player's object before the field is overwritten below.
        if (player != null)
            Destroy(player.obj);
        
        // A null stats means a fresh game, so the continue state is reset; passing stats carries
        // them into the new Player instead.
        if (stats == null) {
            ContinueManager.Instance.startNewGame();
        }
        player = new Player(playersHolder, false, false, false, stats);
		roomManager.addPlayer (player);
        uiManager.UpdateScoreBoard();
        zoneManager.UpdateActiveZone(player.obj.transform.position);
        analyticsManager.StartGame(shopManager.playersCar);
    }

    public void goBackHome(float sec = 0f, bool showInterstitial = false) {
        // Any nonzero delay defers the whole teardown to a coroutine, which calls back here with
        // 0, so this immediate branch runs once after the wait.
        if (sec != 0f) {
            StartCoroutine(subGoBackHomeIn(sec, showInterstitial));
            return;
        }
        
        ShowRankPopup();

        Camera.main.orthographicSize = playerVars.cameraStartZoom;
        ProCamera2D.Instance.RemoveAllCameraTargets(0f); // That removes the player
        currentCameraTarget = null;
        ProCamera2D.Instance.MoveCameraInstantlyToPosition(Vector2.zero);
        // Clearing player lets a later StartGame skip its Destroy call.
        if (player != null && player.obj != null) {
            roomManager.removePlayer (player);
            player = null;
        }
        
        gameStatus = GameStatus.Menu;
        // StartCycling's first loop waits for Menu, which the line above has already set, so
        // cycling begins at once.
        StartCoroutine(StartCycling ());
    }

    IEnumerator subGoBackHomeIn(float sec, bool showInterstitial = false) {
        yield return new WaitForSeconds(sec);
        if (showInterstitial) {
            // Whatever the ad outcome, the callback returns home; b only decides whether the
            // interstitial is logged to analytics.
            GameManager.Instance.adsManager.showInterstitial(new Action<bool>((b) => {
                if (b) {
                    GameManager.Instance.analyticsManager.printAds(PeldeLix.Module.AnalyticsModule.AnalyticsCenter.ADS_TYPE.Interstitial, "EndGame", null);
                }
                goBackHome(0f, false);
            }));
        } else {
            goBackHome(0f, false);
        }
    }

    public IEnumerator StartCycling () {
        while (gameStatus != GameStatus.Menu) {
            yield return null;
        }
        while (gameStatus == GameStatus.Menu) {
            var keys = new List<string>(roomManager.players.Keys);
            GameObject target;
            // Redraws until the pick differs from the current target, and with a single player it
            // stops after one draw. For example, with players A and B and A targeted, it keeps
            // drawing until B comes up.
            do {
                var randkey = keys[UnityEngine.Random.Range(0, roomManager.players.Count)];
                target = roomManager.players[randkey].obj;
            } while (roomManager.players.Count > 1 && target == currentCameraTarget);
            // The camera changes only when the target changed, so in a one-player room it stays as
            // it is between waits.
            if (target != currentCameraTarget) {
                currentCameraTarget = target;
                ProCamera2D.Instance.RemoveAllCameraTargets(0f);
                ProCamera2D.Instance.AddCameraTarget(target.transform, 1f, 1f);
                ProCamera2D.Instance.MoveCameraInstantlyToPosition(target.transform.position);
                zoneManager.UpdateActiveZone(target.transform.position);
            }
            yield return new WaitForSeconds(cameraCycleDelay);
        }
    }

    public void GoToShop () {
        gameStatus = GameStatus.Shop;
        shopManager.updateUnlockedBar();
    }
    

    public void GoToMenu () {
        gameStatus = GameStatus.Menu;
    }

    public void ShowRankPopup() {
        var stats = SaveManager.Instance.GetLastStats();
        // Missing saved stats count as score 0 for the rate popup.
        int score = stats == null ? 0 : stats.score;
        RateManager.Instance.ShowRatePopup(score);
    }



}
