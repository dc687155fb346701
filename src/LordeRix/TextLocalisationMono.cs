/*
 * Puts localised text and a localised font on a TextMeshPro label, chosen by key. The setters fail
 * while the global director or the localisation service is unavailable, and Update then retries
 * the font and the last key with its stored arguments every frame until they succeed. A static
 * generation counter bumped by MarkAllDirty makes every instance redo both on its next Update, for
 * example after a language change.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace LordeRix
{
    [DisallowMultipleComponent]
    public class TextLocalisationMono : UIBehaviour
    {
        /// <summary>
        /// Key and font name are serialized inputs; SetText also overwrites m_key, so retries use
        /// the latest key.
        /// </summary>
        public string m_key;
        public string m_font;

        private TextMeshProUGUI m_label;
        private RectTransform m_rectTransform;
        private object[] m_lastParams;

        private bool m_textInitialised;
        private bool m_fontInitialised;

        /// <summary>
        /// Compared with m_currentGeneration in Update; any mismatch, including for a label created
        /// after MarkAllDirty calls, clears both flags once.
        /// </summary>
        private int m_generation;
        private static int m_currentGeneration = 0;

        protected override void Awake()
        {
            m_textInitialised = false;
            m_label = GetComponent<TextMeshProUGUI>();
            m_rectTransform = GetComponent<RectTransform>();
            // This may fail if the director is not ready yet; Update retries while the flag stays
            // false.
            m_fontInitialised = SetFont(m_font);
        }

        public bool SetText(string in_key, params object[] in_params)
        {
            if (m_label == null)
            {
                m_label = GetComponent<TextMeshProUGUI>();
            }

            // Returning false here keeps the new key and arguments, and Update tries again on the
            // next frame.
            if (!GlobalDirector.IsGlobalDirectorReady())
            {
                m_key = in_key;
                // An empty argument list is stored as null, so the retry in Update uses no
                // formatting.
                m_lastParams = (in_params != null && in_params.Length > 0) ? in_params : null;
                m_textInitialised = false;
                return false;
            }

            LocalisationService locService = GlobalDirector.Service<LocalisationService>();
            if (locService != null)
            {
                m_key = in_key;
                string textToSet = locService.GetLocalisedText(in_key);
                if (in_params != null && in_params.Length > 0)
                {
                    // string.Format fills the placeholders in the localised text; "Score {0}" with
                    // 42 gives "Score 42".
                    m_label.text = string.Format(textToSet, in_params);
                    m_lastParams = in_params;
                }
                else
                {
                    m_label.text = textToSet;
                    m_lastParams = null;
                }
                return true;
            }
            // Without a localisation service nothing changes and false is returned, so Update
            // calls again.
            return false;
        }

        public bool SetParams(params object[] in_params)
        {
            // Reuses the current key, so the arguments can change without the caller knowing the
            // key.
            return SetText(m_key, in_params);
        }

        public void AddFontStyle(FontStyles in_fontStyle)
        {
            m_label.fontStyle |= in_fontStyle;
        }

        public void ResetFontStyle()
        {
            m_label.fontStyle = FontStyles.Normal;
        }

        public Color GetTextColour()
        {
            return m_label.color;
        }

        public void SetColour(Color in_newColor)
        {
            m_label.color = in_newColor;
        }

        public bool SetFont(string in_font)
        {
            if (!GlobalDirector.IsGlobalDirectorReady())
            {
                return false;
            }

            LocalisationService locService = GlobalDirector.Service<LocalisationService>();
            if (locService != null)
            {
                LocalisedFont usedFont = locService.GetLocalisedFont(in_font);
                // The font asset and its shared material come from the same LocalisedFont entry
                // for the current language.
                m_label.font = usedFont.GetTMPFontAsset();
                m_label.fontSharedMaterial = usedFont.GetMaterial();
                return true;
            }

            return false;
        }

        private void Update()
        {
            if (m_generation != m_currentGeneration)
            {
                m_fontInitialised = false;
                m_textInitialised = false;
                m_generation = m_currentGeneration;
            }

            if (!m_fontInitialised)
            {
                m_fontInitialised = SetFont(m_font);
            }

            if (!m_textInitialised && !string.IsNullOrEmpty(m_key))
            {
                if (m_lastParams != null)
                {
                    m_textInitialised = SetText(m_key, m_lastParams);
                }
                else
                {
                    // Passing an empty array here takes the no-arguments branch of SetText.
                    m_textInitialised = SetText(m_key, new object[0]);
                }
            }
        }

        protected override void OnDisable()
        {
            // Update stops while the component is disabled, so retries resume after OnEnable shows
            // the label again.
            m_label.enabled = false;
        }

        protected override void OnEnable()
        {
            m_label.enabled = true;
        }

        public RectTransform GetRectTransform()
        {
            return m_rectTransform;
        }

        public Vector2 GetTextAreaSize()
        {
            return m_label.bounds.size;
        }

        public Vector2 GetTextExtentSize()
        {
            return m_label.bounds.extents;
        }

        public static void MarkAllDirty()
        {
            // Each instance notices the new value on its own next Update, not immediately.
            ++m_currentGeneration;
        }
    }
}
