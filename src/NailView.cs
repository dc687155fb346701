/*
 * Draws one nail as a textured quad cut from an atlas region, uses the same mesh as its collider
 * for hit tests, and holds that nail's attachments. InitComponents must run first: it caches the
 * components, the camera named CharacterCamera and a new attachment container. SetNailTexture then
 * builds the quad, sized from the region's aspect ratio. ConvertScreenPositionToUV relies on the
 * vertices that this build stores. Attachment data is applied against an optional bone replacement
 * name, and can be read back rewritten as bone attachments on that bone.
 */
using LordeRix;
using UnityEngine;

/* Handles the tracking of nails all the way to the hand with a nail colour attachment.
*/
public class NailView : MonoBehaviour
{
    const string k_fingerTexture = "Nails/SingleFinger.png";

    /// <summary>
    /// Set by CreateMesh from the region's aspect ratio and NailMeshWidth, so any value assigned
    /// earlier is overwritten.
    /// </summary>
    public float NailMeshHeight;
    public float NailMeshWidth = 0.396f;
    /// <summary>
    /// Pivot given as a fraction of the quad's size; (0.5, 0.5) centres the quad on the transform.
    /// </summary>
    public Vector2 NailMeshOrigin = new Vector2(0.5f, 0.5f); // UV space normalisation

    protected bool m_initialized;

    public MeshFilter Filter { get; private set; }
    public Renderer Render { get; private set; }
    public Material Mat { get; private set; }
    public MeshCollider Collider { get; private set; }
    public CharacterAttachments Attachments { get; private set; }

    private Mesh m_mesh;

    CustomisableTexture m_nailTexture;
    TextureRegion m_nailRegion;
    UnityEngine.Rect m_regionUVs;
    Camera m_camera;

    /// <summary>
    /// Bone name applied to attachments and written into the converted data; it must be set before
    /// SetAttachments to take effect there.
    /// </summary>
    string m_boneReplacement;

    const float k_nailMeshDepth = 0.0f;
    const float k_fingerMeshDepth = 1.0f;

    Vector3[] m_verts;

    int m_serial;
    static int m_nextSerial = 0;

    /// <summary>
    /// Setup runs only once; repeated calls do nothing more and return true.
    /// </summary>
    public bool InitComponents()
    {
        if (!m_initialized)
        {
            m_serial = m_nextSerial++;
            m_camera = GameObject.Find("CharacterCamera").GetComponent<Camera>();

            Filter = GetComponent<MeshFilter>();
            Render = GetComponent<Renderer>();
            Collider = GetComponent<MeshCollider>();
            // sharedMaterial is cached, so SetNailTexture changes the texture on the material
            // shared by every renderer that uses it.
            Mat = Render.sharedMaterial;
            Attachments = new CharacterAttachments(CharacterAttachments.AttachmentPolicy.ALLOW_ALL);

            UpdateSortingOrder(0);

            m_initialized = true;
        }

        return m_initialized;
    }

    public string GetReferenceLabel()
    {
        return "NailView" + m_serial.ToString();
    }

    public void UpdateSortingOrder(int in_base)
    {
        Render.sortingOrder = in_base;
    }

    public void SetNailTexture(TextureRegion in_region)
    {
        m_nailRegion = in_region;

        // A null region clears the stored region but leaves the previous texture and mesh in
        // place.
        if (m_nailRegion != null)
        {
            m_nailTexture = in_region.GetCustomisableTexture();
            Mat.mainTexture = m_nailTexture.texture;

            CreateMesh();
        }
    }

    public void SetBoneReplacement(string in_name)
    {
        m_boneReplacement = in_name;
    }

    public void SetAttachments(CharacterAttachments.Data in_data)
    {
        // Null data resets to an empty set with no bone name. In either case the attachments end
        // up shown or hidden to match this object's active state.
        if (in_data != null)
        {
            Attachments.ApplyData(in_data, this, m_boneReplacement);
        }
        else
        {
            Attachments.ApplyData(new CharacterAttachments.Data(), this, string.Empty);
        }

        Attachments.EnableAttachments(gameObject.activeSelf);
    }

    public void Enable(bool in_enable)
    {
        // Before InitComponents, Attachments is null and only the GameObject is toggled.
        if (Attachments != null)
        {
            Attachments.EnableAttachments(in_enable);
        }
        gameObject.SetActive(in_enable);
    }

    public void UpdateAttachments()
    {
        if (Attachments != null)
        {
            Attachments.UpdateAttachments();
        }
    }

