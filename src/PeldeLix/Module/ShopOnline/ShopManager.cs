using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;

using RSG;
using UnityEngine;
using UnityEngine.Networking;

using PeldeLix.API;
using PeldeLix.API.NET;
using PeldeLix.Module.Cache;
using PeldeLix.Tools.Unity;
using PeldeLix.Libs.JSON;

namespace PeldeLix.Module.ShopOnline
{
	/// <summary>
	/// Shop manager has the responsability to cache all PeldeLix products for the developers. Then developpers can use the manager to get
	/// all products on store, all products user owns and the categorized versions of those lists of products. This make developpement 
	/// very simple. With the shop assets, you can download the assetbundle of the product.
	/// </summary>
	public class ShopManager<T> where T : Product
	{
		/// <summary>
		/// One instance per product type T, since each closed generic type has its own static
		/// field.
		/// </summary>
		private static ShopManager<T> _instance;

		/// <summary>
		/// Set only once the product list has loaded; a failed fetch leaves it false.
		/// </summary>
		public bool isReady;

	  public Dictionary<string,List<T>> CategorizedProducts { get; private set; }
		public Dictionary<string, List<T>> ActivatedCategorizedProducts { get; private set; }

		private ShopManager()
		{
			this.CategorizedProducts = new Dictionary<string, List<T>>();
			this.ActivatedCategorizedProducts = new Dictionary<string, List<T>>();

			// Starting the version check in the constructor means the first access to Instance
			// also starts loading the products.
			MainThreadExecutor.executeCoroutine(TestActualVersion());
		}

		public static ShopManager<T> Instance
		{
			get
			{
				if (_instance == null)
					_instance = new ShopManager<T>();
				return _instance;
			}
		}

		/// <summary>
		/// Accessing Instance is enough to create the manager and start its loading coroutine.
		/// </summary>
		public static void Init()
		{
			var instance = ShopManager<T>.Instance;
		}

		private System.Collections.IEnumerator TestActualVersion()
		{
			// Waits until either Unity's cache or the data cache reports ready; the loop stops
			// when just one of them is ready.
			while (!Caching.ready && !DataCache.IsInitiliazed)
				yield return new WaitForSeconds(.01f);
			// The data cache is set up here when nothing has done it yet, so the stored version
			// is read.
			DataCache.Initialize();

			var actualVersion = Application.version;
			var oldVersion = DataCache.GetString("AssetVersion");

			// On a first run or a different app version, all cached asset bundles are deleted
			// before the new version is recorded.
			if (oldVersion == null || !actualVersion.Equals(oldVersion))
			{
				Caching.ClearCache();
				DataCache.CacheValue(actualVersion, "AssetVersion");
			}

			yield return null;

			// Loads with ownership, so the same cache key serves later GetAllProducts(true) calls.
			ShopAPI.GetAllProducts<T>(true).Then(dictionary =>
			{
				this.CategorizedProducts = dictionary;
				this.isReady = true;
			});
		}

		/// <summary>
		/// Before isReady the dictionary is empty, so this resolves with no bundles.
		/// </summary>
		public IPromise<IEnumerable<AssetBundle>> PreloadAllAssetBundles()
		{
			var promises = new List<IPromise<AssetBundle>>();

			foreach (var listProducts in CategorizedProducts.Values)
			{
				foreach (var product in listProducts)
				{
					promises.Add(product.GetAsset<ShopAsset>().AssetBundle);
				}
			}

			// All rejects if any single download fails.
			return Promise<AssetBundle>.All(promises.ToArray());
		}
	}
}
