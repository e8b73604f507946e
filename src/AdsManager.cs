/*
 * Unity component that passes its inspector pacing settings to AdsCenter.Init on Start, then
 * exposes end-of-game interstitials through an optional callback and rewarded ads as a promise.
 */
using System;
using PeldeLix.Module.AdsCenter;
using PeldeLix.Tools.Extensions;
using RSG;
using UnityEngine;

public class AdsManager: MonoBehaviour
{
    public bool adOnFirstGame;
    public int minDelayBetweenInterstials = 10;
    public int maxDelayBetweenInterstials = 30;
    public int nbGamesBetweenInterstitials = 3;
   
    private void Start()
    {
        AdsCenter.Init(minDelayBetweenInterstials, maxDelayBetweenInterstials, nbGamesBetweenInterstitials, adOnFirstGame, "AD_SERVICE_KEY_1_PLACEHOLDER", "AD_SERVICE_KEY_2_PLACEHOLDER");
    }

    public void showInterstitial(Action<bool> action = null)
    {
        // The promise's bool result reaches the callback through ThenInMainThread; a null action
        // is skipped.
        AdsCenter.Instance.DisplayEndGameInterstitial().ThenInMainThread(shown =>
        {
            action?.Invoke(shown);
        });
    }

    public IPromise<bool> StartRewarded()
    {
        // The promise is returned unchanged, so callers choose their own continuation thread.
        return  AdsCenter.Instance.DisplayRewarded();

    }
}