    public CharacterAttachments.Data GetAttachmentDataConvertedForHandAvatar()
    {
        // Every accessory and sticker is rewritten as a bone attachment on the replacement bone.
        CharacterAttachments.Data data = Attachments.CreateData();
        for (int i = 0; i < data.accessories.Count; ++i)
        {
            data.accessories[i].attachmentType = CharacterAttachments.Data.AttachmentType.BONE;
            data.accessories[i].boneName = m_boneReplacement;
        }

        for (int i = 0; i < data.stickers.Count; ++i)
        {
            data.stickers[i].attachmentType = CharacterAttachments.Data.AttachmentType.BONE;
            data.stickers[i].boneName = m_boneReplacement;
        }

        return data;
    }

    /// <summary>
    /// Where a screen point falls on the nail quad, from 0 to 1 across the nail region (the UVs
    /// the colour painting uses); false off the nail.
    /// </summary>
    public bool ConvertScreenPositionToUV(Vector2 in_screenPos, out Vector2 out_uv)
    {
        // Converts the screen point to world space through the character camera, then into this
        // object's local space, which is the space m_verts is in.
        Vector3 local = transform.InverseTransformPoint(m_camera.ScreenToWorldPoint(in_screenPos));
        // Offset from the bottom-left vertex divided by the quad size. For example, with width
        // 0.396 and origin (0.5, 0.5), a local x of 0 gives u = (0 + 0.198) / 0.396 = 0.5.
        out_uv = new Vector2((local.x - m_verts[0].x) / NailMeshWidth, (local.y - m_verts[0].y) / NailMeshHeight);
        return out_uv.x >= 0f && out_uv.x <= 1f && out_uv.y >= 0f && out_uv.y <= 1f;
    }

    void CreateMesh()
    {
        m_mesh = new Mesh();
        if (m_nailRegion != null)
        {
            // NOTE: Normalize to a standard screen size, calculated based off width (consistent)
            NailMeshHeight = (float)m_nailRegion.h / (float)m_nailRegion.w * NailMeshWidth;

            float left = -NailMeshOrigin.x * NailMeshWidth;
            float right = (1.0f - NailMeshOrigin.x) * NailMeshWidth;

            float bottom = -NailMeshOrigin.y * NailMeshHeight;
            float top = (1.0f - NailMeshOrigin.y) * NailMeshHeight;

            m_verts = new Vector3[4];
            // Vertex order is bottom-left, bottom-right, top-left, top-right. The UVs and
            // triangles below index this order, and ConvertScreenPositionToUV treats vertex 0 as
            // the quad's corner.
            m_verts[0] = new Vector3(left, bottom, k_nailMeshDepth);
            m_verts[1] = new Vector3(right, bottom, k_nailMeshDepth);
            m_verts[2] = new Vector3(left, top, k_nailMeshDepth);
            m_verts[3] = new Vector3(right, top, k_nailMeshDepth);

            m_regionUVs = m_nailRegion.UVs;

            Vector2[] uv = new Vector2[4];
            // Maps the quad onto the region's rectangle within the atlas, so only the nail's
            // pixels show.
            uv[0] = new Vector2(m_regionUVs.xMin, m_regionUVs.yMin);
            uv[1] = new Vector2(m_regionUVs.xMax, m_regionUVs.yMin);
            uv[2] = new Vector2(m_regionUVs.xMin, m_regionUVs.yMax);
            uv[3] = new Vector2(m_regionUVs.xMax, m_regionUVs.yMax);

            Color32[] cols = new Color32[4];
            cols[0] = new Color32(255, 255, 255, 255);
            cols[1] = new Color32(255, 255, 255, 255);
            cols[2] = new Color32(255, 255, 255, 255);
            cols[3] = new Color32(255, 255, 255, 255);

            // NOTE: Clockwise winding
            int[] tris = new int[6];
            // The two triangles (0,2,1) and (1,2,3) share the 1-2 diagonal and together cover the
            // quad.
            tris[0] = 0;
            tris[1] = 2;
            tris[2] = 1;

            tris[3] = 1;
            tris[4] = 2;
            tris[5] = 3;

            m_mesh.vertices = m_verts;
            m_mesh.uv = uv;
            m_mesh.colors32 = cols;
            m_mesh.triangles = tris;
        }

        Filter.mesh = m_mesh;
        // The collider gets the same mesh, so raycasts hit exactly the visible quad.
        Collider.sharedMesh = m_mesh;
    }
}
