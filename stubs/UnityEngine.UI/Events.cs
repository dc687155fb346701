// Stand-in for UnityEngine.Events (Unity engine): UnityEvent and UnityAction, the listener lists
// behind the UI's onClick and onValueChanged.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>A listener with no argument.</summary>
    public delegate void UnityAction();

    /// <summary>A listener with one argument.</summary>
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// The listener list shared by the UnityEvent types. Invoke calls the listeners in the order
    /// they were added; listeners added or removed during an Invoke take effect from the next one.
    /// </summary>
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> m_listeners = new List<Delegate>();

        /// <summary>Removes every listener added from code.</summary>
        public void RemoveAllListeners()
        {
            m_listeners.Clear();
        }

        protected void AddDelegate(Delegate in_listener)
        {
            if (in_listener == null)
            {
                throw new ArgumentNullException("call");
            }
            m_listeners.Add(in_listener);
        }

        protected void RemoveDelegate(Delegate in_listener)
        {
            // Unity removes every call to the same target and method.
            m_listeners.RemoveAll(in_call => in_call.Equals(in_listener));
        }

        protected Delegate[] GetDelegates()
        {
            return m_listeners.ToArray();
        }
    }

    /// <summary>An event with no argument.</summary>
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction in_call)
        {
            AddDelegate(in_call);
        }

        public void RemoveListener(UnityAction in_call)
        {
            RemoveDelegate(in_call);
        }

        public void Invoke()
        {
            foreach (Delegate call in GetDelegates())
            {
                ((UnityAction)call)();
            }
        }
    }

    /// <summary>An event with one argument.</summary>
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> in_call)
        {
            AddDelegate(in_call);
        }

        public void RemoveListener(UnityAction<T0> in_call)
        {
            RemoveDelegate(in_call);
        }

        public void Invoke(T0 in_arg0)
        {
            foreach (Delegate call in GetDelegates())
            {
                ((UnityAction<T0>)call)(in_arg0);
            }
        }
    }
}
