using UnityEngine;

public class PlatformHidder : MonoBehaviour {

	public bool showOnIOS;
	public bool showOnAndroid;
	public bool showOnWebGL;

	public void Awake () {
		// Only the Android flag is checked; the other platform flags have no effect here.
		perform(showOnAndroid);
	}

	void perform (bool b) {
		if (!b) {
			Destroy(gameObject);
		}
	}

}
