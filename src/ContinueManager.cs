/*
 * Offers one rewarded-ad continue per game. startNewGame arms shouldShowContinue, showContinue
 * opens the UI only when a rewarded ad is ready, and Accept plays the ad and restarts with the
 * saved stats marked as continued. A watched ad clears the flag, so the offer cannot show again in
 * the same game. A refusal, an unwatched ad or missing stats all go through Decline, which hides
 * the UI, returns home and logs EndGame.
 */
using PeldeLix.Module.AdsCenter;
using PeldeLix.Tools.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class ContinueManager : MonoBehaviour
{
    public static ContinueManager Instance;

    public GameObject continueUI;
    public Image progress;
    public float continueDelay;

    public bool shouldShowContinue { get; private set; }

    SessionStats stats;
    void Start()
    {
        Instance = this;
    }

    public void startNewGame()
    {
        shouldShowContinue = true;
    }

    public void showContinue(SessionStats stats)
    {
        if (!AdsCenter.Instance.IsRewardedReady) return;
        if (!shouldShowContinue) return;

        continueUI.SetActive(true);
        this.stats = stats;
    }

    public void Accept()
    {
        if(stats == null || !shouldShowContinue)
        {
            Decline();
            return;
        }

        
        GameManager.Instance.adsManager.StartRewarded()
            .ThenInMainThread((watched) =>
            {
                if (watched)
                {
                    GameManager.Instance.analyticsManager.printAds(PeldeLix.Module.AnalyticsModule.AnalyticsCenter.ADS_TYPE.Rewarded, "Continue");
                    shouldShowContinue = false;
                    stats.continued = true;
                    GameManager.Instance.StartGame(stats);
                }
                else
                {
                    Decline();
                }
            });
    }

    public void Decline()
    {
        continueUI.SetActive(false);
        GameManager.Instance.goBackHome(1, true);
        GameManager.Instance.analyticsManager.EndGame();
    }


}
