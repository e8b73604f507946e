/*
 * A lazily created singleton that owns the account, friendship, notification and media services
 * and the settings asset. Init loads the settings, builds the services and hands the settings and
 * session to Request. It then either creates an anonymous account or reloads the stored user. Once
 * the settings are loaded, later calls resolve at once.
 */
using PeldeLix.API.Model;
using PeldeLix.API.NET;
using PeldeLix.Module.Cache;
using PeldeLix.Tools.NET;
using RSG;
using UnityEngine;

namespace PeldeLix.API
{
    public class SDK
    {
        #region INITIALIZATION
        private static SDK instance;
        private SDK()
        {
        }
        #endregion

        #region PROPERTIES
        public static SDK Instance { get { if (null == instance) instance = new SDK (); return instance; } }
        /// <summary>
        /// True as soon as Instance has been read once, even before Init has run.
        /// </summary>
        public static bool IsInitialized { get { return null != instance; } }
        public Account Account { get; private set; }
        public Friendship Friendship { get; private set; }
        public Notifications Notifications { get; private set; }
        public Media Media { get; private set; }
        public SDKSettings Settings { get; private set; }
        #endregion

        #region ACTIONS
        public IPromise<LoginResponse> Init()
        {
            DataCache.Initialize ();
            // If the resource load yields null, Settings stays null and the next call repeats the
            // whole setup.
            if (null != Settings)
            {
                return Promise<LoginResponse>.Resolved (LoginResponse.ValidResponse);
            }
            Settings = (Resources.Load ("PeldeLixSDKSettings") as SDKSettings);
            Account = new Account ();
            Friendship = new Friendship ();
            Notifications = new Notifications ();
            Media = new Media ();
            Request.Initialize (Settings, Account.Session);
            if (!Account.Session.IsOpen)
            {
                return Account.CreateAnonymous ();
            }
            return Account.ReloadMyself ().Then (res => LoginResponse.ValidResponse);
        }

        public static void Ping()
        {
            PeldeLix.Tools.NET.WebRequest.PostRequest (SDKSettings.PROD_SERVER_URL, new Libs.JSON.JSONObject ())
                .Then (res => Debug.Log ("Success : " + (string)res))
                .Catch (exception => Debug.Log ("Error : " + exception.ToString ()))
            ;
        }

        public void ClearCache()
        {
            DataCache.RemoveAll ();
            // Saving right after the wipe writes the session back, so clearing the cache keeps the
            // player signed in.
            Account.Session.Save ();
        }
        #endregion
    }
}
