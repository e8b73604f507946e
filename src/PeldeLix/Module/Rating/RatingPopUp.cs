/*
 * Shows a native rate-us prompt once, after ShowRatePopUp has been turned away a set number of
 * times. The call counter and the displayed flag are saved in DataCache as JSON, so they carry
 * over between sessions. Init has to run first so the threshold and the saved state are loaded.
 */
using PeldeLix.Libs.JSON;
using PeldeLix.Module.Cache;
using RSG;
using System;
using UnityEngine;

namespace PeldeLix.Module.Rating
{
    public static class RatingPopUp
    {
        private static readonly string CACHE_KEY = "RATE_POPUP";

        private static int numberCalls;

        private static int numberToCall;
        private static bool alreadyDisplayed = false;

        public static void Init(int numberOfCalls)
        {
            numberToCall = numberOfCalls;
            DataCache.Initialize();
            InitWithCache();
        }

        public static IPromise<MESSAGE_STATE> ShowRatePopUp(string title, string message)
        {
            // Example with Init(3): the first three calls raise numberCalls to 3 and are rejected,
            // and the fourth shows the prompt. After that, every call is rejected without
            // counting.
            if(numberCalls < numberToCall || alreadyDisplayed)
            {
                if(!alreadyDisplayed)
                {
                    numberCalls++;
                    Save();
                }
                return Promise<MESSAGE_STATE>.Rejected(new Exception("Not Yet."));
            }
            // The flag is saved before the prompt is created, so the prompt is not offered again
            // even if it never completes.
            alreadyDisplayed = true;
            Save();
            NativeRateUS nativeRate = new NativeRateUS(title, message);
            nativeRate.SetAppLink("https://play.google.com/store/apps/details?id=" + Application.identifier);
            return nativeRate.InitRateUS();
        }

        private static void InitWithCache()
        {
            var v = DataCache.GetJSONObject(CACHE_KEY);
            if (v == null) v = new JSONObject();
            alreadyDisplayed = v["displayed"];
            numberCalls = v["numberCalls"];
        }

        private static void Save()
        {
            var v = new JSONObject();
            v.Add("displayed", alreadyDisplayed);
            v.Add("numberCalls", numberCalls);
            DataCache.CacheJSONObject(v, CACHE_KEY, -1, TIME_UNIT.Milliseconds, true);
        }
    }
}
