/*
 * Hub page that lists the other promoted apps. It waits until the featured image stops loading,
 * then fetches the other apps and creates one icon per app in a grid. It grows the grid's height
 * to fit the rows, then shows the container and hides the loader.
 */
using PeldeLix.Hub.Apps;
using PeldeLix.Module.CrossPromotion;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PeldeLix.Tools.Extensions;
using PeldeLix.Module.Invoke;
using UnityEngine.Events;
using PeldeLix.API;
using PeldeLix.Module.Language;

namespace PeldeLix.Hub
{
	public class AppsPage : AbstractPage
	{
		[SerializeField]
		private AppLineBehaviour AppIconPrefab;

		[SerializeField]
		private RectTransform AppList;

		[SerializeField]
		private GameObject AppContainer;

		[SerializeField]
		private CrossPromotionBehaviour FeatureImage;

		public override string Name => "Apps";
		
		protected override void AfterInit()
		{
			var sequence = Sequence.Create();
			sequence.AddMethod(WaitForFeature()).AddMethod(() => {
				Canvas.ForceUpdateCanvases();
				GlobalAppManager.GetOtherApps().ThenInMainThread((list) => {
					foreach (var app in list)
					{
						var prefab = Instantiate(AppIconPrefab, Vector3.zero, Quaternion.identity, AppList);
						prefab.Init(app);
						prefab.transform.localPosition = Vector3.zero;
						prefab.transform.localRotation = Quaternion.identity;
					}
					var layout = AppList.GetComponent<GridLayoutGroup>();
					var size = AppList.sizeDelta;
					// The grid is taken to have three columns, so 7 apps give ceil(7/3) = 3 rows.
					// The height grows by rows × (cell + spacing), minus one spacing, plus the top
					// padding.
					int count = Mathf.CeilToInt(list.Count / 3f);
					size.y += (layout.cellSize.y + layout.spacing.y) * (count) - layout.spacing.y + layout.padding.top;
					AppList.sizeDelta = size;
					AppContainer.SetActive(true);
					Canvas.ForceUpdateCanvases();
					Loader.SetActive(false);
				}).Catch((err) => { Debug.LogError(err); });
			});
			sequence.Run();
		}

		private IEnumerator WaitForFeature()
		{
			var wait = new WaitForSeconds(0.1f);
			// Checks every 0.1 s until the featured image stops loading.
			while (FeatureImage.IsLoading)
			{
				yield return wait;
			}
		}
	}
}
