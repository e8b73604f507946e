/*
 * Sends POST requests to the backend and turns the replies into APIResponse promises. Initialize
 * must run first, as SDK.Init does, because URL building reads the stored settings. Every request
 * is stamped with the language, platform, app version and the stored session's device id, id and
 * token. Post can also start SDK initialization and wait for it before sending.
 */
using PeldeLix.API.NET;
using RSG;
using PeldeLix.Libs.JSON;
using PeldeLix.Module.Language;
using PeldeLix.Tools.NET;

namespace PeldeLix.API
{
    public static class Request
    {
        #region FIELDS
        /// <summary>
        /// Both are set only by Initialize and hold references, so later changes to the same
        /// Session object show up in the next request.
        /// </summary>
        private static SDKSettings settings = null;
        private static Session session = null;
        #endregion

        /// <summary>
        /// Builds a fresh success response on each read, so no instance is shared between callers.
        /// </summary>
        public static APIResponse SuccessResponse
        {
            get
            {
                JSONObject res = new JSONObject();
                res.Add ("status", (int)PELDELIX_STATUS.SUCCESS);
                res.Add ("data", new JSONObject ());
                res.Add ("errors", new JSONArray ());

                return new APIResponse (res);
            }
        }

        #region STATIC METHODS
        public static void Initialize (SDKSettings settings, Session session)
        {
            Request.settings = settings;
            Request.session = session;
        }
        /// <summary>
        /// Returns a promise that resolves only when the backend reports success; otherwise it
        /// rejects with the first error from the response (an unknown error when it lists none), or
        /// with the transport exception.
        /// </summary>
        public static IPromise<APIResponse> Post (string route, JSONObject parameters = null, bool needSDKInitialized = true)
        {
            Promise<APIResponse> res = new Promise<APIResponse> ();
            System.Action action = delegate
            {
                // This runs inside the deferred action, so the parameters are stamped only when
                // the request is actually sent.
                if (parameters == null)
                {
                    parameters = new JSONObject ();
                }
                // AddParameters adds to the caller's object itself rather than a copy, so a reused
                // parameters object keeps the stamped keys from the earlier call.
                parameters = AddParameters (parameters);
                string URL = getURL (route);
                PeldeLix.Tools.NET.WebRequest.PostRequest (URL, parameters)
                .Then (delegate(JSONNode obj)
                {
                    APIResponse response = new APIResponse (obj as JSONObject);

                    if (response.IsSuccess)
                        res.Resolve (response);
                    else
                        res.Reject (response.Errors.Count > 0 ? response.Errors [0] : new PeldeLixError (ERROR_STATUS.UNKNOWN_ERROR, response.ToString ()));
                })
                .Catch (delegate(System.Exception err)
                {
                    res.Reject (err);
                })
                ;
            };
            // When the SDK instance does not exist yet, Init runs first and the request is sent
            // only after Init resolves; if Init rejects, the returned promise rejects with it.
            if (!SDK.IsInitialized && needSDKInitialized)
            {
                PeldeLix.API.SDK.Instance.Init ().Then ((LoginResponse _) => action.Invoke ()).Catch (err => res.Reject (err));
            }
            else
            {
                action.Invoke ();
            }
            return res;
        }
        private static string getURL(string route)
        {
            // With AppSlug "game" and route "/login", the URL becomes the server URL plus
            // "/game/login"; a null slug gives "/api/login". settings is read without a null
            // check, so calling this before Initialize throws a NullReferenceException.
            string url = SDKSettings.PROD_SERVER_URL;
            string slug = settings.AppSlug;
            url += "/" + (null == slug ? "api" : slug) + route;
            return url;
        }

        private static JSONObject AddParameters(JSONObject parameters)
        {
            parameters.Add ("language", LanguageConverter.GetSystemLanguageFormatedForBack());
            // The device value is fixed. app_version is added only when the settings and their
            // version both exist.
            parameters.Add ("device", "android");
            if (null != settings && null != settings.Version) parameters.Add ("app_version", settings.Version);
            // Each session value is sent only when set, so after Close a request carries the
            // device id without id and token.
            if (session != null)
            {
                if (session.DeviceId != null)
                {
                    parameters.Add ("deviceId", session.DeviceId);
                }
                if (session.Id != null)
                {
                    parameters.Add ("id", session.Id);
                }
                if (session.Token != null)
                {
                    parameters.Add ("token", session.Token);
                }
            }
            return parameters;
        }
        #endregion
    }
}
