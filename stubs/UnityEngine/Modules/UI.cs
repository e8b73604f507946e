// Stand-in for Unity's UI components (UnityEngine.UI), headless: they hold their values, nothing draws.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
    }

    public class Canvas : Behaviour
    {
        /// <summary>
        /// An empty body: no layout or rebuild runs, so sizes that Unity would recalculate stay as
        /// they were set.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        [SerializeField] bool m_PreserveAspect;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }
    }

    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        public Mode mode;

        public static Navigation defaultNavigation { get { return new Navigation { mode = Mode.Automatic }; } }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Navigation m_Navigation = Navigation.defaultNavigation;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Navigation navigation { get { return m_Navigation; } set { m_Navigation = value; } }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        // A click (press and release) on the button: onClick runs if the button is active, enabled and interactable.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Unlike Unity, the event data is ignored: any pointer button counts, where Unity
            // reacts only to the left one, and a CanvasGroup that blocks interaction is not
            // checked.
            if (isActiveAndEnabled && interactable) m_OnClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        // The host ends an edit (the example's "type" command): the scene's listeners get the text.
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Spacing = Vector2.zero;
        [SerializeField] RectOffset m_Padding = new RectOffset();

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
    }
}
