/*
 * Decides when to show interstitial, rewarded and banner ads, and counts games between
 * interstitials, saving the count in DataCache so it survives restarts. AdsCenter is a singleton
 * made once by Init, and its timing compares Unity's Time.time with the last ad time. Display goes
 * through AdinCubeProvider, which wraps the AdinCube SDK and turns its events into promises. The
 * interstitial promise resolves on hide; the rewarded promise resolves on hide with whether the
 * video completed. Provider events are also posted to NotificationCenter under the names declared
 * at the top.
 */
using System;
using RSG;
using PeldeLix.Module.Cache;
using PeldeLix.Module.Notification;

namespace PeldeLix.Module.AdsCenter
{
    public class AdsCenter
    {
        /// <summary>
        /// Notification keys under which the provider posts ad events. The two error keys carry the
        /// SDK's error text; the others carry true.
        /// </summary>
        public static String rewardedVideoStartedNotification = "MJRewardedVideoStartedNotification";
        public static String rewardedVideoFetchedNotification = "MJRewardedVideoFetchedNotification";
        public static String rewardedVideoFetchErrorNotification = "MJRewardedVideoFetchErrorNotification";
        public static String rewardedVideoClickedNotification = "MJRewardedVideoClickedNotification";
        public static String interstitialShownNotification = "MJInterstitialShownNotification";
        public static String interstitialErrorNotification = "MJInterstitialErrorNotification";
        public static String interstitialCachedNotification = "MJInterstitialCachedNotification";

        #region Attributes

        /// <summary>
        /// Seconds since the last ad: below the minimum blocks interstitials, and above the maximum
        /// allows one regardless of the game count.
        /// </summary>
        private float minDelayBetweenInterstitial;
        private float maxDelayBetweenInterstitial;
        private int nbGamesBetweenInterstitial;
        private int nbGamesCount;
        private float lastTimeInterstitial ;
        private readonly IAdsProvider provider;
        private String nbGamesCountKey = "MJNbGamesSinceLastInterstitial";
        #endregion

        #region Constructors

        private AdsCenter(float minDelayBetweenInterstitial, float maxDelayBetweenInterstitial, int nbGamesBetweenInterstitial,
            bool enableFirstAds = false, string appleId = null, string androidId = null)
        {
            // The cache must be ready before the saved game count is read below.
            if (!PeldeLix.Module.Cache.DataCache.IsInitiliazed)
                PeldeLix.Module.Cache.DataCache.Initialize();
            
            this.minDelayBetweenInterstitial = minDelayBetweenInterstitial;
            this.maxDelayBetweenInterstitial = maxDelayBetweenInterstitial;
            // With enableFirstAds, the last ad time starts at minus the maximum delay, so once any
            // time has passed the elapsed time exceeds the maximum. Otherwise it starts at 0, so
            // with the default 30-second maximum the timer path opens only after 30 seconds of
            // play.
            this.lastTimeInterstitial = enableFirstAds ? -this.maxDelayBetweenInterstitial : 0;
            this.nbGamesBetweenInterstitial = nbGamesBetweenInterstitial;
            this.nbGamesCount = DataCache.GetInt(this.nbGamesCountKey, 0);
            provider = new AdinCubeProvider();
            provider.Init(appleId, androidId);
        }

        #endregion

        #region Static

        public static AdsCenter Instance { get; private set; }

        public static bool IsInitialized { get { return (null != Instance); } }

        public static void Init(float minDelayBetweenInterstitial = 0.0f, float maxDelayBetweenInterstitial = 30.0f,
            int nbGamesBetweenInterstitial = 3, bool enableFirstAds = false, string appleId = null, string androidId = null)
        {
            // Later calls are ignored, including their arguments; the setters below change the
            // limits afterwards.
            if (null != Instance)
                return;
            Instance = new AdsCenter(minDelayBetweenInterstitial, maxDelayBetweenInterstitial, nbGamesBetweenInterstitial, enableFirstAds, appleId, androidId);
        }

        #endregion

        #region Functions

        public void DisplayBanner()
        {
            provider.DisplayBanner();
        }

        /// <summary>
        /// Readiness and the minimum delay veto first; then either the maximum delay or the game
        /// count allows an ad. The +1 counts the game now ending: with a threshold of 3 and 2 games
        /// counted, 2 + 1 &gt;= 3 returns true. With the last ad at 100, now 110, minimum 0,
        /// maximum 30 and 1 game counted, neither holds and it returns false.
        /// </summary>
        public bool ShouldPlayInterstitial()
        {
            if (!provider.IsInterstitialReady) return false;
            if (UnityEngine.Time.time - this.lastTimeInterstitial < this.minDelayBetweenInterstitial)
                return false;
            if (UnityEngine.Time.time - this.lastTimeInterstitial > this.maxDelayBetweenInterstitial || (this.nbGamesCount + 1) >= this.nbGamesBetweenInterstitial)
                return true;
            return false;
        }

