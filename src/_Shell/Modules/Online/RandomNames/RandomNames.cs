/*
 * Requests random usernames from the server and resolves with the raw usernames JSON array,
 * delivered through ThenInMainThread. Errors from the request are passed on to the returned
 * promise.
 */
using PeldeLix.API;
using PeldeLix.API.NET;
using PeldeLix.Libs.JSON;
using PeldeLix.Tools.Extensions;
using RSG;

namespace _Shell.Modules.Online.RandomNames {
    public static class RandomNames {
        public static IPromise<JSONArray> GetRandomUsernames(string exclude = null, string prefixExclude = null, int limit = 20) {
            Promise<JSONArray> prm = new Promise<JSONArray>();
            JSONObject data = new JSONObject();
            // Unlike IOName, no exclude field is sent when exclude is null.
            if (exclude != null)
                data.Add("exclude", exclude);
            if (prefixExclude != null)
                data.Add("excludePrefix", prefixExclude);
            data.Add("limit", limit);
            
            Request.Post("/public/user/get/usernames", data, true).ThenInMainThread(js => {
                // The as cast gives null if usernames is not an array, and that null is what gets
                // resolved.
                JSONArray usernames = js.Data["usernames"] as JSONArray;
                prm.Resolve(usernames);
            }).Catch(err => {
                prm.Reject(err);
            });
            return prm;
        }
    }
}
