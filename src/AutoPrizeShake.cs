/*
 * Loops a transform through four phases: it waits, rises by a set distance, rattles about its Z
 * axis in quick alternating tilts, then drops back to where it started and waits again. One shared
 * timer, reset at each phase change, drives every phase, and the rise and drop both use the
 * position captured when the wait ends.
 */
using LordeRix;
using UnityEngine;
using Time = UnityEngine.Time;

public class AutoPrizeShake : MonoBehaviour
{
    private enum State
    {
        IDLE,
        JUMPING,
        RATTLING,
        FALLING
    }

    [SerializeField] private float m_idleDuration;
    [SerializeField] private float m_jumpDuration;
    [SerializeField] private float m_rattleDuration;
    [SerializeField] private float m_jumpDistance;
    [SerializeField] private string m_jumpSfxId;

    private const float k_singleRattleDuration = 0.05f;
    private const float k_singleRattleAngleMin = 5.0f;
    private const float k_singleRattleAngleMax = 10.0f;

    private State m_state;
    private float m_timer;
    private Vector3 m_startPos;
    private int m_numRattlesRemaining;
    private float m_rattleDirection = 1.0f;

    void Update()
    {
        m_timer += Time.deltaTime;
        if (m_state == State.IDLE)
        {
            if (m_timer >= m_idleDuration)
            {
                m_timer = 0.0f;
                // Captured here so the rise and the drop move relative to the position at jump
                // start.
                m_startPos = transform.localPosition;
                m_state = State.JUMPING;
                if (!string.IsNullOrEmpty(m_jumpSfxId))
                {
                    GlobalDirector.Service<AudioService>().Play2DSound(m_jumpSfxId);
                }
                // Number of 0.05-second tilts; for example a rattle duration of 0.12 gives 2.4,
                // rounded up to 3.
                m_numRattlesRemaining = Mathf.CeilToInt(m_rattleDuration / k_singleRattleDuration);
            }
        }
        else if (m_state == State.JUMPING)
        {
            // Clamping makes the last frame land exactly at lerpT 1, since LerpUnclamped would
            // otherwise overshoot the peak.
            m_timer = Mathf.Min(m_timer, m_jumpDuration);
            // A quarter sine wave eases out: halfway through the jump gives about 0.707 of the
            // distance.
            float lerpT = Mathf.Sin(m_timer / m_jumpDuration * Mathf.PI * 0.5f);
            transform.localPosition =
                Vector3.LerpUnclamped(m_startPos, m_startPos + Vector3.up * m_jumpDistance, lerpT);
            if (m_timer >= m_jumpDuration)
            {
                m_timer = 0.0f;
                m_state = State.RATTLING;
            }
        }
        else if (m_state == State.RATTLING)
        {
            if (m_timer >= k_singleRattleDuration)
            {
                m_timer = 0.0f;
                // Once the tilts are used up the rotation is zeroed before the drop, so the object
                // falls upright.
                if (m_numRattlesRemaining == 0)
                {
                    transform.localEulerAngles = Vector3.zero;
                    m_state = State.FALLING;
                }
                else
                {
                    transform.localEulerAngles =
                        new Vector3(0.0f, 0.0f, Random.Range(5f, k_singleRattleAngleMax) * m_rattleDirection);
                    // Flipping the sign makes each tilt lean the opposite way from the last.
                    m_rattleDirection *= -1.0f;
                    m_numRattlesRemaining -= 1;
                }
            }
            if (m_timer >= m_rattleDuration)
            {
                m_timer = 0.0f;
                m_state = State.FALLING;
            }
        }
        else if (m_state == State.FALLING)
        {
            m_timer = Mathf.Min(m_timer, m_jumpDuration);
            float lerpT = Mathf.Sin(m_timer / m_jumpDuration * Mathf.PI * 0.5f);
            transform.localPosition =
                Vector3.LerpUnclamped(m_startPos + Vector3.up * m_jumpDistance, m_startPos, lerpT);
            if (m_timer >= m_jumpDuration)
            {
                m_timer = 0.0f;
                m_state = State.IDLE;
            }
        }
    }
}
