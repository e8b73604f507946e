/*
 * Fetches the hub's application list from the server in one POST and caches it in static fields.
 * The entry whose slug matches this app's configured slug is kept apart from the others. Each
 * getter returns its cached value when present and otherwise starts a fetch.
 */
using PeldeLix.API;
using PeldeLix.API.NET;
using PeldeLix.Module.CrossPromotion;
using PeldeLix.Module.Invoke;
using PeldeLix.Tools.Extensions;
using System.Collections.Generic;
using PeldeLix.Libs.JSON;
using RSG;

namespace PeldeLix.Hub.Apps
{
	public static class GlobalAppManager
	{
		static List<CrossPromotionModel> apps;
		static CrossPromotionModel thisApp;

		public static IPromise<CrossPromotionModel> GetThisApp(string prefix = "")
		{
			// thisApp stays null when no entry matches, so each such call fetches again.
			if (thisApp != null)
			{
				return Promise<CrossPromotionModel>.Resolved(thisApp);
			}
			return InitApps().Then((res) => { return thisApp; });
		}

		public static IPromise<List<CrossPromotionModel>> GetOtherApps(string prefix = "")
		{
			if (apps != null)
			{
				return Promise<List<CrossPromotionModel>>.Resolved(apps);
			}

			return InitApps().Then((res) => { return apps; });
		}

		static IPromise<bool> InitApps()
		{
			JSONObject param = new JSONObject();
			param.Add("prefix", "PeldeLix");
			return Request.Post("/application/get/hub", param).Then((response) => {
				// The list is rebuilt on each fetch, and entries that fail InitWithCheck are
				// skipped.
				apps = new List<CrossPromotionModel>();
				JSONArray json = response.Data["applications"].AsArray;
				for (int i = 0; i < json.Count; i++)
				{
					var app = new CrossPromotionModel();
					if (!app.InitWithCheck(json[i].AsObject))
						continue;
					if (app.Slug == SDK.Instance.Settings.AppSlug)
						thisApp = app;
					else
						apps.Add(app);
				}
				return true;
			});
		}
	}

}
