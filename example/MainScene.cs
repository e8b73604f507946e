/*
 * Builds the main game scene in code, with no scene file. It makes a camera, one object carrying
 * most manager components, templates kept under an inactive Prefabs holder, walls, and UI canvases
 * parented to the camera. It then fills the components' fields and button listeners so that they
 * point at each other. Every parentless object is recorded in Roots in creation order, and every
 * canvas is also recorded in Canvases. Build must run before Find, because Find only walks Roots;
 * Commands also reads Canvases to learn which screens are showing.
 */
using System.Collections.Generic;
using CnControls;
using Com.LuisPedroFonseca.ProCamera2D;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.Video;

/// <summary>
/// The main scene as the saved scene holds it: the objects, components and inspector values the game's scripts read,
/// with blank art. Roots are made inactive and switched on at the end, as a loaded scene wakes once it is whole.
/// </summary>
public static class MainScene
{
    // The scene's root objects, in the order they were made; canvases, which follow the camera.
    public static readonly List<GameObject> Roots = new List<GameObject>();
    /// <summary>
    /// Filled only by MakeCanvas, in creation order. Commands reads this list to decide which
    /// screens count as on display and in what order they are printed.
    /// </summary>
    public static readonly List<GameObject> Canvases = new List<GameObject>();

    /// <summary>
    /// Both lists are emptied first, so after a call they hold only the objects made by that call.
    /// </summary>
    public static void Build()
    {
        Roots.Clear();
        Canvases.Clear();
        // SceneLoader opens the hub beside the game and reads its first root.
        Host.RegisterScene("PeldeLixHUB", () => new GameObject("PeldeLixHUB", typeof(RectTransform), typeof(Canvas)));

        // The project's layer collision matrix: trails pass over trails and food, zone sensors over food.
        int trail = LayerMask.NameToLayer("Trail"), foodLayer = LayerMask.NameToLayer("Food");
        // The third argument of IgnoreLayerCollision defaults to true, so each of these three
        // calls turns a layer pair off. That covers Trail with Trail, Trail with Food, and Zone
        // with Food.
        Physics2D.IgnoreLayerCollision(trail, trail);
        Physics2D.IgnoreLayerCollision(trail, foodLayer);
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Zone"), foodLayer);

        // The camera sits at z -10. Canvases are placed 10 units in front of it in local space,
        // which puts them at world z 0, the same depth as the cars and food.
        var cam = Make("Main Camera", null, 0f, 0f, -10f);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<ProCamera2D>();
        cam.AddComponent<ProCamera2DShake>();

        // AdsManager comes first: its Start readies the data cache that every other Start reads.
        var managers = Make("GameManager", null);
        var ads = managers.AddComponent<AdsManager>();
        // The other managers share the GameManager object with AdsManager, and GameManager is
        // handed a reference to each of them below.
        var gm = managers.AddComponent<GameManager>();
        var save = managers.AddComponent<SaveManager>();
        var ui = managers.AddComponent<UIManager>();
        var shop = managers.AddComponent<ShopManager>();
        var room = managers.AddComponent<RoomManager>();
        var food = managers.AddComponent<FoodSpawner>();
        var zones = managers.AddComponent<ZoneManager>();
        var analytics = managers.AddComponent<AnalyticsManager>();
        var inAp = managers.AddComponent<InApManager>();
        // These three managers each get their own root object instead of sharing the manager
        // object.
        var cont = Make("ContinueManager", null).AddComponent<ContinueManager>();
        var rate = Make("RateManager", null).AddComponent<RateManager>();
        var splash = Make("SplashScreenManager", null).AddComponent<SplashScreenManager>();

        // Prefabs: kept under a holder that never wakes, cloned by the scripts.
        var prefabs = Make("Prefabs", null);
        // Car1 is built without front tires or windows and Car2 with both. The two are the only
        // car templates, and the shop pages reuse them.
        var car1 = Car(prefabs, "Car1", false);
        var car2 = Car(prefabs, "Car2", true);
        // The zone template is a trigger box on the Zone layer. Because of the collision setup
        // above, it never interacts with the Food layer.
        var zone = Make("Zone", prefabs);
        zone.layer = LayerMask.NameToLayer("Zone");
        zone.AddComponent<BoxCollider2D>().isTrigger = true;

        // GameManager gets its sibling managers, two empty root holders, and three effect
        // templates. The effect templates are kept under the inactive Prefabs holder, so they
        // never wake themselves.
        gm.uiManager = ui;
        gm.shopManager = shop;
        gm.roomManager = room;
        gm.foodSpawner = food;
        gm.zoneManager = zones;
        gm.adsManager = ads;
        gm.analyticsManager = analytics;
        gm.inApManager = inAp;
        gm.playersHolder = Make("Players", null);
        gm.tempObjectsHolder = Make("TempObjects", null).transform;
        gm.explosionPrefab = Make("Explosion", prefabs);
        gm.explosionPrefab.AddComponent<ParticleSystem>();
        gm.tireTrailPrefab = Make("TireTrail", prefabs);
        gm.tireTrailPrefab.AddComponent<TrailRenderer>();
        gm.sparksPrefab = Make("Sparks", prefabs);
        gm.sparksPrefab.AddComponent<ParticleSystem>();
        gm.tireTrailDuration = 1f;
        gm.mapBounds = 50f;

        // The player tuning object is created at run time rather than loaded as an asset. Each
        // minimum below stays under its matching maximum: width 1 to 2.5, Y scale 1 to 2, minSpeed
        // 4 below speed 6, below boostSpeed 12.
        var players = ScriptableObject.CreateInstance<PlayersVars>();
        players.bumperMinWidth = 1f;
        players.bumperMaxWidth = 2.5f;
        players.bumperMinYScale = 1f;
        players.bumperMaxYScale = 2f;
        players.maxRotationSpeed = 270f;
        players.maxDriftRotationSpeed = 540f;
        players.speed = 6f;
        players.minSpeed = 4f;
        players.boostSpeed = 12f;
        players.maxDriftAngle = 45f;
        players.maxrandomStartingScore = 100;
        gm.playerVars = players;
        var bots = ScriptableObject.CreateInstance<BotVars>();
        bots.passiveBotsChance = 0.2f;
        bots.hardBotsChance = 0.2f;
        // There are 22 bot names in all.
        bots.botNames = new List<string> { "Ace", "Blaze", "Comet", "Dash", "Echo", "Flash", "Ghost", "Hawk", "Jet",
            "Kite", "Lynx", "Nova", "Orbit", "Pike", "Quake", "Rex", "Storm", "Turbo", "Vex", "Wolf", "Zed", "Bolt" };
        gm.botVars = bots;
        // GameVars is left with the default values of its fields.
        gm.gameVars = ScriptableObject.CreateInstance<GameVars>();

        // The two food templates live under Prefabs, while FoodHolder is a separate root that is
        // switched on at the end.
        food.prefabs = new List<GameObject> { FoodPrefab(prefabs, "Food1"), FoodPrefab(prefabs, "Food2") };
        food.foodHolder = Make("FoodHolder", null);
        food.foodMovingSpeed = 5f;
        food.foodMovingRadius = 3f;
        zones.holder = Make("Zones", null).transform;
        zones.zonePrefab = zone;

        // The four walls share one Walls root and each is drawn as a 1 by 1 sprite at the origin.
        // Nothing here sets their size or placement.
        var walls = Make("Walls", null);
        room.topWall = Wall(walls, "TopWall");
        room.botWall = Wall(walls, "BotWall");
        room.leftWall = Wall(walls, "LeftWall");
        room.rightWall = Wall(walls, "RightWall");
        // The room crown is a root of its own and, with its arrow one unit above it, is left
        // inactive by the last line of Build.
        room.crown = Make("Crown", null);
        Draw(room.crown, 1f, 1f);
        room.crownArrow = Make("Arrow", room.crown, 0f, 1f);
        Draw(room.crownArrow, 0.5f, 0.5f);

        // Canvases render through the main camera, so they sit in front of it (a canvas unit is a screen pixel at zoom 5).
        var splashCanvas = MakeCanvas(cam, "SplashCanvas");
        splash.gameManager = gm;
        splash.percentageText = Label(splashCanvas, "Percentage", "0%");
        splash.loadingText = Label(splashCanvas, "Loading", "Loading");
        // Two loading steps are defined. The second also sets startingPercentage to 0.5 through an
        // object initializer, beyond the three values passed to its constructor.
        splash.steps = new List<SplashScreenManager.LoadingStep> {
            new SplashScreenManager.LoadingStep(0.2f, 0.5f, 0.5f),
            new SplashScreenManager.LoadingStep(0.25f, 1f, 1f) { startingPercentage = 0.5f } };

        var menu = MakeCanvas(cam, "MenuCanvas");
        ui.nameInput = UI("NameInput", menu).AddComponent<InputField>();
        // The listener ignores the string it receives and calls SetPlayerName. Commands.TypeText
        // writes the field's text before invoking onEndEdit, so the field already holds the typed
        // name when this listener runs.
        ui.nameInput.onEndEdit.AddListener(name => save.SetPlayerName());
        ui.bestKills = Label(menu, "BestKills");
        ui.bestScore = Label(menu, "BestScore");
        ui.bestTime = Label(menu, "BestTime");
        ui.lastKills = Label(menu, "LastKills");
        ui.lastScore = Label(menu, "LastScore");
        ui.lastTime = Label(menu, "LastTime");
        ui.selectedCar = UI("SelectedCar", menu).AddComponent<Image>();
        ui.playButton = Tap(menu, "Play", gm.Play);
        var shopButton = Tap(menu, "Shop", gm.GoToShop);
        // The new marker is a child of the Shop button, so it moves and hides together with that
        // button.
        ui.shopNewMarker = UI("NewMarker", shopButton.gameObject);
        // The social button's click listener only reports to analytics. The redirect address lives
        // on the UrlRedirector component, and PlatformHidder is told to show the button on both
        // mobile platforms.
        var social = Tap(menu, "Instagram", () => analytics.ClickSocial("Instagram"));
        social.gameObject.AddComponent<UrlRedirector>().url = "https://example.com/instagram";
        var hider = social.gameObject.AddComponent<PlatformHidder>();
        hider.showOnIOS = hider.showOnAndroid = true;

        var tutorial = MakeCanvas(cam, "TutorialCanvas");
        var video = UI("Video", tutorial);
        video.AddComponent<VideoPlayer>();
        video.AddComponent<VideoLoader>();
        // The close button calls showTutorial(false). The tutorial canvas itself is only handed to
        // UIManager on the next line but one, which is not active at start.
        Tap(tutorial, "CloseTutorial", () => ui.showTutorial(false));
        ui.tutorialCanvas = tutorial;

        var game = MakeCanvas(cam, "GameCanvas");
        gm.joystick = UI("Joystick", game).AddComponent<SensitiveJoystick>();
        gm.joystick.gameObject.AddComponent<MobileResizer>();
        // Tap with no actions gives a button whose onClick is empty. Boost works through
        // ButtonDown instead, whose listener presses the same Jump button that the boost command
        // of Commands presses.
        var boost = Tap(game, "BoostButton");
        ui.BoostButtonImage = boost.gameObject.AddComponent<Image>();
        var boostDown = boost.gameObject.AddComponent<ButtonDown>();
        // A fresh event object is assigned here before the listener is added to it.
        boostDown.onButtonDown = new ButtonDown.OnButtonDown();
        boostDown.onButtonDown.AddListener(() => CnInputManager.PressButton("Jump"));
        ui.boostUI = UI("BoostFX", game).AddComponent<Animator>();
        // Both fade clips are added to the one BoostFX animator with a length of 0.2 each.
        ui.boostUI.AddClip("FadeIn", 0.2f);
        ui.boostUI.AddClip("FadeOut", 0.2f);
        ui.boostPreset = ScriptableObject.CreateInstance<ConstantShakePreset>();
        var ranks = UI("Ranks", game);
        ui.rankLines = new List<GameObject>();
        // Ten rank rows, Rank1 to Rank10, are made, and each gets Name and Score TextMeshPro
        // children from Line.
        for (int i = 1; i <= 10; i++) ui.rankLines.Add(Line(ranks, "Rank" + i));
        // The player's own row is a sibling of Ranks rather than a child. Its Crown image is the
        // only Crown object reachable under the game canvas.
        ui.myLine = Line(game, "MyLine");
        UI("Crown", ui.myLine).AddComponent<Image>();
        // Four colors are set: white, a gold tone (1, 0.84, 0), a grey of 0.75, and white again.
        ui.colors = new List<Color> { Color.white, new Color(1f, 0.84f, 0f), new Color(0.75f, 0.75f, 0.75f), Color.white };
        ui.kills = Tmp(game, "Kills");
        ui.score = Tmp(game, "Score");
        ui.time = Tmp(game, "Time");
        ui.killUI = UI("KillPopup", game);
        var killer = ui.killUI.AddComponent<KillNotifier>();
        killer.animator = ui.killUI.AddComponent<Animator>();
        // The ShowKill clip is 1.5 long and carries the name AnimationDidEnd as a third argument.
        killer.animator.AddClip("ShowKill", 1.5f, "AnimationDidEnd");
        killer.nameText = Label(ui.killUI, "KillName");

        var end = MakeCanvas(cam, "EndCanvas");
        cont.continueUI = UI("ContinueUI", end);
        // The continue panel starts hidden even once the end canvas is shown.
        cont.continueUI.SetActive(false);
        cont.continueUI.AddComponent<ContinueTimer>();
        cont.continueDelay = 5f;
        // Accept runs two listeners in the order they were added: cont.Accept first, then hiding
        // the panel. The video icon is a child of the Accept button and carries RewardedChecker.
        var videoIcon = UI("VideoIcon", Tap(cont.continueUI, "Accept", cont.Accept, () => cont.continueUI.SetActive(false)).gameObject);
        videoIcon.AddComponent<Image>();
        videoIcon.AddComponent<RewardedChecker>();
        Tap(cont.continueUI, "Decline", cont.Decline);
        cont.progress = UI("Countdown", cont.continueUI).AddComponent<Image>();

        var shopCanvas = MakeCanvas(cam, "ShopCanvas");
        Tap(shopCanvas, "Back", gm.GoToMenu);
        ui.skinsUnlockedText = Label(shopCanvas, "UnlockedText");
        ui.skinsUnlockedBar = UI("UnlockedBar", shopCanvas).AddComponent<Image>();
        var scrollView = UI("ScrollView", shopCanvas);
        // Content is a child of ScrollView and is handed to HorizontalScrollSnap as the transform
        // that holds the pages.
        var content = UI("Content", scrollView);
        ui.shopScrollView = scrollView.AddComponent<HorizontalScrollSnap>();
        ui.shopScrollView.content = content.transform;
        scrollView.AddComponent<ScrollingArrows>();
        // Each arrow first reports to analytics and then moves the scroll view one screen, because
        // Tap adds its listeners in order.
        Tap(shopCanvas, "PrevArrow", analytics.ShowPreviousShopPage, ui.shopScrollView.PreviousScreen);
        Tap(shopCanvas, "NextArrow", analytics.ShowNextShopPage, ui.shopScrollView.NextScreen);
        Tap(shopCanvas, "RestorePurchases", inAp.restoresPruchasesNoPromise);
        shop.carPrefabs = new List<GameObject> { car1, car2 };
        // Ten pages are made, and the list index matches creation order. ShopPage places each page
        // one screen width right of the one before it.
        shop.shopCars = new List<ShopCar> {
            ShopPage(content, "Classic", UnlockType.Default, car1),
            ShopPage(content, "Rocket", UnlockType.Rewarded, car2, "Rewarded"),
            ShopPage(content, "Follow", UnlockType.URL, car1),
            ShopPage(content, "Hunter", UnlockType.Achievement, car2, "ProgressChallenge"),
            ShopPage(content, "Marathon", UnlockType.Achievement, car1, "ProgressChallenge"),
            ShopPage(content, "Rookie", UnlockType.Achievement, car2),
            ShopPage(content, "Champion", UnlockType.Achievement, car1),
            ShopPage(content, "Phone", UnlockType.Mobile, car2, "Mobile"),
            ShopPage(content, "GoldPack", UnlockType.PremiumPack, null, "PremiumPack"),
            ShopPage(content, "Gold", UnlockType.Premium, car2) };
        // The indexes are positions in the list above. Index 1 is Rocket, index 2 is Follow,
        // indexes 3 to 6 are Hunter, Marathon, Rookie and Champion, and indexes 8 and 9 are
        // GoldPack and Gold. Classic and Phone get no extra field.
        shop.shopCars[1].rewardedCount = 3;
        shop.shopCars[2].URL = "https://example.com/follow";
        shop.shopCars[3].achievement = Goal(AchievementType.Best, AchievementCategory.Kills, 3);
        shop.shopCars[4].achievement = Goal(AchievementType.Total, AchievementCategory.Time, 300);
        // For one-time goals the category is None and the amount is 1. The key chooses the event:
        // FirstGame for Rookie and FirstPlace for Champion.
        shop.shopCars[5].achievement = Goal(AchievementType.Once, AchievementCategory.None, 1, OneTimeAchievementKey.FirstGame);
        shop.shopCars[6].achievement = Goal(AchievementType.Once, AchievementCategory.None, 1, OneTimeAchievementKey.FirstPlace);
        // GoldPack and Gold share one bundle id, and every other page keeps the empty id set in
        // ShopPage.
        shop.shopCars[8].premiumBundleId = shop.shopCars[9].premiumBundleId = "com.drift.goldpack";

        ui.gameManager = gm;
        ui.SplashCanvas = splashCanvas;
        ui.MenuCanvas = menu;
        ui.GameCanvas = game;
        ui.EndCanvas = end;
        ui.ShopCanvas = shopCanvas;
        // The rate popup threshold is a score of 30, and the two strings are its text.
        rate.scoreToReachForPopup = 30;
        rate.title = "Enjoying the game?";
        rate.message = "Tell us with a rating!";

        // Canvas states are set while every root is still inactive. When the camera root turns on,
        // only the splash canvas wakes with it.
        foreach (var c in Canvases) c.SetActive(c == splashCanvas);
        // Prefabs and the room crown stay inactive, so the templates and the crown never wake from
        // this call.
        foreach (var root in Roots) root.SetActive(root != prefabs && root != room.crown);
    }

