/*
 * Slides a RectTransform between two serialized anchored positions; SetStartingValue can replace
 * the hidden position at runtime.
 */
using UnityEngine;
using UnityEngine.UI;
using LordeRix;

public class UIAnimationPosition : UIAnimationBase<Vector2>
{
	[SerializeField]
	private Vector2 m_hiddenPosition;
	[SerializeField]
	private Vector2 m_shownPosition;

	private RectTransform m_rectTransform;
	private Vector2Tween m_tween;

	#region Implementation of Abstract Methods and Properties

	protected override Vector2 HiddenValue { get { return m_hiddenPosition; } set { m_hiddenPosition = value; } }

	protected override Vector2 ShownValue { get { return m_shownPosition; } }

	protected override Tween<Vector2> Tween { get { return m_tween; } }

	protected override void Initialize()
	{
		m_rectTransform = GetComponent<RectTransform>();
		m_tween = new Vector2Tween();
	}

	protected override void SetValue(Vector2 in_value)
	{
		// Anchored position is measured from the anchors, not in world space.
		m_rectTransform.anchoredPosition = in_value;
	}

	#endregion
}
