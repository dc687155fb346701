/*
 * Adds ears that swing in a ping-pong loop to a FilterCharacter. Initialize starts the ear tween
 * and records the left ear's base angle, and every Render advances the tween by the game delta
 * time and rebuilds both ear rotations from that base.
 */
using UnityEngine;
using LordeRix;

public class FilterRudolph : FilterCharacter
{
    [Header("Rudolph")]
    [SerializeField] private Transform m_earLeft;
    [SerializeField] private Transform m_earRight;

    private float m_baseEarRotation;

    #region Animation
    [Header("Ears")]
    [SerializeField] private float m_earRotateBy = 10f;
    [SerializeField] private float m_earAnimDuration = 1f;

    private FloatTween m_earAnimTween = new FloatTween();
    #endregion

    #region Lifecycle
    public override void Initialize()
    {
        base.Initialize();

        m_earAnimTween.Initialise(0f, m_earAnimDuration, 0f, 1f, EasingType.QUAD_EASE_INOUT, EasingOption.PINGPONG, -1);

        // Read after base.Initialize and reused each frame, so the swing never drifts from the
        // starting pose.
        m_baseEarRotation = m_earLeft.localRotation.eulerAngles.z;
    }
    #endregion

    public override void Render(FaceMesh in_faceMesh, Matrix4x4 in_matrix)
    {
        base.Render(in_faceMesh, in_matrix);

        m_earAnimTween.UpdateWithDeltaX(LordeRix.Time.getDeltaTime(TimeChannel.GAME));

        Vector3 earRotationEuler = m_earLeft.localRotation.eulerAngles;
        // With rotate-by 10 and a tween value of 0.3, the left ear sits 3 degrees past its base.
        earRotationEuler.z = m_baseEarRotation + (m_earAnimTween.GetValue() * m_earRotateBy);

        m_earLeft.localRotation = Quaternion.Euler(earRotationEuler.x, earRotationEuler.y, earRotationEuler.z);
        // Negating z mirrors the right ear, so both ears move outward and inward together.
        m_earRight.localRotation = Quaternion.Euler(earRotationEuler.x, earRotationEuler.y, -earRotationEuler.z);
    }
}
