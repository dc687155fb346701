/*
 * Steps a SpriteRenderer through m_colours in a loop, changing colour once every m_period seconds.
 */
using UnityEngine;

public class AutoSpriteColourChange : MonoBehaviour
{
  [SerializeField]
  private Color[] m_colours;

  [SerializeField]
  private float m_period;

  private SpriteRenderer m_renderer;

  private int m_colIndex = 0;

  private float m_timer;

  private void Awake()
  {
    // Needs a SpriteRenderer on this object and at least one colour.
    m_renderer = GetComponent<SpriteRenderer>();
    m_renderer.color = m_colours[ m_colIndex ];
  }

  private void Update()
  {
    m_timer += Time.deltaTime;

    if ( m_timer >= m_period )
    {
      // Resetting to zero drops any extra time past the period, so changes can drift slightly
      // later.
      m_timer = 0;
      m_colIndex = ( m_colIndex + 1 ) % m_colours.Length;
      m_renderer.color = m_colours[ m_colIndex ];
    }
  }
}