        public void markInterstitialShown()
        {
            this.setNbGamesCount(0);
            this.lastTimeInterstitial = UnityEngine.Time.time ;
        }

        public IPromise<bool> DisplayEndGameInterstitial()
        {
            bool displayAds = this.ShouldPlayInterstitial();
            // The game is counted after the decision, whether or not an ad plays, so the decision
            // sees the count from before this game.
            this.setNbGamesCount(this.nbGamesCount + 1);
            if (displayAds)
            {
                return new Promise<bool>((resolve, reject) => {
                    provider.DisplayInterstitial().Then(shown => { if (shown) { this.markInterstitialShown(); } resolve(shown); });
                });
            }
            else
            {
                return Promise<bool>.Resolved(false);
            }
        }

        public IPromise<bool> DisplayInterstitial()
        {
            // Unlike the end-game path, this ignores the game count and the maximum delay, and
            // needs strictly more than the minimum delay since the last ad.
            if (UnityEngine.Time.time - this.lastTimeInterstitial > this.minDelayBetweenInterstitial && provider.IsInterstitialReady)
            {
                return new Promise<bool>((resolve, reject) =>
                {
                    provider.DisplayInterstitial().Then(shown => { if (shown) {this.setNbGamesCount(0); this.lastTimeInterstitial = UnityEngine.Time.time; } resolve(shown); });
                });
            }
            return Promise<bool>.Resolved(false);
        }

        public IPromise<bool> DisplayRewarded()
        {
            // Reading IsRewardedReady also asks the provider to fetch a video when none is ready.
            if (!provider.IsRewardedReady) return Promise<bool>.Resolved(false);
            return new Promise<bool>((resolve, reject) =>
            {
                provider.DisplayRewarded().Then(shown =>
                {
                    // A watched rewarded video restarts the interstitial timer and game count,
                    // which pushes back the next interstitial.
                    if (shown)
                    {
                        this.lastTimeInterstitial = UnityEngine.Time.time;
                        this.setNbGamesCount(0);
                    }
                    resolve(shown);
                });
            });
        }

        public void HideBanner()
        {
            provider.HideBanner();
        }

        #endregion

        #region Read only properties

        public bool IsRewardedReady
        {
            get { return provider.IsRewardedReady; }
        }

        public Boolean IsInterstitialReady
        {
            get { return provider.IsInterstitialReady; }
        }

        #endregion

        #region Update functions

        public void setMinDelayBetweenInterstitial(float newDelay)
        {
            this.minDelayBetweenInterstitial = newDelay;
        }

        public void setMaxDelayBetweenInterstitial(float newDelay)
        {
            this.maxDelayBetweenInterstitial = newDelay;
        }

        public void setNbOfGamesBetweenInterstitial(int count)
        {
            this.nbGamesBetweenInterstitial = count;
        }

        /// <summary>
        /// Counts a game from a code path that doesn't call DisplayEndGameInterstitial, which
        /// already counts its own.
        /// </summary>
        public void AddGamePlayedToCount()
        {
            setNbGamesCount(this.nbGamesCount + 1);
        }
        private void setNbGamesCount(int nb)
        {
            this.nbGamesCount = nb;
            DataCache.CacheValue(this.nbGamesCount, this.nbGamesCountKey);
        }

        #endregion
    }

    class AdinCubeProvider: IAdsProvider
    {
        #region Utilities

        /// <summary>
        /// interPrm is the promise DisplayInterstitial returns. InterstitialDone resolves it when
        /// the ad hides and puts a new one in its place, so every caller before a hide shares one
        /// promise.
        /// </summary>
        private RSG.Promise<bool> interPrm;
        /// <summary>
        /// rewardedPrm is made fresh by DisplayRewarded before Show, so the hide event settles the
        /// promise of the latest display.
        /// </summary>
        private RSG.Promise<bool> rewardedPrm;
        private bool rewardedHidden;
        /// <summary>
        /// Set by the completion event and cleared when a rewarded video starts; its value when the
        /// promise is settled is what the rewarded promise yields.
        /// </summary>
        private bool rewardedDone;

        #endregion

        #region Constructors

        public AdinCubeProvider()
        { }

        #endregion

        #region Read only properties

        public bool IsInterstitialReady { get { return AdinCube.Interstitial.IsReady(); } }

        public bool IsRewardedReady
        {
            get
            {
                bool rewardedReady = AdinCube.Rewarded.IsReady();
                // A failed readiness check triggers a fetch, so polling this property also
                // requests the next video.
                if (!rewardedReady) AdinCube.Rewarded.Fetch();
                return rewardedReady;
            }
        }

        #endregion

        #region Functionality

