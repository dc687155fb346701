using UnityEngine;
using UnityEngine.EventSystems;
using LordeRix;
using UnityEngine.Events;

public class DraggableTable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private ParallaxService m_parallaxService;
    private bool m_isScrolling;
    private Vector2 m_lastTouch = Vector2.zero;

    private bool m_isDraggingEnabled = true;

    void Update()
    {
        // Ends the scroll once all fingers lift, covering cases where OnEndDrag does not arrive.
        bool scrollingFinished = Input.touchCount <= 0;
        if (scrollingFinished && m_isScrolling)
        {
            // We know we should consider this the end of the scroll
            this.GetParallaxService().FinishTouchScroll();
            m_isScrolling = false;
        }
    }

    public void EnableDragging(bool enabled)
    {
        m_isDraggingEnabled = enabled;
    }

    #region Interface Implementations

    // IBeginDragHandler
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!m_isDraggingEnabled)
        {
            return;
        }

        // A new drag while still scrolling closes the old scroll first, so Begin and Finish calls
        // stay paired.
        if (m_isScrolling)
        {
            // End any scrolls as this is likely a rapid switch from one touch to the next.
            // This scenario is common for multi-touch
            this.GetParallaxService().FinishTouchScroll();
        }

        m_lastTouch = eventData.position;
        // Scroll deltas are sent only if the service accepted the scroll start.
        m_isScrolling = this.GetParallaxService().BeginTouchScroll();
    }

    // IDragHandler
    public void OnDrag(PointerEventData eventData)
    {
        if (!m_isDraggingEnabled)
        {
            return;
        }

        if (m_isScrolling)
        {
            this.GetParallaxService().Scroll(this.m_lastTouch, eventData.position);
        }

        // Stored even when not scrolling, so each delta is measured from the latest pointer
        // position.
        m_lastTouch = eventData.position;
    }

    //IEndDragHandler
    public void OnEndDrag(PointerEventData eventData)
    {
        if (!m_isDraggingEnabled)
        {
            return;
        }

        if (m_isScrolling)
        {
            // We know we should consider this the end of the scroll
            this.GetParallaxService().FinishTouchScroll();
            m_isScrolling = false;
        }
    }
    #endregion

    /// <summary>
    /// The service is looked up once and cached; a null result is looked up again on the next call.
    /// </summary>
    private ParallaxService GetParallaxService()
    {
        if (m_parallaxService != null)
        {
            return m_parallaxService;
        }

        m_parallaxService = LocalDirector.GetInstance().GetService<ParallaxService>();

        return m_parallaxService;
    }
}
