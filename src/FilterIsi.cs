/*
 * Adds animated ears, a swinging feather charm and a repeating gem sparkle on top of a
 * FilterCharacter. Initialize sets up the tweens and records base rotations, and each Render
 * advances every tween by the game channel delta time after the base render. The ears and feather
 * tweens are set up with a repeat argument of -1, while the sparkle is set up with 1 and is
 * restarted by a countdown timer.
 */
using UnityEngine;
using LordeRix;

public class FilterIsi : FilterCharacter
{
    [Header("Isi")]
    [SerializeField] private Transform m_earLeft;
    [SerializeField] private Transform m_earRight;

    [SerializeField] private Transform m_feather;

    [SerializeField] private SpriteRenderer m_gemSparkle;

    /// <summary>
    /// Recorded once in Initialize; each frame rebuilds rotations from these bases rather than
    /// adding to the current angle.
    /// </summary>
    private float m_baseFeatherRotation;
    private float m_baseEarRotation;
    private float m_gemIntervalTimer;

    #region Animation
    [Header("Ears")]
    [SerializeField] private float m_earRotateBy = 10f;
    [SerializeField] private float m_earAnimDuration = 1f;

    [Header("Feather Charm")]
    [SerializeField] private float m_featherRotateBy = 6f;
    [SerializeField] private float m_featherAnimDuration = 1f;

    [Header("Sparkle")]
    [SerializeField] private float m_gemSparkleInterval = 3f;
    [SerializeField] private float m_gemSparkleDuration = 2f;

    private FloatTween m_earAnimTween = new FloatTween();
    private FloatTween m_featherAnimTween = new FloatTween();
    private FloatTween m_gemSparkleAnimTween = new FloatTween();
    #endregion

    #region Lifecycle
    public override void Initialize()
    {
        base.Initialize();

        // Ears and feather ping-pong over their own durations, so their swings can run at
        // different speeds.
        m_earAnimTween.Initialise(0f, m_earAnimDuration, 0f, 1f, EasingType.QUAD_EASE_INOUT, EasingOption.PINGPONG, -1);
        m_featherAnimTween.Initialise(0f, m_featherAnimDuration, 0f, 1f, EasingType.QUAD_EASE_INOUT, EasingOption.PINGPONG, -1);

        // Starting the sparkle here also sets the first countdown.
        StartGemSparkle();

        // The feather base is read in world rotation and the ear base in local rotation, matching
        // how Render writes each one.
        m_baseFeatherRotation = m_feather.rotation.eulerAngles.z;
        m_baseEarRotation = m_earLeft.localRotation.eulerAngles.z;
    }
    #endregion

    public override void Render(FaceMesh in_faceMesh, Matrix4x4 in_matrix)
    {
        base.Render(in_faceMesh, in_matrix);

        m_earAnimTween.UpdateWithDeltaX(LordeRix.Time.getDeltaTime(TimeChannel.GAME));
        m_featherAnimTween.UpdateWithDeltaX(LordeRix.Time.getDeltaTime(TimeChannel.GAME));
        m_gemSparkleAnimTween.UpdateWithDeltaX(LordeRix.Time.getDeltaTime(TimeChannel.GAME));

        // NOTE -- Animate the ears
        Vector3 earRotationEuler = m_earLeft.localRotation.eulerAngles;
        // The left ear turns from its base by tween value times m_earRotateBy; with value 0.5 and
        // 10 degrees it is base plus 5.
        earRotationEuler.z = m_baseEarRotation + (m_earAnimTween.GetValue() * m_earRotateBy);
        m_earLeft.localRotation = Quaternion.Euler(earRotationEuler.x, earRotationEuler.y, earRotationEuler.z);
        // The right ear gets the negated angle so both ears swing mirror-wise; with base 0 and
        // left at 5 the right is at -5.
        m_earRight.localRotation = Quaternion.Euler(earRotationEuler.x, earRotationEuler.y, -earRotationEuler.z);

        // NOTE -- Animate the feather charm
        Vector3 featherRotationEuler = m_feather.rotation.eulerAngles;
        // Subtracting half the range centres the swing on the base: with 6 degrees, value 0 gives
        // -3, 0.5 gives 0 and 1 gives +3.
        float featherRotation = (m_featherAnimTween.GetValue() * m_featherRotateBy) - (m_featherRotateBy * 0.5f);
        featherRotationEuler.z = m_baseFeatherRotation + featherRotation;
        m_feather.rotation = Quaternion.Euler(featherRotationEuler.x, featherRotationEuler.y, featherRotationEuler.z);

        // NOTE -- Animate the gem sparkle
        m_gemIntervalTimer -= LordeRix.Time.getDeltaTime(TimeChannel.GAME);

        // The countdown covers the sparkle plus the pause, so with defaults 2 and 3 the sparkle
        // restarts every 5 seconds of game time.
        if (m_gemIntervalTimer <= 0f)
        {
            StartGemSparkle();
        }

        Color gemColour = m_gemSparkle.color;
        // The sparkle tween value drives only the sprite alpha; its colour is left as set.
        gemColour.a = m_gemSparkleAnimTween.GetValue();
        m_gemSparkle.color = gemColour;
    }

    #region Animation
    private void StartGemSparkle()
    {
        // NOTE -- This is very basic, but it's a nice, deterministic way of replaying the effect;
        m_gemSparkleAnimTween.Initialise(0f, m_gemSparkleDuration, 0f, 1f, EasingType.QUAD_EASE_INOUT, EasingOption.PINGPONG, 1);
        m_gemIntervalTimer = m_gemSparkleInterval + m_gemSparkleDuration;
    }
    #endregion
}
