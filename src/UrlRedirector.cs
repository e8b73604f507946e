/*
 * Opens the configured URL when its button is pressed down, through an EventTrigger added at start
 * rather than the click event. Repeat presses are ignored for one second after each open.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UrlRedirector : MonoBehaviour {

    public string url = "http://";
    private bool ready = true;
    
    public void Start() {
        Button b = GetComponent<Button>();
        Navigation m_Navigation = b.navigation;
        // Navigation is switched off so keyboard or controller focus never moves onto this button.
        m_Navigation.mode = Navigation.Mode.None;
        b.navigation = m_Navigation;
        EventTrigger eventTrigger = GetComponent<Button>().gameObject.AddComponent<EventTrigger>();
        //Create delegate for trigger and add your method to it
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.AddListener((e) => click(url));
        eventTrigger.triggers.Add(entry);
    }

    public void click(string url) {
        if (!ready) return;
        ready = false;
        Tools.openURL(url);
        // Invoke finds markReady by name, so renaming it breaks the cooldown.
        Invoke("markReady", 1.0f);
    }

    void markReady() {
        ready = true;
    }
}
