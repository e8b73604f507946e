// Stand-in for the iOS haptic feedback plugin: each trigger is printed (no device to buzz).
using UnityEngine;

public class iOSHapticFeedback
{
    public enum iOSFeedbackType
    {
        SelectionChange,
        ImpactLight,
        ImpactMedium,
        ImpactHeavy,
        Success,
        Warning,
        Failure
    }

    public static iOSHapticFeedback Instance { get; } = new iOSHapticFeedback();

    public void Trigger(iOSFeedbackType feedbackType)
    {
        Debug.Log("Haptic: " + feedbackType);
    }
}
