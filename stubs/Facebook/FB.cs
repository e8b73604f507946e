// Stand-in for the Facebook SDK for Unity (Facebook.Unity): init, app events and the graph call, printed, with no network.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        /// <summary>
        /// Only GET here; the Facebook SDK's HttpMethod also has POST and DELETE.
        /// </summary>
        GET
    }

    public interface IResult
    {
        string Error { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            // Unlike the Facebook SDK, which initializes asynchronously, this stub calls
            // onInitComplete before returning and never calls onHideUnity.
            IsInitialized = true;
            Debug.Log("FB.Init");
            if (onInitComplete != null) onInitComplete();
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("FB.LogAppEvent: " + logEvent
                + (parameters == null ? "" : " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}"));
        }

        // Every graph call answers at once with a blank 1x1 texture (what a profile picture query reads).
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Debug.Log("FB.API: " + method + " " + query);
            if (callback != null) callback(new GraphResult(new Texture2D(1, 1)));
        }

        class GraphResult : IGraphResult
        {
            public GraphResult(Texture2D texture)
            {
                Texture = texture;
            }

            public Texture2D Texture { get; private set; }
            public string Error { get { return null; } }
        }
    }
}
