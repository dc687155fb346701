/*
 * Fades a CanvasGroup between transparent and opaque, blocking raycasts whenever alpha is above
 * zero, so a fully faded element lets input through.
 */
using UnityEngine;
using UnityEngine.UI;
using LordeRix;

[RequireComponent(typeof(CanvasGroup))]
public class UIAnimationFade : UIAnimationBase<float>
{
	private CanvasGroup m_canvasGroup;
	private FloatTween m_tween;

	#region Implementation of Abstract Methods and Properties

	/// <summary>
	/// The setter discards values, so SetStartingValue has no effect.
	/// </summary>
	protected override float HiddenValue { get { return 0f; } set { } }

	protected override float ShownValue { get { return 1f; } }

	protected override Tween<float> Tween { get { return m_tween; } }

	protected override void Initialize()
	{
		m_canvasGroup = GetComponent<CanvasGroup>();
		m_tween = new FloatTween();
	}

	protected override void SetValue(float in_value)
	{
		m_canvasGroup.alpha = in_value;
		m_canvasGroup.blocksRaycasts = in_value > 0;
	}

	#endregion
}
