/*
 * Asks the server for random usernames and unwraps the response's usernames array into a list of
 * strings. The request body carries exclude, an optional excludePrefix and limit.
 */
using PeldeLix.API;
using PeldeLix.API.NET;
using PeldeLix.Libs.JSON;
using RSG;
using System.Collections.Generic;

namespace PeldeLix.Module.IOTools
{
    public static class IOName
    {
        public static IPromise<List<string>> GetRandomUsernames ( string exclude = null, string prefixExclude = null, int limit = 20 )
        {
            JSONObject data = new JSONObject();
            // A given exclude is sent as a single string. When it is null, a one-element array
            // holding Bot is sent instead, so the exclude field is always present.
            JSONNode excludeValue = exclude;
            if (exclude == null)
            {
                JSONArray defaultExclude = new JSONArray();
                defaultExclude.Add("Bot");
                excludeValue = defaultExclude;
            }
            data.Add("exclude", excludeValue);
            if (prefixExclude != null)
                data.Add("excludePrefix", prefixExclude);
            data.Add("limit", limit);

            return Request.Post("/public/user/get/usernames", data, false)
                .Then(js => {
                    JSONArray usernames = js.Data["usernames"].AsArray;
                    List<string> output = new List<string>();
                    for (int i = 0; i < usernames.Count; i++)
                    {
                        string u = usernames[i].AsString;
                        output.Add(u);
                    }

                    return output;
                });
        }
    }
}
