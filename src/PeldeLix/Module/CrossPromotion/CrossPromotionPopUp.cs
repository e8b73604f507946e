/*
 * Shows a promotion as a pop-up. The panel and close button are hidden before loading, then shown
 * with the enabled image and button once the media sprite downloads. The image is sized to fit the
 * screen, and clicks open the promotion's link.
 */
using PeldeLix.Module.AnalyticsModule;
using PeldeLix.Tools.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace PeldeLix.Module.CrossPromotion
{
    public class CrossPromotionPopUp : CrossPromotionBehaviour
    {
        [SerializeField]
        private GameObject Panel;
        [SerializeField]
        private GameObject CrossButton;

        protected override void BeforeLoading()
        {
            Panel.SetActive(false);
            CrossButton.SetActive(false);
        }

        protected override void DisplayAds(CrossPromotionModel promotion)
        {
            promotion.Media.GetSprite()
                .ThenInMainThread(sprite =>
                {
                    Image.enabled = true;
                    Button.enabled = true;
                    Panel.SetActive(true);
                    CrossButton.SetActive(true);
                    Image.sprite = sprite;
                    Button.onClick.AddListener(this.OnClickAds);
                    this.ResizeElement(this.GetComponent<RectTransform>());
                    this.IsLoading = false;
                })
                .CatchInMainThread(err => {
                    // On failure the panel and close button stay hidden, because the base
                    // FailedPromotion does nothing.
                    Debug.LogError(err);
                    FailedPromotion();
                    IsLoading = false;
                });
        }
    }
}
