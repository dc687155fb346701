// Stand-in for UnityEngine (Unity engine): colliders, ray casts (against mesh colliders' triangles), 2D point tests (box colliders), gravity and layers. No bodies are simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The layer names (the stand-in for the project's layer settings): Unity's built-in layers and
    /// the project layers that the code asks for.
    /// </summary>
    public struct LayerMask
    {
        private static readonly string[] s_names = MakeNames();

        private static string[] MakeNames()
        {
            string[] l_names = new string[32];
            l_names[0] = "Default";
            l_names[1] = "TransparentFX";
            l_names[2] = "Ignore Raycast";
            l_names[4] = "Water";
            l_names[5] = "UI";
            l_names[8] = "InvisibleTouch";
            l_names[9] = "Sticker";
            return l_names;
        }

        /// <summary>The layer's index, or -1 for a name that is not a layer.</summary>
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < s_names.Length; i++)
            {
                if (s_names[i] != null && s_names[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>The layer's name, or "" for an unnamed layer.</summary>
        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= s_names.Length || s_names[layer] == null)
            {
                return string.Empty;
            }
            return s_names[layer];
        }
    }

    /// <summary>
    /// What a ray cast hit.
    /// </summary>
    public struct RaycastHit
    {
        private Collider m_collider;
        private Vector3 m_point;
        private float m_distance;

        internal RaycastHit(Collider in_collider, Vector3 in_point, float in_distance)
        {
            m_collider = in_collider;
            m_point = in_point;
            m_distance = in_distance;
        }

        public Collider collider
        {
            get { return m_collider; }
        }

        internal float Distance
        {
            get { return m_distance; }
        }
    }

    /// <summary>
    /// Base class of the 3D colliders. A plain collider is never hit; MeshCollider tests its mesh.
    /// </summary>
    public class Collider : Component
    {
        private bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        /// <summary>The nearest hit of the ray within in_maxDistance, in world space.</summary>
        internal virtual bool CastRay(Ray in_ray, float in_maxDistance, out float out_distance)
        {
            out_distance = 0f;
            return false;
        }
    }

    /// <summary>
    /// A collider shaped like a mesh; ray casts test its triangles (either face).
    /// </summary>
    public sealed class MeshCollider : Collider
    {
        private Mesh m_sharedMesh;

        public Mesh sharedMesh
        {
            get { return m_sharedMesh; }
            set { m_sharedMesh = value; }
        }

        internal override bool CastRay(Ray in_ray, float in_maxDistance, out float out_distance)
        {
            out_distance = 0f;
            if (m_sharedMesh == null || transform == null)
            {
                return false;
            }
            Vector3[] l_local = m_sharedMesh.VertexArray;
            Vector3[] l_world = new Vector3[l_local.Length];
            for (int i = 0; i < l_local.Length; i++)
            {
                l_world[i] = transform.TransformPoint(l_local[i]);
            }
            bool l_hit = false;
            float l_nearest = in_maxDistance;
            foreach (int[] l_triangles in m_sharedMesh.TriangleLists())
            {
                for (int i = 0; i + 2 < l_triangles.Length; i += 3)
                {
                    int l_a = l_triangles[i];
                    int l_b = l_triangles[i + 1];
                    int l_c = l_triangles[i + 2];
                    if (l_a < 0 || l_b < 0 || l_c < 0 || l_a >= l_world.Length || l_b >= l_world.Length || l_c >= l_world.Length)
                    {
                        continue;
                    }
                    float l_distance;
                    if (RayTriangle(in_ray, l_world[l_a], l_world[l_b], l_world[l_c], out l_distance) && l_distance <= l_nearest)
                    {
                        l_nearest = l_distance;
                        l_hit = true;
                    }
                }
            }
            out_distance = l_nearest;
            return l_hit;
        }

        /// <summary>Moller-Trumbore: where the ray meets the triangle, if it does (either face).</summary>
        private static bool RayTriangle(Ray in_ray, Vector3 in_a, Vector3 in_b, Vector3 in_c, out float out_distance)
        {
            const float k_epsilon = 1E-7f;
            out_distance = 0f;
            Vector3 l_edge1 = in_b - in_a;
            Vector3 l_edge2 = in_c - in_a;
            Vector3 l_p = Vector3.Cross(in_ray.direction, l_edge2);
            float l_det = Vector3.Dot(l_edge1, l_p);
            if (Math.Abs(l_det) < k_epsilon)
            {
                return false;
            }
            float l_invDet = 1f / l_det;
            Vector3 l_t = in_ray.origin - in_a;
            float l_u = Vector3.Dot(l_t, l_p) * l_invDet;
            if (l_u < 0f || l_u > 1f)
            {
                return false;
            }
            Vector3 l_q = Vector3.Cross(l_t, l_edge1);
            float l_v = Vector3.Dot(in_ray.direction, l_q) * l_invDet;
            if (l_v < 0f || l_u + l_v > 1f)
            {
                return false;
            }
            out_distance = Vector3.Dot(l_edge2, l_q) * l_invDet;
            return out_distance >= 0f;
        }
    }

    /// <summary>
    /// Base class of the 2D colliders. A plain one holds no point.
    /// </summary>
    public class Collider2D : Behaviour
    {
        public bool OverlapPoint(Vector2 point)
        {
            if (!isActiveAndEnabled || transform == null)
            {
                return false;
            }
            return ContainsLocal(transform.InverseTransformPoint(point));
        }

        internal virtual bool ContainsLocal(Vector2 in_localPoint)
        {
            return false;
        }
    }

    /// <summary>
    /// A 2D box in the object's own space. As in Unity, it takes the size of the sprite of the
    /// SpriteRenderer beside it (read when first used), else one unit square.
    /// </summary>
    public sealed class BoxCollider2D : Collider2D
    {
        private bool m_shaped;
        private Vector2 m_size = Vector2.one;
        private Vector2 m_offset = Vector2.zero;

        internal override bool ContainsLocal(Vector2 in_localPoint)
        {
            if (!m_shaped)
            {
                m_shaped = true;
                SpriteRenderer l_renderer = gameObject.GetComponent<SpriteRenderer>();
                if (l_renderer != null && l_renderer.sprite != null)
                {
                    Bounds l_bounds = l_renderer.sprite.bounds;
                    m_size = l_bounds.size;
                    m_offset = l_bounds.center;
                }
            }
            Vector2 l_fromCentre = in_localPoint - m_offset;
            return Math.Abs(l_fromCentre.x) <= m_size.x * 0.5f && Math.Abs(l_fromCentre.y) <= m_size.y * 0.5f;
        }
    }

    /// <summary>
    /// 3D ray casts against the enabled colliders of active objects (only mesh colliders can be hit).
    /// </summary>
    public static class Physics
    {
        private const int k_defaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity, k_defaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] l_hits = RaycastAll(ray, maxDistance, layerMask);
            if (l_hits.Length == 0)
            {
                hitInfo = new RaycastHit();
                return false;
            }
            hitInfo = l_hits[0];
            return true;
        }

        /// <summary>Every hit, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> l_hits = new List<RaycastHit>();
            Collider[] l_colliders = Object.FindObjectsOfType<Collider>();
            for (int i = 0; i < l_colliders.Length; i++)
            {
                Collider l_collider = l_colliders[i];
                if (l_collider == null || !l_collider.enabled || l_collider.gameObject == null)
                {
                    continue;
                }
                int l_layer = l_collider.gameObject.layer;
                if (l_layer < 0 || l_layer > 31 || (layerMask & (1 << l_layer)) == 0)
                {
                    continue;
                }
                float l_distance;
                if (l_collider.CastRay(ray, maxDistance, out l_distance))
                {
                    l_hits.Add(new RaycastHit(l_collider, ray.origin + ray.direction * l_distance, l_distance));
                }
            }
            l_hits.Sort((RaycastHit in_a, RaycastHit in_b) => in_a.Distance.CompareTo(in_b.Distance));
            return l_hits.ToArray();
        }
    }

    /// <summary>
    /// 2D physics settings.
    /// </summary>
    public static class Physics2D
    {
        public static Vector2 gravity
        {
            get { return new Vector2(0f, -9.81f); }
        }
    }
}
