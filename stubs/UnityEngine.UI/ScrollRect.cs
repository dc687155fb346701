// Stand-in for UnityEngine.UI (Unity UI): ScrollRect. A drag moves the content by the pointer's
// delta; after the drag the content keeps moving with its velocity, which decays by
// decelerationRate each second, as in Unity. There are no bounds: the content is not pulled back.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A scrollable view of a content rectangle.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>What happens when the content moves past the view's edges.</summary>
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped,
        }

        private const float k_stopSpeed = 1f;

        private RectTransform m_content;
        private RectTransform m_viewport;
        private MovementType m_movementType = MovementType.Elastic;
        private float m_decelerationRate = 0.135f;
        private Vector2 m_velocity;
        private Vector2 m_normalizedPosition;
        private bool m_dragging;
        private Vector2 m_previousContentPosition;

        public RectTransform content
        {
            get { return m_content; }
            set { m_content = value; }
        }

        public RectTransform viewport
        {
            get { return m_viewport; }
            set { m_viewport = value; }
        }

        public MovementType movementType
        {
            get { return m_movementType; }
            set { m_movementType = value; }
        }

        /// <summary>The part of the velocity left after one second.</summary>
        public float decelerationRate
        {
            get { return m_decelerationRate; }
            set { m_decelerationRate = value; }
        }

        /// <summary>The content's speed, in units a second.</summary>
        public Vector2 velocity
        {
            get { return m_velocity; }
            set { m_velocity = value; }
        }

        /// <summary>The scroll position from 0 to 1 on each axis, as last set.</summary>
        public Vector2 normalizedPosition
        {
            get { return m_normalizedPosition; }
            set { m_normalizedPosition = value; }
        }

        /// <summary>The horizontal scroll position from 0 (left) to 1 (right), as last set.</summary>
        public float horizontalNormalizedPosition
        {
            get { return m_normalizedPosition.x; }
            set { m_normalizedPosition.x = value; }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            m_velocity = Vector2.zero;
            m_dragging = true;
            if (m_content != null)
            {
                m_previousContentPosition = m_content.anchoredPosition;
            }
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_dragging || m_content == null)
            {
                return;
            }
            m_content.anchoredPosition = m_content.anchoredPosition + eventData.delta;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            m_dragging = false;
        }

        protected virtual void LateUpdate()
        {
            if (m_content == null)
            {
                return;
            }
            float deltaTime = Time.deltaTime;
            if (deltaTime <= 0f)
            {
                return;
            }
            if (m_dragging)
            {
                // The drag's own speed becomes the velocity the content keeps after release.
                Vector2 dragVelocity = (m_content.anchoredPosition - m_previousContentPosition) / deltaTime;
                m_velocity = Vector2.Lerp(m_velocity, dragVelocity, deltaTime * 10f);
            }
            else if (m_velocity != Vector2.zero)
            {
                m_content.anchoredPosition = m_content.anchoredPosition + m_velocity * deltaTime;
                m_velocity *= Mathf.Pow(m_decelerationRate, deltaTime);
                if (m_velocity.magnitude < k_stopSpeed)
                {
                    m_velocity = Vector2.zero;
                }
            }
            m_previousContentPosition = m_content.anchoredPosition;
        }
    }
}
