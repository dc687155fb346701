// Stand-in for UnityEngine (Unity engine): shaders, materials, meshes, renderers, canvases and the draw calls (Graphics, Gizmos). Nothing is drawn; the values set are kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>How a mesh's index list is read (Unity's numbers).</summary>
    public enum MeshTopology
    {
        Triangles = 0,
        Lines = 3
    }

    /// <summary>Where a Canvas draws.</summary>
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    /// <summary>
    /// A shader, known by name only.
    /// </summary>
    public sealed class Shader : Object
    {
        internal Shader()
        {
        }

        /// <summary>A blank shader with that name (there are no shader files to look in).</summary>
        public static Shader Find(string name)
        {
            Shader l_shader = new Shader();
            l_shader.name = name;
            return l_shader;
        }
    }

    /// <summary>
    /// A material: a shader and the properties set on it, kept by name.
    /// </summary>
    public class Material : Object
    {
        private const string k_mainTexture = "_MainTex";

        private Shader m_shader;
        private Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        private Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();
        private Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        private HashSet<string> m_keywords = new HashSet<string>();

        /// <summary>A blank material (for Resources loads of materials that are not in the project).</summary>
        internal Material()
        {
        }

        public Material(Shader shader)
        {
            m_shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }

        /// <summary>A copy of a material: its shader, properties and keywords.</summary>
        public Material(Material source)
        {
            if (source != null)
            {
                m_shader = source.m_shader;
                name = source.name;
                m_floats = new Dictionary<string, float>(source.m_floats);
                m_colors = new Dictionary<string, Color>(source.m_colors);
                m_vectors = new Dictionary<string, Vector4>(source.m_vectors);
                m_textures = new Dictionary<string, Texture>(source.m_textures);
                m_keywords = new HashSet<string>(source.m_keywords);
            }
        }

        public Shader shader
        {
            get { return m_shader; }
            set { m_shader = value; }
        }

        public Texture mainTexture
        {
            get { return GetTexture(k_mainTexture); }
            set { SetTexture(k_mainTexture, value); }
        }

        public void SetFloat(string name, float value)
        {
            m_floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float l_value;
            return m_floats.TryGetValue(name, out l_value) ? l_value : 0f;
        }

        public void SetColor(string name, Color value)
        {
            m_colors[name] = value;
        }

        public Color GetColor(string name)
        {
            Color l_value;
            return m_colors.TryGetValue(name, out l_value) ? l_value : new Color(0f, 0f, 0f, 0f);
        }

        public void SetVector(string name, Vector4 value)
        {
            m_vectors[name] = value;
        }

        public Vector4 GetVector(string name)
        {
            Vector4 l_value;
            return m_vectors.TryGetValue(name, out l_value) ? l_value : new Vector4(0f, 0f, 0f, 0f);
        }

        public void SetTexture(string name, Texture value)
        {
            m_textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            Texture l_value;
            return m_textures.TryGetValue(name, out l_value) ? l_value : null;
        }

        public void EnableKeyword(string keyword)
        {
            m_keywords.Add(keyword);
        }

        public void DisableKeyword(string keyword)
        {
            m_keywords.Remove(keyword);
        }

        public bool IsKeywordEnabled(string keyword)
        {
            return m_keywords.Contains(keyword);
        }
    }

    /// <summary>
    /// Per-renderer material properties, kept by name.
    /// </summary>
    public sealed class MaterialPropertyBlock
    {
        private Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        private Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

        public void SetFloat(string name, float value)
        {
            m_floats[name] = value;
        }

        public void SetColor(string name, Color value)
        {
            m_colors[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            m_textures[name] = value;
        }

        public void Clear()
        {
            m_floats.Clear();
            m_colors.Clear();
            m_textures.Clear();
        }

        internal MaterialPropertyBlock Copy()
        {
            MaterialPropertyBlock l_copy = new MaterialPropertyBlock();
            l_copy.m_floats = new Dictionary<string, float>(m_floats);
            l_copy.m_colors = new Dictionary<string, Color>(m_colors);
            l_copy.m_textures = new Dictionary<string, Texture>(m_textures);
            return l_copy;
        }
    }

    /// <summary>
    /// Mesh data: vertex arrays and one index list per submesh.
    /// </summary>
    public sealed class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];
        private Vector2[] m_uv = new Vector2[0];
        private Vector2[] m_uv2 = new Vector2[0];
        private Color[] m_colors = new Color[0];
        private List<int[]> m_indices = new List<int[]>();
        private List<MeshTopology> m_topologies = new List<MeshTopology>();
        private Bounds m_bounds;

        public Mesh()
        {
            subMeshCount = 1;
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])m_vertices.Clone(); }
            set { m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_uv.Clone(); }
            set { m_uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        public Vector2[] uv2
        {
            get { return (Vector2[])m_uv2.Clone(); }
            set { m_uv2 = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        public Color[] colors
        {
            get { return (Color[])m_colors.Clone(); }
            set { m_colors = value == null ? new Color[0] : (Color[])value.Clone(); }
        }

        public Color32[] colors32
        {
            get
            {
                Color32[] l_colors = new Color32[m_colors.Length];
                for (int i = 0; i < m_colors.Length; i++)
                {
                    l_colors[i] = m_colors[i];
                }
                return l_colors;
            }
            set
            {
                Color32[] l_source = value ?? new Color32[0];
                m_colors = new Color[l_source.Length];
                for (int i = 0; i < l_source.Length; i++)
                {
                    m_colors[i] = l_source[i];
                }
            }
        }

        /// <summary>The triangle indices of every triangle submesh; setting them makes one submesh.</summary>
        public int[] triangles
        {
            get
            {
                List<int> l_all = new List<int>();
                for (int i = 0; i < m_indices.Count; i++)
                {
                    if (m_topologies[i] == MeshTopology.Triangles)
                    {
                        l_all.AddRange(m_indices[i]);
                    }
                }
                return l_all.ToArray();
            }
            set
            {
                subMeshCount = 1;
                SetIndices(value ?? new int[0], MeshTopology.Triangles, 0);
            }
        }

        public int subMeshCount
        {
            get { return m_indices.Count; }
            set
            {
                int l_count = Math.Max(0, value);
                while (m_indices.Count > l_count)
                {
                    m_indices.RemoveAt(m_indices.Count - 1);
                    m_topologies.RemoveAt(m_topologies.Count - 1);
                }
                while (m_indices.Count < l_count)
                {
                    m_indices.Add(new int[0]);
                    m_topologies.Add(MeshTopology.Triangles);
                }
            }
        }

        public Bounds bounds
        {
            get { return m_bounds; }
        }

        /// <summary>Sets a submesh's indices, then the bounds; an index out of range is an error, as in Unity.</summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            if (submesh < 0 || submesh >= m_indices.Count)
            {
                Debug.LogError("Failed setting triangles. Submesh index is out of bounds.");
                return;
            }
            m_indices[submesh] = indices == null ? new int[0] : (int[])indices.Clone();
            m_topologies[submesh] = topology;
            RecalculateBounds();
        }

        public void SetTriangles(List<int> triangles, int submesh)
        {
            SetIndices(triangles == null ? null : triangles.ToArray(), MeshTopology.Triangles, submesh);
        }

        /// <summary>A hint for the GPU upload in Unity; nothing to do here.</summary>
        public void MarkDynamic()
        {
        }

        internal void RecalculateBounds()
        {
            m_bounds = Bounds.Enclosing(m_vertices);
        }

        /// <summary>The mesh's vertex array itself (no copy), for the colliders.</summary>
        internal Vector3[] VertexArray
        {
            get { return m_vertices; }
        }

        /// <summary>The index lists of the triangle submeshes (no copies), for the colliders.</summary>
        internal IEnumerable<int[]> TriangleLists()
        {
            for (int i = 0; i < m_indices.Count; i++)
            {
                if (m_topologies[i] == MeshTopology.Triangles)
                {
                    yield return m_indices[i];
                }
            }
        }
    }

    /// <summary>
    /// Holds the mesh a MeshRenderer draws.
    /// </summary>
    public sealed class MeshFilter : Component
    {
        private Mesh m_mesh;

        /// <summary>The mesh; a new empty one is made when none is set, as Unity does.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_mesh == null)
                {
                    m_mesh = new Mesh();
                }
                return m_mesh;
            }
            set { m_mesh = value; }
        }

        internal Mesh MeshOrNull
        {
            get { return m_mesh; }
        }
    }

    /// <summary>
    /// Base class of the renderers: materials, sorting, visibility and world bounds.
    /// </summary>
    public class Renderer : Component
    {
        private bool m_enabled = true;
        private int m_sortingOrder;
        private Material[] m_sharedMaterials = new Material[0];
        private bool m_materialInstanced;
        private MaterialPropertyBlock m_propertyBlock;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public int sortingOrder
        {
            get { return m_sortingOrder; }
            set { m_sortingOrder = value; }
        }

        public Material sharedMaterial
        {
            get { return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null; }
            set
            {
                if (m_sharedMaterials.Length == 0)
                {
                    m_sharedMaterials = new Material[1];
                }
                m_sharedMaterials[0] = value;
                m_materialInstanced = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_sharedMaterials.Clone(); }
            set
            {
                m_sharedMaterials = value == null ? new Material[0] : (Material[])value.Clone();
                m_materialInstanced = false;
            }
        }

        /// <summary>
        /// The renderer's own material: the first read makes a copy of the shared one, as Unity does.
        /// Null when the renderer has no material.
        /// </summary>
        public Material material
        {
            get
            {
                if (m_sharedMaterials.Length == 0 || m_sharedMaterials[0] == null)
                {
                    return null;
                }
                if (!m_materialInstanced)
                {
                    Material l_copy = new Material(m_sharedMaterials[0]);
                    l_copy.name = m_sharedMaterials[0].name + " (Instance)";
                    m_sharedMaterials[0] = l_copy;
                    m_materialInstanced = true;
                }
                return m_sharedMaterials[0];
            }
            set
            {
                if (m_sharedMaterials.Length == 0)
                {
                    m_sharedMaterials = new Material[1];
                }
                m_sharedMaterials[0] = value;
                m_materialInstanced = true;
            }
        }

        /// <summary>The box around what the renderer draws, in world space.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds l_local;
                if (!TryGetLocalBounds(out l_local) || transform == null)
                {
                    return new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);
                }
                Vector3 l_min = l_local.min;
                Vector3 l_size = l_local.size;
                Vector3[] l_corners = new Vector3[8];
                for (int i = 0; i < 8; i++)
                {
                    Vector3 l_corner = new Vector3(
                        l_min.x + ((i & 1) != 0 ? l_size.x : 0f),
                        l_min.y + ((i & 2) != 0 ? l_size.y : 0f),
                        l_min.z + ((i & 4) != 0 ? l_size.z : 0f));
                    l_corners[i] = transform.TransformPoint(l_corner);
                }
                return Bounds.Enclosing(l_corners);
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_propertyBlock = properties != null ? properties.Copy() : null;
        }

        /// <summary>The drawn box in the renderer's own space; false when it draws nothing.</summary>
        internal virtual bool TryGetLocalBounds(out Bounds out_bounds)
        {
            out_bounds = new Bounds(Vector3.zero, Vector3.zero);
            return false;
        }
    }

    /// <summary>
    /// Draws a sprite, tinted by color.
    /// </summary>
    public sealed class SpriteRenderer : Renderer
    {
        private Sprite m_sprite;
        private Color m_color = Color.white;
        private bool m_flipX;
        private bool m_flipY;

        public SpriteRenderer()
        {
            Material l_default = new Material(Shader.Find("Sprites/Default"));
            l_default.name = "Sprites-Default";
            sharedMaterial = l_default;
        }

        public Sprite sprite
        {
            get { return m_sprite; }
            set { m_sprite = value; }
        }

        public Color color
        {
            get { return m_color; }
            set { m_color = value; }
        }

        public bool flipX
        {
            get { return m_flipX; }
            set { m_flipX = value; }
        }

        public bool flipY
        {
            get { return m_flipY; }
            set { m_flipY = value; }
        }

        internal override bool TryGetLocalBounds(out Bounds out_bounds)
        {
            if (m_sprite == null)
            {
                out_bounds = new Bounds(Vector3.zero, Vector3.zero);
                return false;
            }
            out_bounds = m_sprite.bounds;
            return true;
        }
    }

    /// <summary>
    /// Draws the mesh of the MeshFilter beside it.
    /// </summary>
    public sealed class MeshRenderer : Renderer
    {
        internal override bool TryGetLocalBounds(out Bounds out_bounds)
        {
            MeshFilter l_filter = gameObject != null ? gameObject.GetComponent<MeshFilter>() : null;
            if (l_filter == null || l_filter.MeshOrNull == null)
            {
                out_bounds = new Bounds(Vector3.zero, Vector3.zero);
                return false;
            }
            out_bounds = l_filter.MeshOrNull.bounds;
            return true;
        }
    }

    /// <summary>
    /// Draws a trail behind a moving object (nothing is drawn here).
    /// </summary>
    public sealed class TrailRenderer : Renderer
    {
    }

    /// <summary>
    /// The root of a UI tree.
    /// </summary>
    public sealed class Canvas : Behaviour
    {
        private RenderMode m_renderMode = RenderMode.ScreenSpaceOverlay;
        private Camera m_worldCamera;

        public RenderMode renderMode
        {
            get { return m_renderMode; }
            set { m_renderMode = value; }
        }

        public Camera worldCamera
        {
            get { return m_worldCamera; }
            set { m_worldCamera = value; }
        }

        /// <summary>Lays out every canvas now in Unity; layout is not computed here.</summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    /// <summary>
    /// Draws a UI element for its Graphic; keeps the colour set on it.
    /// </summary>
    public sealed class CanvasRenderer : Component
    {
        private Color m_color = Color.white;

        public void SetColor(Color color)
        {
            m_color = color;
        }

        public Color GetColor()
        {
            return m_color;
        }
    }

    /// <summary>
    /// Fades a UI subtree and turns its input on or off.
    /// </summary>
    public sealed class CanvasGroup : Behaviour
    {
        private float m_alpha = 1f;
        private bool m_interactable = true;
        private bool m_blocksRaycasts = true;

        public float alpha
        {
            get { return m_alpha; }
            set { m_alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_interactable; }
            set { m_interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_blocksRaycasts; }
            set { m_blocksRaycasts = value; }
        }
    }

    /// <summary>
    /// A font asset (no glyphs are kept).
    /// </summary>
    public sealed class Font : Object
    {
        public Font()
        {
        }
    }

    /// <summary>
    /// Immediate draw calls; nothing is drawn.
    /// </summary>
    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties)
        {
        }
    }

    /// <summary>
    /// Editor scene-view drawing; nothing is drawn.
    /// </summary>
    public static class Gizmos
    {
        private static Color s_color = Color.white;

        public static Color color
        {
            get { return s_color; }
            set { s_color = value; }
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
