namespace PeldeLix.Tools.Unity {
    using UnityEngine;

    /// <summary>
    /// A scene chosen in the inspector, by name.
    /// </summary>
    [System.Serializable]
    public class SceneField {
        [SerializeField]
        private string sceneName;

        public string SceneName {
            get { return sceneName; }
        }
    }
}
