/*
 * Drives a timed loading screen whose steps run in order. Each step waits waitingTime, then moves
 * the bar linearly from startingPercentage to totalPercentage over duration. Percentages are
 * fractions shown multiplied by 100. Reaching 1 sets the game to Menu and stops both Update and
 * the dot animation. OnValidate keeps the step list sorted and chained so each step starts where
 * the previous one ended.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SplashScreenManager : MonoBehaviour {

    public GameManager gameManager;

    public Text percentageText;
    public Text loadingText;

    public bool shouldFakeLoad;

    [Serializable]
    public class LoadingStep {
        public float waitingTime; // Time to wait before starting loading
        public float duration; // Duration of the process
        public float totalPercentage; // Total percentage once this process finished

        [HideInInspector]
        public float startingPercentage;

        public LoadingStep (float waitingTime, float duration, float totalPercentage) {
            this.waitingTime = waitingTime;
            this.duration = duration;
            this.totalPercentage = totalPercentage;
        }

        public override string ToString () {
            return startingPercentage + "% -> " + totalPercentage + "%";
        }
    }
    public List<LoadingStep> steps;

    string loadingInitialText;

    float percentage;

    float elapsed;

	void Start () {
        shouldFakeLoad = true;
        percentageText.text = "0%";
        loadingInitialText = loadingText.text;
        StartCoroutine(addDots(.5f, 3));

        if (!shouldFakeLoad) {
            steps = new List<LoadingStep>() {
                new LoadingStep(0f, .1f, 1f) // Getting player ready
            };
        }
	}

    bool over = false;
	void Update () {
        if (over) {
            return;
        }

        // elapsed restarts at 0 for each step, so waitingTime and duration are measured from the
        // end of the previous step.
        var step = steps[currentStep];
        if (elapsed >= step.waitingTime) {
            var localElapsed = elapsed - step.waitingTime;
            var localPercentage = localElapsed / step.duration;

            // Example with the default steps: in the first step (wait 0.2, duration 0.5, 0 to
            // 0.5), elapsed 0.45 gives localPercentage 0.5 and a bar of 0.25, shown as 25%.
            var fakePercentage = step.startingPercentage + localPercentage * (step.totalPercentage - step.startingPercentage);
            // Clamps at totalPercentage when a long frame overshoots the end of the step.
            updatePercentage(Mathf.Min(step.totalPercentage, fakePercentage));

            // If local percentage is over
            if (localPercentage >= 1f) {
                currentStep++;
                elapsed = 0;
            }
        }

        elapsed += Time.deltaTime;
	}

    void EndLoadingScreen () {
        over = true;
        GameManager.Instance.gameStatus = GameStatus.Menu;
    }

    void updatePercentage (float val) {
        percentage = val;
        percentageText.text = ((int)(percentage * 100)) + "%";
        if (percentage >= 1f) {
            EndLoadingScreen();
        }
    }

    IEnumerator addDots (float delay, int maxCount) {
        while (!over) {
            yield return new WaitForSeconds(delay);
            // With maxCount 3, the text gains one dot per delay up to three dots, then resets to
            // the initial text.
            if (loadingText.text.Length >= loadingInitialText.Length + maxCount) {
                loadingText.text = loadingInitialText;
            } else {
                loadingText.text += ".";
            }
        }
    }

    int currentStep;
    void OnValidate() {
        if (steps.Count == 0) {
            steps = new List<LoadingStep>() {
                new LoadingStep(.2f, .5f, .5f), // Loading game data
                new LoadingStep(.25f, 1f, 1f) // Getting player ready
            };
        } else {
            steps.Sort((x, y) => x.totalPercentage.CompareTo(y.totalPercentage));
        }
        for (int i = 1; i < steps.Count; i++) {
            // Chains each step's start to the previous step's end; the first step keeps its own
            // startingPercentage.
            steps[i].startingPercentage = steps[i - 1].totalPercentage;
        }
        // Forcing the last step to end at 1 lets the bar reach the value at which updatePercentage
        // calls EndLoadingScreen.
        steps[steps.Count - 1].totalPercentage = 1f;
    }

}
