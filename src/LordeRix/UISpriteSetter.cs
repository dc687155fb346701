/*
 * Assigns a sprite, looked up by key in a named UI atlas, to the Image on this object or, if there
 * is none, to its SpriteRenderer. Awake caches the components and tries Refresh. Update keeps
 * calling Refresh until it succeeds, which needs the global director to be ready and the tagged
 * resource service to exist. A component implementing the conditional override interface can
 * replace the atlas or key at lookup time, and it is told whenever SetSprite changes the key.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LordeRix
{
    /// <summary>
    /// Sets the sprite on an Image or SpriteRenderer from a UI atlas.
    /// </summary>
    [DisallowMultipleComponent]
    public class UISpriteSetter : MonoBehaviour
    {
        public string m_atlas = string.Empty;
        public string m_key = string.Empty;
        private Image m_image;
        private SpriteRenderer m_spriteRenderer;
        private SpriteSetter.IConditionalOverride m_conditionalOverride;

        [SerializeField]
        private bool m_allowEmptySettings;
        [SerializeField]
        private bool m_makeAtlasGlobal;

        /// <summary>
        /// Set by FindComponents so the component lookups run once, whether Awake or an early
        /// Refresh reaches them first.
        /// </summary>
        private bool m_componentsFound = false;
        /// <summary>
        /// Becomes true only when Refresh gets through to the atlas lookup; while it is false,
        /// Update retries every frame.
        /// </summary>
        private bool m_isInitialised = false;
        void Awake()
        {
            if (!m_componentsFound)
            {
                FindComponents();
            }

            // Update will handle construct sprite when the UI elements are active.
            if (!m_isInitialised)
            {
                // set unless empty settings are allowed (an editor way to control it)
                if (!m_allowEmptySettings)
                    Refresh();
            }
        }

        private void FindComponents()
        {
            m_image = GetComponent<Image>();
            m_spriteRenderer = GetComponent<SpriteRenderer>();
            m_conditionalOverride = GetComponent<SpriteSetter.IConditionalOverride>();
            m_componentsFound = true;
        }

        public void SetSprite(string in_key)
        {
            // An unchanged key does nothing, so no atlas load is triggered. Otherwise the override
            // hears of the new key before Refresh, so any state it updates is in place when
            // Refresh asks for the effective key.
            if (!m_key.Equals(in_key))
            {
                m_key = in_key;
                if (m_conditionalOverride != null)
                {
                    m_conditionalOverride.OnKeyChanged(m_key);
                }
                Refresh();
            }
        }

        void Update()
        {
            if(!m_isInitialised)
            {
                m_isInitialised = Refresh();
            }
        }

        /// <summary>
        /// Returns false without changing anything if the director is not ready or the service is
        /// missing, and Update then retries. The atlas is loaded under the active scene's name.
        /// When both components exist the Image wins. With neither, the atlas is still loaded and
        /// success is reported.
        /// </summary>
        public bool Refresh()
        {
            if (!GlobalDirector.IsGlobalDirectorReady()) return false;
            if (!m_componentsFound)
            {
                FindComponents();
            }

			TaggedResourceLoadService tas = GlobalDirector.Service<TaggedResourceLoadService> ();
			if (tas != null) {
				UIAtlasResource atlas = tas.LoadUIAtlas (GetEffectiveAtlas (), UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name);
				if (m_makeAtlasGlobal) {
					tas.MoveUIAtlasToGlobal (GetEffectiveAtlas ());
				}

				if (m_image) {
					m_image.sprite = atlas.GetSprite (GetEffectiveKey ());
				} else if (m_spriteRenderer) {
					m_spriteRenderer.sprite = atlas.GetSprite (GetEffectiveKey ());
				}

				m_isInitialised = true;
				return true;
			}
            return false;
        }

        public void ShowSprite(bool in_show)
        {
            // Toggles only the component's enabled flag, leaving its sprite and game object as
            // they are, with the same Image-first precedence as Refresh.
            if (m_image)
            {
                m_image.enabled = in_show;
            }
            else if (m_spriteRenderer)
            {
                m_spriteRenderer.enabled = in_show;
            }
        }

        public string GetEffectiveKey()
        {
            // The override's key is used only while ShouldOverrideKey returns true; otherwise the
            // serialized m_key is used.
            if (m_conditionalOverride != null && m_conditionalOverride.ShouldOverrideKey())
            {
                return m_conditionalOverride.GetKey();
            }
            return m_key;
        }

        public string GetEffectiveAtlas()
        {
            // The override's atlas is used only while ShouldOverrideAtlas returns true; otherwise
            // the serialized m_atlas is used.
            if (m_conditionalOverride != null && m_conditionalOverride.ShouldOverrideAtlas())
            {
                return m_conditionalOverride.GetAtlas();
            }
            return m_atlas;
        }
    }
}
