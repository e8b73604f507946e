/*
 * Shows one promoted app as an icon button that opens the app's link.
 */
using UnityEngine;
using PeldeLix.Module.CrossPromotion;
using PeldeLix.Module.Invoke;
using UnityEngine.UI;
using PeldeLix.API;
using PeldeLix.Tools.Extensions;
using PeldeLix.API.NET;
using PeldeLix.Module.Rank;
using PeldeLix.Libs.JSON;


namespace PeldeLix.Hub.Apps
{
	public class AppLineBehaviour : MonoBehaviour
	{
		[SerializeField]
		private Image Icon;
		[SerializeField]
		private Button button;

		public void Init(CrossPromotionModel model)
		{
			// The click listener is attached only after the icon has loaded, so the button does
			// nothing before then.
			model.GetIcon().Then((sprite) => {
				Icon.sprite = sprite;
				button.onClick.AddListener(() => {Application.OpenURL(model.Links.GetURL());});
			});
		}

	}


}
