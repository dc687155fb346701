/*
 * Base view whose presenting and dismissing states are driven by every IMonoBasedUIAnimation under
 * it. Presenting tells each animation to show, and dismissing tells each to hide. Each update
 * state completes through the FSM once none of them is still tweening.
 */
using UnityEngine;

public class UIBMonoAnimated : UIBase
{
	IMonoBasedUIAnimation[] m_monos;

	protected void FindMonos()
	{
		// Passing true includes inactive children, so animations on hidden objects are also
		// collected.
		m_monos = this.transform.GetComponentsInChildren<IMonoBasedUIAnimation>(true);
	}

	protected void PresentMonos(bool in_present)
	{
		// Before FindMonos has run, the array is null and the calls do nothing.
		if (m_monos != null)
		{
			for (var i = 0; i < m_monos.Length; ++i)
			{
				m_monos[i].ShowUI(in_present);
			}
		}
	}

	protected bool AreMonosAnimating()
	{
		if (m_monos != null)
		{
			for (var i = 0; i < m_monos.Length; ++i)
			{
				if (m_monos[i].IsTweening())
				{
					return true;
				}
			}
		}

		// With no animations found, this returns false, so presenting or dismissing completes on
		// the first update.
		return false;
	}

	public override void StartInitializationState()
	{
	}

	public override void StartPresentingState()
	{
		base.StartPresentingState();

		// Animations are collected lazily on the first present and then reused.
		if (m_monos == null)
		{
			FindMonos();
		}

		PresentMonos(true);
	}

	public override void UpdatePresentingState()
	{
		if (AreMonosAnimating() == false)
		{
			m_fsm.ExecuteAction((int)FlowStateFSM.Action.PRESENT_COMPLETE);
		}
	}

	public override void StartDismissingState()
	{
		// If the view was never presented, m_monos is still null and dismissing completes at once.
		PresentMonos(false);

		base.StartDismissingState();
	}

	public override void UpdateDismissingState()
	{
		if (AreMonosAnimating() == false)
		{
			m_fsm.ExecuteAction((int)FlowStateFSM.Action.DISMISS_COMPLETE);
		}
	}
}
