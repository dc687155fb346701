/*
 * Runs pointer drag-and-drop for UI objects as a three-state machine, advanced by calling OnUpdate
 * each frame. Pressing on a draggable lifts it onto a dragging layer and scales it up, and holding
 * makes it chase the pointer. Releasing tweens it onto another draggable (which moves to the first
 * one's place), onto a drop location, or back home. Reparenting happens only after the tweens end,
 * and then OnSwapped or OnDropped fires.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using LordeRix;

public class UIDragAndDropController
{
    private const float k_snapDuration = 0.5f;
    private const float k_followDuration = 0.05f;
    /// <summary>
    /// A held object grows to 110% of its starting scale; the grow and shrink tweens reuse the snap
    /// duration.
    /// </summary>
    private const float k_selectedScale = 1.1f;

    public event Action<GameObject> OnDraggingStarted = (a) => {};
    public event Action<GameObject, GameObject> OnDropped = (a, b) => {};
    public event Action<GameObject, GameObject> OnSwapped = (a, b) => {};
    enum State
    {
        NONE,
        DRAGGING,
        SNAPPING
    }

    State m_state;

    private PointerEventData m_raycastPointerEventData;
    private List<RaycastResult> m_raycastResults = new List<RaycastResult>();
    private GameObject[] m_draggables;
    private GameObject[] m_dropLocations;
    private Transform m_draggingLayer;

    private GameObject m_currentlyDragging;
    private GameObject m_currentlySwapping;
    private GameObject m_currentDropLocation;

    /// <summary>
    /// Pickup position and scale: where a returning or swapped object goes, and what the held
    /// object shrinks back to.
    /// </summary>
    private Vector3 m_currentlyDraggingStartPos;
    private Vector3 m_currentlyDraggingStartScale;

    /// <summary>
    /// Start layer and order record the held object's original parent and sibling index; dest layer
    /// and order say where it is reparented when snapping ends.
    /// </summary>
    private Transform m_currentlyDraggingStartLayer;
    private Transform m_currentlyDraggingDestLayer;

    private int m_currentlyDraggingStartLayerOrder;
    private int m_currentlyDraggingDestLayerOrder;

    private LordeRix.Vector3Tween m_snappingTween = new LordeRix.Vector3Tween();
    private LordeRix.Vector3Tween m_swappingTween = new LordeRix.Vector3Tween();
    private LordeRix.Vector3Tween m_selectingTween = new LordeRix.Vector3Tween();

    public UIDragAndDropController(GameObject[] draggables, GameObject[] dropLocations, Transform draggingLayer)
    {
        m_draggables = draggables;
        m_dropLocations = dropLocations;
        m_draggingLayer = draggingLayer;

        m_raycastPointerEventData = new PointerEventData(EventSystem.current);
    }

    /// <summary>
    /// Raycasts at the current mouse position into one reused list, and returns the first hit, in
    /// the order RaycastAll gives, that is in objectsToCheck and is not excluding; returns null if
    /// none.
    /// </summary>
    private GameObject FindObjectContainingPointer(GameObject[] objectsToCheck, GameObject excluding = null)
    {
        m_raycastResults.Clear();
        m_raycastPointerEventData.position = Input.mousePosition;
        EventSystem.current.RaycastAll(m_raycastPointerEventData, m_raycastResults);

        for(int i = 0; i < m_raycastResults.Count; i ++)
        {
            GameObject objectFound = Array.Find(objectsToCheck, x => x == m_raycastResults[i].gameObject);

            if(objectFound != null && objectFound != excluding)
            {
               return objectFound;
            }
        }

        return null;
    }

    public void OnUpdate()
    {
        switch(m_state)
        {
            case State.NONE:
                UpdateNoneState();
                break;
            case State.DRAGGING:
                UpdateDraggingState();
                break;
            case State.SNAPPING:
                UpdateSnappingState();
                break;
        }

        // The scale tween runs through both dragging and snapping, on the app time channel like
        // every tween here.
        if(m_currentlyDragging != null)
        {
            m_currentlyDragging.transform.localScale = m_selectingTween.UpdateWithDeltaX(LordeRix.Time.getDeltaTime(TimeChannel.APP));
        }
    }

    private void UpdateNoneState()
    {
        // Picks up only on the frame the primary button goes down.
        if(Input.GetMouseButtonDown(0))
        {
            // Get object
            m_currentlyDragging = FindObjectContainingPointer(m_draggables);

            if(m_currentlyDragging)
            {
                m_currentlyDraggingStartPos = m_currentlyDragging.transform.position;
                m_currentlyDraggingStartScale = m_currentlyDragging.transform.localScale;

                m_currentlyDraggingStartLayer = m_currentlyDragging.transform.parent;
                m_currentlyDraggingStartLayerOrder = m_currentlyDragging.transform.GetSiblingIndex();

                // Keeping the world position leaves the object visually in place; as last sibling
                // on the dragging layer it draws above other UI.
                m_currentlyDragging.transform.SetParent(m_draggingLayer, true);
                m_currentlyDragging.transform.SetAsLastSibling();

                m_state = State.DRAGGING;
                m_selectingTween.Initialise(0, k_snapDuration, m_currentlyDraggingStartScale, m_currentlyDraggingStartScale * k_selectedScale, EasingType.BACK_EASE_INOUT);

                OnDraggingStarted.Invoke(m_currentlyDragging);
            }
        }
    }

    private void UpdateDraggingState()
    {
        if(!Input.GetMouseButton(0))
        {
            m_state = State.SNAPPING;
            m_selectingTween.Initialise(0, k_snapDuration, m_currentlyDraggingStartScale * k_selectedScale, m_currentlyDraggingStartScale, EasingType.BACK_EASE_INOUT);

            // Check Collision
            GameObject collided = null;
            
            // The held object is itself under the pointer, so it is excluded.
            collided = FindObjectContainingPointer(m_draggables, m_currentlyDragging);

            if(collided != null)
            {
                m_currentlySwapping = collided;

                m_currentlyDraggingDestLayer = m_currentlySwapping.transform.parent;
                m_currentlyDraggingDestLayerOrder = m_currentlySwapping.transform.GetSiblingIndex();
                // The start order was read before the held object left its parent and the target's
                // order after, so one is adjusted for the later inserts, target first. Held at 1,
                // target read as 3 (4 before pickup): dest becomes 4, so target goes back to 1 and
                // held to 4. Held at 4, target at 1: start becomes 3, so target lands at 3 and
                // held at 1, leaving them at 4 and 1.
                if(m_currentlyDraggingDestLayer == m_currentlyDraggingStartLayer)
                {
                    if(m_currentlyDraggingDestLayerOrder >= m_currentlyDraggingStartLayerOrder)
                        m_currentlyDraggingDestLayerOrder++;
                    else
                        m_currentlyDraggingStartLayerOrder--;
                }

                // The target is lifted too, so it draws above others while it moves to the held
                // object's pickup position.
                m_currentlySwapping.transform.SetParent(m_draggingLayer, true);
                m_currentlySwapping.transform.SetAsLastSibling();

                m_snappingTween.Initialise(0, k_snapDuration, m_currentlyDragging.transform.position, m_currentlySwapping.transform.position, EasingType.QUAD_EASE_INOUT);
                m_swappingTween.Initialise(0, k_snapDuration, m_currentlySwapping.transform.position, m_currentlyDraggingStartPos, EasingType.QUAD_EASE_INOUT);
            }
            else
            {
                // Drop locations count only when no other draggable is under the pointer.
                GameObject collidedDropLocation = FindObjectContainingPointer(m_dropLocations); 

                if(collidedDropLocation != null)
                {
                    m_currentDropLocation = collidedDropLocation;

                    m_currentlyDraggingDestLayer = m_currentDropLocation.transform;
                    // Using childCount as the index appends the object as the drop location's last
                    // child.
                    m_currentlyDraggingDestLayerOrder = m_currentDropLocation.transform.childCount;

                    m_snappingTween.Initialise(0, k_snapDuration, m_currentlyDragging.transform.position, m_currentDropLocation.transform.position, EasingType.QUAD_EASE_INOUT);
                }
                else
                {
                    // With no target, the object goes back to its original parent, index and
                    // position, and OnDropped later receives a null location.
                    m_currentlyDraggingDestLayer = m_currentlyDraggingStartLayer;
                    m_currentlyDraggingDestLayerOrder = m_currentlyDraggingStartLayerOrder;

                    m_snappingTween.Initialise(0, k_snapDuration, m_currentlyDragging.transform.position, m_currentlyDraggingStartPos, EasingType.QUAD_EASE_INOUT);
                }
            }
        }
        else
        {
             Vector3 pos = m_currentlyDragging.transform.position;
             Vector3 delta = (Input.mousePosition - pos).normalized;
             delta.z = 0;

             float distance = Vector2.Distance(Input.mousePosition, pos);
             // Closes the gap at distance / 0.05 per second, capped at the full gap. A 100 pixel
             // gap with dt 0.02 moves 40, and any dt of 0.05 or more lands on the pointer.
             float distanceToMove = Mathf.Min(distance, distance / k_followDuration * LordeRix.Time.getDeltaTime(TimeChannel.APP));
             Vector3 movementDelta = delta *distanceToMove;
             
             m_currentlyDragging.transform.Translate(movementDelta);
        }
    }

    private void UpdateSnappingState()
    {
        bool objectSwapped = false;

        // Both tweens share the snap duration and start on the same frame, so the swapped object
        // is reparented before the held one, which is the order the index adjustment relies on.
        if(m_currentlySwapping != null)
        {
            m_currentlySwapping.transform.position = m_swappingTween.UpdateWithDeltaX(LordeRix.Time.getDeltaTime(TimeChannel.APP));

            if(m_swappingTween.IsFinished())
            {
                // Ensure currentlySwapping ends up in the correct place
                m_currentlySwapping.transform.SetParent(m_currentlyDraggingStartLayer, true);
                m_currentlySwapping.transform.SetSiblingIndex(m_currentlyDraggingStartLayerOrder);

                OnSwapped.Invoke(m_currentlyDragging, m_currentlySwapping);

                m_currentlySwapping = null;
                objectSwapped = true;
            }
        }

        m_currentlyDragging.transform.position = m_snappingTween.UpdateWithDeltaX(LordeRix.Time.getDeltaTime(TimeChannel.APP));

        if(m_snappingTween.IsFinished())
        {
            m_state = State.NONE;

            m_currentlyDragging.transform.SetParent(m_currentlyDraggingDestLayer, true);
            m_currentlyDragging.transform.SetSiblingIndex(m_currentlyDraggingDestLayerOrder);

            // A swap reports OnSwapped only; OnDropped fires for drop locations and for returns
            // home.
            if(!objectSwapped)
            {
                OnDropped.Invoke(m_currentlyDragging, m_currentDropLocation);
            }
    
            // Cleared so the next press starts fresh; the swap target was already cleared above.
            m_currentlyDragging = null;
            m_currentDropLocation = null;
        }
    }
}
