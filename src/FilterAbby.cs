/*
 * Grows two fang transforms along Y from an animation curve. The curve time advances while the
 * mouth is open and runs back while it is closed, and deactivation snaps the fangs flat.
 */
using UnityEngine;

[System.Serializable]
public class FilterAbby : FilterCharacter
{
    [Header("Abby")]
    [SerializeField]
    private Transform          m_leftFang   = null;
    [SerializeField]
    private Transform          m_rightFang  = null;
    [SerializeField]
    private AnimationCurve     m_fangAnimation = null;

    float           m_time                  = 0.0f;

    bool            m_previousMouthOpen = false;

    /// <summary>
    /// The Y scale is the curve value times the left fang's absolute X scale, and both fangs use
    /// that one value so they stay identical.
    /// </summary>
    protected override void UpdateFilter(IFilter.FaceInfo in_info)
    {
        float deltaTime = LordeRix.Time.getDeltaTime(TimeChannel.GAME);

        var l_audioService = LordeRix.GlobalDirector.Service<LordeRix.AudioService>();

        Vector2 _leftFangScale = m_leftFang.localScale;
        Vector2 _rightFangScale = m_rightFang.localScale;
        if (in_info.isMouthOpen == true)
        {
            m_time += deltaTime;

            float y = m_fangAnimation.Evaluate(m_time) * Mathf.Abs(_leftFangScale.x);
            _leftFangScale.y = y;
            _rightFangScale.y = y;
        }
        else
        {
            m_time -= deltaTime;

            float y = m_fangAnimation.Evaluate(m_time) * Mathf.Abs(_leftFangScale.x);
            _leftFangScale.y = y;
            _rightFangScale.y = y;
        }
        m_leftFang.localScale = new Vector3(_leftFangScale.x, _leftFangScale.y, m_leftFang.localScale.z);
        m_rightFang.localScale = new Vector3(_rightFangScale.x, _rightFangScale.y, m_rightFang.localScale.z);
        // Clamping to the last key's time keeps the curve time in range, so closing the mouth
        // starts rewinding from the curve's end at once.
        m_time = Mathf.Clamp(m_time, 0.0f, m_fangAnimation[m_fangAnimation.length - 1].time);

        m_previousMouthOpen = in_info.isMouthOpen;
    }

    /// <summary>
    /// Resets the curve time and collapses both fangs to zero Y scale before the base deactivation.
    /// </summary>
    public override void Deactivate()
    {
        m_time = 0.0f;

        Vector2 _leftFangScale = m_leftFang.localScale;
        Vector2 _rightFangScale = m_rightFang.localScale;

        _leftFangScale.y = _rightFangScale.y = 0.0f;
        m_leftFang.localScale = new Vector3(_leftFangScale.x, _leftFangScale.y, m_leftFang.localScale.z);
        m_rightFang.localScale = new Vector3(_rightFangScale.x, _rightFangScale.y, m_rightFang.localScale.z);

        base.Deactivate();
    }
}
