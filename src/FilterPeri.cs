/*
 * Extends the face mask to a second head mesh that shows the same face region. Initialize prepares
 * the second mesh before the base setup, and Render runs the base face mask first, then gives the
 * second mesh identical UVs and the same property block.
 */
using UnityEngine;

public class FilterPeri : FilterFaceMask
{
    [Header("Peri")]
    [SerializeField] private MeshRenderer m_rendererSecondHead;

    private Mesh m_meshSecondHead;
    private Vector2[] m_uvsSecondHead;

    #region Lifecycle
    protected override void OnFilterDestroy()
    {
        if (m_meshSecondHead != null)
        {
            Destroy(m_meshSecondHead);
        }
    }

    public override void Initialize()
    {
        // Set up before base.Initialize, which builds the property block and hides the object.
        m_meshSecondHead = m_rendererSecondHead.GetComponent<MeshFilter>().mesh;
        m_uvsSecondHead = new Vector2[4];

        base.Initialize();
    }

    public override void Activate()
    {
        base.Activate();

        // The block is pushed at once so the second head shows the face texture without waiting
        // for Render.
        m_rendererSecondHead.SetPropertyBlock(m_propertyBlock);
    }
    #endregion

    public override void Render(FaceMesh in_faceMesh, Matrix4x4 in_matrix)
    {
        base.Render(in_faceMesh, in_matrix);

        FaceRecognitionNative.Data data = FaceRecognitionNative.SessionData;
        FaceInfo info = new FaceInfo(in_faceMesh);

        UpdateUVs(m_uvsSecondHead, info, data, m_uvScale, m_uvOffset);

        m_meshSecondHead.uv2 = m_uvsSecondHead;

        m_rendererSecondHead.SetPropertyBlock(m_propertyBlock);
    }
}
