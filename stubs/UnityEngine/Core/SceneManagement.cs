// Stand-in for Unity's SceneManagement: scenes are registered by the host (Host.RegisterScene) with the code that builds them.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string sceneName;
        internal int handle;

        public string name { get { return sceneName; } }

        public GameObject[] GetRootGameObjects()
        {
            var roots = new List<GameObject>();
            foreach (var go in Host.Objects)
                if (go.transformRef.parentRef == null && go.scene.sceneName == sceneName && go.scene.handle == handle) roots.Add(go);
            return roots.ToArray();
        }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static Scene current = new Scene { sceneName = "Main" };
        // The open scenes in load order, the main scene first; each additive load is a scene of its own.
        static readonly List<Scene> loaded = new List<Scene> { current };

        public static int sceneCount { get { return loaded.Count; } }

        public static Scene GetSceneAt(int index) { return loaded[index]; }

        // The scene new root objects belong to: the one being built, else the main scene.
        internal static Scene GetActiveScene() { return current; }

        public static Scene GetSceneByName(string name)
        {
            return loaded.Find(s => s.sceneName == name);
        }

        // The scene is built at the start of the next frame; then the operation completes.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!scenes.TryGetValue(sceneName, out var build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
                return null;
            }
            var op = new AsyncOperation();
            Host.Enqueue(() =>
            {
                var main = current;
                var scene = current = new Scene { sceneName = sceneName, handle = loaded.Count };
                try { build(); }
                finally { current = main; }
                loaded.Add(scene);
                op.Complete();
            });
            return op;
        }

        internal static void Reset() { loaded.RemoveRange(1, loaded.Count - 1); }
    }
}
