using UnityEngine;

public class iOSHapticFeedbackExample : MonoBehaviour
{
    void OnGUI()
    {
        //We use a loop to turn all 7 iOSHaptics
        //and create buttons to turn them on and off

        for (int i = 0; i < 7; i++)
        {
            // Assumes the feedback type enum has values 0 to 6. Buttons stack 60 pixels apart,
            // each 50 tall.
            if (GUI.Button(new Rect(0, i * 60, 300, 50), "Trigger " + ((iOSHapticFeedback.iOSFeedbackType)i)))
            {
                iOSHapticFeedback.Instance.Trigger((iOSHapticFeedback.iOSFeedbackType)i);
            }
        }
    }
}
