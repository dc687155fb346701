// Stand-in for UnityEngine (Unity engine): game objects (components, active flags, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>An object in a scene: a transform and the components attached to it.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_isAsset;
        internal bool m_dontDestroyOnLoad;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false, false)
        {
            if (components != null)
            {
                foreach (Type l_type in components)
                {
                    AddComponent(l_type);
                }
            }
        }

        /// <summary>A game object with a Transform or a RectTransform; an asset (a prefab) lives outside the scene.</summary>
        internal GameObject(string in_name, bool in_rectTransform, bool in_asset)
        {
            this.name = in_name;
            m_isAsset = in_asset;
            m_transform = in_rectTransform ? new RectTransform() : new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            if (!in_asset)
            {
                Engine.Register(this);
            }
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is accepted here, while Unity allows only layers 0 to 31 and logs an error for
        /// any other value.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        /// <summary>Active itself and under active parents (never for an asset).</summary>
        public bool activeInHierarchy
        {
            get
            {
                if (!m_activeSelf || m_isAsset)
                {
                    return false;
                }
                Transform l_parent = m_transform.m_parent;
                return l_parent == null || l_parent.m_gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (value == m_activeSelf)
            {
                return;
            }
            bool l_wasActive = activeInHierarchy;
            m_activeSelf = value;
            bool l_isActive = activeInHierarchy;
            if (l_wasActive != l_isActive)
            {
                if (l_isActive)
                {
                    Engine.Activate(this);
                }
                else
                {
                    Engine.Deactivate(this);
                }
            }
        }

        #region Components

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Adds a component (first the ones its [RequireComponent] asks for). A RectTransform
        /// replaces the Transform. On an active object a script gets Awake then OnEnable at once.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_transform is RectTransform))
                {
                    UseRectTransform();
                }
                return m_transform;
            }
            // Only [RequireComponent] is read here; Unity also honours [DisallowMultipleComponent]
            // and refuses a second component of such a type, while this stub simply adds another
            // one.
            foreach (RequireComponent l_require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                AddRequired(l_require.m_Type0);
                AddRequired(l_require.m_Type1);
                AddRequired(l_require.m_Type2);
            }

            Component l_component = (Component)Activator.CreateInstance(componentType, true);
            Attach(l_component);
            MonoBehaviour l_behaviour = l_component as MonoBehaviour;
            if (l_behaviour != null && !m_isAsset)
            {
                Engine.ActivateBehaviour(l_behaviour);
            }
            return l_component;
        }

        private void AddRequired(Type in_type)
        {
            if (in_type != null && GetComponentOfType(in_type) == null)
            {
                AddComponent(in_type);
            }
        }

        /// <summary>Attaches a new component without running its life cycle.</summary>
        internal void Attach(Component in_component)
        {
            in_component.m_gameObject = this;
            m_components.Add(in_component);
            MonoBehaviour l_behaviour = in_component as MonoBehaviour;
            if (l_behaviour != null && !m_isAsset)
            {
                Engine.Register(l_behaviour);
            }
        }

        /// <summary>Swaps the Transform for a RectTransform that keeps its place, parent and children.</summary>
        private void UseRectTransform()
        {
            Transform l_old = m_transform;
            RectTransform l_new = new RectTransform();
            l_new.m_gameObject = this;
            l_new.m_localPosition = l_old.m_localPosition;
            l_new.m_localRotation = l_old.m_localRotation;
            l_new.m_localScale = l_old.m_localScale;
            l_new.m_parent = l_old.m_parent;
            if (l_old.m_parent != null)
            {
                List<Transform> l_siblings = l_old.m_parent.m_children;
                l_siblings[l_siblings.IndexOf(l_old)] = l_new;
            }
            foreach (Transform l_child in l_old.m_children)
            {
                l_child.m_parent = l_new;
                l_new.m_children.Add(l_child);
            }
            l_old.m_children.Clear();
            l_old.m_destroyed = true;
            m_components[m_components.IndexOf(l_old)] = l_new;
            m_transform = l_new;
        }

        internal Component GetComponentOfType(Type in_type)
        {
            foreach (Component l_component in m_components)
            {
                if (in_type.IsInstanceOfType(l_component))
                {
                    return l_component;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component l_component in m_components)
            {
                if (l_component is T)
                {
                    return (T)(object)l_component;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> l_found = new List<T>();
            CollectComponents(l_found);
            return l_found.ToArray();
        }

        private void CollectComponents<T>(List<T> in_found)
        {
            foreach (Component l_component in m_components)
            {
                if (l_component is T)
                {
                    in_found.Add((T)(object)l_component);
                }
            }
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        /// <summary>The first T on this object (whatever its active state) or its descendants, depth first; inactive descendants only when asked.</summary>
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            // Unity skips an inactive object itself when includeInactive is false and then returns
            // null, whereas this stub checks the object's own components first in every case.
            T l_found = GetComponent<T>();
            if (l_found != null)
            {
                return l_found;
            }
            foreach (Transform l_child in m_transform.m_children)
            {
                if (!includeInactive && !l_child.m_gameObject.activeInHierarchy)
                {
                    continue;
                }
                l_found = l_child.m_gameObject.GetComponentInChildren<T>(includeInactive);
                if (l_found != null)
                {
                    return l_found;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> l_found = new List<T>();
            CollectInChildren(l_found, includeInactive);
            return l_found.ToArray();
        }

        private void CollectInChildren<T>(List<T> in_found, bool in_includeInactive)
        {
            if (!in_includeInactive && !activeInHierarchy)
            {
                return;
            }
            CollectComponents(in_found);
            foreach (Transform l_child in m_transform.m_children)
            {
                l_child.m_gameObject.CollectInChildren(in_found, in_includeInactive);
            }
        }

        /// <summary>The first T on this object or its parents that are active in the hierarchy.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform l_transform = m_transform; l_transform != null; l_transform = l_transform.m_parent)
            {
                GameObject l_object = l_transform.m_gameObject;
                if (!l_object.activeInHierarchy)
                {
                    continue;
                }
                T l_found = l_object.GetComponent<T>();
                if (l_found != null)
                {
                    return l_found;
                }
            }
            return default(T);
        }

        #endregion

        /// <summary>
        /// The first active game object with that name; a name with '/' is a path ending at the
        /// object ("Canvas/Panel"), and a leading '/' anchors it at a root object.
        /// </summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            bool l_fromRoot = name[0] == '/';
            string[] l_parts = name.Trim('/').Split('/');
            foreach (GameObject l_object in Engine.SceneObjects())
            {
                if (!l_object.activeInHierarchy || l_object.name != l_parts[l_parts.Length - 1])
                {
                    continue;
                }
                Transform l_transform = l_object.m_transform;
                bool l_matches = true;
                for (int i = l_parts.Length - 2; i >= 0 && l_matches; i--)
                {
                    l_transform = l_transform.m_parent;
                    l_matches = l_transform != null && l_transform.m_gameObject.name == l_parts[i];
                }
                if (l_matches && (!l_fromRoot || l_transform.m_parent == null))
                {
                    return l_object;
                }
            }
            return null;
        }
    }
}
