/*
 * Keeps the parent button and this image in step with rewarded-video availability: it syncs the
 * state on enable, then turns the button on when a video is fetched and off when one starts
 * playing.
 */
using PeldeLix.Module.AdsCenter;
using PeldeLix.Module.Notification;
using UnityEngine;
using UnityEngine.UI;

public class RewardedChecker : MonoBehaviour
{
    private AdsManager manager;
    private Button b;
    private Image img;

    public void OnEnable()
    {
        manager = GameManager.Instance.adsManager;

        b = transform.parent.GetComponent<Button>();
        img = GetComponent<Image>();

        setButtonAccordingly(AdsCenter.Instance.IsRewardedReady);
        // A re-enable subscribes the same handlers again, which the pool keeps once; they end
        // with this object.
        NotificationCenter.Default.SubscribeUntilDestroy<bool>(AdsCenter.rewardedVideoFetchedNotification, gameObject, b =>
        {
            Debug.Log("Rewarded fetched");
            setButtonAccordingly(true);
        });
        NotificationCenter.Default.SubscribeUntilDestroy<bool>(AdsCenter.rewardedVideoStartedNotification, gameObject, b =>
        {
            Debug.Log("Rewarded played");
            setButtonAccordingly(false);
        });
    }

    /// <summary>
    /// Without a ready video, the image drops to half alpha and the button stops accepting clicks;
    /// otherwise both are restored.
    /// </summary>
    private void setButtonAccordingly(bool active)
    {
        var color = img.color;
        color.a = active ? 1 : .5f;
        img.color = color;
        b.interactable = active;
    }
}
