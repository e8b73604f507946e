/*
 * Applies mobileSize through Tools.setScale once in Start, then removes itself.
 */
using UnityEngine;

public class MobileResizer : MonoBehaviour {

	public float mobileSize = 1.5f;

	void Start () {
		Tools.setScale(gameObject, mobileSize);
		Destroy(this);
	}

}
