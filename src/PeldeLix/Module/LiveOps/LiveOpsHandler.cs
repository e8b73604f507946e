using PeldeLix.API;
using PeldeLix.Libs.JSON;
using RSG;

namespace PeldeLix.Module.LiveOps
{
    /// <summary>
    /// Remote configurations set on the backend, one object by key.
    /// </summary>
    public static class LiveOpsHandler
    {
        #region ACTIONS
        /// <summary>
        /// Resolves with the configuration object of the key (for A/B tests, its "config_N"
        /// groups and an optional forced "group"); rejects when the backend has none.
        /// </summary>
        public static IPromise<JSONObject> GetConfiguration(string key)
        {
            JSONObject param = new JSONObject ();
            param.Add ("key", key);
            return Request.Post ("/liveops/get/configuration", param)
                .Then (response => response.Data ["configuration"].AsObject);
        }
        #endregion
    }
}
