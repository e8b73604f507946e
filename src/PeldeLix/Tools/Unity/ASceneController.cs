namespace PeldeLix.Tools.Unity {
    using RSG;
    using UnityEngine;
    using UnityEngine.SceneManagement;

    public static class ASceneController {
        /// <summary>
        /// Loads the scene beside the open ones and moves its root objects by position, so a scene
        /// built around the origin lands there; resolves true once done.
        /// </summary>
        public static IPromise<bool> LoadSceneAsync (SceneField scene, Vector3 position) {
            var prm = new Promise<bool> ();
            SceneManager.LoadSceneAsync (scene.SceneName, LoadSceneMode.Additive).completed += (operation) => {
                foreach (GameObject root in SceneManager.GetSceneAt (SceneManager.sceneCount - 1).GetRootGameObjects ()) {
                    root.transform.position += position;
                }
                prm.Resolve (true);
            };
            return prm;
        }
    }
}
