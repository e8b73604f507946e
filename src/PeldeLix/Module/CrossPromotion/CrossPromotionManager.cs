/*
 * Fetches a cross-promotion model of a given format from the server and keeps the latest one for
 * each format in a static dictionary. The public overload maps the enum to a format string and
 * always passes isVideo as false. The private overload builds the request body and posts it. It
 * then builds a CrossPromotionModel from the response's application object and stores it under the
 * format key before resolving the promise.
 */
using PeldeLix.API;
using PeldeLix.API.NET;
using PeldeLix.Libs.JSON;
using RSG;
using System;
using System.Collections.Generic;


namespace PeldeLix.Module.CrossPromotion
{
    public static class CrossPromotionManager
    {
        /// <summary>
        /// Created lazily on the first request, and holds the last model received for each format
        /// string, replaced on every successful response.
        /// </summary>
        private static Dictionary<string, CrossPromotionModel> promotions;

        public static IPromise<CrossPromotionModel> GetPromotion (CROSSPROMOTION_TYPE type, string targetDevice = null)
        {
            string promotionType = null;
            bool isVideo = false;

            // An enum value without a case leaves promotionType null, which the private overload
            // turns into a rejected promise.
            switch (type)
            {
                case CROSSPROMOTION_TYPE.BANNER:
                    promotionType = "banner";
                    break;

                case CROSSPROMOTION_TYPE.POPUP:
                    promotionType = "popup";
                    break;

                case CROSSPROMOTION_TYPE.HUB_FEATURE:
                    promotionType = "hub_feature";
                    break;
            }

            return GetPromotion(promotionType, isVideo, targetDevice);
        }

        private static IPromise<CrossPromotionModel> GetPromotion (string adsType, bool isVideo, string targetDevice) 
        {

            if (promotions == null)
                promotions = new Dictionary<string, CrossPromotionModel>();

            if (adsType == null)
                return Promise<CrossPromotionModel>.Rejected(new PeldeLixError(ERROR_STATUS.UNKNOWN_ERROR, "Ads Type is not registered in SDK."));

            JSONObject data = new JSONObject();
            data.Add("format", adsType);
            // The platform falls back to android when no target device is given.
            if (targetDevice != null)
                data.Add("platform", targetDevice);
            else
                data.Add("platform", "android");

            return Request.Post("/public/cross_promotion/get", data, true).Then<CrossPromotionModel>(response =>
            {
                CrossPromotionModel c = new CrossPromotionModel(isVideo, adsType);
                JSONObject crossPromo = response.Data["application"].AsObject;
                c.Init(crossPromo);
                if (promotions.ContainsKey(adsType))
                    promotions[adsType] = c;
                else
                    promotions.Add(adsType, c);
                return c;
            });


        }
    }
}
