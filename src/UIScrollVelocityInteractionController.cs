/*
 * Reports a scroll gesture to the base as an interaction when a drag ends faster than a threshold.
 * FindComponents subscribes to onEndDragEvent, and OnDestroy unsubscribes.
 */
using UnityEngine;
using LordeRix;
using UnityEngine.EventSystems;

[RequireComponent(typeof(UIScrollRect))]
public class UIScrollVelocityInteractionController : UIInteractionController
{
    private UIScrollRect    m_scrollRect = null;

    public float m_interactionVelocityThreshold = 500.0f;

    ///////////////////////////////////////////////////////////////////////////

    public override void FindComponents()
    {
        m_scrollRect = GetComponent<UIScrollRect>();

        m_scrollRect.onEndDragEvent += OnEndDrag;
    }

    private void OnEndDrag(PointerEventData data)
    {
        // Magnitude combines both axes, e.g. velocity (300, 400) gives 500, which is not above the
        // default threshold of 500.
        float velocity = m_scrollRect.velocity.magnitude;
        if (velocity > m_interactionVelocityThreshold)
        {
            RelayInteractionToBase();
        }
    }

    private void OnDestroy()
    {
        if (m_scrollRect != null)
        {
            m_scrollRect.onEndDragEvent -= OnEndDrag;
        }
    }
}
