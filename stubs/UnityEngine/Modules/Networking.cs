// Stand-in for Unity's web requests (UnityWebRequest, WWW, WWWForm, Caching): real HTTP through HttpClient on a
// background task; the result is read on the main thread once the operation is done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes = new byte[0];

        public string text { get { return Encoding.UTF8.GetString(bytes); } }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly HttpMethod method;
        readonly WWWForm form;

        public string url { get; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }

        UnityWebRequest(string url, HttpMethod method, WWWForm form)
        {
            this.url = url;
            this.method = method;
            this.form = form;
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, HttpMethod.Get, null); }

        public static UnityWebRequest Post(string uri, WWWForm formData) { return new UnityWebRequest(uri, HttpMethod.Post, formData); }

        /// <summary>
        /// Calling this a second time sends the request again in this stub, where Unity throws
        /// because a request can be sent only once.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            Fetch(url, method, form).ContinueWith(t =>
            {
                var r = t.Result;
                downloadHandler.bytes = r.bytes;
                isNetworkError = r.code == 0;
                isHttpError = r.code >= 400;
                if (isNetworkError) error = "Cannot connect to destination host";
                else if (isHttpError) error = "HTTP/1.1 " + r.code + " " + r.reason;
                op.Complete();
            });
            return op;
        }

        // The status (0 when no answer came), its reason phrase and the body.
        internal static async Task<(int code, string reason, byte[] bytes)> Fetch(string url, HttpMethod method, WWWForm form)
        {
            try
            {
                using (var request = new HttpRequestMessage(method, url))
                {
                    if (form != null) request.Content = new FormUrlEncodedContent(form.fields);
                    using (var response = await client.SendAsync(request).ConfigureAwait(false))
                        return ((int)response.StatusCode, response.ReasonPhrase, await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
                }
            }
            catch (Exception)
            {
                return (0, null, new byte[0]);
            }
        }

        public void Dispose() { }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    public static class Caching
    {
        internal static readonly Dictionary<string, byte[]> bundles = new Dictionary<string, byte[]>();

        public static bool ready { get { return true; } }

        public static bool ClearCache()
        {
            lock (bundles) bundles.Clear();
            return true;
        }
    }

    // Downloads its url on a background task; a coroutine that yields it waits until the download has finished.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        volatile bool done;
        byte[] bytes = new byte[0];
        string failure;
        AssetBundle bundle;
        bool bundleRead;

        public string url { get; }
        public override bool keepWaiting { get { return !done; } }
        public string error { get { return failure; } }

        public WWW(string url) : this(url, null) { }

        WWW(string url, string cacheKey)
        {
            this.url = url;
            lock (Caching.bundles)
                if (cacheKey != null && Caching.bundles.TryGetValue(cacheKey, out var cached))
                {
                    bytes = cached;
                    done = true;
                    return;
                }
            UnityWebRequest.Fetch(url, HttpMethod.Get, null).ContinueWith(t =>
            {
                var r = t.Result;
                bytes = r.bytes;
                if (r.code == 0) failure = "Cannot connect to destination host";
                else if (r.code >= 400) failure = r.code + " " + r.reason;
                else if (cacheKey != null) lock (Caching.bundles) Caching.bundles[cacheKey] = bytes;
                done = true;
            });
        }

        /// <summary>
        /// The cache is a static in-memory dictionary keyed by url plus "#" plus version, kept only
        /// for the process and emptied by ClearCache; Unity keeps its cache on disk across runs.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, url + "#" + version); }

        // A texture of the downloaded image (a PNG sets its size; other data gives Unity's 8x8 placeholder).
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(8, 8);
                t.LoadImage(bytes);
                return t;
            }
        }

        // The downloaded zip read as an asset bundle, or null when it is not one.
        public AssetBundle assetBundle
        {
            get
            {
                if (!bundleRead)
                {
                    bundleRead = true;
                    bundle = AssetBundle.LoadFromMemory(bytes);
                }
                return bundle;
            }
        }

        /// <summary>
        /// An empty body here, where Unity frees the download's native memory.
        /// </summary>
        public void Dispose() { }
    }
}
