/*
 * Start reads a cached flag (on by default) and initialises the rating module only when it is set;
 * ShowRatePopup opens the prompt once the score reaches scoreToReachForPopup. When the prompt
 * resolves, the flag goes off for this run, and unless the answer was remind or close, a cached 0
 * keeps it off in later runs too.
 */
using PeldeLix.Module.Cache;
using PeldeLix.Module.Rating;
using PeldeLix.Tools.Extensions;
using UnityEngine;

public class RateManager : MonoBehaviour
{
    public static RateManager Instance;

    public int scoreToReachForPopup;
    public string title;
    public string message;

    private bool shouldShow = true;
    private string shouldShowKey = "NDIO_ShouldShowRatePopup";

    private void Start()
    {
        Instance = this;
        
        shouldShow = DataCache.GetInt(shouldShowKey, 1, false) != 0;
        if(shouldShow) RatingPopUp.Init(0);
    }

    public void ShowRatePopup(int score)
    {
        if (!shouldShow || score < scoreToReachForPopup) return;

        RatingPopUp.ShowRatePopUp(title, message).ThenInMainThread(state =>
        {
            GameManager.Instance.analyticsManager.ShowRatePopup();
            shouldShow = false;

            // we want this in shouldShow = false so if we crash we cannot show the popup again
            if ((state != MESSAGE_STATE.REMIND && state != MESSAGE_STATE.CLOSED) || state == MESSAGE_STATE.UNKNOWN)
                DataCache.CacheValue(0, shouldShowKey, -1);
        });
    }
}
