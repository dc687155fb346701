// Stand-in for TMPro (TextMeshPro): TMP_Text, TextMeshProUGUI, TMP_FontAsset and FontStyles.
// Nothing is drawn; the text and its settings are kept.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Style flags of a text.</summary>
    public enum FontStyles
    {
        Normal = 0,
    }

    /// <summary>A TextMeshPro font.</summary>
    public class TMP_FontAsset : ScriptableObject
    {
    }

    /// <summary>Base class of the TextMeshPro texts.</summary>
    public class TMP_Text : MaskableGraphic
    {
        private string m_text = string.Empty;
        private float m_fontSize = 36f;
        private FontStyles m_fontStyle = FontStyles.Normal;
        private TMP_FontAsset m_font;
        private Material m_fontSharedMaterial;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        public FontStyles fontStyle
        {
            get { return m_fontStyle; }
            set { m_fontStyle = value; }
        }

        public TMP_FontAsset font
        {
            get { return m_font; }
            set { m_font = value; }
        }

        public virtual Material fontSharedMaterial
        {
            get { return m_fontSharedMaterial; }
            set { m_fontSharedMaterial = value; }
        }

        /// <summary>The bounds of the drawn text; no text is laid out, so they are empty.</summary>
        public Bounds bounds
        {
            get { return default(Bounds); }
        }
    }

    /// <summary>A TextMeshPro text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
