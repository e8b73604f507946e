using PeldeLix.API;
using PeldeLix.API.NET;
using PeldeLix.Libs.JSON;
using System;
using System.Collections.Generic;
using System.Linq;
using PeldeLix.Module.Cache;
using RSG;

namespace PeldeLix.Module.ShopOnline
{

	/// <summary>
	/// Shop API handle all available shop call to PeldeLix server. Those include fetching all the products
	/// available, buying a product, setting a product on active mode (like a dress for your avatar) and using it (like a powerup).
	/// When you fetch the products you can set a options parameter on true to get the ownership property, it tells you if the user already own the products.
	/// </summary>
	public static class ShopAPI
	{
		private static readonly string Key_AllProducts = "SHOP_ALLPRODUCT";
		private static readonly string Key_AllProductsOwnership = "SHOP_ALLPRODUCT_OWNERSHIP";

		/// <summary>
		/// Gets all products of online shop with or without adding the ownership of each product for the logged in user.
		/// Ownership is a flag indicating if the logged in user already own the product. The counter part is obvious, it indicates if the logged in user doesn't own the product.
		/// </summary>
		/// <returns>The products in a dictionary with key being the category of products and value being a list of Product objects .</returns>
		/// <param name="withOwnership">If set to <c>true</c> the result will be products with ownership for each product.</param>
		public static IPromise<Dictionary<string, List<T>>> GetAllProducts<T>(bool withOwnership) where T : Product
		{
			// Ownership and plain lists are cached under separate keys, so each variant has its
			// own three-hour cache and its own network call. Buying, activating or using a
			// product drops the ownership list's cache.
			string cacheKey = withOwnership ? Key_AllProductsOwnership : Key_AllProducts;
			var dictionary = DataCache.GetListedDictionary<T>(cacheKey);

			// A cache hit resolves at once and returns the cached dictionary without contacting
			// the server.
			if(dictionary != null)
				return Promise<Dictionary<string, List<T>>>.Resolved(dictionary);			

			// The ownership variant only appends a path segment; the response shape parsed below
			// is the same for both calls.
			var promise = Request.Post("/shop/product/get/all" + (withOwnership ? "/ownership" : string.Empty))
			           .Then(response => {
				// Products arrive as an object keyed by category, each holding an array of product
				// nodes.
				var products = response.Data["products"].AsObject;			
				var productsDictionnary = new Dictionary<string, List<T>>();

				foreach (string key in products.Keys)
				{
					var productList = new List<T>();
					foreach (var node in products[key].AsArray.Children)
					{
						// Product types need a public parameterless constructor, since they are
						// created by reflection and then filled by Init.
						T product = Activator.CreateInstance<T>();
						product.Init(node.AsObject);
						productList.Add(product);

					}
					// Add throws on a duplicate key; keys come from a single JSON object, so each
					// category appears once.
					productsDictionnary.Add(key, productList);
				}

				// Only a successful parse is cached; a failed request or parse rejects the promise
				// and leaves the cache unchanged.
				DataCache.CacheListedDictionary(productsDictionnary, cacheKey, 3, TIME_UNIT.Hours);
				return productsDictionnary;
			});				

			return promise;
		}

		/// <summary>
		/// Gets information about one product.
		/// </summary>
		/// <returns>The product information.</returns>
		/// <param name="productId">Product identifier.</param>
		public static IPromise<T> GetOneProduct<T>(string categoryId, string productId) where T : Product
		{
			var param = new JSONObject();
			param.Add("category_id", categoryId);
			param.Add("product_id", productId);

			var promise = Request.Post("/shop/product/get/one", param)
													 .Then(response =>
													 {
														 // This endpoint answers with a single object under
														 // "product", not an array.
														 var product = response.Data["product"].AsObject;
														 T productResult = Activator.CreateInstance<T>();
														 productResult.Init(product);
												
														 return productResult;
													 });
			return promise;
		}

		/// <summary>
		/// Get all products associated with a given category.
		/// </summary>
		/// <returns>A list of products.</returns>
		/// <param name="categoryId">Category identifier.</param>
		public static IPromise<List<T>> GetCategory<T>(string categoryId) where T : Product
		{
			var param = new JSONObject();
			param.Add("category_id", categoryId);

			var promise = Request.Post("/shop/product/get/category", param)
			           .Then<List<T>>(response => {
				// The category endpoints use the singular key "product" for an array, unlike the
				// "products" object of the all and mine calls.
				var products = response.Data["product"].AsArray;				
				var productsResult = new List<T>();

				foreach (var node in products.Children)
				{
					T product = Activator.CreateInstance<T>();
					product.Init(node.AsObject);
					productsResult.Add(product);

				}
				return productsResult;
			});

			return promise;
		}

