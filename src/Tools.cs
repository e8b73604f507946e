using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public static class Tools {

	public static GameObject getChildWithName(this GameObject go, string name) {
        for (int i = 0; i < go.transform.childCount; i++)
            if (go.transform.GetChild(i).gameObject.name == name)
                return go.transform.GetChild(i).gameObject;
        return null;
    }

    public static GameObject getChildWithTag(this GameObject go, string tag) {
        for (int i = 0; i < go.transform.childCount; i++)
            if (go.transform.GetChild(i).gameObject.tag == tag)
                return go.transform.GetChild(i).gameObject;
        return null;
    }

    public static List<GameObject> getChildrenOnLayer(this GameObject go, string layerName) {
        int layer = LayerMask.NameToLayer(layerName);
        List<GameObject> goList = new List<GameObject> ();
        for (int i = 0; i < go.transform.childCount; i++)
            if (go.transform.GetChild(i).gameObject.layer == layer)
                goList.Add(go.transform.GetChild(i).gameObject);
        return goList;
    }

    public static void MoveToY(this GameObject go, float y)
    {
        Vector3 v = go.transform.position;
        v.y = y;
        go.transform.position = v;
    }

    public static void setTimeScaleExact(float speed) {
    	Time.timeScale = speed;
    	// Scales the physics step with time, so slow motion keeps the same steps per game second,
    	// based on 0.02 s at normal speed.
    	Time.fixedDeltaTime = 0.02F * Time.timeScale;
    }

    public static void setLocalY(this GameObject go, float y)
    {
        Vector3 v = go.transform.localPosition;
        v.y = y;
        go.transform.localPosition = v;
    }

    public static void setY(this GameObject go, float y)
    {
        Vector3 v = go.transform.position;
        v.y = y;
        go.transform.position = v;
    }

    public static void setLocalX(this GameObject go, float x)
    {
        Vector3 v = go.transform.localPosition;
        v.x = x;
        go.transform.localPosition = v;
    }

    public static void setX(this GameObject go, float x)
    {
        Vector3 v = go.transform.position;
        v.x = x;
        go.transform.position = v;
    }

    public static bool IsTouchOverUIObject(this EventSystem es)
    {
         PointerEventData eventData = new PointerEventData(EventSystem.current);
         eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
         List<RaycastResult> results = new List<RaycastResult>();
         EventSystem.current.RaycastAll(eventData, results);
         foreach (RaycastResult result in results)
             if (result.gameObject.active && result.gameObject.GetComponent<Button>() != null)
                 return true;
         return false;
    }

    public static void destroyAllChildren(this GameObject go)
    {
        if (go == null || go.transform == null) return;
        // The child check never matches, because a transform's children never include the object
        // itself.
        foreach (Transform child in go.transform)
            if (child.gameObject != go)
                Object.Destroy(child.gameObject);
    }

    public static void setScale(this GameObject go, float x, float y, float z = 1)
    {
        go.transform.localScale = new Vector3(x, y, z);
    }

    public static void setScale(this GameObject go, float size)
    {
        setScale(go, size, size, size);
    }

    public static Vector3 angleToVector3(float angle)
    {
        // Adds 90 so that 0 degrees points up (+y); with vector3ToAngle, 90 gives (-1, 0).
        float radAngle = (angle + 90) * Mathf.Deg2Rad;
        Vector2 v = new Vector2(Mathf.Cos(radAngle), Mathf.Sin(radAngle));
        return v.normalized;
    }

    public static float vector3ToAngle(Vector3 vect)
    {
        // Inverse of angleToVector3: up is 0 and angles grow counter-clockwise, within -180..180.
        return Mathf.Atan2(-vect.x, vect.y) * Mathf.Rad2Deg;
    }

    /// Returns the shortest distance between the two in degrees.
	/// It would return 60 if a was 10 and b was 70
	public static float getDistanceInDegrees (float a, float b) {
		a = clampAngle (a);
		b = clampAngle (b);

		// so this always goes in the positive direction
		float cwDist = clampAngle(b-a);

		// this will always give us a positive angle too
		float ccwDist = clampAngle (360 - cwDist);

		// Example: clamped 10 and 70 give 60 one way and 300 the other, so 60 is returned.
		return Mathf.Min (Mathf.Abs (cwDist), Mathf.Abs (ccwDist));
	}

	/// Returns whether we should increment or decrement when getting from start to target
	/// Optimizes for the degree angle required.
	public static bool shouldIncrement (float start, float target) {
		// Swaps the order so the code below only handles start <= target, and flips the result.
		if (start > target) {
			// this is just the inverse of the target being less than start.
			// this way we keep the positive/negative rules without duplicating
			// code and making bugs possible by changing just one.
			return !(shouldIncrement (target, start));
		}
		// by this point we can assume start is less than target

		// the distance of going from start upwards to target
		float distUp = target - start;
		// the distance of incrementing downwards around
		// downwards=> start->0 0->360 360->end
		// this is just 360 - distUp since if we added the two together
		// that is all the ways we could get from start to target in a perfect circle.
		float distDown = 360 - distUp;

		// A tie at exactly 180 returns false, so the caller decrements.
		return distUp < distDown;
	}

	/// Clamps a value to between 0 and 360.
	/// Has no mercy on negatives, this was designed for the function getDistanceInDegrees
	public static float clampAngle (float angle) {
		// Only works for angles above -360: -30 gives 330, but -390 gives 330 as well and -720
		// gives 360; exact multiples of -360 give 360, not 0.
		return angle % 360 + (angle<0 ? 360 : 0);
	}

    public static void openURL(string url)
    {
    	Application.OpenURL(url);
    }

    static int CountCornersVisibleFrom(this RectTransform rectTransform, Camera camera)
    {
         // Counts only corners inside the full screen, in the given camera's screen space.
         Rect screenBounds = new Rect(0f, 0f, Screen.width, Screen.height); // Screen space bounds (assumes camera renders across the entire screen)

         Vector3[] objectCorners = new Vector3[4];
         rectTransform.GetWorldCorners(objectCorners);

         int visibleCorners = 0;
         foreach (var corner in objectCorners)
         {
             var tempScreenSpaceCorner = camera.WorldToScreenPoint(corner); // Transform world space position of corner to screen space
             if (screenBounds.Contains(tempScreenSpaceCorner)) // If the corner is inside the screen
             {
                 visibleCorners++;
             }
         }

         return visibleCorners;
    }

    public static bool IsFullyVisible(this RectTransform rectTransform)
    {
        return IsFullyVisibleFrom(rectTransform, Camera.main);
    }

    public static bool IsVisible(this RectTransform rectTransform)
    {
        return IsVisibleFrom(rectTransform, Camera.main);
    }

    public static bool IsFullyVisibleFrom(this RectTransform rectTransform, Camera camera)
    {
         // All four corners inside means fully on screen; a rect bigger than the screen never
         // counts as fully visible.
         return CountCornersVisibleFrom(rectTransform, camera) == 4; // True if all 4 corners are visible
    }

    public static bool IsVisibleFrom(this RectTransform rectTransform, Camera camera)
    {
         return CountCornersVisibleFrom(rectTransform, camera) > 0; // True if any corners are visible
    }

}
