/*
 * Describes one promotion image: its URL and pixel size, read from the entry named by the ad type
 * inside a medias JSON object. The sprite is downloaded on first request and kept after the first
 * success.
 */
using PeldeLix.Libs.JSON;
using System;
using RSG;
using UnityEngine;

namespace PeldeLix.Module.CrossPromotion
{
    public class CrossPromotionMedias : JSONBasedClass
    {
        public string URL { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        private Sprite sprite;
        private string typeKey;

        public CrossPromotionMedias()
        {
        }

        public CrossPromotionMedias(JSONObject json, string adsType)
        {
            this.typeKey = adsType;
            this.Init(json);
        }

        /// <summary>
        /// typeKey must be set before this runs, and only the two-argument constructor sets it.
        /// With the parameterless constructor the lookup key is null.
        /// </summary>
        public void Init(JSONObject json)
        {
            JSONObject child = json[typeKey].AsObject;
            this.URL = child["url"].AsString;
            this.Width = child["width"].AsInt;
            this.Height = child["height"].AsInt;
        }

        public JSONObject ToJSON()
        {
            JSONObject json = new JSONObject();
            JSONObject child = new JSONObject
            {
                {"url", URL },
                {"width", Width },
                {"height", Height}
            };
            json.Add(typeKey, child);
            return json;
        }

        /// <summary>
        /// Returns the cached sprite at once if there is one. Otherwise it downloads the sprite and
        /// stores the result, so later calls skip the download.
        /// </summary>
        public IPromise<Sprite> GetSprite()
        {
            if(this.sprite != null)
            {
                return Promise<Sprite>.Resolved(this.sprite);
            }

            return PeldeLix.API.SDK.Instance.Media.DownloadSprite(URL).Then(sprite => this.sprite = sprite);
        }

        public string GetPageIndex(string pageIndexKey)
        {
            throw new NotSupportedException();
        }
    }
}
