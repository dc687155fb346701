// Stand-in for UnityEngine (Unity engine): components attached to game objects.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Base class of everything attached to a GameObject. Components are made only by
    /// GameObject.AddComponent, which sets the owner.
    /// </summary>
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject != null ? m_gameObject.m_transform : null; }
        }

        /// <summary>
        /// Unity components always belong to a game object, so their name is always that object's
        /// name; a component with no owner here keeps a name of its own instead.
        /// </summary>
        internal override string GetName()
        {
            return m_gameObject != null ? m_gameObject.name : base.GetName();
        }

        internal override void SetName(string in_name)
        {
            if (m_gameObject != null)
            {
                m_gameObject.name = in_name;
            }
            else
            {
                base.SetName(in_name);
            }
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return m_gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_gameObject.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return m_gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_gameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_gameObject.GetComponentInParent<T>();
        }
    }
}
