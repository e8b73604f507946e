/*
 * Fetches sprites and asset bundles through the WebRequest helpers. Profile pictures given by
 * address take the same sprite path. Facebook profile pictures go through the Facebook SDK's graph
 * call, with its callback settling a promise.
 */
using Facebook.Unity;
using PeldeLix.API.NET;
using RSG;
using UnityEngine;

namespace PeldeLix.API
{
    /// <summary>
    /// Downloads of images and asset bundles: the backend's addresses through WebRequest,
    /// Facebook profile pictures through the Facebook SDK's graph call.
    /// </summary>
    public class Media
    {
        #region ACTIONS
        public IPromise<Sprite> DownloadSprite(string url)
        {
            return PeldeLix.Tools.NET.WebRequest.DownloadSprite (url);
        }

        public IPromise<AssetBundle> DownloadAssetBundle(string url)
        {
            return PeldeLix.Tools.NET.WebRequest.DownloadAssetBundle (url);
        }

        public IPromise<Sprite> DownloadProfilePicture(string url)
        {
            return DownloadSprite (url);
        }

        public IPromise<Sprite> DownloadProfilePictureFacebook(string facebookId)
        {
            Promise<Sprite> promise = new Promise<Sprite> ();
            // The promise is settled inside the callback, so it stays pending until the SDK
            // answers.
            FB.API ("/" + facebookId + "/picture?type=large", HttpMethod.GET, result =>
            {
                // A missing texture rejects as NETWORK_ERROR even when the error text is empty.
                if (!string.IsNullOrEmpty (result.Error) || null == result.Texture)
                {
                    promise.Reject (new PeldeLixError (ERROR_STATUS.NETWORK_ERROR, result.Error));
                    return;
                }
                Texture2D tex = result.Texture;
                // The sprite covers the whole texture, and its pivot is at the bottom-left corner.
                promise.Resolve (Sprite.Create (tex, new Rect (0, 0, tex.width, tex.height), Vector2.zero));
            });
            return promise;
        }
        #endregion
    }
}
