/*
 * Places a hair head, with its accessories, and two eye attachments over a tracked face, rotating
 * the object to the face yaw and roll and scaling it to the face size each frame. Initialize
 * builds a hair controller for the serialized archive index and a shader controller with beautify
 * and deform enabled, then hides the object. Activate, Deactivate, Render and Kill each forward to
 * both controllers in turn.
 */
using UnityEngine;

public class FilterHair : IFilter
{
    [SerializeField] private int m_archiveIndex;

    [SerializeField] private HairHead m_hairHead;
    [SerializeField] private FilterAttachment m_hairAttachment;
    [SerializeField] private FilterAttachment m_eyeLeft;
    [SerializeField] private FilterAttachment m_eyeRight;

    private FilterHairController m_hairController;
    private FilterShaderController m_shaderController;

    /// <summary>
    /// Face size in world units that maps to a scale of 1; Render divides the tracked size by
    /// these.
    /// </summary>
    [HideInInspector] public float m_faceWidthReference = 11.3f;
    [HideInInspector] public float m_faceHeightReference = 13f;

    #region Lifecycle
    public override void Initialize()
    {
        m_hairController = new FilterHairController(m_archiveIndex, m_hairHead, m_hairAttachment);
        // Beautify and deform are switched on and no tint colour is given, so the tint keyword is
        // never enabled by this filter.
        m_shaderController = new FilterShaderController(true, true, null);

        // Runs after both controllers exist, because Deactivate calls into them.
        Deactivate();
    }

    public override void Activate()
    {
        gameObject.SetActive(true);
        m_hairController.Activate();
        m_shaderController.Activate();
    }

    public override void Deactivate()
    {
        m_hairController.Deactivate();
        m_shaderController.Deactivate();
        gameObject.SetActive(false);
    }
    #endregion

    public override void Render(FaceMesh in_faceMesh, Matrix4x4 in_matrix)
    {
        FaceRecognitionNative.Data data = FaceRecognitionNative.SessionData;
        FaceInfo info = new FaceInfo(in_faceMesh);

        // Yaw is negated while roll is used as is, turning the face angles into this object's
        // local rotation.
        Quaternion rotation = Quaternion.Euler(0, -info.yawAngle, info.rollAngle);

        // The Vector2 is multiplied as a Vector4 with w of zero, so only the matrix rotation and
        // scale apply. Example: world size (22.6, 39) gives ratios 2 and 3, and the smaller, 2,
        // keeps the hair inside both face dimensions.
        Vector2 targetWorldSize = in_matrix * new Vector2(info.width, info.height);
        float targetWorldScale = Mathf.Min(targetWorldSize.x / m_faceWidthReference, targetWorldSize.y / m_faceHeightReference);

        transform.rotation = Quaternion.LookRotation(in_matrix * Vector3.forward) * rotation;
        transform.localScale = new Vector3(targetWorldScale, targetWorldScale, 1);

        // Eye offsets are fractions of the face width and height, added in face space before the
        // matrix maps the point to the world.
        m_eyeLeft.transform.position = in_matrix.MultiplyPoint3x4(info.leftEye + new Vector2(m_eyeLeft.offset.x * info.width, m_eyeLeft.offset.y * info.height));
        m_eyeRight.transform.position = in_matrix.MultiplyPoint3x4(info.rightEye + new Vector2(m_eyeRight.offset.x * info.width, m_eyeRight.offset.y * info.height));

        m_hairController.Render(info, in_matrix);
        m_shaderController.Render(in_faceMesh);
    }

    #region Upkeep
    public override void Kill()
    {
        m_hairController.Kill();
        m_shaderController.Kill();
    }
    #endregion
}
