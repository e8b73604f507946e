// Stand-in for TextMesh Pro's text components (headless: they hold their text and colour, nothing draws).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [SerializeField] string m_text = "";

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
    }

    // The text of a world object (a car's name).
    public class TextMeshPro : TMP_Text
    {
    }

    // The text of a UI element.
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
