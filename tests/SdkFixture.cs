using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using PeldeLix.API;
using PeldeLix.Module.Cache;
using RSG;
using UnityEngine;
using Xunit;

// The SDK tests' shared start: fresh saved data and engine, the backend stand-in on a free loopback port,
// and frame stepping until a promise settles (bounded in real time, so a hang fails).
static class Sdk
{
    public const string Slug = "drift-arena";
    static int port;

    public static void Fresh()
    {
        Host.Step(0.01f);
        Host.Reset();
        Host.PlayerPrefsFile = null;
        PlayerPrefs.DeleteAll();
        Restart();
        if (port == 0)
            port = new Uri(Backend.Server.Start(0).Urls.First()).Port;
        Reach(true);
        Clear(typeof(SDK), "instance");
    }

    /// <summary>Points the SDK at the backend stand-in, or at a port where nothing answers.</summary>
    public static void Reach(bool backend)
    {
        var settings = (SDKSettings)Resources.Load("PeldeLixSDKSettings");
        settings.Init(Slug, "", "127.0.0.1:" + (backend ? port : 9));
        settings.OnEnable();
    }

    public static string Url(string path) => "http://127.0.0.1:" + port + path;

    /// <summary>Sets a static field (or auto-property) back to null, as a restart would.</summary>
    public static void Clear(Type type, string name)
    {
        const BindingFlags all = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        var field = type.GetField(name, all) ?? type.GetField("<" + name + ">k__BackingField", all);
        field.SetValue(null, null);
    }

    public static T Child<T>(Component parent, string name) where T : Component
    {
        var child = new GameObject(name).AddComponent<T>();
        child.transform.SetParent(parent.transform);
        return child;
    }

    public static void Set(object target, string name, object value)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) { f.SetValue(target, value); return; }
        }
        throw new MissingFieldException(target.GetType().Name, name);
    }

    public static void Until(Func<bool> done, double seconds = 10)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > seconds)
                throw new TimeoutException("not settled after " + seconds + " s");
            Host.Step(1f / 30f);
            Thread.Sleep(1);
        }
    }

    public static T Settle<T>(IPromise<T> promise)
    {
        T value = default(T);
        Exception error = null;
        bool done = false;
        promise.Then(v => { value = v; done = true; }).Catch(e => { error = e; done = true; });
        Until(() => done);
        if (error != null)
            throw new Exception("rejected: " + error.Message, error);
        return value;
    }

    public static Exception Fails<T>(IPromise<T> promise)
    {
        Exception error = null;
        bool done = false;
        promise.Then(v => { done = true; }).Catch(e => { error = e; done = true; });
        Until(() => done);
        Assert.NotNull(error);
        return error;
    }

    static StringWriter printed;
    public static string Printed { get { return printed == null ? "" : printed.ToString(); } }

    /// <summary>What the stand-ins print to standard output while the action runs (Printed so far meanwhile).</summary>
    public static string Out(Action action)
    {
        var old = Console.Out;
        printed = new StringWriter();
        Console.SetOut(TextWriter.Synchronized(printed));
        try { action(); }
        finally { Console.SetOut(old); }
        return printed.ToString();
    }

    /// <summary>Writes queued for the main thread land, then the cache starts over from PlayerPrefs, as after a restart.</summary>
    public static void Restart()
    {
        Unloaded();
        DataCache.Initialize();
    }

    /// <summary>A new process before anything has set up the cache: only PlayerPrefs hold the data.</summary>
    public static void Unloaded()
    {
        Host.Step(0.01f);
        foreach (var field in new[] { "_keysToRemove", "_lists", "_arrays" })
            Clear(typeof(DataCache), field);
        DataCache.IsInitiliazed = false;
    }
}
