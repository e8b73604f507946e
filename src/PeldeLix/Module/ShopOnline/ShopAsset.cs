using PeldeLix.API;
using PeldeLix.Libs.JSON;
using RSG;
using UnityEngine;
using PeldeLix.API.NET;
using UnityEngine.Networking;
using System;

namespace PeldeLix.Module.ShopOnline
{
	/// <summary>
	/// Shop asset gives you url to get the associate assetbundle to use in unity for this shop product. It means you can download unity assetbundle containing 3D models or animations (anim).
	/// </summary>
  public class ShopAsset : JSONBasedClass
  {
    public ShopAsset()
		{
    }

		public string url { get; private set; }
		public string id { get; private set; }

    public void Init(JSONObject json)
		{
			if (json == null)
				return;
			
			// Get the ID of the bundle for android or iOS
			this.id = json["product_id"].AsString;
			JSONObject jsonAsset = null;
#if UNITY_ANDROID
			jsonAsset = json[id + "_android"].AsObject;
#elif UNITY_IOS
      jsonAsset = json[id + "_ios"].AsObject;
#elif UNITY_STANDALONE
            jsonAsset = json[id + "_android"].AsObject;
#elif UNITY_EDITOR
            jsonAsset = json[id + "_android"].AsObject;
#endif
			if (jsonAsset == null)
				throw new System.Exception("Please check if you have a ios or android field in your asset JSON.");
			

			this.url = jsonAsset["assetbundle"].AsString;
		}

    public JSONObject ToJSON()
    {
      return new JSONObject
            {
                {
#if UNITY_IOS
                  id + "_ios",
#else
                  id + "_android",
#endif
                  new JSONObject
                  {
                    { "assetbundle", url }
                  }
                },
                { "product_id", id }
            };
    }

		/// <summary>
		/// Downloads the asset bundle.
		/// </summary>
		/// <returns>The asset bundle.</returns>
		public IPromise<AssetBundle> AssetBundle
		{
			get
			{
				return PeldeLix.API.SDK.Instance.Media.DownloadAssetBundle(url);
			}
		}
  }
}
