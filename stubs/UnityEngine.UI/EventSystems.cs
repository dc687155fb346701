// Stand-in for UnityEngine.EventSystems (Unity UI): UIBehaviour, the pointer and drag handler
// interfaces, PointerEventData and EventSystem.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.EventSystems
{
    /// <summary>Base class of the UI components. Its messages are virtual so UI classes can extend them.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }
    }

    /// <summary>Marks an interface whose methods the event system calls.</summary>
    public interface IEventSystemHandler
    {
    }

    /// <summary>Called when a pointer goes down on the object.</summary>
    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    /// <summary>Called when a pointer that went down on the object goes up.</summary>
    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    /// <summary>Called when a pointer goes down and up on the same object.</summary>
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    /// <summary>Called when a drag starts on the object.</summary>
    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    /// <summary>Called each time the pointer moves during a drag.</summary>
    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    /// <summary>Called when a drag ends.</summary>
    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    /// <summary>The data handed to event handlers.</summary>
    public class BaseEventData
    {
        private readonly EventSystem m_eventSystem;

        public BaseEventData(EventSystem in_eventSystem)
        {
            m_eventSystem = in_eventSystem;
        }
    }

    /// <summary>The data of one pointer (touch or mouse) event.</summary>
    public class PointerEventData : BaseEventData
    {
        /// <summary>The objects the pointer is over, as the sender of the event lists them.</summary>
        public List<GameObject> hovered = new List<GameObject>();

        public PointerEventData(EventSystem in_eventSystem) : base(in_eventSystem)
        {
        }

        /// <summary>The pointer's screen position.</summary>
        public Vector2 position { get; set; }

        /// <summary>The screen movement since the last event.</summary>
        public Vector2 delta { get; set; }

        /// <summary>
        /// The camera of the canvas that the press hit; null for a screen-space overlay canvas. The
        /// setter is the stand-in's (Unity derives it from the press raycast): the sender of the
        /// event sets it.
        /// </summary>
        public Camera pressEventCamera { get; set; }
    }

    /// <summary>A hit of a UI raycast.</summary>
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    /// <summary>
    /// The scene's event system. The stand-in has no raycasters: input is sent to handlers by the
    /// host, so RaycastAll finds nothing and the pointer is never over a UI object.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_eventSystems = new List<EventSystem>();

        /// <summary>The first enabled event system, or null.</summary>
        public static EventSystem current
        {
            get
            {
                // A destroyed system compares equal to null; drop it.
                s_eventSystems.RemoveAll(in_system => in_system == null);
                return s_eventSystems.Count > 0 ? s_eventSystems[0] : null;
            }
        }

        public bool IsPointerOverGameObject()
        {
            return false;
        }

        public void RaycastAll(PointerEventData in_eventData, List<RaycastResult> in_raycastResults)
        {
            in_raycastResults.Clear();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_eventSystems.Contains(this))
            {
                s_eventSystems.Add(this);
            }
        }

        protected override void OnDisable()
        {
            s_eventSystems.Remove(this);
            base.OnDisable();
        }
    }
}
