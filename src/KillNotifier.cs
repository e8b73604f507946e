/*
 * Queues kill names and shows them one at a time. ShowKill appends a name and starts the animation
 * if idle, and AnimationDidEnd plays the next queued name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KillNotifier : MonoBehaviour {

    public static KillNotifier Instance;

    public List<string> names = new List<string>();

    public Animator animator;

    public Text nameText;

    int trigger = Animator.StringToHash("ShowKill");
    bool animating = false;

	// Use this for initialization
	public void Start () {
        // A later instance leaves the first one as Instance.
        if (Instance != null) {
            return;
        }

        Instance = this;
	}

    void OnEnable () {
        // Re-enabling clears the flag so that a new kill can start the animation.
        animating = false;
    }

    public void ShowKill (string name) {
        names.Add(name);
        if (!animating) {
            playAnim();
        }
    }

    void playAnim () {
        nameText.text = names[0];
        animating = true;
        animator.SetTrigger(trigger);
        names.RemoveAt(0);
    }

    public void AnimationDidEnd () {
        animating = false;
        if (names.Count > 0) {
            playAnim();
        }
    }
}
