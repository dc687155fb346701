/*
 * Swings an object about m_axis between m_minDegrees and m_maxDegrees at a constant speed, pausing
 * for a random delay at each end.
 */
using UnityEngine;

public class AutoPendulum : MonoBehaviour
{
    [SerializeField]
    private float m_degreesPerSecond = 0.0f;
    [SerializeField]
    private Vector3 m_axis = Vector3.zero;
    [SerializeField]
    private float m_minDegrees = 0.0f;
    [SerializeField]
    private float m_maxDegrees = 0.0f;
    [SerializeField]
    private float m_maxTurnDelay = 0.0f;
    [SerializeField]
    private float m_minTurnDelay = 0.0f;

    private float m_degrees = 0.0f;

    private float m_waitTimer = 0.0f;
    private float m_waitTime = 0.0f;

    private float m_direction = 1;

    private enum State
    {
        SWINGING,
        WAITING,
    }

    /// <summary>
    /// The swing starts only after a first random wait, picked in Awake.
    /// </summary>
    private State m_state = State.WAITING;

    private void Awake()
    {
        // Random.Range with float arguments can return either bound, so the delay lies between
        // m_minTurnDelay and m_maxTurnDelay inclusive.
        m_waitTime = Random.Range(m_minTurnDelay, m_maxTurnDelay);
    }

    private void Update()
    {
        if (m_state == State.WAITING)
        {
            m_waitTimer += Time.deltaTime;
            if (m_waitTimer >= m_waitTime)
            {
                m_waitTime = Random.Range(m_minTurnDelay, m_maxTurnDelay);
                m_waitTimer = 0.0f;
                m_state = State.SWINGING;
            }
            return;
        }

        // The direction sign flips at each limit, so the angle runs back and forth between the
        // bounds.
        m_degrees += m_degreesPerSecond * Time.deltaTime * m_direction;

        // The angle is clamped to the limit it reached, so an overshoot in one frame is not
        // carried into the next swing.
        if( m_degrees >= m_maxDegrees )
        {
            m_degrees = m_maxDegrees;
            m_direction *= -1;
            m_state = State.WAITING;
        }
        else if( m_degrees <= m_minDegrees )
        {
            m_degrees = m_minDegrees;
            m_direction *= -1;
            m_state = State.WAITING;
        }

        // The rotation is set absolutely from the tracked angle, replacing any other local
        // rotation, and it is not rewritten while waiting.
        transform.localRotation = Quaternion.AngleAxis(m_degrees, m_axis);
    }
}
