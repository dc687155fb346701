/*
 * Drives a horizontal carousel that coasts and then settles with one child item centred in the
 * ScrollRect. Each Update reads the horizontal speed. While the content moves or is dragged,
 * Update picks the child nearest the viewport centre. Once the content is not being dragged, is
 * slower than the threshold, and is not yet on target, the content accelerates toward that child
 * until it crosses the centre, then is aligned exactly. Every frame with motion resets last
 * frame's highlighted texts, then scales and recolours the centred item and its neighbours by
 * closeness, and moves the arrow. The drag handlers and OnEnable reset the state that
 * GetCentreItem reads.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class HorizontalItemScrollSnap : MonoBehaviour, IEndDragHandler, IBeginDragHandler
{

    /// <summary>
    /// The arrow y position is m_arrowInY when an item is exactly centred and m_arrowOutY when it
    /// is a full width or more away.
    /// </summary>
    [Header("Arrow")]
    [SerializeField]
    private RectTransform m_arrowTransform;
    [SerializeField]
    private float m_arrowInY;
    [SerializeField]
    private float m_arrowOutY;

    private ScrollRect m_scrollRect;
    private RectTransform m_contentPanel;

    [Header("Properties")]
    public float SnapVelocityThreshold;
    public float SnappingMagnitude;
    public int LargeFontSize;
    public int RegularFontSize;

    /// <summary>
    /// OnEnable places the content at this x offset and gives it a rightward velocity, so each
    /// enable starts with a coast that ends in a snap.
    /// </summary>
    private const float k_startingPosition = 6200;
    public UIButtonAnimation Button;

    private bool m_isDragging = false;
    private bool m_snappingToItem = false;
    private bool m_onTarget = false;

    /// <summary>
    /// Grows each snapping frame so the snap accelerates, and goes back to zero only when the
    /// target is reached.
    /// </summary>
    private float m_snapVelocity = 0f;
    private Transform m_closestItem = null;

    /// <summary>
    /// Texts highlighted in the last frame, reset by CleanupText before the next highlight.
    /// </summary>
    private Queue<TextMeshProUGUI> m_textToClean;

    void Awake()
    {
        m_scrollRect = GetComponent<ScrollRect>();
        m_textToClean = new Queue<TextMeshProUGUI>();
        m_contentPanel = m_scrollRect.content;
    }

    void Start()
    {
        //Child item pivot must be 0.5
        foreach (RectTransform child in m_contentPanel.transform)
        {
            child.pivot = new Vector2(0.5f, 0.5f);
        }

        // Unrestricted stops the ScrollRect from clamping or springing the content back, so the
        // content can start far off and be placed freely.
        m_scrollRect.movementType = ScrollRect.MovementType.Unrestricted;
    }

    void OnEnable()
    {
        m_contentPanel.anchoredPosition = Vector2.right * k_startingPosition;
        m_scrollRect.velocity = Vector2.right * 1500f;
        m_isDragging = false;
        m_onTarget = false;
        m_closestItem = null;
    }

    void Update()
    {
        float velocity = System.Math.Abs(m_scrollRect.velocity.x);
        float magnitudeMultiplier = 1f;

        // Do stuff for auto scroll only
        m_snappingToItem = (!m_isDragging && velocity < SnapVelocityThreshold && !m_onTarget);

        // We only want to check for the closest target when it's moving slower than the threshold
        if (velocity > 0 || m_isDragging)
        {
            // The closest item is refreshed only while there is speed or a drag, so a settled
            // carousel keeps its last choice.
            m_closestItem = FindClosestItemToCentre();

            float distanceToClose = ((RectTransform)m_scrollRect.transform).InverseTransformPoint(m_closestItem.position).x;
            float width = m_closestItem.GetComponent<RectTransform>().sizeDelta.x;

            // Distance to the centre in item widths, e.g. 50 units off on a 200 wide item gives
            // 0.25.
            magnitudeMultiplier = Mathf.Abs(distanceToClose / width);

            // An item more than a width away zeroes the speed. The snap itself then runs on a
            // later frame, where zero speed skips this block and the multiplier stays at its
            // default of 1.
            if (magnitudeMultiplier > 1)
            {
                m_snappingToItem = true;
                m_scrollRect.velocity = Vector2.zero;
            }
        }

        // Snap to the closest target when it's closer than the threshold, else initiate the circular scroll motion
        if (m_snappingToItem && !m_onTarget && magnitudeMultiplier <= 1)
        {
            float distanceToClose = ((RectTransform)m_scrollRect.transform).InverseTransformPoint(m_closestItem.position).x;

            // Acceleration scales with how far off centre the item is. The move goes against the
            // sign of the item's offset, so an item right of centre pulls the content left.
            m_snapVelocity += SnappingMagnitude * magnitudeMultiplier * Time.deltaTime;
            //Snap if we are below velocity threshold
            m_contentPanel.position += Vector3.right * m_snapVelocity * Mathf.Sign(distanceToClose) * -1 * Time.deltaTime;

            // We want to stop the scroll motion when the two following conditions are met: 
            // Condition 1 -> the closest target is near the center
            // Condition 2 -> the closest target has crossed the center or will cross it on the next update
            float newDistanceToClose = ((RectTransform)m_scrollRect.transform).InverseTransformPoint(m_closestItem.position).x;
            // A sign change means the item crossed the centre during this step, which ends the
            // snap.
            if (Mathf.Sign(newDistanceToClose) != Mathf.Sign(distanceToClose))
            {
                m_onTarget = true;
                m_scrollRect.velocity = Vector2.zero;
                m_snapVelocity = 0;

                // Align the content perfectly to the target
                float contentShift = ((RectTransform)m_contentPanel.transform).InverseTransformPoint(m_closestItem.position).x * -1;
                // An item at local x 400 inside the content gives an anchored x of -400, which
                // puts the item on the content's anchored origin.
                m_contentPanel.anchoredPosition = new Vector3(contentShift, m_contentPanel.anchoredPosition.y);
            }
        }

        // Highlights update only while something moves. The button is asked to attract attention
        // only once the carousel is idle.
        if (velocity > 0 || m_isDragging || m_snappingToItem)
        {
            CleanupText();
            HighlightClosestItem(m_closestItem);
            if (Button)
            {
                Button.Attract = false;
            }
        }
        else if (Button)
        {
            Button.Attract = true;
        }
    }

    /// <summary>
    /// Returns an item only after a finished snap with no drag in progress, and null while the
    /// carousel is still moving.
    /// </summary>
    public Transform GetCentreItem()
    {
        if (!m_isDragging && !m_snappingToItem && m_onTarget)
        {
            return m_closestItem;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Compares absolute x offsets in the ScrollRect's local space. The content needs at least one
    /// child, and on a tie the earlier child wins.
    /// </summary>
    private Transform FindClosestItemToCentre()
    {
        Transform closestItem = m_contentPanel.GetChild(0);
        float distanceToClosest = ((RectTransform)m_scrollRect.transform).InverseTransformPoint(closestItem.position).x;
        for (int i = 1; i < m_contentPanel.childCount; i++)
        {
            distanceToClosest = ((RectTransform)m_scrollRect.transform).InverseTransformPoint(closestItem.position).x;
            Transform nextItem = m_contentPanel.GetChild(i);
            float distanceToNext = ((RectTransform)m_scrollRect.transform).InverseTransformPoint(nextItem.position).x;
            if (Mathf.Abs(distanceToNext) < Mathf.Abs(distanceToClosest))
            {
                closestItem = m_contentPanel.GetChild(i);
            }
        }
        return closestItem;
    }

    /// <summary>
    /// Applies the closeness styling only when the centred item has a TextMeshProUGUI, and then
    /// also to the siblings directly before and after it.
    /// </summary>
    private void HighlightClosestItem(Transform closestItem)
    {
        Transform previousItem = null;
        Transform nextItem = null;

        int closestItemIndex = closestItem.GetSiblingIndex();
        if (closestItemIndex > 0)
        {
            previousItem = closestItem.parent.GetChild(closestItemIndex - 1);
        }
        if (closestItemIndex < closestItem.parent.childCount - 1)
        {
            nextItem = closestItem.parent.GetChild(closestItemIndex + 1);
        }

        TextMeshProUGUI closestItemText = closestItem.GetComponent<TextMeshProUGUI>();

        if (closestItemText)
        {
            m_textToClean.Enqueue(closestItemText);

            float distanceToClose = ((RectTransform)m_scrollRect.transform).InverseTransformPoint(m_closestItem.position).x;
            float width = closestItem.GetComponent<RectTransform>().sizeDelta.x;

            // Closeness runs from 1 at the centre to 0 at a full width away. For example, 50 off
            // on a 200 width gives 0.75, so with font sizes 40 and 20 the text gets size 35.
            float closestDistance = 1f - Mathf.Abs(distanceToClose) / width;
            float closestAmount = Mathf.Clamp(closestDistance, 0, 1f);

            // Only the green channel changes, from 0 when far to 1 when centred.
            closestItemText.color = new Color(1f, closestAmount, 1f, 1f);
            closestItemText.fontSize = (int)((LargeFontSize - RegularFontSize) * closestAmount) + RegularFontSize;

            if (previousItem)
            {
                TextMeshProUGUI previousItemText = previousItem.GetComponent<TextMeshProUGUI>();
                if (previousItemText)
                {
                    float previousDistanceToClose = ((RectTransform)m_scrollRect.transform).InverseTransformPoint(previousItem.position).x;
                    float previousWidth = previousItem.GetComponent<RectTransform>().sizeDelta.x;

                    float previousClosestDistance = 1f - Mathf.Abs(previousDistanceToClose) / previousWidth;
                    float previousClosestAmount = Mathf.Clamp(previousClosestDistance, 0, 1f);

                    previousItemText.color = new Color(1f, previousClosestAmount, 1f, 1f);
                    previousItemText.fontSize = (int)((LargeFontSize - RegularFontSize) * previousClosestAmount) + RegularFontSize;

                    m_textToClean.Enqueue(previousItemText);
                }
            }

            if (nextItem)
            {
                TextMeshProUGUI nextItemText = nextItem.GetComponent<TextMeshProUGUI>();
                if (nextItemText)
                {
                    float nextDistanceToClose = ((RectTransform)m_scrollRect.transform).InverseTransformPoint(nextItem.position).x;
                    float nextWidth = nextItem.GetComponent<RectTransform>().sizeDelta.x;

                    float nextClosestDistance = 1f - Mathf.Abs(nextDistanceToClose) / nextWidth;
                    float nextClosestAmount = Mathf.Clamp(nextClosestDistance, 0, 1f);

                    nextItemText.color = new Color(1f, nextClosestAmount, 1f, 1f);
                    nextItemText.fontSize = (int)((LargeFontSize - RegularFontSize) * nextClosestAmount) + RegularFontSize;

                    m_textToClean.Enqueue(nextItemText);
                }
            }

            if (m_arrowTransform)
            {
                // The arrow follows closeness while the content is slow. When it is faster, the
                // arrow may only move to a lower or equal y.
                float remappedArrowY = (m_arrowInY - m_arrowOutY) * closestAmount + m_arrowOutY;
                if (System.Math.Abs(m_scrollRect.velocity.x) < SnapVelocityThreshold || remappedArrowY <= m_arrowTransform.anchoredPosition.y)
                {
                    m_arrowTransform.anchoredPosition = new Vector2(m_arrowTransform.anchoredPosition.x, remappedArrowY);
                }
            }
        }
    }

    /// <summary>
    /// Puts last frame's highlighted texts back to green 0 and the regular size. A text queued
    /// twice is simply reset twice.
    /// </summary>
    private void CleanupText()
    {
        while (m_textToClean.Count > 0)
        {
            TextMeshProUGUI textToClean = m_textToClean.Dequeue();
            textToClean.color = new Color(1f, 0f, 1f, 1f);
            textToClean.fontSize = RegularFontSize;
        }
    }

    #region Interfaces
    /// <summary>
    /// Ending a drag only clears the flag, and Update starts snapping once the speed drops below
    /// the threshold.
    /// </summary>
    void IEndDragHandler.OnEndDrag(PointerEventData eventData)
    {
        m_isDragging = false;
    }

    /// <summary>
    /// A new drag drops the settled item, so GetCentreItem returns null until the next snap
    /// finishes.
    /// </summary>
    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        m_isDragging = true;
        m_onTarget = false;
        m_closestItem = null;
    }
    #endregion
}
