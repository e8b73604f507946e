/*
 * Reads a text file from Unity's StreamingAssets folder asynchronously. GetStreamingAssetFile
 * returns a promise at once and hands a coroutine to MainThreadExecutor; the coroutine builds the
 * full path, reads it through a web request or directly from disk, and then resolves the promise
 * with the text or rejects it with an exception.
 */
namespace PeldeLix.Tools.Unity {
    using System.Collections;
    using RSG;
    using UnityEngine;
    using System.IO;
    using System;

    public static class UnityTools {

        public static IPromise<string> GetStreamingAssetFile (string pathInStreamingAsset) {
            var prm = new Promise<string> ();
            MainThreadExecutor.executeCoroutine (CoroutineLoadFile (pathInStreamingAsset, prm));
            return prm;
        }
        static System.Collections.IEnumerator CoroutineLoadFile (string path, Promise<string> promise) {
            string fileP = UnityEngine.Application.streamingAssetsPath + "/" + path;

            string content = null;
            // A path containing a scheme separator cannot be read with System.IO, so it is fetched
            // with UnityWebRequest; plain file paths are checked and read directly.
            if (fileP.Contains ("://")) {
                UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Get (fileP);

                // Yielding the request suspends the coroutine until the download finishes.
                yield return www.SendWebRequest ();

                if (www.isNetworkError || www.isHttpError) {
                    www.Dispose ();
                    promise.Reject (new System.Exception ("Cannot find Translation.json in StreamingAssets folder."));
                    yield break;
                } else {
                    content = www.downloadHandler.text;
                    www.Dispose ();
                }
            } else {
                if (System.IO.File.Exists (fileP) == false) {
                    promise.Reject (new System.Exception ("Cannot find Translation.json in StreamingAssets folder."));
                    yield break;
                }
                content = System.IO.File.ReadAllText (fileP);
            }
            // Both branches leave the file text in content before the promise is resolved.
            promise.Resolve (content);
            yield break;
        }
    }
}
