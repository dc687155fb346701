/*
 * Rotates a RectTransform around Z between two serialized angles in degrees; SetStartingValue can
 * replace the hidden angle.
 */
using UnityEngine;
using UnityEngine.UI;
using LordeRix;

public class UIAnimationRotation : UIAnimationBase<float>
{
	[SerializeField]
	private float m_hiddenRotation;
	[SerializeField]
	private float m_shownRotation;

	private RectTransform m_rectTransform;
	private FloatTween m_tween;

	#region Implementation of Abstract Methods and Properties

	protected override float HiddenValue { get { return m_hiddenRotation; } set { m_hiddenRotation = value; } }

	protected override float ShownValue { get { return m_shownRotation; } }

	protected override Tween<float> Tween { get { return m_tween; } }

	protected override void Initialize()
	{
		m_rectTransform = GetComponent<RectTransform>();
		m_tween = new FloatTween();
	}

	protected override void SetValue(float in_value)
	{
		// Reads and writes the world rotation, replacing only Z, so any X and Y tilt is kept.
		Vector3 eulerAngles = m_rectTransform.rotation.eulerAngles;
		eulerAngles.z = in_value;
		m_rectTransform.rotation = Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z);
	}

	#endregion
}
