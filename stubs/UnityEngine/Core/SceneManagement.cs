// Stand-in for Unity's SceneManagement: scenes are registered by the host (Host.RegisterScene) with the code that builds them.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string sceneName;

        public string name { get { return sceneName; } }

        public GameObject[] GetRootGameObjects()
        {
            var roots = new List<GameObject>();
            foreach (var go in Host.Objects)
                if (go.transformRef.parentRef == null && go.scene.sceneName == sceneName) roots.Add(go);
            return roots.ToArray();
        }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<string> loaded = new List<string>();
        static Scene current = new Scene { sceneName = "Main" };

        // The scene new root objects belong to: the one being built, else the main scene.
        internal static Scene GetActiveScene() { return current; }

        public static Scene GetSceneByName(string name)
        {
            return loaded.Contains(name) ? new Scene { sceneName = name } : default(Scene);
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
                current = new Scene { sceneName = sceneName };
                try { build(); }
                finally { current = main; }
                if (!loaded.Contains(sceneName)) loaded.Add(sceneName);
                op.Complete();
            });
            return op;
        }

        internal static void Reset() { loaded.Clear(); }
    }
}
