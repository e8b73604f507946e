using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using CnControls;
using PeldeLix.API;
using PeldeLix.Module.AdsCenter;
using PeldeLix.Module.Cache;
using PeldeLix.Module.IAPModule;
using UnityEngine;
using Xunit;

// The game's tests' shared start: fresh saved data, engine and game statics, the example's scene, driven by
// the example's commands; a restart in process or as a child process.
static class Game
{
    public const float Frame = 1f / 30f;
    const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    public static GameManager GM { get { return GameManager.Instance; } }
    public static Player Me { get { return GameManager.Instance.player; } }
    public static List<Player> Bots { get { return GM.roomManager.players.Values.Where(p => p.isBot).ToList(); } }

    /// <summary>A first start: no saved data, the scene built, the splash running.</summary>
    public static void Fresh(int seed = 3)
    {
        Stop();
        Host.PlayerPrefsFile = null;
        PlayerPrefs.DeleteAll();
        Start(seed);
    }

    /// <summary>Quits and starts again on the same saved data (re-read from its file when there is one).</summary>
    public static void Restart()
    {
        Stop();
        if (Host.PlayerPrefsFile != null) Host.PlayerPrefsFile = Host.PlayerPrefsFile;
        Start(3);
    }

    static void Stop()
    {
        // Writes queued for the main thread land before the engine stops.
        Host.Step(0.01f);
        Host.Reset();
        CnInputManager.SetAxis("Horizontal", 0f);
        CnInputManager.SetAxis("Vertical", 0f);
    }

    // What a new process holds: the cache re-read from PlayerPrefs, no achievements read yet, no ads centre, store
    // or SDK, and a backend address where nothing answers (the bot names test points it at the backend stand-in).
    static void Start(int seed)
    {
        Clear(typeof(DataCache), "_keysToRemove");
        DataCache.IsInitiliazed = false;
        DataCache.Initialize();
        ((Dictionary<OneTimeAchievementKey, bool>)typeof(Achievement).GetField("achievementsDone", Statics).GetValue(null)).Clear();
        Clear(typeof(AdsCenter), "<Instance>k__BackingField");
        Clear(typeof(IAPManager), "instance", "m_StoreController", "m_StoreExtensionProvider");
        Clear(typeof(SDK), "instance");
        Backend("127.0.0.1:9");
        UnityEngine.Random.InitState(seed);
        MainScene.Build();
    }

    static void Clear(Type type, params string[] fields)
    {
        foreach (var field in fields) type.GetField(field, Statics).SetValue(null, null);
    }

    public static void Backend(string address)
    {
        var settings = (SDKSettings)Resources.Load("PeldeLixSDKSettings");
        settings.Init("drift-arena", "", address);
        settings.OnEnable();
    }

    /// <summary>Runs the example's commands; answers what they and the game printed.</summary>
    public static string Do(params string[] lines)
    {
        return Out(() => { foreach (var line in lines) Commands.Execute(line, Console.Out); });
    }

    /// <summary>What the game and its stand-ins print while the action runs.</summary>
    public static string Out(Action action)
    {
        var said = new StringWriter();
        var (stdout, stderr) = (Console.Out, Console.Error);
        Console.SetOut(said);
        Console.SetError(said);
        try { action(); }
        finally
        {
            Console.SetOut(stdout);
            Console.SetError(stderr);
        }
        return said.ToString();
    }

    /// <summary>From the splash to the menu, the first start's tutorial closed.</summary>
    public static string ToMenu()
    {
        var said = Do("run 2.5");
        Assert.Equal(GameStatus.Menu, GM.gameStatus);
        if (GM.uiManager.tutorialCanvas.activeSelf) said += Do("tap CloseTutorial");
        return said;
    }

    /// <summary>Play from the menu, past the new car's invincibility.</summary>
    public static void Play()
    {
        Do("tap Play", "run 3.2");
        Assert.NotNull(Me);
    }

    public static float Alpha(Player p) { return p.obj.GetComponent<SpriteRenderer>().color.a; }

    public static T Text<T>(string name) where T : Component { return MainScene.Find(name).GetComponent<T>(); }

    /// <summary>Puts the victim side-on across the owner's trail (its body only, clear of its bumper) for one frame of that many physics steps.</summary>
    public static string DriveIntoTrail(Player victim, Player owner, int steps = 1)
    {
        var trail = owner.obj.transform.Find("TrailPos");
        victim.transform.rotation = owner.transform.rotation * Quaternion.Euler(0f, 0f, 90f);
        victim.transform.position = trail.position;
        return Out(() => Host.Step(steps * Time.fixedDeltaTime));
    }

    /// <summary>Steers with the stick to the nearest food ahead until the car eats; answers the food.</summary>
    public static Food DriveToFood()
    {
        int score = Me.score;
        Food food = null;
        for (float t = 0f; t < 15f; t += Frame)
        {
            var at = Me.transform.position;
            if (food == null || !food.gameObject.activeInHierarchy)
                food = Foods().Where(f => f.gameObject.activeInHierarchy)
                    .OrderBy(f => Vector3.Distance(f.transform.position, at) + (Vector3.Dot(f.transform.position - at, Me.carDirection) < 0f ? 5f : 0f)).First();
            var way = (food.transform.position - at).normalized;
            Do("stick " + F(way.x) + " " + F(way.y));
            Host.Step(Frame);
            if (Me.score != score) return food;
        }
        throw new TimeoutException("no food eaten");
    }

    /// <summary>The food on the map, zone by zone.</summary>
    public static List<Food> Foods() { return GM.foodSpawner.active.Cast<List<Food>>().SelectMany(l => l).ToList(); }

    /// <summary>Degrees between two directions of the map.</summary>
    public static float Angle(Vector3 a, Vector3 b) { return Tools.getDistanceInDegrees(Tools.vector3ToAngle(a), Tools.vector3ToAngle(b)); }

    public static string F(float v) { return v.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture); }

    /// <summary>Runs the example program on that PlayerPrefs file with these commands; answers what it printed.</summary>
    public static string Child(string prefs, params string[] lines)
    {
        var start = new ProcessStartInfo("dotnet") { WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
        start.ArgumentList.Add(prefs);
        using var child = Process.Start(start);
        var errors = child.StandardError.ReadToEndAsync();
        child.StandardInput.Write(string.Join("\n", lines) + "\nquit\n");
        child.StandardInput.Close();
        var said = child.StandardOutput.ReadToEnd();
        Assert.True(child.WaitForExit(60000));
        return said + errors.Result;
    }
}
