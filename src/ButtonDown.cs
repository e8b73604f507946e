/*
 * Invokes onButtonDown as soon as the pointer is pressed on the sibling Button rather than on
 * release. Start adds an EventTrigger with a PointerDown entry, so a Button must be on the same
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ButtonDown : MonoBehaviour
{
    [System.Serializable]
    public class OnButtonDown : UnityEvent { }

    public OnButtonDown onButtonDown;
    private bool pointerDown;

    public void Start()
    {
        var trigger = GetComponent<Button>().gameObject.AddComponent<EventTrigger>();

        var entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.AddListener((e) => ButtonDownEvent());
        trigger.triggers.Add(entry);

    }

    void ButtonDownEvent()
    {
        onButtonDown.Invoke();
    }
}
