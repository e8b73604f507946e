/*
 * A Unity component that fills a Text or TextMesh on the same GameObject with a string from
 * LocalizedTranslate chosen by LocalizedKey, and can format val into that string. Start picks the
 * target component and then assigns defaultValue to val. Every assignment to val, including one
 * through setValue, redraws the text. Nothing is drawn while LocalizedTranslate is not
 * initialized.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PeldeLix.Module.Language
{
    public class LocalizedTextBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Copied into val in Start, which triggers the first draw.
        /// </summary>
        public string defaultValue = string.Empty;
        public string LocalizedKey;
        /// <summary>
        /// When true, the translated string is used as a format string with val filling its {0}
        /// placeholder.
        /// </summary>
        public bool usesValue;
        /// <summary>
        /// Applied to the MeshRenderer only in the TextMesh case; an empty value leaves the sorting
        /// layer unchanged.
        /// </summary>
        public string textMeshSortingLayer = string.Empty;
        //String to set another sorting layer if needed only for TextMesh

        private Text text;
        private TextMesh textMesh;

        private string _val = string.Empty;

        public string val
        {
            // The setter redraws on every assignment, even when the value is the same.
            get { return _val; }
            set
            {
                _val = value;
                UpdateText();
            }
        }

        /// <summary>
        /// Stays true unless Start finds no Text and falls back to TextMesh.
        /// </summary>
        private bool isText = true;

        private void Start()
        {
            text = GetComponent<Text>();
            if (text == null)
            {
                textMesh = GetComponent<TextMesh>();
                // Neither component present is treated as a setup error and throws.
                if (textMesh == null) throw new Exception("LocalizedText need a Text or TextMesh component !");
                isText = false;
                if (textMeshSortingLayer != string.Empty)
                {
                    GetComponent<MeshRenderer>().sortingLayerName = textMeshSortingLayer;
                }
            }
            // Assigning through the property draws the text for the first time.
            val = defaultValue;
        }

        public void UpdateText()
        {
            // The early return leaves the text unchanged; it is redrawn only when val is set again
            // or UpdateText is called.
            if (!LocalizedTranslate.IsInitialized()) {
                return;

            }

            if (isText)
            {
                if (usesValue)
                {
                    // Example: a translation "Score: {0}" with val "12" shows "Score: 12".
                    text.text = string.Format(LocalizedTranslate.GetLocalized(LocalizedKey, null), val);
                }
                else
                {
                    text.text = LocalizedTranslate.GetLocalized(LocalizedKey, null);
                }
            }
            else
            {
                if (usesValue)
                {
                    textMesh.text = string.Format(LocalizedTranslate.GetLocalized(LocalizedKey, null), val);
                }
                else
                {
                    textMesh.text = LocalizedTranslate.GetLocalized(LocalizedKey, null);
                }
            }
        }

        public void setValue(System.Object o)
        {
            // o must not be null, since ToString is called on it.
            val = o.ToString();
        }
    }
}
