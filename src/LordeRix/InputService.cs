using System;
using System.Collections.Generic;
using UnityEngine;

namespace LordeRix
{
    /// <summary>
    /// One pointer stream (the first touch, or the mouse when no finger is down) handed to one
    /// subscriber at a time. A press goes, from down to up, to the subscriber with the highest
    /// priority when it began; among equal priorities the latest subscription wins. Positions are
    /// in screen coordinates.
    /// </summary>
    public class InputService : Service
    {
        private class Subscriber
        {
            public InputSubscribers.Desc Desc;
            public Action<Vector2> OnDown;
            public Action<Vector2> OnDrag;
            public Action<Vector2> OnUp;
            public Action<Vector2> OnCancel;
        }

        private enum PressSource
        {
            NONE,
            TOUCH,
            MOUSE,
        }

        private readonly List<Subscriber> m_subscribers = new List<Subscriber>();
        private Subscriber m_pressTarget;
        private PressSource m_pressSource = PressSource.NONE;
        private Vector2 m_pressPosition;

        public InputService()
        {
        }

        /// <summary>
        /// Subscribing again with the same descriptor replaces the earlier callbacks. in_onCancel
        /// is called instead of in_onUp when the system cancels the touch or the application
        /// pauses during a press. Any callback may be null.
        /// </summary>
        public void Subscribe(InputSubscribers.Desc in_desc, Action<Vector2> in_onDown, Action<Vector2> in_onDrag, Action<Vector2> in_onUp, Action<Vector2> in_onCancel = null)
        {
            Unsubscribe(in_desc);
            m_subscribers.Add(new Subscriber
            {
                Desc = in_desc,
                OnDown = in_onDown,
                OnDrag = in_onDrag,
                OnUp = in_onUp,
                OnCancel = in_onCancel,
            });
        }

        /// <summary>
        /// A press in progress for this subscriber is dropped without further calls.
        /// </summary>
        public void Unsubscribe(InputSubscribers.Desc in_desc)
        {
            for (int i = m_subscribers.Count - 1; i >= 0; --i)
            {
                if (m_subscribers[i].Desc == in_desc)
                {
                    if (m_pressTarget == m_subscribers[i])
                    {
                        m_pressTarget = null;
                    }

                    m_subscribers.RemoveAt(i);
                }
            }
        }

        public override void ServiceUpdate()
        {
            if (Input.touchCount > 0 && m_pressSource != PressSource.MOUSE)
            {
                UpdateTouch(Input.GetTouch(0));
            }
            else if (m_pressSource == PressSource.TOUCH)
            {
                // The finger left without an Ended phase being seen.
                EndPress(m_pressPosition, false);
            }
            else if (Input.touchCount == 0)
            {
                UpdateMouse();
            }
        }

        public override void OnApplicationPause()
        {
            if (m_pressSource != PressSource.NONE)
            {
                EndPress(m_pressPosition, true);
            }
        }

        public override void OnUnregister()
        {
            m_subscribers.Clear();
            m_pressTarget = null;
            m_pressSource = PressSource.NONE;
        }

        private void UpdateTouch(Touch in_touch)
        {
            Vector2 position = in_touch.position;
            TouchPhase phase = in_touch.phase;

            if (m_pressSource == PressSource.NONE)
            {
                // A touch that is already over (its last phase stays readable) starts nothing.
                if (phase != TouchPhase.Ended && phase != TouchPhase.Canceled)
                {
                    BeginPress(position, PressSource.TOUCH);
                }
            }
            else if (phase == TouchPhase.Ended)
            {
                EndPress(position, false);
            }
            else if (phase == TouchPhase.Canceled)
            {
                EndPress(position, true);
            }
            else
            {
                Drag(position);
            }
        }

        private void UpdateMouse()
        {
            Vector2 position = Input.mousePosition;

            if (m_pressSource == PressSource.NONE && Input.GetMouseButtonDown(0))
            {
                BeginPress(position, PressSource.MOUSE);
            }
            else if (m_pressSource == PressSource.MOUSE && Input.GetMouseButton(0))
            {
                Drag(position);
            }

            if (m_pressSource == PressSource.MOUSE && (Input.GetMouseButtonUp(0) || !Input.GetMouseButton(0)))
            {
                EndPress(position, false);
            }
        }

        private void BeginPress(Vector2 in_position, PressSource in_source)
        {
            m_pressSource = in_source;
            m_pressPosition = in_position;
            m_pressTarget = FindTopSubscriber();

            if (m_pressTarget != null && m_pressTarget.OnDown != null)
            {
                m_pressTarget.OnDown(in_position);
            }
        }

        private void Drag(Vector2 in_position)
        {
            m_pressPosition = in_position;

            if (m_pressTarget != null && m_pressTarget.OnDrag != null)
            {
                m_pressTarget.OnDrag(in_position);
            }
        }

        private void EndPress(Vector2 in_position, bool in_cancelled)
        {
            Subscriber target = m_pressTarget;
            m_pressTarget = null;
            m_pressSource = PressSource.NONE;
            m_pressPosition = in_position;

            if (target == null)
            {
                return;
            }

            Action<Vector2> callback = in_cancelled ? target.OnCancel : target.OnUp;
            if (callback != null)
            {
                callback(in_position);
            }
        }

        private Subscriber FindTopSubscriber()
        {
            Subscriber top = null;
            for (int i = 0; i < m_subscribers.Count; ++i)
            {
                if (top == null || m_subscribers[i].Desc.GetPriority() >= top.Desc.GetPriority())
                {
                    top = m_subscribers[i];
                }
            }

            return top;
        }
    }
}
