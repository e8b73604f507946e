/*
 * Wraps four kinds of network request in RSG promises that callers chain on: a JSON GET, a form
 * POST that returns JSON, a sprite download and an asset bundle download. GET uses a WebClient
 * completion event; the other three start a Unity coroutine through MainThreadExecutor, and that
 * coroutine settles the promise it is handed. Asset bundles that load successfully are kept in a
 * static dictionary keyed by URL, so a later request for the same URL resolves without downloading
 * again.
 */
namespace PeldeLix.Tools.NET
{
    using UnityEngine.Networking;
    using RSG;
    using PeldeLix.Libs.JSON;
    using System;
    using System.Collections.Generic;
    using PeldeLix.API.NET;
    using System.Net;
    using PeldeLix.Tools.Unity;
    using UnityEngine;
    using System.Collections;
    using System.Collections.Specialized;

    public static class WebRequest
    {
        public static IPromise<JSONNode> GetRequest(string url)
        {
            Promise<JSONNode> promise = new Promise<JSONNode>();

            WebClient client = new WebClient();
            
            // The client is disposed inside the handler, after the promise is settled, so it stays
            // alive until the download finishes on either the success or the error path.
            client.DownloadStringCompleted += delegate (object s, DownloadStringCompletedEventArgs ev) {
                if (ev.Error != null)
                {
                    promise.Reject(ev.Error);
                }
                else
                {
                    JSONNode json = JSON.Parse(ev.Result);
                    promise.Resolve(json);
                }

                client.Dispose();
            };
            // Returns at once; the caller gets a pending promise that the handler above settles
            // later.
            client.DownloadStringAsync(new Uri(url), null);

            return promise;
        }

        public static IPromise<JSONNode> PostRequest(string url, JSONObject parameter)
        {
            Promise<JSONNode> promise = new Promise<JSONNode>();

            MainThreadExecutor.executeCoroutine(PostRequestCoroutine(url, parameter, promise));

            return promise;
        }

        private static IEnumerator PostRequestCoroutine(string url, JSONObject parameters, Promise<JSONNode> promise)
        {
            WWWForm form = new WWWForm();

            foreach (string key in parameters.Keys)
            {
                // Each field is sent as the value's Stringified text, not its raw Value as
                // ConvertJSON uses.
                form.AddField(key, parameters[key].Stringified);
            }

            using (var www = UnityWebRequest.Post(url, form))
            {
                // The coroutine pauses here until the request completes; the using block then
                // disposes the request after the promise is settled.
                yield return www.SendWebRequest();

                // Both transport failures and HTTP error status codes reject with Unity's error
                // message.
                if (www.isNetworkError || www.isHttpError)
                {
                    promise.Reject(new Exception(www.error));
                }
                else
                {
                    string resp = www.downloadHandler.text;
                    JSONNode json = JSON.Parse(resp);
                    promise.Resolve(json);
                }
            }
        }

        public static IPromise<Sprite> DownloadSprite(string url)
        {
            Promise<Sprite> promise = new Promise<Sprite>();

            MainThreadExecutor.executeCoroutine(DownloadSpriteCoroutine(url, promise));

            return promise;
        }

        public static IPromise<AssetBundle> DownloadAssetBundle(string url)
        {
            Promise<AssetBundle> promise = new Promise<AssetBundle>();

            MainThreadExecutor.executeCoroutine(DownloadAssetBundleCoroutine(url, promise));

            return promise;
        }

        /// <summary>
        /// Static, so it is shared by every bundle request for the life of the app; entries are
        /// only added, never removed here.
        /// </summary>
        private static Dictionary<string, AssetBundle> dict = new Dictionary<string, AssetBundle>();
        private static IEnumerator DownloadAssetBundleCoroutine(string url, Promise<AssetBundle> promise)
        {
            // Polls every 0.01 seconds until Unity's cache is ready, because
            // LoadFromCacheOrDownload depends on it.
            while (!Caching.ready)
            {
                yield return new WaitForSeconds(0.01f);
            }

            if(dict.ContainsKey(url))
            {
                promise.Resolve(dict[url]);
            }
            else
            {
                using (WWW www = WWW.LoadFromCacheOrDownload(url, 0))
                {
                    yield return www;
                    // A request that reports no error but yields no bundle is rejected too, in
                    // which case the exception message may be empty.
                    if (!string.IsNullOrEmpty(www.error) || www.assetBundle == null)
                    {
                        promise.Reject(new Exception(www.error));
                    }
                    else
                    {
                        dict.Add(url, www.assetBundle);
                        promise.Resolve(www.assetBundle);
                    }
                }
            }
        }

        private static IEnumerator DownloadSpriteCoroutine(string url, Promise<Sprite> promise)
        {
            WWW www = new WWW(url);
            yield return www;

            // Failures here reject with a PeldeLixError of UNKNOWN_ERROR rather than the plain
            // Exception used by the other methods.
            if (www.error != null)
                promise.Reject(new PeldeLixError(ERROR_STATUS.UNKNOWN_ERROR, www.error));
            else
            {
                Texture2D tex = www.texture;
                // The sprite spans the whole texture, with its pivot at the bottom-left corner
                // because of Vector2.zero.
                promise.Resolve(Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero));
            }
            www.Dispose();
        }

        /// <summary>
        /// Copies each key with its raw Value into a NameValueCollection, for example {"a":"1"}
        /// becomes a=1.
        /// </summary>
        static NameValueCollection ConvertJSON(JSONObject parameter)
        {
            var data = new NameValueCollection();
            foreach (string key in parameter.Keys)
            {
                data.Add(key, parameter[key].Value);
            }
            return data;
        }
    }
}
