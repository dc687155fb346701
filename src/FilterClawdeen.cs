/*
 * Character filter that, each frame, fades both eyes with an alpha curve and moves a moon along an
 * arc while spinning its first child. It also plays a howl while the mouth is open, starting a new
 * one only after the previous one has finished.
 */
using LordeRix;
using UnityEngine;

public class FilterClawdeen : FilterCharacter
{
    private const float k_moonRadius = 10f;
    private const float k_moonSpeed = 25f;

    [Header("Clawdeen")]
    [SerializeField] private Transform m_moon;
    [SerializeField] private SpriteRenderer m_leftEye;
    [SerializeField] private SpriteRenderer m_rightEye;
    [SerializeField] private AnimationCurve m_eyeAlphaAnimation;
    [SerializeField] private string m_howlSfxId;
    
    /// <summary>
    /// Grows for as long as the filter updates and is never reset, so the eye curve's wrap mode
    /// decides what happens past its last key.
    /// </summary>
    private float m_time;
    private int m_mouthAudioInstanceID = int.MinValue;
    
    protected override void UpdateFilter(FaceInfo in_info)
    {
        float dt = LordeRix.Time.getDeltaTime(TimeChannel.GAME);

        m_time += dt;
        Color basicEyeColor = new Color(1, 1, 1, m_eyeAlphaAnimation.Evaluate(m_time));
        m_leftEye.color = basicEyeColor;
        m_rightEye.color = basicEyeColor;

		// The angle sweeps from 195 down to -15 degrees, then jumps back, once every 8.4 s (210 /
		// 25). Example: at time 0 the moon sits at 10 × (cos 195°, sin 195°) ≈ (-9.66, -2.59).
		float t = (195 - Mathf.Repeat(m_time * k_moonSpeed, 210)) * Mathf.Deg2Rad;
		m_moon.localPosition = new Vector2(Mathf.Cos(t), Mathf.Sin(t)) * k_moonRadius;

        if (m_moon.childCount > 0)
        {
            m_moon.GetChild(0).Rotate(0, 0, 15 * dt);
        }

        if (in_info.isMouthOpen && !string.IsNullOrEmpty(m_howlSfxId))
        {
            AudioService audioService = GlobalDirector.Service<AudioService>();
            // A new howl starts when none has been played yet or the last one has stopped, so
            // holding the mouth open repeats it back to back.
            if (m_mouthAudioInstanceID == int.MinValue || !audioService.IsSoundPlaying(m_mouthAudioInstanceID))
            {
                m_mouthAudioInstanceID = audioService.Play2DSound(m_howlSfxId, 0);
            }
        }
    }
}