        public void Init(string appleId, string androidId)
        {
            AdinCube.SetAndroidAppKey(androidId);
            AdinCube.Banner.Load(AdinCube.Banner.Size.BANNER, AdinCube.Banner.Position.BOTTOM);
            // Called here to initialize the interstitial and create the first interPrm; interPrm
            // is still null, so nothing is resolved.
            this.InterstitialDone();
            AdinCube.Rewarded.Fetch();
            this.RewardedDone();
            // Subscriptions happen once, because AdsCenter.Init creates only one AdsCenter and
            // therefore one provider.
            AdinCubeRewardedEventManager.OnAdShown += RewardedStarted;
            AdinCubeRewardedEventManager.OnAdCompleted += RewardedDone;
            AdinCubeRewardedEventManager.OnAdFetched += RewardedFetched;
            AdinCubeRewardedEventManager.OnFetchError += RewardedFetchError;
            AdinCubeRewardedEventManager.OnAdClicked += RewardedClicked;
            AdinCubeRewardedEventManager.OnAdHidden += RewardedHidden;
            AdinCubeInterstitialEventManager.OnAdHidden += InterstitialDone;
            AdinCubeInterstitialEventManager.OnAdShown += InterstitialShown;
            AdinCubeInterstitialEventManager.OnError += InterstitialError;
            AdinCubeInterstitialEventManager.OnAdCached += InterstitialCached;
        }

        public IPromise<bool> DisplayInterstitial()
        {
            AdinCube.Interstitial.Show();
            // interPrm is only ever resolved with true, on the interstitial's hide event.
            return interPrm;
        }

        public IPromise<bool> DisplayRewarded()
        {
            this.rewardedPrm = new Promise<bool>();
            AdinCube.Rewarded.Show();
            return this.rewardedPrm;
        }

        public void DisplayBanner()
        {
            AdinCube.Banner.Show(AdinCube.Banner.Size.BANNER, AdinCube.Banner.Position.BOTTOM);
        }

        public void HideBanner()
        {
            AdinCube.Banner.Hide();
        }

        #endregion

        #region Delegates

        /// <summary>
        /// Reinitializes the interstitial for the next show, then resolves the outgoing promise
        /// before replacing it, so a waiting caller gets true.
        /// </summary>
        private void InterstitialDone()
        {
            AdinCube.Interstitial.Init();
            if (null != interPrm) interPrm.Resolve(true);
            interPrm = new Promise<bool>();
        }

        private void InterstitialShown()
        {
            NotificationCenter.Default.SetValueAndForceNotify(AdsCenter.interstitialShownNotification, true);
        }

        private void InterstitialError(string errorCode)
        {
            NotificationCenter.Default.SetValueAndForceNotify(AdsCenter.interstitialErrorNotification, errorCode);
        }

        private void InterstitialCached()
        {
            NotificationCenter.Default.SetValueAndForceNotify(AdsCenter.interstitialCachedNotification, true);
        }

        private void RewardedFetched()
        {
            NotificationCenter.Default.SetValueAndForceNotify(AdsCenter.rewardedVideoFetchedNotification, true);
        }

        private void RewardedClicked()
        {
            NotificationCenter.Default.SetValueAndForceNotify(AdsCenter.rewardedVideoClickedNotification, true);
        }

        private void RewardedFetchError(string error)
        {
            NotificationCenter.Default.SetValueAndForceNotify(AdsCenter.rewardedVideoFetchErrorNotification, error);
        }

        private void RewardedStarted()
        {
            // reset
            this.rewardedHidden = false;
            this.rewardedDone = false;
            NotificationCenter.Default.SetValueAndForceNotify(AdsCenter.rewardedVideoStartedNotification, true);
        }

        private void RewardedHidden()
        {
            this.rewardedHidden = true;
            // The promise is settled inside the scheduled action, so rewardedDone is read only
            // when it runs and a completion event arriving in between still counts. Only a pending
            // promise is resolved, and a fresh one replaces it in every case.
            PeldeLix.Module.Invoke.Sequence.Run(() =>
            {
                AdinCube.Rewarded.Fetch();
                if (null != this.rewardedPrm && this.rewardedPrm.CurState == PromiseState.Pending)
                {
                    this.rewardedPrm.Resolve(this.rewardedDone);
                }
                this.rewardedPrm = new Promise<bool>();
            }, 0.1f);
        }

        private void RewardedDone()
        {
            this.rewardedDone = true;
         }

        /// <summary>
        /// Rejects the current rewarded promise with a generic exception, requests a new video and
        /// replaces the promise.
        /// </summary>
        private void RewardedFailed()
        {
            AdinCube.Rewarded.Fetch();
            if (null != this.rewardedPrm)
                this.rewardedPrm.Reject(new Exception("Error"));
            this.rewardedPrm = new Promise<bool>();
        }

        #endregion
    }
}
