using System;
using UnityEngine;
using RSG;
using PeldeLix.API;
using PeldeLix.API.NET;
using PeldeLix.Libs.JSON;

namespace PeldeLix.Module.ShopOnline
{

	/// <summary>
	/// This is the general product object a user will get by fetching them from the shop API. It contains every useful data for both store(purchase) display and use.
	/// You can get icon or asset associated with the product and get associated categories which are themselves product objects.
	/// </summary>
	public class Product : JSONBasedClass
	{
		public Product() : base()
		{
		}

    public string CategoryId { get; private set; }
		public string ProductId { get; private set; }
		public int Level { get; private set; }
		public int Promotion { get; private set; }
		public string IconURL { get; private set; }
		public string NameLocale { get; private set; }
		public string Name { get; private set; }
		public JSONObject Assets { get; private set; }
		public int PriceCoins { get; private set; }
		public int PriceApp { get; private set; }
		public JSONObject Category { get; private set; }
		public int Quantity { get; private set; }
		public bool Activated { get; private set; }

	/// <summary>
	/// Every field is read by key, the same keys that ToJSON writes.
	/// </summary>
	public void Init(JSONObject json)
		{
			this.CategoryId = json["category_id"].AsString;
			this.ProductId = json["product_id"].AsString;
			this.Level = json["level"].AsInt;
			this.Promotion = json["promotion"].AsInt;
			this.IconURL = json["icon_url"].AsString;
			this.NameLocale = json["name_locale"].AsString;
			this.Name = json["name"].AsString;
			this.Assets = json["assets"].AsObject;
			this.PriceCoins = json["price_coins"].AsInt;
			this.PriceApp = json["price_app"].AsInt;
			this.Category = json["category"].AsObject;
			this.Quantity = json["quantity"].AsInt;
			this.Activated = json["activated"].AsBool;

			// Add product_id to assets
			this.Assets.Add("product_id", this.ProductId);
		}

    public JSONObject ToJSON()
    {
      return new JSONObject
            {
                { "category_id", CategoryId },
                { "product_id", ProductId },
                { "level", Level },
                { "promotion", Promotion },
                { "icon_url", IconURL },
                { "name_locale", NameLocale },
                { "name", Name },
                { "assets", Assets },
                { "price_coins", PriceCoins },
                { "price_app", PriceApp },
                { "category", Category },
                { "quantity", Quantity },
                { "activated", Activated }
            };
    }

		/// <summary>
		/// Gets the icon sprite.
		/// </summary>
		/// <returns>The icon sprite on success. Null on failure.</returns>
		public IPromise<Sprite> GetIcon()
		{
			// Only a null URL is rejected here; any other value goes to the download.
			if (IconURL == null)
				return Promise<Sprite>.Rejected(new PeldeLixError(ERROR_STATUS.NETWORK_ERROR, "No icon url was found."));

			return SDK.Instance.Media.DownloadSprite(IconURL);
		}

		/// <summary>
		/// Gets the asset for a given product. <see cref="PeldeLix.Module.ShopOnline.ShopAsset"/>.
		/// </summary>
		/// <returns>The asset for given product.</returns>
		public T GetAsset<T>() where T : ShopAsset
		{
			// Each call builds a new asset from the same Assets object and throws when the
			// platform entry is missing.
			T asset = Activator.CreateInstance<T>();
			asset.Init(this.Assets);

			return asset;
		}

		/// <summary>
		/// Gets the category object associated with the product.
		/// </summary>
		/// <returns>The category product.</returns>
		public T GetCategory<T>() where T : JSONBasedClass
		{
			var category = Activator.CreateInstance<T>();
			category.Init(this.Category);
			return category;
		}

		public string CategoryProductId
		{
			get
			{
				// Plain concatenation with no separator, for example "hats" + "12" gives "hats12".
				return CategoryId + ProductId;
			}
		}

		public string CategoryLevelProductId
		{
			get
			{
				// The level goes between the ids, for example "hats", 2 and "12" give "hats212".
				return CategoryId + Level + ProductId;
			}
		}
	}
}
