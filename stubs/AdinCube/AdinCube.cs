// Stand-in for the AdinCube ads SDK in test mode: every request fills; the SDK's events come on the next frame.
using UnityEngine;

public static class AdinCube
{
    public static void SetAndroidAppKey(string appKey)
    {
        Debug.Log("AdinCube: app key " + appKey);
    }

    public static class Banner
    {
        public enum Size
        {
            BANNER
        }

        public enum Position
        {
            BOTTOM
        }

        public static void Load(Size size, Position position)
        {
            Debug.Log("AdinCube: banner loaded");
        }

        public static void Show(Size size, Position position)
        {
            Debug.Log("AdinCube: banner shown");
        }

        public static void Hide()
        {
            Debug.Log("AdinCube: banner hidden");
        }
    }

    // Init caches an ad (OnAdCached); Show raises OnAdShown then OnAdHidden, or OnError when none is cached.
    public static class Interstitial
    {
        static volatile bool ready;

        public static void Init()
        {
            if (ready) return;
            Host.Enqueue(() =>
            {
                ready = true;
                AdinCubeInterstitialEventManager.AdCached();
            });
        }

        public static bool IsReady()
        {
            return ready;
        }

        public static void Show()
        {
            if (!ready)
            {
                Debug.Log("AdinCube: no interstitial ready");
                Host.Enqueue(() => AdinCubeInterstitialEventManager.Error("NO_AD_READY"));
                return;
            }
            ready = false;
            Debug.Log("AdinCube: interstitial shown");
            Host.Enqueue(() =>
            {
                AdinCubeInterstitialEventManager.AdShown();
                AdinCubeInterstitialEventManager.AdHidden();
            });
        }
    }

    // Fetch loads a video (OnAdFetched); Show raises OnAdShown, OnAdCompleted then OnAdHidden.
    public static class Rewarded
    {
        static volatile bool ready;

        public static void Fetch()
        {
            if (ready) return;
            Host.Enqueue(() =>
            {
                ready = true;
                AdinCubeRewardedEventManager.AdFetched();
            });
        }

        public static bool IsReady()
        {
            return ready;
        }

        public static void Show()
        {
            if (!ready)
            {
                Debug.Log("AdinCube: no rewarded video ready");
                return;
            }
            ready = false;
            Debug.Log("AdinCube: rewarded video shown");
            Host.Enqueue(() =>
            {
                AdinCubeRewardedEventManager.AdShown();
                AdinCubeRewardedEventManager.AdCompleted();
                AdinCubeRewardedEventManager.AdHidden();
            });
        }
    }
}