		/// <summary>
		/// Get all products associated with a given category and a category level.
		/// </summary>
		/// <returns>A list of products.</returns>
		/// <param name="categoryId">Category identifier.</param>
		public static IPromise<List<T>> GetCategoryLevel<T>(string categoryId, int level) where T : Product
		{
			var param = new JSONObject();
			param.Add("category_id", categoryId);
			// The level is sent as a number; the server chooses the matching products within the
			// category.
			param.Add("level", level);

			var promise = Request.Post("/shop/product/get/category/level", param)
				.Then<List<T>>(response => {
					var products = response.Data["product"].AsArray;					
					var productsResult = new List<T>();

					foreach (var node in products.Children)
					{
						T product = Activator.CreateInstance<T>();
						product.Init(node.AsObject);
						productsResult.Add(product);
					}
					return productsResult;
				});

			return promise;
		}

		/// <summary>
		/// Gets all products of online shop for which the logged in user owns.
		/// </summary>
		/// <returns>The products in a dictionary with key being the category of the products.</returns>
		public static IPromise<Dictionary<string, List<T>>> GetMine<T>() where T : Product
		{
      // Never cached, so ownership stays current after buying; each call reaches the server.
      var promise = Request.Post("/shop/product/get/mine")
			           .Then(response => {
				var productsDictionnary = new Dictionary<string, List<T>>();
				// Same category-keyed shape as GetAllProducts.
				var products = response.Data["products"].AsObject;				

				foreach (string key in products.Keys)
				{
					var productList = new List<T>();
					foreach (var node in products[key].AsArray.Children)
					{
						T product = Activator.CreateInstance<T>();
						product.Init(node.AsObject);
						productList.Add(product);
					}
					productsDictionnary.Add(key, productList);
				}
				return productsDictionnary;
			});

			return promise;
		}

		/// <summary>
		/// Gets all products of online shop for which the logged in user owns, filtered by category.
		/// </summary>
		/// <returns>The products of the given category.</returns>
		/// <param name="categoryId">The product category.</param>
		public static IPromise<List<T>> GetMineCategory<T>(string categoryId) where T : Product
		{
			var param = new JSONObject();
			param.Add("category_id", categoryId);

			var promise = Request.Post("/shop/product/get/mine/category", param)
				.Then<List<T>>(response => {
					var products = response.Data["product"].AsArray;					
					var productsResult = new List<T>();

					foreach (var node in products.Children)
					{
						T product = Activator.CreateInstance<T>();
						product.Init(node.AsObject);
						productsResult.Add(product);
					}
					return productsResult;
				});	

			return promise;
		}

		/// <summary>
		/// Get all products the logged in user owns with the category and the category being active.
		/// </summary>
		/// <returns>The activated products of the given category.</returns>
		/// <param name="categoryId">The category of the products to get.</param>
		public static IPromise<List<T>> GetMineCategoryActivated<T>(string categoryId) where T : Product
		{
			var param = new JSONObject();
			param.Add("category_id", categoryId);

			var promise = Request.Post("/shop/product/get/mine/category/activated", param)
				.Then<List<T>>(response => {
					var products = response.Data["product"].AsArray;					
					var productsResult = new List<T>();

					foreach (var node in products.Children)
					{
						T product = Activator.CreateInstance<T>();
						product.Init(node.AsObject);
						productsResult.Add(product);
					}
					return productsResult;
				});
			return promise;
		}

		/// <summary>
		/// Buys a product, if succesfull the product will be added to user's hash representing product he owns
		/// </summary>
		/// <returns>The response object from buy call.</returns>
		/// <param name="product">The product to buy.</param>
		public static IPromise<APIResponse> BuyProduct(Product product, TRANSACTION_TYPE type, int quantity = 1)
		{			
			// Every currency other than COINS is sent as "premium".
			var param = new JSONObject
			{
				{ "category_id", product.CategoryId },
				{ "product_id", product.ProductId },
				{ "quantity", quantity },
				{ "currency", type == TRANSACTION_TYPE.COINS ? "coins" : "premium"}
			};

			return Request.Post("/shop/product/buy", param).Then(response => { DataCache.RemoveOne(Key_AllProductsOwnership); return response; });
		}

		/// <summary>
		/// Activates a user product only if the product has ACTIVABLE category type otherwise it will throw an error.
		/// Activate means the product will be active on user's avatar. (Hats, clothes ...)
		/// </summary>
		/// <returns>The response object from activate call.</returns>
		/// <param name="product">The product to activate.</param>
		public static IPromise<APIResponse> ActivateProduct(Product product)
		{
			// Only the category and product identifiers identify the item; the server checks
			// ownership and category type.
			var param = new JSONObject
			{
				{ "category_id", product.CategoryId },
				{ "product_id", product.ProductId }
			};
			return Request.Post("/shop/product/activate", param).Then(response => { DataCache.RemoveOne(Key_AllProductsOwnership); return response; });
		}

		/// <summary>
		/// Uses a consumable product.
		/// </summary>
		/// <returns>The response object from use call.</returns>
		/// <param name="product">The consumable product to use. (the product should have CONSUMABLE category type otherwise it will throw an error.</param>
		public static IPromise<APIResponse> UseProduct(Product product)
		{
			// Consuming is decided on the server; the local Product quantity is not updated here.
			var param = new JSONObject
			{
				{ "category_id", product.CategoryId },
				{ "product_id", product.ProductId }
			};
			return Request.Post("/shop/product/use", param).Then(response => { DataCache.RemoveOne(Key_AllProductsOwnership); return response; });
		}
	}

}
