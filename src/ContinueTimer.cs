/*
 * Counts down continueDelay seconds each time the object is enabled, draining the progress image,
 * and declines the continue half a second after the bar empties. With a delay of 5, that is about
 * 5.5 s.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContinueTimer : MonoBehaviour
{
    Image progressImage;

    float remainingTime;
    float totalTime;

    private void OnEnable()
    {
        progressImage = ContinueManager.Instance.progress;
        totalTime = ContinueManager.Instance.continueDelay;
        remainingTime = totalTime;
        progressImage.fillAmount = 1;
    }

    void Update()
    {
        remainingTime -= Time.deltaTime;

        if (remainingTime <= -0.5f)
        {
            ContinueManager.Instance.Decline();
        }

        progressImage.fillAmount = remainingTime / totalTime;
    }
}
