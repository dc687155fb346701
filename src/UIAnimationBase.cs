/*
 * Base for UI tweens between a hidden and a shown value of type T. Subclasses supply the tween,
 * the two values and how to apply a value. ShowUI starts a tween in either direction, Update
 * advances it by unscaled game time, and callers poll IsTweening for completion. Initialize runs
 * at most once, from Awake or from whichever public call comes first.
 */
using UnityEngine;
using UnityEngine.UI;
using LordeRix;

[RequireComponent(typeof(RectTransform))]
public abstract class UIAnimationBase<T> : MonoBehaviour, IMonoBasedUIAnimation
{
	[SerializeField]
	protected float m_duration = 0.2f;

	[SerializeField]
	protected float m_showDelay;
	[SerializeField]
	protected float m_hideDelay;

	[SerializeField]
	protected EasingType m_showEasing = EasingType.QUAD_EASE_OUT;
	[SerializeField]
	protected EasingType m_hideEasing = EasingType.QUAD_EASE_IN;

	private bool m_initialized = false;
	private float m_time;

	#region Abstract Methods

	protected abstract void Initialize();
	protected abstract void SetValue(T in_value);

	#endregion

	#region Abstract Properties

	protected abstract T HiddenValue { get; set; }
	protected abstract T ShownValue { get; }

	protected abstract Tween<T> Tween { get; }

	#endregion

	#region IMonoBasedAnimation Implementation

	public void ShowUI(bool in_show)
	{
		if (!m_initialized)
		{
			Initialize();
			m_initialized = true;
		}

		if (in_show)
		{
			// A negative start time acts as a delay. Update accumulates time but applies nothing
			// until it reaches zero, so a showDelay of 0.1 holds the element for 0.1 s. The tween
			// always starts from the hidden value, not from the element's current value.
			m_time = -m_showDelay;
			Tween.Initialise(0, m_duration, HiddenValue, ShownValue, m_showEasing, EasingOption.NORMAL);
		}
		else 
		{
			m_time = -m_hideDelay;
			Tween.Initialise(0, m_duration, ShownValue, HiddenValue, m_hideEasing, EasingOption.NORMAL);

		}
	}

	public void ShowUIInstant(bool in_show)
	{
		if (!m_initialized)
		{
			Initialize();
			m_initialized = true;
		}

		T value = in_show ? ShownValue : HiddenValue;
		if (IsTweening())
		{
			// Replace the running tween with a finished one that holds the instant value.
			m_time = m_duration;
			Tween.Initialise(0, m_duration, value, value, m_showEasing, EasingOption.NORMAL);
			Tween.UpdateWithAbsX(m_time);
		}

		// Applied even when no tween is running.
		SetValue(value);
	}

	public bool IsTweening()
	{
		return Tween.IsInitialised() && !Tween.IsFinished();
	}

	#endregion

	#region MonoBehaviour and Helper Methods

	private void Awake()
	{
		if (!m_initialized)
		{
			Initialize();
			m_initialized = true;
		}

		// Every element starts at its hidden value.
		SetValue(HiddenValue);
	}

	private void Update()
	{
		if (!Tween.IsInitialised() || Tween.IsFinished())
		{
			return;
		}

		m_time += LordeRix.Time.getDeltaTime(TimeChannel.GAME_UNSCALED);

		if (m_time < 0f)
			return;

		Tween.UpdateWithAbsX(m_time);

		if (Tween.IsFinished()) {
            // Applies the exact end value on the finishing frame.
            SetValue(Tween.GetEndValue());
		} else {
			SetValue(Tween.GetValue());
		}
	}

	public void SetStartingValue(T value)
	{
		// Only affects later tweens; the current value is not changed.
		HiddenValue = value;
	}

	#endregion
}
