using UnityEngine;

public class PlatformHidder : MonoBehaviour {

	public bool showOnIOS;
	public bool showOnAndroid;
	public bool showOnWebGL;

	public void Awake () {
		// Each build reads its own platform's flag; any other build reads the Android one.
#if UNITY_IOS
		perform(showOnIOS);
#elif UNITY_WEBGL
		perform(showOnWebGL);
#else
		perform(showOnAndroid);
#endif
	}

	void perform (bool b) {
		if (!b) {
			Destroy(gameObject);
		}
	}

}
