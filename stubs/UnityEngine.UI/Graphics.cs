// Stand-in for UnityEngine.UI (Unity UI): Graphic and the drawn UI elements Image, RawImage and
// Text. Nothing is drawn; the elements keep the values set on them.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base class of every drawn UI element.</summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        private Color m_color = Color.white;
        private RectTransform m_rectTransform;

        /// <summary>The tint of the element.</summary>
        public virtual Color color
        {
            get { return m_color; }
            set { m_color = value; }
        }

        public RectTransform rectTransform
        {
            get
            {
                if (m_rectTransform == null)
                {
                    m_rectTransform = GetComponent<RectTransform>();
                }
                return m_rectTransform;
            }
        }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                CanvasRenderer canvasRenderer = GetComponent<CanvasRenderer>();
                if (canvasRenderer == null)
                {
                    canvasRenderer = gameObject.AddComponent<CanvasRenderer>();
                }
                return canvasRenderer;
            }
        }

        /// <summary>Sizes the element to its content; a plain Graphic has none.</summary>
        public virtual void SetNativeSize()
        {
        }
    }

    /// <summary>A Graphic that a mask can clip.</summary>
    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>Shows a sprite.</summary>
    public class Image : MaskableGraphic
    {
        private Sprite m_sprite;
        private bool m_preserveAspect;
        private float m_fillAmount = 1f;

        public Sprite sprite
        {
            get { return m_sprite; }
            set { m_sprite = value; }
        }

        public bool preserveAspect
        {
            get { return m_preserveAspect; }
            set { m_preserveAspect = value; }
        }

        /// <summary>The filled part, from 0 to 1.</summary>
        public float fillAmount
        {
            get { return m_fillAmount; }
            set { m_fillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>Sizes the element to the sprite's pixel size; nothing happens without a sprite.</summary>
        public override void SetNativeSize()
        {
            if (m_sprite == null || rectTransform == null)
            {
                return;
            }
            Rect spriteRect = m_sprite.textureRect;
            rectTransform.sizeDelta = new Vector2(spriteRect.width, spriteRect.height);
        }
    }

    /// <summary>Shows a texture.</summary>
    public class RawImage : MaskableGraphic
    {
        private Texture m_texture;
        private Rect m_uvRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get { return m_texture; }
            set { m_texture = value; }
        }

        /// <summary>The part of the texture shown, in UV coordinates.</summary>
        public Rect uvRect
        {
            get { return m_uvRect; }
            set { m_uvRect = value; }
        }
    }

    /// <summary>Shows a text.</summary>
    public class Text : MaskableGraphic
    {
        private string m_text = string.Empty;
        private Font m_font;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }

        public Font font
        {
            get { return m_font; }
            set { m_font = value; }
        }
    }
}
