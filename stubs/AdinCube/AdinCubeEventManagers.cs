// Stand-in for AdinCube's event managers: the events the SDK raises for interstitials and rewarded videos.
using System;

public static class AdinCubeInterstitialEventManager
{
    public static event Action OnAdCached;
    public static event Action OnAdShown;
    public static event Action OnAdHidden;
    public static event Action<string> OnError;

    internal static void AdCached() { if (OnAdCached != null) OnAdCached(); }
    internal static void AdShown() { if (OnAdShown != null) OnAdShown(); }
    internal static void AdHidden() { if (OnAdHidden != null) OnAdHidden(); }
    internal static void Error(string errorCode) { if (OnError != null) OnError(errorCode); }
}

public static class AdinCubeRewardedEventManager
{
    public static event Action OnAdFetched;
    public static event Action<string> OnFetchError;
    public static event Action OnAdShown;
    public static event Action OnAdCompleted;
    public static event Action OnAdClicked;
    public static event Action OnAdHidden;

    internal static void AdFetched() { if (OnAdFetched != null) OnAdFetched(); }
    internal static void AdShown() { if (OnAdShown != null) OnAdShown(); }
    internal static void AdCompleted() { if (OnAdCompleted != null) OnAdCompleted(); }
    internal static void AdHidden() { if (OnAdHidden != null) OnAdHidden(); }
}
