/*
 * Shows a promotion as a banner. Once its media sprite downloads, the image and button are
 * enabled, clicks open the promotion's link, and the element is resized to fit the screen.
 */
using PeldeLix.Libs.JSON;
using PeldeLix.Module.AnalyticsModule;
using PeldeLix.Tools.Extensions;
using RSG;
using UnityEngine;
using UnityEngine.UI;

namespace PeldeLix.Module.CrossPromotion
{
    public class CrossPromotionBanner : CrossPromotionBehaviour
    {
        protected override void DisplayAds(CrossPromotionModel promotion)
        {
            promotion.Media.GetSprite()
                .ThenInMainThread(sprite =>
                {
                    Image.enabled = true;
                    Button.enabled = true;
                    Image.sprite = sprite;
                    Button.onClick.AddListener(this.OnClickAds);
                    // Sizing can run here because the base class stores the promotion before
                    // calling DisplayAds, and ResizeElement reads the media size from it.
                    this.ResizeElement(this.GetComponent<RectTransform>());
                    this.IsLoading = false;
                })
                .CatchInMainThread(err => {
                    // On a failed download the banner stays hidden and disabled, and takes the
                    // failure path.
                    Debug.LogError(err);
                    FailedPromotion();
                    IsLoading = false;
                });
        }
    }
}
