/*
 * Makes a sprite or UI image sparkle in a loop. It waits a random delay, then fades its colour and
 * grows its scale over m_duration, then jumps to a new random spot and waits again.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoSparkle : MonoBehaviour
{
  private enum State
  {
    SPARKLE,
    DELAY
  }

  [SerializeField]
  private float m_duration;

  [SerializeField]
  private float m_delayMin;

  [SerializeField]
  private float m_delayMax;

  [SerializeField]
  private Color m_minFade;

  [SerializeField]
  private Color m_maxFade;

  [SerializeField]
  private float m_minScale;

  [SerializeField]
  private float m_maxScale;

  [SerializeField]
  private float m_maxRadius;

  [SerializeField]
  private float m_minRadius;

  [SerializeField]
  private SpriteRenderer m_spriteToFade;

  [SerializeField]
  private Image m_uiToFade;

  /// <summary>
  /// Starts in DELAY, so the first sparkle waits for the delay chosen in Awake.
  /// </summary>
  private State m_state = State.DELAY;
  private float m_timer;
  private float m_delay;

  private void Awake()
  {
    m_delay = Random.Range( m_delayMin, m_delayMax );
    Vector2 pos = Random.insideUnitCircle;

    // Each axis keeps the sign of a random unit-circle point, and its size maps from 0..1 to
    // m_minRadius..m_maxRadius. For example, x = -0.5 with radii 1 and 3 gives -2.
    this.transform.localPosition =
      new Vector2(
        Mathf.Lerp( m_minRadius, m_maxRadius, Mathf.Abs( pos.x ) ) * Mathf.Sign( pos.x ),
        Mathf.Lerp( m_minRadius, m_maxRadius, Mathf.Abs( pos.y ) ) * Mathf.Sign( pos.y ) );
  }

  private void Update()
  {
    m_timer += Time.deltaTime;

    switch ( m_state )
    {
      case State.DELAY:
        if ( m_timer >= m_delay )
        {
          m_state = State.SPARKLE;
          m_timer = 0;
          // The next delay is drawn here, so each cycle waits a new random time.
          m_delay = Random.Range( m_delayMin, m_delayMax );
        }

        break;

      case State.SPARKLE:
        // t can go slightly over 1 on the last frame. Color.Lerp and Mathf.Lerp clamp it.
        float t = m_timer / m_duration;
        // The sprite has priority. The image fades only when no sprite is set.
        if ( m_spriteToFade != null )
        {
          m_spriteToFade.color = Color.Lerp( m_minFade, m_maxFade, t );
        }
        else if ( m_uiToFade != null )
        {
          m_uiToFade.color = Color.Lerp( m_minFade, m_maxFade, t );
        }

        this.transform.localScale = Vector3.one * Mathf.Lerp( m_minScale, m_maxScale, t );

        if ( m_timer >= m_duration )
        {
          m_timer = 0;

          Vector2 pos = Random.insideUnitCircle;

          // Moves to a new spot only after the sparkle ends, so the next sparkle shows somewhere
          // else.
          this.transform.localPosition =
            new Vector2(
              Mathf.Lerp( m_minRadius, m_maxRadius, Mathf.Abs( pos.x ) ) * Mathf.Sign( pos.x ),
              Mathf.Lerp( m_minRadius, m_maxRadius, Mathf.Abs( pos.y ) ) * Mathf.Sign( pos.y ) );

          m_state = State.DELAY;
        }
        break;
    }
  }
}
