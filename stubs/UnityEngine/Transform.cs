// Stand-in for UnityEngine (Unity engine): the transform hierarchy (parent, children, positions,
// rotations and scales that compose) and RectTransform's layout values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Position, rotation, scale, parent and children of a GameObject.</summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition = Vector3.zero;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        #region Hierarchy

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform l_root = this;
                while (l_root.m_parent != null)
                {
                    l_root = l_root.m_parent;
                }
                return l_root;
            }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_children.Count)
            {
                // Unity reports this case with a UnityException carrying the same message; this
                // stub throws ArgumentOutOfRangeException instead.
                throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
            }
            return m_children[index];
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        /// <summary>Moves under a new parent (null: a root), keeping the world place when worldPositionStays.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_parent)
            {
                return;
            }
            for (Transform l_up = parent; l_up != null; l_up = l_up.m_parent)
            {
                if (l_up == this)
                {
                    Debug.LogError("Cannot make " + name + " a child of its own descendant");
                    return;
                }
            }
            bool l_wasActive = gameObject.activeInHierarchy;
            Vector3 l_position = position;
            Quaternion l_rotation = rotation;
            Vector3 l_scale = lossyScale;

            AttachTo(parent);

            if (worldPositionStays)
            {
                position = l_position;
                rotation = l_rotation;
                Vector3 l_parentScale = m_parent != null ? m_parent.lossyScale : Vector3.one;
                m_localScale = new Vector3(Divide(l_scale.x, l_parentScale.x), Divide(l_scale.y, l_parentScale.y), Divide(l_scale.z, l_parentScale.z));
            }

            bool l_isActive = gameObject.activeInHierarchy;
            if (l_wasActive != l_isActive)
            {
                if (l_isActive)
                {
                    Engine.Activate(gameObject);
                }
                else
                {
                    Engine.Deactivate(gameObject);
                }
            }
        }

        /// <summary>Changes the parent only, no life cycle and no position change.</summary>
        internal void AttachTo(Transform in_parent)
        {
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
            }
            m_parent = in_parent;
            if (in_parent != null)
            {
                in_parent.m_children.Add(this);
            }
        }

        /// <summary>The child at a path of names under this transform ("Panel/Button"), inactive ones too, or null.</summary>
        public Transform Find(string n)
        {
            if (n == null)
            {
                return null;
            }
            Transform l_current = this;
            foreach (string l_part in n.Split('/'))
            {
                if (l_part.Length == 0)
                {
                    continue;
                }
                Transform l_next = null;
                foreach (Transform l_child in l_current.m_children)
                {
                    if (l_child.name == l_part)
                    {
                        l_next = l_child;
                        break;
                    }
                }
                if (l_next == null)
                {
                    return null;
                }
                l_current = l_next;
            }
            return l_current;
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(m_children).GetEnumerator();
        }

        public int GetSiblingIndex()
        {
            // This stub gives 0 for every root transform; Unity gives the root's index among the
            // scene's root objects.
            return m_parent != null ? m_parent.m_children.IndexOf(this) : 0;
        }

        public void SetSiblingIndex(int index)
        {
            // On a root transform this stub does nothing; Unity reorders the scene's root objects.
            if (m_parent == null)
            {
                return;
            }
            List<Transform> l_siblings = m_parent.m_children;
            l_siblings.Remove(this);
            l_siblings.Insert(Math.Max(0, Math.Min(index, l_siblings.Count)), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        #endregion

        #region Local values

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_localRotation; }
            set { m_localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_localRotation.eulerAngles; }
            set { m_localRotation = Quaternion.Euler(value); }
        }

        #endregion

        #region World values

        public Vector3 position
        {
            get { return m_parent != null ? m_parent.TransformPoint(m_localPosition) : m_localPosition; }
            set { localPosition = m_parent != null ? m_parent.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return m_parent != null ? m_parent.rotation * m_localRotation : m_localRotation; }
            set { m_localRotation = m_parent != null ? Quaternion.Inverse(m_parent.rotation) * value : value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>The world scale, ignoring the skew that rotated parents can cause (as Unity's approximation).</summary>
        public Vector3 lossyScale
        {
            get { return m_parent != null ? Vector3.Scale(m_parent.lossyScale, m_localScale) : m_localScale; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = FromToRotation(Vector3.right, value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = FromToRotation(Vector3.up, value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 l_local = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
                return m_parent != null ? m_parent.localToWorldMatrix * l_local : l_local;
            }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get { return localToWorldMatrix.inverse; }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 l_point = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, position);
            return m_parent != null ? m_parent.TransformPoint(l_point) : l_point;
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 l_point = m_parent != null ? m_parent.InverseTransformPoint(position) : position;
            l_point = Quaternion.Inverse(m_localRotation) * (l_point - m_localPosition);
            return new Vector3(Divide(l_point.x, m_localScale.x), Divide(l_point.y, m_localScale.y), Divide(l_point.z, m_localScale.z));
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        #endregion

        #region Moves

        public void Translate(Vector3 translation)
        {
            position = position + TransformDirection(translation);
        }

        public void Translate(float x, float y, float z)
        {
            Translate(new Vector3(x, y, z));
        }

        public void Rotate(Vector3 eulers)
        {
            m_localRotation = m_localRotation * Quaternion.Euler(eulers);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle));
        }

        public void Rotate(Vector3 axis, float angle)
        {
            m_localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);
        }

        #endregion

        private static float Divide(float in_value, float in_by)
        {
            return in_by != 0f ? in_value / in_by : 0f;
        }

        /// <summary>The rotation that turns direction in_from onto direction in_to.</summary>
        private static Quaternion FromToRotation(Vector3 in_from, Vector3 in_to)
        {
            Vector3 l_from = in_from.normalized;
            Vector3 l_to = in_to.normalized;
            float l_dot = Mathf.Clamp(Vector3.Dot(l_from, l_to), -1f, 1f);
            Vector3 l_axis = Vector3.Cross(l_from, l_to);
            if (l_axis.sqrMagnitude < 1e-12f)
            {
                if (l_dot > 0f)
                {
                    return Quaternion.identity;
                }
                l_axis = Mathf.Abs(l_from.x) < 0.9f ? Vector3.Cross(l_from, Vector3.right) : Vector3.Cross(l_from, Vector3.up);
            }
            return Quaternion.AngleAxis((float)(Math.Acos(l_dot) * 180.0 / Math.PI), l_axis.normalized);
        }
    }

    /// <summary>
    /// A transform for UI layout. The anchored position is the pivot's place from the anchors'
    /// reference point in the parent's rect; sizes and anchors are plain values.
    /// </summary>
    public class RectTransform : Transform
    {
        private Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_pivot = new Vector2(0.5f, 0.5f);
        private Vector2 m_sizeDelta = new Vector2(100f, 100f);

        /// <summary>The rect in local space: size from sizeDelta and the stretch of the anchors over the parent's rect.</summary>
        public Rect rect
        {
            get
            {
                Vector2 l_parentSize = ParentSize();
                float l_width = m_sizeDelta.x + (m_anchorMax.x - m_anchorMin.x) * l_parentSize.x;
                float l_height = m_sizeDelta.y + (m_anchorMax.y - m_anchorMin.y) * l_parentSize.y;
                return new Rect(-m_pivot.x * l_width, -m_pivot.y * l_height, l_width, l_height);
            }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 l_reference = AnchorReference();
                // Here localPosition is the stored value, so a later change to the parent's rect
                // shifts the anchored position instead of the child; in Unity the child keeps its
                // anchored position and moves with its anchors.
                return new Vector2(m_localPosition.x - l_reference.x, m_localPosition.y - l_reference.y);
            }
            set
            {
                Vector2 l_reference = AnchorReference();
                m_localPosition = new Vector3(value.x + l_reference.x, value.y + l_reference.y, m_localPosition.z);
            }
        }

        public Vector3 anchoredPosition3D
        {
            get
            {
                Vector2 l_anchored = anchoredPosition;
                return new Vector3(l_anchored.x, l_anchored.y, m_localPosition.z);
            }
            set
            {
                anchoredPosition = new Vector2(value.x, value.y);
                m_localPosition = new Vector3(m_localPosition.x, m_localPosition.y, value.z);
            }
        }

        public Vector2 sizeDelta
        {
            get { return m_sizeDelta; }
            set { KeepAnchoredPosition(() => m_sizeDelta = value); }
        }

        public Vector2 anchorMin
        {
            get { return m_anchorMin; }
            set { KeepAnchoredPosition(() => m_anchorMin = value); }
        }

        public Vector2 anchorMax
        {
            get { return m_anchorMax; }
            set { KeepAnchoredPosition(() => m_anchorMax = value); }
        }

        public Vector2 pivot
        {
            get { return m_pivot; }
            set { KeepAnchoredPosition(() => m_pivot = value); }
        }

        /// <summary>Fills the array with the rect's corners in world space: bottom left, top left, top right, bottom right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            Rect l_rect = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(l_rect.xMin, l_rect.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(l_rect.xMin, l_rect.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(l_rect.xMax, l_rect.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(l_rect.xMax, l_rect.yMin, 0f));
        }

        private void KeepAnchoredPosition(Action in_change)
        {
            Vector2 l_anchored = anchoredPosition;
            in_change();
            anchoredPosition = l_anchored;
        }

        private Vector2 ParentSize()
        {
            RectTransform l_parent = m_parent as RectTransform;
            if (l_parent == null)
            {
                return Vector2.zero;
            }
            Rect l_rect = l_parent.rect;
            return new Vector2(l_rect.width, l_rect.height);
        }

        /// <summary>Where anchoredPosition (0,0) sits in the parent's local space.</summary>
        private Vector2 AnchorReference()
        {
            RectTransform l_parent = m_parent as RectTransform;
            if (l_parent == null)
            {
                return Vector2.zero;
            }
            Rect l_parentRect = l_parent.rect;
            float l_x = l_parentRect.x + l_parentRect.width * (m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x);
            float l_y = l_parentRect.y + l_parentRect.height * (m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y);
            return new Vector2(l_x, l_y);
        }
    }
}
