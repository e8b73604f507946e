/*
 * A settings asset holding the app slug, encryption key and optional local host. OnEnable sets up
 * Encryption and the static server URL, defaulting to the HTTPS host and switching to plain HTTP
 * on IpLocal when that is non-empty. Init changes only the fields; it does not recompute the URL
 * or encryption.
 */
using UnityEngine;

namespace PeldeLix.API
{
    public class SDKSettings : ScriptableObject
    {
        #region PROPERTIES
        public string Version { get { return Application.version; } }
        public static string PROD_SERVER_URL { get; private set; }
        #endregion

        public string AppSlug;
        public string IpLocal;
        public string EncryptionKey;

        #region ACTIONS
        public void Init(string appSlug, string encryptionKey, string ipLocal)
        {
            AppSlug = appSlug;
            EncryptionKey = encryptionKey;
            IpLocal = ipLocal;
        }

        public void OnEnable()
        {
            Encryption.Init (EncryptionKey);
            PROD_SERVER_URL = "https://";
            PROD_SERVER_URL += "api.game-backend.example";
            if (!string.IsNullOrEmpty (IpLocal)) PROD_SERVER_URL = "http://" + IpLocal;
        }
        #endregion
    }
}
