/*
 * Shows a promotion in a feature area. The area is hidden before loading and on any failure, and
 * shown with the sprite once the media downloads.
 */
using PeldeLix.Tools.Extensions;
using UnityEngine;

namespace PeldeLix.Module.CrossPromotion
{
    public class HUBFeatureImage : CrossPromotionBehaviour
    {
        [SerializeField]
        private GameObject FeatureField;

        /// <summary>
        /// Called both when the promotion request fails and when the sprite download fails.
        /// </summary>
        protected override void FailedPromotion()
        {
            this.FeatureField.SetActive(false);
        }

        protected override void BeforeLoading()
        {
            base.BeforeLoading();
            this.FeatureField.SetActive(false);
        }

        protected override void DisplayAds(CrossPromotionModel promotion)
        {
            // A failed sprite download leaves the area hidden and ends the loading.
            promotion.Media.GetSprite()
                .ThenInMainThread(sprite =>
                {
                    this.FeatureField.SetActive(true);
                    this.Image.sprite = sprite;
                    // The image keeps its own aspect here instead of going through ResizeElement,
                    // so the element keeps its laid-out size.
                    this.Image.preserveAspect = true;
                    Image.enabled = true;
                    Button.enabled = true;
                    this.IsLoading = false;
                    this.Button.onClick.AddListener(this.OnClickAds);
                })
                .CatchInMainThread(err => {
                    Debug.LogError(err);
                    this.FailedPromotion();
                    this.IsLoading = false;
                });
        }
    }
}
