/*
 * Adds a looping ear wiggle to a character filter. Initialize sets up an eased ping-pong tween
 * from 0 to 1 and records the left ear's starting z angle. Each Render first lets the base place
 * everything, then advances the tween.
 */
using LordeRix;
using UnityEngine;

public class FilterCat : FilterCharacter
{
    [Header("Cat")]
    [SerializeField] private Transform m_earLeft;
    [SerializeField] private Transform m_earRight;

    private float m_baseEarRotation;

    private FloatTween m_animTween;
    [SerializeField] private float m_animationDuration = 1f;

    public override void Initialize()
    {
        base.Initialize();
        m_animTween = new FloatTween();
		m_animTween.Initialise(0f, m_animationDuration, 0, 1f, EasingType.QUAD_EASE_INOUT, EasingOption.PINGPONG, -1);
        m_baseEarRotation = m_earLeft.rotation.eulerAngles.z;
    }

    public override void Render(FaceMesh in_faceMesh, Matrix4x4 in_matrix)
    {
        base.Render(in_faceMesh, in_matrix);

        m_animTween.UpdateWithDeltaX(LordeRix.Time.getDeltaTime(TimeChannel.GAME));
        float t = m_animTween.GetValue();

        Vector3 worldAngles = m_earLeft.rotation.eulerAngles;
        // Example: at tween value 0.5, z becomes the base angle minus 5 degrees.
        worldAngles.z = m_baseEarRotation + t * -10f;

        // The left ear takes the negated angle so the two ears tilt as mirror images.
        m_earLeft.rotation = Quaternion.Euler(worldAngles.x, worldAngles.y, -worldAngles.z);
        m_earRight.rotation = Quaternion.Euler(worldAngles.x, worldAngles.y, worldAngles.z);
    }
}
