/*
 * Spins this object about m_axis at m_degreesPerSecond, scaled by frame time.
 */
using UnityEngine;

public class AutoRotator : MonoBehaviour
{
  [SerializeField]
  private float m_degreesPerSecond;

  [SerializeField]
  private Vector3 m_axis;

  private void Update()
  { 
    transform.Rotate( m_axis, m_degreesPerSecond * Time.deltaTime ); 
  }
}
