using RSG;

namespace PeldeLix.Module.AdsCenter
{
    /// <summary>
    /// An ad network behind AdsCenter; the display promises resolve with whether the ad was shown
    /// (for a rewarded video, watched to the end).
    /// </summary>
    public interface IAdsProvider
    {
        bool IsInterstitialReady { get; }
        bool IsRewardedReady { get; }

        void Init(string appleId, string androidId);
        IPromise<bool> DisplayInterstitial();
        IPromise<bool> DisplayRewarded();
        void DisplayBanner();
        void HideBanner();
    }
}
