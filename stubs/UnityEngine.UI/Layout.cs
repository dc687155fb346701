// Stand-in for UnityEngine.UI (Unity UI): the layout types (ILayoutElement, LayoutElement, the
// layout groups) and CanvasScaler. No layout is computed; they keep the values set on them.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>The sizes an element asks the layout system for.</summary>
    public interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }

        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
    }

    /// <summary>Overrides the sizes of its object for the layout system; -1 means not set.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        private float m_minWidth = -1f;
        private float m_minHeight = -1f;
        private float m_preferredWidth = -1f;
        private float m_preferredHeight = -1f;
        private float m_flexibleWidth = -1f;
        private float m_flexibleHeight = -1f;
        private int m_layoutPriority = 1;

        public virtual float minWidth
        {
            get { return m_minWidth; }
            set { m_minWidth = value; }
        }

        public virtual float minHeight
        {
            get { return m_minHeight; }
            set { m_minHeight = value; }
        }

        public virtual float preferredWidth
        {
            get { return m_preferredWidth; }
            set { m_preferredWidth = value; }
        }

        public virtual float preferredHeight
        {
            get { return m_preferredHeight; }
            set { m_preferredHeight = value; }
        }

        public virtual float flexibleWidth
        {
            get { return m_flexibleWidth; }
            set { m_flexibleWidth = value; }
        }

        public virtual float flexibleHeight
        {
            get { return m_flexibleHeight; }
            set { m_flexibleHeight = value; }
        }

        public virtual int layoutPriority
        {
            get { return m_layoutPriority; }
            set { m_layoutPriority = value; }
        }

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }
    }

    /// <summary>Base class of the groups that lay out their children.</summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        private RectOffset m_padding = new RectOffset();

        /// <summary>The space kept free inside the group's edges.</summary>
        public RectOffset padding
        {
            get { return m_padding; }
            set { m_padding = value; }
        }
    }

    /// <summary>A group that lays out its children in a row or a column.</summary>
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        private float m_spacing;

        /// <summary>The space between two children.</summary>
        public float spacing
        {
            get { return m_spacing; }
            set { m_spacing = value; }
        }
    }

    /// <summary>Lays out its children in a row.</summary>
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    /// <summary>Lays out its children in a column.</summary>
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    /// <summary>Scales a canvas to the screen.</summary>
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        private Vector2 m_referenceResolution = new Vector2(800f, 600f);

        /// <summary>The resolution the UI was laid out for.</summary>
        public Vector2 referenceResolution
        {
            get { return m_referenceResolution; }
            set { m_referenceResolution = value; }
        }
    }
}
