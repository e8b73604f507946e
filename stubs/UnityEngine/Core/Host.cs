// Stand-in for Unity's player loop and Time: the host (example or test) drives frames through Host.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        static float fixedStep = 0.02f;

        public static float fixedDeltaTime { get { return fixedStep; } set { fixedStep = Math.Max(value, 0.0001f); } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public static class Host
    {
        internal class Call { public MonoBehaviour target; public string method; public float time; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Call> invokes = new List<Call>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        static readonly List<Action> queue = new List<Action>();

        internal static IEnumerable<GameObject> Objects { get { return objects.FindAll(o => !o.destroyed && !o.building); } }

        // Runs the action on the main thread during the next Step (thread-safe).
        internal static void Enqueue(Action action) { lock (queue) queue.Add(action); }

        #region Player loop

        public static void Step(float deltaTime)
        {
            Time.frameCount++;
            float dt = deltaTime * Time.timeScale;
            Time.time += dt;
            RunQueue();
            StartNewcomers();
            float now = Time.time;
            // Every fixed step that fits in the elapsed time runs in this frame, with no limit,
            // whereas Unity caps how far fixed steps catch up by Time.maximumDeltaTime.
            while (Time.fixedTime + Time.fixedDeltaTime <= now + 1e-5f)
            {
                // Inside FixedUpdate, time and deltaTime are the fixed step's, as in Unity.
                Time.time = Time.fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                // The 2D physics step runs before FixedUpdate here, while Unity calls FixedUpdate
                // first and simulates physics after it.
                Physics2D.Step(Time.fixedDeltaTime);
                Each("FixedUpdate");
                // What a fixed step destroys is gone before the next one, as in Unity.
                DestroyDue();
            }
            Time.time = now;
            Time.deltaTime = dt;
            StartNewcomers();
            Each("Update");
            foreach (var call in invokes.FindAll(c => c.time <= Time.time))
            {
                invokes.Remove(call);
                if (call.target) Behaviour.Send(call.target, call.method);
            }
            foreach (var c in coroutines.ToArray())
                if (!c.done && !(c.wait is WaitForEndOfFrame) && c.Ready) c.Advance();
            Each("LateUpdate");
            // OnGUI is sent once per frame here, whereas Unity calls it once for each GUI event,
            // often several times a frame.
            Each("OnGUI");
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.wait is WaitForEndOfFrame) c.Advance();
            coroutines.RemoveAll(c => c.done);
            DestroyDue();
            Input.EndFrame();
        }

        static void DestroyDue()
        {
            foreach (var d in destroys.ToArray())
                if (d.time <= Time.time)
                {
                    destroys.Remove(d);
                    DestroyNow(d.obj);
                }
        }

        public static void Run(float seconds, float frame = 1f / 30f)
        {
            for (float t = 0f; t < seconds - 1e-5f; t += frame) Step(Math.Min(frame, seconds - t));
        }

        static void RunQueue()
        {
            while (true)
            {
                Action[] actions;
                lock (queue) { actions = queue.ToArray(); queue.Clear(); }
                if (actions.Length == 0) return;
                foreach (var a in actions)
                {
                    try { a(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        static void StartNewcomers()
        {
            for (bool again = true; again;)
            {
                again = false;
                foreach (var b in behaviours.ToArray())
                    if (!b.started && b.enabledApplied && !b.destroyed)
                    {
                        b.started = again = true;
                        var r = Behaviour.Send(b, "Start");
                        if (r is IEnumerator e && b is MonoBehaviour m) Start(m, e);
                    }
            }
        }

        static void Each(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (b.started && b.enabledApplied && !b.destroyed && Behaviour.Has(b, message)) Behaviour.Send(b, message);
        }

        // The app gains or loses focus (returning from an opened URL): OnApplicationFocus and OnApplicationPause.
        public static void Focus(bool hasFocus)
        {
            foreach (var b in behaviours.ToArray())
                if (b.enabledApplied && !b.destroyed)
                {
                    Behaviour.Send(b, "OnApplicationFocus", hasFocus);
                    Behaviour.Send(b, "OnApplicationPause", !hasFocus);
                }
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            return Start(owner, routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines)
                if (c.owner == (object)owner) c.Stop();
        }

        #endregion

        #region Destroy

        internal static void ScheduleDestroy(Object obj, float delay) { destroys.Add((obj, Time.time + delay)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (var g in all) g.applied = false;
                foreach (var g in all)
                    foreach (var c in g.components.ToArray()) if (c is Behaviour b) b.Sync();
                foreach (var g in all)
                    foreach (var c in g.components.ToArray()) Remove(c);
                go.transform.SetParentRaw(null);
                foreach (var g in all) { g.destroyed = true; objects.Remove(g); }
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is Behaviour b) { b.enabledSelf = false; b.Sync(); }
                Remove(c);
                c.gameObject.components.Remove(c);
            }
            else if (!(obj is Transform)) obj.destroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var t in go.transformRef.children) Collect(t.gameObject, all);
        }

        static void Remove(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.awoken) Behaviour.Send(b, "OnDestroy");
                behaviours.Remove(b);
                if (b is MonoBehaviour m)
                {
                    StopCoroutines(m);
                    invokes.RemoveAll(i => i.target == (object)m);
                }
            }
            c.destroyed = true;
        }

        #endregion

        public static void Reset()
        {
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transformRef.parentRef == null) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            invokes.Clear();
            coroutines.Clear();
            destroys.Clear();
            lock (queue) queue.Clear();
            Time.time = Time.deltaTime = Time.fixedTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Physics2D.Reset();
            SceneManagement.SceneManager.Reset();
            Input.Reset();
        }

        public static string PlayerPrefsFile { get { return PlayerPrefs.file; } set { PlayerPrefs.Load(value); } }

        public static Vector3 MousePosition { get { return Input.mousePosition; } set { Input.mousePosition = value; } }

        public static void PressMouse() { Input.mouseDown = true; }

        public static void PressKey(KeyCode key) { Input.keysDown.Add(key); }

        public static void RegisterScene(string name, Action build) { SceneManagement.SceneManager.scenes[name] = build; }
    }
}
