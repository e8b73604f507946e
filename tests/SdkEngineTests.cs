/*
 * Exercises the engine-side modules against the stepped host. Each test builds its objects in code
 * and fills private fields by reflection through Sdk.Set, then advances simulated time with
 * Host.Run or Host.Step and checks state at chosen moments. Promises and slow conditions are
 * driven by Sdk.Settle, Sdk.Fails and Sdk.Until, which step frames until the result is in or a
 * real-time limit expires, so a hang fails the test instead of blocking it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using PeldeLix.Module.Invoke;
using PeldeLix.Module.Notification;
using PeldeLix.Module.PatternSpawner;
using PeldeLix.Module.Pooling;
using PeldeLix.Template;
using PeldeLix.Tools.AssetBundles;
using PeldeLix.Tools.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class SdkEngineTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with a reset host, empty
    /// PlayerPrefs, a reloaded data cache and no SDK singleton.
    /// </summary>
    public SdkEngineTests() { Sdk.Fresh(); }

    [Fact]
    public void SequenceRunsDelaysMethodsAndCoroutinesInOrder()
    {
        var log = new List<string>();
        IEnumerator Wait()
        {
            log.Add("co");
            yield return new WaitForSeconds(1);
            log.Add("co-end");
        }
        // Steps run one after another: a 2 s delay, then "a", then the coroutine with its own 1 s
        // wait, then "b". So nothing is logged before 2 s, "a" and "co" arrive at 2 s, and
        // "co-end" and "b" arrive at about 3 s.
        var sequence = Sequence.Create().AddDelay(2).AddMethod(() => log.Add("a")).AddMethod(Wait()).AddMethod(() => log.Add("b"));
        sequence.Run();
        // At 1.9 s the 2 s delay has not ended, so the log must be empty while the sequence still
        // counts as running.
        Host.Run(1.9f);
        Assert.Empty(log);
        Assert.True(sequence.IsRunning);
        // At 2.2 s in total the delay is over and the coroutine has started, but it is paused in
        // its 1 s wait, so "b" is not logged yet.
        Host.Run(0.3f);
        Assert.Equal(new[] { "a", "co" }, log);
        // At 3.4 s in total the coroutine's wait, which ends near 3.0 s, is over, so its tail and
        // "b" both run and the sequence finishes.
        Host.Run(1.2f);
        Assert.Equal(new[] { "a", "co", "co-end", "b" }, log);
        Assert.False(sequence.IsRunning);
    }

    [Fact]
    public void SequenceRepeatsAndStopsAtTheEndOfAPassOrAtOnce()
    {
        int count = 0;
        // The expected counts fit three runs at 0.5, 1.5 and 2.5 s: none by 0.4 s, one by 0.6 s,
        // two by 1.6 s, and still three at 4.6 s, so the count of 3 caps the runs.
        Sequence.RunRepeat(() => count++, 3, 0.5f, 1f);
        Host.Run(0.4f);
        Assert.Equal(0, count);
        Host.Run(0.2f);
        Assert.Equal(1, count);
        Host.Run(1f);
        Assert.Equal(2, count);
        Host.Run(3f);
        Assert.Equal(3, count);

        var log = new List<string>();
        var sequence = Sequence.Create().AddMethod(() => log.Add("x")).AddDelay(1).AddMethod(() => log.Add("y"));
        // The pass starts at once, so "x" is logged at 0 s, and "y" follows after the 1 s delay.
        sequence.RunRepeat(-1, 0f, 0.5f);
        Host.Run(0.5f);
        // Stop is called mid-delay at 0.5 s but lets the current pass finish, so "y" still runs at
        // 1 s and no second pass begins.
        sequence.Stop();
        Host.Run(3f);
        Assert.Equal(new[] { "x", "y" }, log);
        Assert.False(sequence.IsRunning);

        log.Clear();
        // The same sequence object is started again after Stop, which shows that a stopped
        // sequence can be rerun.
        sequence.RunRepeat(-1, 0f, 0.5f);
        Host.Run(0.5f);
        // StopNow ends the run at once, inside the delay, so only "x" from the first pass is
        // logged.
        sequence.StopNow();
        Host.Run(3f);
        Assert.Equal(new[] { "x" }, log);
        Assert.False(sequence.IsRunning);
    }

    [Fact]
    public void NotificationsReachSubscribersOfTheirTypeUntilTheirObjectEnds()
    {
        // Destroying the pool first means GetPool returns a pool with no subscribers left over
        // from other tests.
        NotificationCenter.DestroyPool("sdk");
        var pool = NotificationCenter.GetPool("sdk");
        var all = new List<int>();
        var untilDestroy = new List<int>();
        var owner = new GameObject("owner");
        pool.Subscribe<int>("sdk.n", all.Add);
        // This subscription is tied to owner, so once owner is destroyed it must receive nothing
        // more.
        pool.SubscribeUntilDestroy<int>("sdk.n", owner, untilDestroy.Add);
        pool.SetValueAndForceNotify("sdk.n", 1);
        Object.Destroy(owner);
        // Object.Destroy only takes effect at the end of the frame, so one step is needed before
        // the next notify.
        Host.Step(0.01f);
        pool.SetValueAndForceNotify("sdk.n", 2);
        // ForceNotify sends the stored value, 2, again without setting a new one, which is why
        // "all" receives 2 twice.
        pool.ForceNotify<int>("sdk.n");
        // The default pool is separate from "sdk", so the value 3 reaches neither list.
        NotificationCenter.Default.SetValueAndForceNotify("sdk.n", 3);
        Assert.Equal(new[] { 1, 2, 2 }, all);
        Assert.Equal(new[] { 1 }, untilDestroy);
        // The name already holds an int, so setting a string under it throws.
        Assert.Throws<Exception>(() => pool.SetValueAndForceNotify("sdk.n", "text"));
        NotificationCenter.DestroyPool("sdk");
        // A pool fetched by the same name after DestroyPool has none of the old subscribers, so 4
        // is never added.
        NotificationCenter.GetPool("sdk").SetValueAndForceNotify("sdk.n", 4);
        Assert.Equal(3, all.Count);
    }

    class Coin : PoolObject { }

    /// <summary>
    /// Adds the PoolingManager while its object is inactive, so the prefab list and a matching
    /// needed-count list (0 for each prefab) are in place before the component's activation
    /// callbacks run.
    /// </summary>
    static PoolingManager Pool(params PoolObject[] prefabs)
    {
        var go = new GameObject("pool");
        go.SetActive(false);
        var pool = go.AddComponent<PoolingManager>();
        Sdk.Set(pool, "prefabs", prefabs.ToList());
        Sdk.Set(pool, "numberNeeded", prefabs.Select(p => 0).ToList());
        go.SetActive(true);
        return pool;
    }

    [Fact]
    public void PoolingSpawnsDespawnsAndReusesByTypeAndKey()
    {
        var prefab = new GameObject("coin").AddComponent<PoolObject>();
        prefab.gameObject.SetActive(false);
        var coinPrefab = new GameObject("gold").AddComponent<Coin>();
        coinPrefab.gameObject.SetActive(false);
        var pool = Pool(prefab, coinPrefab);
        var coin = pool.Spawn(prefab, new Vector3(1, 2, 0));
        Assert.True(coin.IsSpawned && coin.gameObject.activeSelf);
        Assert.Equal(new Vector3(1, 2, 0), coin.transform.position);
        // Spawned objects are parented under the pool's own transform.
        Assert.Same(pool.transform, coin.transform.parent);
        coin.Despawn();
        Assert.False(coin.IsSpawned || coin.gameObject.activeSelf);
        // A keyed spawn does not reuse the despawned unkeyed coin, so keyed and unkeyed instances
        // are kept apart.
        var red = pool.Spawn(prefab, "red");
        Assert.NotSame(coin, red);
        // With no key, the despawned coin is reused, then moved to the new position and
        // reactivated.
        var again = pool.Spawn(prefab, new Vector3(5, 0, 0));
        Assert.Same(coin, again);
        Assert.True(again.IsSpawned && again.gameObject.activeSelf);
        Assert.Equal(new Vector3(5, 0, 0), again.transform.position);
        // The reused coin is still spawned, so a spawn by type must give a different instance.
        Assert.NotSame(again, pool.Spawn<PoolObject>());
        // Spawn<Coin> picks the prefab by component type and returns a copy of the Coin prefab,
        // not of the plain one.
        Assert.IsType<Coin>(pool.Spawn<Coin>());
        red.Despawn();
        // A despawned keyed object comes back when the same key is asked for again.
        Assert.Same(red, pool.Spawn(prefab, "red"));
    }

    /// <summary>
    /// The level type is looked up by its full name in PatternLister's assembly and created with
    /// nonPublic set to true. The levels are collected in an IList of that runtime type, each with
    /// one difficulty and a single-scene pattern list.
    /// </summary>
    static object Levels(params (int difficulty, string scene)[] levels)
    {
        var levelType = typeof(PatternLister).Assembly.GetType("PeldeLix.Module.PatternSpawner.PatternLevelList");
        var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(levelType));
        foreach (var (difficulty, scene) in levels)
        {
            var field = new SceneField();
            Sdk.Set(field, "sceneName", scene);
            var level = Activator.CreateInstance(levelType, true);
            Sdk.Set(level, "Difficulty", difficulty);
            Sdk.Set(level, "Patterns", new List<SceneField> { field });
            list.Add(level);
        }
        return list;
    }

    [Fact]
    public void PatternSpawnerLoadsAPatternOfTheRolledDifficultyAtTheEndMarker()
    {
        Host.RegisterScene("SdkPatternEasy", () => new GameObject("easy"));
        Host.RegisterScene("SdkPatternHard", () => new GameObject("hard"));
        var patterns = ScriptableObject.CreateInstance<PatternLister>();
        Sdk.Set(patterns, "Levels", Levels((1, "SdkPatternEasy"), (2, "SdkPatternHard")));
        var law = new FirstLaw();
        // With Scale at 0 the test expects a request for difficulty 2 to load the hard scene.
        Sdk.Set(law, "Scale", 0f);
        var spawner = new GameObject("spawner").AddComponent<PatternSpawerManager>();
        Sdk.Set(spawner, "patterns", patterns);
        Sdk.Set(spawner, "firstLaw", law);
        var end = new GameObject("end");
        // The spawner finds the place for a pattern by the "End" tag.
        end.tag = "End";
        end.transform.position = new Vector3(0, 10, 0);

        // The pattern's root is expected at the marker's position, and the marker itself
        // destroyed, as the false check on end shows.
        Assert.True(Sdk.Settle(spawner.SpawnFirstLawPattern(2)));
        var hard = SceneManager.GetSceneByName("SdkPatternHard").GetRootGameObjects().Single();
        Assert.Equal(new Vector3(0, 10, 0), hard.transform.position);
        Assert.False(end);
        // The same pattern again, at the next end marker: only the new copy moves.
        end = new GameObject("end");
        end.tag = "End";
        end.transform.position = new Vector3(3, 20, 0);
        Assert.True(Sdk.Settle(spawner.SpawnFirstLawPattern(2)));
        Assert.Equal(new Vector3(0, 10, 0), hard.transform.position);
        // GetSceneAt(sceneCount - 1) picks the most recently loaded scene, which holds the second
        // copy.
        Assert.Equal(new Vector3(3, 20, 0), SceneManager.GetSceneAt(SceneManager.sceneCount - 1).GetRootGameObjects().Single().transform.position);
        // No level has difficulty 3, so the promise rejects with this message.
        Assert.Equal("No Pattern founded.", Sdk.Fails(spawner.SpawnFirstLawPattern(3)).Message);
    }

    [Fact]
    public void PageTemplatesGoFromMenuToGameAndThroughTheLoseFlowToTheEnd()
    {
        var menu = new GameObject("menu").AddComponent<MenuController>();
        var game = new GameObject("game").AddComponent<GameController>();
        var end = new GameObject("end");
        var pagesObject = new GameObject("pages");
        // PageManager is added while its object is inactive, so menu, game and endGame are set
        // before it initialises.
        pagesObject.SetActive(false);
        var pages = pagesObject.AddComponent<PageManager>();
        Sdk.Set(pages, "menu", menu);
        Sdk.Set(pages, "game", game);
        Sdk.Set(pages, "endGame", end);
        pagesObject.SetActive(true);
        Host.Step(0.01f);
        Assert.True(menu.gameObject.activeSelf && !game.gameObject.activeSelf && !end.activeSelf);

        menu.Play();
        // Play reaches the GAME status only after some frames, so the test waits for it rather
        // than for a fixed time.
        Sdk.Until(() => pages.Status == PAGE_STATUS.GAME);
        Host.Step(0.01f);
        Assert.True(game.gameObject.activeSelf && !menu.gameObject.activeSelf);
        // A death notice of false on the "game" pool leaves the game running; only true leads to
        // END_GAME.
        NotificationCenter.GetPool("game").SetValueAndForceNotify("death", false);
        Host.Run(0.2f);
        Assert.Equal(PAGE_STATUS.GAME, pages.Status);
        NotificationCenter.GetPool("game").SetValueAndForceNotify("death", true);
        Sdk.Until(() => pages.Status == PAGE_STATUS.END_GAME);
        Assert.True(end.activeSelf && !game.gameObject.activeSelf);
    }

    [Fact]
    public void TheHubSceneLoadsBesideTheGame()
    {
        // The registered scene gives a root with a canvas. The loader is expected to load it
        // beside the current scene, so the existing "game" object survives.
        Host.RegisterScene("PeldeLixHUB", () => new GameObject("PeldeLixHUB", typeof(RectTransform), typeof(Canvas)));
        var game = new GameObject("game");
        new GameObject("loader").AddComponent<SceneLoader>();
        Host.Run(0.2f);
        Assert.Equal("PeldeLixHUB", SceneManager.GetSceneByName("PeldeLixHUB").GetRootGameObjects().Single().name);
        Assert.True(game);
    }

    [Fact]
    public void TheManifestOperationStoresTheManifestOnceItsBundleIsLoaded()
    {
        // Cleared so the final check shows that this operation is what set it.
        AssetBundleManager.AssetBundleManifestObject = null;
        var operation = new AssetBundleLoadManifestOperation("sdk", "AssetBundleManifest", typeof(AssetBundleManifest));
        // No "sdk" bundle is loaded yet, so Update returns true and MoveNext reports that the
        // operation is still pending.
        Assert.True(operation.Update());
        Assert.True(operation.MoveNext());
        var zip = new MemoryStream();
        // The bundle bytes are a zip holding one entry named after the requested asset. leaveOpen
        // is true so zip stays readable after disposing the archive writes it out.
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            archive.CreateEntry("AssetBundleManifest");
        AssetBundleManager.LoadedAssetBundles["sdk"] = new LoadedAssetBundle(AssetBundle.LoadFromMemory(zip.ToArray()));
        // Once the bundle is registered, Update turns false after the manifest is stored, and
        // MoveNext then reports that it is done.
        Sdk.Until(() => !operation.Update());
        Assert.False(operation.MoveNext());
        Assert.NotNull(AssetBundleManager.AssetBundleManifestObject);
    }
}
