using UnityEngine;

public class AutoBob : MonoBehaviour
{
    [SerializeField]
    private float m_period = 0.0f;
    [SerializeField]
    private Vector3 m_direction = Vector3.zero;
    [SerializeField]
    private float m_bobDistance = 0.0f;
    [SerializeField]
    private float m_delay = 0.0f;

    private float m_timer = 0.0f;

    private void Update()
    {
        if (m_delay > 0.0f)
        {
            m_delay -= Time.deltaTime;
        }
        else
        {
            // Phase wraps every m_period seconds, so m_period must not be zero. The sine sets a
            // step tuned per frame at 60 fps and scaled by frame time, so the object swings around
            // its start at any frame rate.
            m_timer = (m_timer + Time.deltaTime) % m_period;
            var alpha = Mathf.Sin((m_timer / m_period) * Mathf.PI * 2.0f);
            transform.Translate(m_direction * alpha * m_bobDistance * Time.deltaTime * 60.0f);
        }
    }
}
