// Stand-in for Unity's UnityEngine.EventSystems (headless): raycasts over the active UI rects, EventTrigger entries.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        void OnEnable() { if (current == null) current = this; }

        void OnDisable() { if (current == this) current = null; }

        // Every active object with a RectTransform whose world rect holds the pointer position, the last made first
        // (drawn on top).
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var corners = new Vector3[4];
            var p = eventData.position;
            foreach (var go in Host.Objects.Reverse())
            {
                // Unlike Unity, where RaycastAll asks each active raycaster (a canvas's
                // GraphicRaycaster, for instance), this stub hits any active RectTransform, even
                // one with no Graphic or canvas.
                if (!go.activeInHierarchy || !(go.transform is RectTransform rt)) continue;
                rt.GetWorldCorners(corners);
                float minX = corners.Min(c => c.x), maxX = corners.Max(c => c.x);
                float minY = corners.Min(c => c.y), maxY = corners.Max(c => c.y);
                if (p.x >= minX && p.x <= maxX && p.y >= minY && p.y <= maxY)
                    raycastResults.Add(new RaycastResult { gameObject = go });
            }
        }
    }

    public enum EventTriggerType
    {
        PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select,
        Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel
    }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> m_Delegates = new List<Entry>();

        public List<Entry> triggers { get { return m_Delegates; } set { m_Delegates = value; } }

        // A press on the object: its PointerDown entries run.
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // Only the press is dispatched in this stub; Unity's EventTrigger also runs entries
            // for click, drag, enter and the other types listed.
            foreach (var entry in m_Delegates.ToArray())
                if (entry.eventID == EventTriggerType.PointerDown) entry.callback.Invoke(eventData);
        }
    }
}