    // The first active object of the scene with that name, or null.
    public static GameObject Find(string name)
    {
        foreach (var root in Roots)
        {
            var found = Find(root.transform, name);
            if (found != null) return found;
        }
        return null;
    }

    static GameObject Find(Transform t, string name)
    {
        // An inactive object makes its whole subtree inactive in the hierarchy, so returning here
        // prunes every descendant at once.
        if (!t.gameObject.activeInHierarchy) return null;
        if (t.gameObject.name == name) return t.gameObject;
        foreach (Transform child in t)
        {
            var found = Find(child, name);
            if (found != null) return found;
        }
        return null;
    }

    #region Builders

    // A root (made inactive) or a child placed at a local position.
    static GameObject Make(string name, GameObject parent, float x = 0f, float y = 0f, float z = 0f, bool rect = false)
    {
        // With rect set, the object is created with a RectTransform in place of a plain Transform,
        // which every UI element and canvas needs.
        var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // A parentless object starts inactive and is recorded as a root. A child inherits its
        // activity from its parent.
        if (parent == null)
        {
            go.SetActive(false);
            Roots.Add(go);
        }
        else go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static GameObject UI(string name, GameObject parent, float x = 0f, float y = 0f)
    {
        return Make(name, parent, x, y, 0f, true);
    }

    static GameObject MakeCanvas(GameObject cam, string name)
    {
        // This is local z 10 under the camera at world z -10, which gives world z 0.
        var canvas = Make(name, cam, 0f, 0f, 10f, true);
        canvas.AddComponent<Canvas>();
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        // The scale makes the canvas 10 world units tall on any screen. For a 1080 pixel high
        // screen the scale is 10/1080, about 0.00926, and 1080 times that is 10.
        canvas.transform.localScale = Vector3.one * (10f / Screen.height);
        Canvases.Add(canvas);
        return canvas;
    }

    /// <summary>
    /// Adds a legacy Text component, which starts empty unless text is given.
    /// </summary>
    static Text Label(GameObject parent, string name, string text = "")
    {
        var label = UI(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static TextMeshProUGUI Tmp(GameObject parent, string name)
    {
        return UI(name, parent).AddComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// Actions are added to onClick in the order given. With none, the button has no listener.
    /// </summary>
    static Button Tap(GameObject parent, string name, params UnityAction[] calls)
    {
        var button = UI(name, parent).AddComponent<Button>();
        foreach (var call in calls) button.onClick.AddListener(call);
        return button;
    }

    /// <summary>
    /// A row holds two TextMeshPro children named Name and Score. That is the shape used for the
    /// ten rank rows and the player's own row.
    /// </summary>
    static GameObject Line(GameObject parent, string name)
    {
        var line = UI(name, parent);
        Tmp(line, "Name");
        Tmp(line, "Score");
        return line;
    }

    /// <summary>
    /// Each call creates a new 4 by 4 texture. The sprite covers all of it, has a centre pivot, and
    /// takes the given name.
    /// </summary>
    static Sprite Blank(string name)
    {
        var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// The sprite is named after the object it is drawn on.
    /// </summary>
    static SpriteRenderer Draw(GameObject go, float width, float height)
    {
        var sr = go.AddComponent<SpriteRenderer>();
        sr.sprite = Blank(go.name);
        sr.size = new Vector2(width, height);
        return sr;
    }

    static GameObject Wall(GameObject parent, string name)
    {
        var wall = Make(name, parent);
        Draw(wall, 1f, 1f);
        return wall;
    }

    // A car facing up: body, trail collider behind, bumper and ray start in front, the name above, wheels, reactor.
    static GameObject Car(GameObject parent, string name, bool frontTires)
    {
        var car = Make(name, parent);
        car.layer = LayerMask.NameToLayer("Player");
        Draw(car, 1f, 2f);
        car.AddComponent<Rigidbody2D>();
        car.AddComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
        car.AddComponent<FoodEater>();
        car.AddComponent<InvincibilityHandler>();
        var trailPos = Make("TrailPos", car, 0f, -2.5f);
        // TrailPos is on the Trail layer, so trails ignore other trails and food.
        trailPos.layer = LayerMask.NameToLayer("Trail");
        trailPos.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 3f);
        trailPos.AddComponent<TrailCollider>();
        Make("Trail", trailPos).AddComponent<ParticleSystem>();
        Make("Front", car, 0f, 1f);
        var bumper = Make("Bumper", car, 0f, 1.15f);
        Draw(bumper, 1f, 0.3f);
        bumper.AddComponent<BoxCollider2D>().size = new Vector2(1f, 0.3f);
        var carUI = Make("UI", car);
        var crown = Make("Crown", carUI, 0f, 1.5f);
        Draw(crown, 0.5f, 0.5f);
        // The car's crown starts hidden inside the template.
        crown.SetActive(false);
        Make("Name", carUI, 0f, -1.5f).AddComponent<TextMeshPro>();
        Make("RaycastStartingPosition", car, 0f, 1.8f);
        var wheels = Make("WheelsPos", car);
        // Every tire object is named Tire, so a search by name can only reach the first active
        // one.
        Draw(Make("Tire", Make("BackLeft", wheels, -0.5f, -0.7f)), 0.3f, 0.5f);
        Draw(Make("Tire", Make("BackRight", wheels, 0.5f, -0.7f)), 0.3f, 0.5f);
        var frontLeft = Make("FrontLeft", wheels, -0.5f, 0.7f);
        var frontRight = Make("FrontRight", wheels, 0.5f, 0.7f);
        // When frontTires is false, FrontLeft and FrontRight stay empty and no windows are made.
        if (frontTires)
        {
            Draw(Make("Tire", frontLeft), 0.3f, 0.5f);
            Draw(Make("Tire", frontRight), 0.3f, 0.5f);
            Draw(Make("Windows", Make("WindowsPos", car)), 0.8f, 0.6f);
        }
        var detector = Make("ZoneDetector", car);
        // The detector is on the Zone layer, so it ignores food. A 0.1 radius trigger only reaches
        // zones that overlap the car's centre.
        detector.layer = LayerMask.NameToLayer("Zone");
        var sensor = detector.AddComponent<CircleCollider2D>();
        sensor.isTrigger = true;
        sensor.radius = 0.1f;
        detector.AddComponent<ZoneCollider>();
        Draw(Make("Reactor", Make("ReactorPos", car, 0f, -1f)), 0.5f, 0.5f);
        return car;
    }

    static GameObject FoodPrefab(GameObject parent, string name)
    {
        var food = Make(name, parent);
        // Food is tagged Bonus, placed on the Food layer, and given a trigger collider.
        food.tag = "Bonus";
        food.layer = LayerMask.NameToLayer("Food");
        Draw(food, 1f, 1f);
        food.AddComponent<CircleCollider2D>().isTrigger = true;
        food.AddComponent<Food>();
        return food;
    }

    // One page of the shop: the car's preview, its button row (Select, Selected and the unlock button), outline, chains and lock.
    static ShopCar ShopPage(GameObject content, string name, UnlockType type, GameObject prefab, string unlockButton = null)
    {
        // The x offset is worked out before the new page is added, so childCount counts only
        // earlier pages. The first page sits at x 0, and the third at 2 times Screen.width.
        var page = UI(name, content, content.transform.childCount * Screen.width, 0f);
        ((RectTransform)page.transform).sizeDelta = new Vector2(600f, 900f);
        var car = page.AddComponent<ShopCar>();
        car.name = name;
        car.unlockType = type;
        car.prefab = prefab;
        // Every page starts with an empty bundle id. Build later overwrites it for indexes 8 and 9
        // only.
        car.premiumBundleId = "";
        car.carImage = Blank(name);
        car.lockedColorMask = new Color(0f, 0f, 0f, 0.6f);
        page.AddComponent<Animator>().AddClip(null, 1f, "HideChains");
        // The whole page is a button that calls the page's own Click.
        page.AddComponent<Button>().onClick.AddListener(car.Click);
        UI("CarHolder", page).AddComponent<Image>();
        var row = UI("SelectButton", page);
        // Select and Selected each get a Text child named Text that shows the state word. Label
        // returns that Text, so parent reaches the state object, which is the one hidden.
        foreach (var state in new[] { "Select", "Selected" }) Label(UI(state, row), "Text", state).transform.parent.gameObject.SetActive(false);
        // ProgressChallenge gets a progress label and a bar image inside ProgressBG, and any other
        // name gets a child with an empty Text. With no name, as for Classic, Follow, Rookie,
        // Champion and Gold, the row has only Select and Selected.
        if (unlockButton == "ProgressChallenge")
        {
            var challenge = UI(unlockButton, row);
            Label(challenge, "ProgressText");
            UI("Bar", UI("ProgressBG", challenge)).AddComponent<Image>();
        }
        else if (unlockButton != null) Label(UI(unlockButton, row), "Text");
        // Outline, chains and lock all start hidden.
        foreach (var part in new[] { "OutlineSelected", "Chain", "Lock" }) UI(part, page).SetActive(false);
        return car;
    }

    /// <summary>
    /// When no key is given it defaults to FirstGame, so Hunter and Marathon also carry that key.
    /// </summary>
    static Achievement Goal(AchievementType type, AchievementCategory category, int amount, OneTimeAchievementKey key = OneTimeAchievementKey.FirstGame)
    {
        var goal = ScriptableObject.CreateInstance<Achievement>();
        goal.type = type;
        goal.category = category;
        goal.amount = amount;
        goal.oneTimeAchievementKey = key;
        return goal;
    }

    #endregion
}
