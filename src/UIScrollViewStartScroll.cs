/*
 * Plays an intro scroll on a horizontal ScrollRect. It jumps the view to a position up to six
 * items in, then flings it back toward the start with no deceleration. Once the view reaches the
 * start or stops, it restores the original deceleration and Elastic movement.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScrollViewStartScroll : MonoBehaviour
{
    private const int k_maxStartingItemOffset = 6; // The ScrollView will scroll to this amount of item width,

    [SerializeField]
    private ScrollRect m_scrollRect;
    [SerializeField]
    private bool m_autoStart = true;
	[SerializeField]
	private float m_relativeMaxSpeed = 1.5f;

    private bool m_scrolling;
    private float m_originalDeceleration = -1f;

    void Awake()
    {
        m_scrollRect.horizontalNormalizedPosition = CalculateStartOffset();
    }

    /// <summary>
    /// Start scrolling the ScrollView to the start.
    /// </summary>
    public void StartScroll()
    {
        m_scrollRect.horizontalNormalizedPosition = CalculateStartOffset();

        // -1 means no rate is saved. Saving only then means a restart during a scroll keeps the
        // real rate instead of the temporary 1.0.
        if (m_originalDeceleration < 0f)
        {
            m_originalDeceleration = m_scrollRect.decelerationRate;
        }
        m_scrollRect.decelerationRate = 1.0f;
        m_scrollRect.movementType = ScrollRect.MovementType.Unrestricted;
        // Speed scales with the viewport width: with 1.5 and a 400-unit viewport, the velocity is
        // 600 units per second.
        m_scrollRect.velocity = m_relativeMaxSpeed * m_scrollRect.viewport.rect.width * Vector2.right;
        m_scrolling = true;
    }

    private float CalculateStartOffset()
    {
        // Capped at 6 items. With 10 children this gives 6/10 = 0.6; with 4 children, 4/4 = 1,
        // which is the far end. No children gives 0.
        return (m_scrollRect.content.childCount > 0)
            ? Mathf.Min(1f, Mathf.Min(k_maxStartingItemOffset, m_scrollRect.content.childCount) / (float)m_scrollRect.content.childCount)
            : 0f;
    }

    void Update()
    {
        // Terminate scrolling when ....
        // 1. ScrollView is fully scrolled to the end
        // 2. ScrollView has stopped moving
        if (m_scrolling)
        {
            // Unrestricted movement can carry the view below 0. Switching back to Elastic here
            // then pulls it back within bounds.
            if (m_scrollRect.horizontalNormalizedPosition <= 0f ||
                Mathf.Approximately(m_scrollRect.velocity.x, 0f))
            {
                m_scrollRect.decelerationRate = m_originalDeceleration;
                m_scrollRect.movementType = ScrollRect.MovementType.Elastic;
                m_originalDeceleration = -1f;
                m_scrolling = false;
            }
        }
    }

    void OnEnable()
    {
        if (m_autoStart)
        {
            StartScroll();
        }
    }
}
