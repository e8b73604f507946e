using PeldeLix.Tools.Extensions;
using RSG;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PeldeLix.Template
{
    public class SceneLoader : MonoBehaviour
    {
        private void Start()
        {
            // Additive loading keeps the current scene open next to PeldeLixHUB; its roots are read
            // only once loading completes.
            SceneManager.LoadSceneAsync("PeldeLixHUB", LoadSceneMode.Additive).completed += (res) =>
            {
                var scene = SceneManager.GetSceneByName("PeldeLixHUB");
                var parent = scene.GetRootGameObjects()[0].transform;
            };
        }

        static Action<AsyncOperation> io;
    }
}
