/*
 * Base for on-screen promotion elements. On the first enable it hides the image and button, runs
 * the subclass's BeforeLoading hook, then requests a promotion of the configured type from the
 * manager. On success the promotion is stored and passed to the subclass's DisplayAds. On failure
 * FailedPromotion runs. OnClickAds and ResizeElement later read the stored promotion.
 */
using PeldeLix.Module.AnalyticsModule;
using PeldeLix.Tools.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace PeldeLix.Module.CrossPromotion
{
    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(Button))]
    public abstract class CrossPromotionBehaviour : MonoBehaviour
    {
        [SerializeField]
        protected CROSSPROMOTION_TYPE AdsType;

        [SerializeField]
        protected Image Image;

        [SerializeField]
        protected Button Button;

        /// <summary>
        /// Fractions of the screen width and height the element may fill when ResizeElement sizes
        /// it.
        /// </summary>
        [SerializeField]
        protected float widthScale = 0.8f;

        [SerializeField]
        protected float heightScale = 0.8f;

        private CrossPromotionModel _promotion;
        public bool IsLoading { get; protected set; }

        private bool alreadyEnabled;

        protected abstract void DisplayAds(CrossPromotionModel promotion);

        private void OnEnable()
        {
            // alreadyEnabled is never reset, so the promotion is fetched only on the first enable
            // of this instance.
            if (this.alreadyEnabled)
            {
                return;
            }
            alreadyEnabled = true;

            Image.enabled = false;
            Button.enabled = false;

            BeforeLoading();

            IsLoading = true;
            CrossPromotionManager.GetPromotion(AdsType, null)
                .Then(promo =>
                {
                    this._promotion = promo;
                    DisplayAds(promo);
                    return promo;
                })
                .CatchInMainThread(err =>
                {
                    Debug.LogError(err);
                    // Only the failure path clears IsLoading here; on success the subclass clears
                    // it.
                    FailedPromotion();
                    IsLoading = false;
                });
        }

        protected virtual void BeforeLoading()
        {

        }

        protected virtual void FailedPromotion()
        {

        }

        protected virtual void OnClickAds()
        {
            string url = this._promotion.Links.GetURL();
            // No link matches GetURL's key list, so the click does nothing and sends no analytics
            // event.
            if (url == null)
            {
                return;
            }

            AnalyticsCenter.SendEvent("CLICK_ON_POPUP_CROSSPROMO", null);

            Application.OpenURL(url);
        }

        /// <summary>
        /// Scales the media's native size by the smaller of the two fit ratios, which keeps its
        /// aspect. Example: on a 1080x1920 screen with both scales at 0.8 and media of 600x400, the
        /// width ratio is 864/600 = 1.44 and the height ratio is 1536/400 = 3.84, so the size
        /// becomes 864x576.
        /// </summary>
        protected void ResizeElement(RectTransform transform)
        {
            float scaleWidth = Screen.width * this.widthScale / this._promotion.Media.Width;
            float scaleHeight = Screen.height * this.heightScale / this._promotion.Media.Height;
            Vector2 sizeImage = new Vector2(this._promotion.Media.Width, this._promotion.Media.Height);
            transform.sizeDelta = sizeImage * (scaleWidth < scaleHeight ? scaleWidth : scaleHeight);
        }
    }
}
