/*
 * Character filter that grows the fangs while the mouth is open and retracts them when it closes.
 * It moves a time value forward or back along an animation curve and sets each fang's y scale from
 * the curve. It plays a grow or retract sound only on the frame the mouth state changes, compared
 * against the previous frame.
 */
using LordeRix;
using UnityEngine;

public class FilterDraculaura : FilterCharacter
{
    [Header("Draculaura")]
    [SerializeField] private Transform m_leftFang;
    [SerializeField] private Transform m_rightFang;
    [SerializeField] private AnimationCurve m_fangAnimation;

    private float m_time = 0;
    private bool m_previousMouthOpen;

    protected override void UpdateFilter(FaceInfo in_info)
    {
        float dt = LordeRix.Time.getDeltaTime(TimeChannel.GAME);
        AudioService audioService = GlobalDirector.Service<AudioService>();
        Vector2 leftScale = m_leftFang.localScale;
        Vector2 rightScale = m_rightFang.localScale;

        if (in_info.isMouthOpen)
        {
            m_time += dt;
            // Height is the curve value times the left fang's absolute x scale. Example: x -1.5
            // and curve 0.8 give y 1.2.
            float newScale = m_fangAnimation.Evaluate(m_time) * Mathf.Abs(leftScale.x);
            leftScale.y = newScale;
            rightScale.y = newScale;
            
            if (!m_previousMouthOpen)
            {
                audioService.Play2DSound("SFX_Selfie_FangsGrow", 0);
            }
        }
        else
        {
            m_time -= dt;
            float newScale = m_fangAnimation.Evaluate(m_time) * Mathf.Abs(leftScale.x);
            leftScale.y = newScale;
            rightScale.y = newScale;

            if (m_previousMouthOpen)
            {
                audioService.Play2DSound("SFX_Selfie_FangsRetract", 0);
            }
        }

        // Clamped to the range from 0 to the last key's time, so holding the mouth open does not
        // push time past the end and closing starts shrinking at once. The curve needs at least
        // one key.
        m_time = Mathf.Clamp(m_time, 0f, m_fangAnimation[m_fangAnimation.length - 1].time);

        m_leftFang.localScale = leftScale;
        m_rightFang.localScale = rightScale;

        m_previousMouthOpen = in_info.isMouthOpen;
    }

    /// <summary>
    /// Resets time and flattens both fangs before the base hides the filter. The base Initialize
    /// also reaches this override, so the fang references must be set by then.
    /// </summary>
    public override void Deactivate()
    {
        m_time = 0;
        Vector2 leftScale = m_leftFang.localScale;
        Vector2 rightScale = m_rightFang.localScale;
        leftScale.y = rightScale.y = 0f;
        m_leftFang.localScale = leftScale;
        m_rightFang.localScale = rightScale;

        base.Deactivate();
    }
}
