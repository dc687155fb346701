/*
 * Draws one textured finger as a quad on this object's MeshFilter and tints its texture with a
 * character's skin gradient. InitComponents must run first, because it caches the filter, renderer
 * and shared material that the other methods use, and assigns the serial that forms this view's
 * texture reference label. SetFingerTexture swaps the texture reference through the shared texture
 * service only when the gradient changes, recolours it, puts it on the material and rebuilds the
 * mesh. ReleaseFingerTexture gives the reference back.
 */
using UnityEngine;
using UnityEngine.Rendering;
using LordeRix;
using System.Collections.Generic;

public class FingerView : MonoBehaviour
{
    public float FingerMeshWidth = 0.5f;
    /// <summary>
    /// Pivot as a fraction of the mesh's width and height; with (0.5, 0.75) and width 0.5, x spans
    /// -0.25 to 0.25.
    /// </summary>
    public Vector2 FingerMeshOrigin = new Vector2(0.5f, 0.75f);
    private const string k_fingerTexture = @"Nails/SingleFinger.png";
    private const float k_fingerMeshDepth = 1.0f;

    public MeshFilter Filter { private set; get; }
    public Renderer Render { private set; get; }
    public Material Mat { private set; get; }
    
    private bool m_initialized;
    private Mesh m_mesh;
    private CustomisableTexture m_fingerTexture;
    private TextureRegion m_fingerRegion;
    private string m_fingerGradient;

    /// <summary>
    /// Shared by all instances, so each initialized view gets its own label and texture reference.
    /// </summary>
    private static int m_nextSerial = 0;
    private int m_serial;

    public bool InitComponents()
    {
        if (!m_initialized)
        {
            m_serial = m_nextSerial++;
            Filter = GetComponent<MeshFilter>();
            Render = GetComponent<Renderer>();
            // Setting mainTexture on this shared material also affects every other renderer that
            // uses it.
            Mat = Render.sharedMaterial;
            UpdateSortingOrder(0);
            m_initialized = true;
        }
        return m_initialized;
    }

    public string GetReferenceLabel()
    {
        return "FingerView" + m_serial.ToString();
    }

    /// <summary>
    /// Throws if the cached Renderer is not a MeshRenderer.
    /// </summary>
    public void UpdateSortingOrder(int in_base)
    {
        ((MeshRenderer)Render).sortingOrder = in_base;
    }

    public void Enable(bool in_enable)
    {
        gameObject.SetActive(in_enable);
    }

    public void SetFingerTexture(Character in_char)
    {
        var customisableTextureService = GlobalDirector.Service<CustomisableTextureService>();
        Dictionary<string, string> charInfo = HandMetaData.GetInstance().GetCharacterData(in_char.Name);
        string newGradient = null;
        // A missing "Skin" entry leaves newGradient null, which later skips the gradient fill.
        charInfo.TryGetValue("Skin", out newGradient);

        if (m_fingerTexture != null)
        {
            // Same gradient, including null matching null, keeps the current texture and mesh.
            if (m_fingerGradient == newGradient)
            {
                return;
            }

            // The old reference is released before a new one is made under the same label.
            customisableTextureService.RemoveTextureReference(m_fingerTexture, GetReferenceLabel());
            m_fingerTexture = null;
            m_fingerRegion = null;
        }

        m_fingerGradient = newGradient;
        
        m_fingerTexture = customisableTextureService
            .CreateOrLoadCustomisableTexture(GetReferenceLabel(), k_fingerTexture, k_fingerTexture, null, CustomisableTexture.AccessType.READ_WRITE);
        m_fingerRegion = m_fingerTexture.CreateRegion(0, 0, m_fingerTexture.w, m_fingerTexture.h, "Finger", false);

        if (!string.IsNullOrEmpty(newGradient))
        {
            // The region is prepared for work, filled with the gradient colours, then pushed back
            // into the texture.
            m_fingerRegion.PrepareDefaultWorkRegion();
            m_fingerRegion.ColorGradientFill(m_fingerRegion, ColourGradientBank.GetInstance().GetGradient(newGradient).Colors);
            m_fingerRegion.PushWorkArray(true);
        }

        Mat.mainTexture = m_fingerTexture.texture;

        CreateMesh();
    }

    public void ReleaseFingerTexture()
    {
        if (m_fingerTexture != null)
        {
            // If the director is not ready, the fields are kept and the reference is not released.
            if (!LordeRix.GlobalDirector.IsGlobalDirectorReady())
            {
                return;
            }

            var customisableTextureService = GlobalDirector.Service<CustomisableTextureService>();
            if (customisableTextureService != null)
            {
                customisableTextureService.RemoveTextureReference(m_fingerTexture, GetReferenceLabel());
                m_fingerTexture = null;
                m_fingerRegion = null;
                m_fingerGradient = string.Empty;
            }
        }
    }

    private void CreateMesh()
    {
        // A new mesh is built on each call; with no region the filter gets an empty mesh.
        m_mesh = new Mesh();

        if (m_fingerRegion != null)
        {
            // Height follows the region's aspect ratio: a 256×512 region with width 0.5 gives
            // height 1.0, and origin y 0.75 places y from -0.75 to 0.25.
            float fingerMeshHeight = (float)m_fingerRegion.h / (float)m_fingerRegion.w * FingerMeshWidth;

            float xOriginOffset = -FingerMeshOrigin.x * FingerMeshWidth;
            float xMaxOffset = (1.0f - FingerMeshOrigin.x) * FingerMeshWidth;
            float yOriginOffset = -FingerMeshOrigin.y * fingerMeshHeight;
            float yMaxOffset = (1.0f - FingerMeshOrigin.y) * fingerMeshHeight;


            Vector3[] positions = new Vector3[4]
            {
                new Vector3(xOriginOffset, yOriginOffset, k_fingerMeshDepth),
                new Vector3(xMaxOffset, yOriginOffset, k_fingerMeshDepth),
                new Vector3(xOriginOffset, yMaxOffset, k_fingerMeshDepth),
                new Vector3(xMaxOffset, yMaxOffset, k_fingerMeshDepth)
            };
            Rect uvRect = m_fingerRegion.UVs;
            Vector2[] uvs = new Vector2[4]
            {
                new Vector2(uvRect.xMin, uvRect.yMin),
                new Vector2(uvRect.xMax, uvRect.yMin),
                new Vector2(uvRect.xMin, uvRect.yMax),
                new Vector2(uvRect.xMax, uvRect.yMax),
            };
            Color32[] colours = new Color32[4]
            {
                new Color32(255, 255, 255, 255),
                new Color32(255, 255, 255, 255),
                new Color32(255, 255, 255, 255),
                new Color32(255, 255, 255, 255)
            };

            // Vertices run bottom-left, bottom-right, top-left, top-right; both triangles wind
            // clockwise seen from negative z.
            int[] triangles = new int[6]
            {
                0, 2, 1,
                1, 2, 3
            };

            m_mesh.vertices = positions;
            m_mesh.uv = uvs;
            m_mesh.colors32 = colours;
            m_mesh.triangles = triangles;
        }

        Filter.mesh = m_mesh;
    }


}
