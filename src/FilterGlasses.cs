/*
 * Attaches a glasses sprite to a tracked face and fades logo sprites as the head turns. Initialize
 * hides the object, and Activate and Deactivate show or hide it. Each Render call rotates and
 * scales the whole filter from the face's yaw, roll and size, mapped through the given matrix. It
 * then places the glasses at one mesh vertex plus an offset sized to the face. Finally it eases
 * every logo's alpha toward a value read from a curve at the current yaw.
 */
using UnityEngine;

public class FilterGlasses : IFilter {
    [Header("Glasses")][SerializeField] private FilterAttachment m_glasses;
    [SerializeField] private SpriteRenderer[] m_logos;
    [SerializeField] private AnimationCurve m_alphaAngleCurve;
    [HideInInspector] public float  m_faceWidthReference    = 11.3f;
    [HideInInspector] public float  m_faceHeightReference   = 13;

    public override void Initialize() {
        Deactivate();
    }

    public override void Activate() {
        gameObject.SetActive(true);
    }

    public override void Deactivate() {
        gameObject.SetActive(false);
    }

    public override void Render(FaceMesh in_faceMesh, Matrix4x4 in_matrix) {
        // Get session data
        FaceRecognitionNative.Data session = FaceRecognitionNative.SessionData;

        // Information
        FaceInfo faceInfo = new FaceInfo(in_faceMesh);
        Vector3[] vertices = in_faceMesh.Vertices;

        // Face rotation
        Quaternion rotation = Quaternion.Euler(0, -faceInfo.yawAngle, faceInfo.rollAngle);

        // Apply transformation
        Vector2 display = in_matrix * new Vector4(faceInfo.width, faceInfo.height);
        transform.rotation = Quaternion.LookRotation(in_matrix * Vector3.forward) * rotation;
        // Dividing by the reference face size gives scale 1 when the face appears at that size; a
        // displayed width of 22.6 gives an x scale of 2.
        transform.localScale = new Vector3(display.x / m_faceWidthReference, display.y / m_faceHeightReference, 1);

        // Glasses position
        Vector2 glassesPos  = vertices[m_glasses.point];
        // The offset is a fraction of the face size, so an offset y of 0.1 on a face 13 high moves
        // the glasses up 1.3.
        Vector2 offset      = new Vector2(m_glasses.offset.x * faceInfo.width, m_glasses.offset.y * faceInfo.height);
        m_glasses.transform.position = in_matrix.MultiplyPoint3x4(glassesPos + offset);

        // Alpha blending
        float deltaTime     = LordeRix.Time.getDeltaTime(TimeChannel.GAME);
        // This is a Lerp factor, and Lerp clamps it to 1, so a frame of 0.1 s or longer jumps
        // straight to the target alpha.
        float smoothness    = deltaTime * 10;

        // Calculate transparency
        float halfTime      = m_alphaAngleCurve.keys[m_alphaAngleCurve.length - 1].time * 0.5f;

        for (int i = 0; i < m_logos.Length; i++) {
            Color color   = m_logos[i].color;
            color.a       = Mathf.Lerp(color.a, m_alphaAngleCurve.Evaluate(faceInfo.yawAngle + halfTime), smoothness);

            m_logos[i].color = color;
        }
    }
}
