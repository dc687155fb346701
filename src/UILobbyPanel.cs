/*
 * Base for lobby panels that pop in and out with a UIAppear tween. Presenting starts the show
 * tween with interaction off and fires FSM action 2 once it ends. Dismissing hands over to the
 * base class only after the hide tween ends.
 */
using LordeRix;
using UnityEngine;

public class UILobbyPanel : UIBMonoAnimated
{
	private UIAppear m_uiAppear;

	public override void StartInitializationState()
	{
		m_UIContainer = base.gameObject.transform.Find("UI").gameObject;
		m_uiAppear = m_UIContainer.GetComponentInChildren<UIAppear>();
		// Starts at zero scale, so the panel stays hidden until ShowUI.
		m_uiAppear.transform.localScale = Vector3.zero;
	}

	public override void StartPresentingState()
	{
		m_uiAppear.ShowUI(show: true);
		base.StartPresentingState();
		EnableInteraction(false);
	}

	public override void UpdatePresentingState()
	{
		m_UIContainer.SetActive(value: true);
		if (!m_uiAppear.IsTweening())
		{
			EnableInteraction(true);
			m_fsm.ExecuteAction(2);
		}
	}

	public override void StartDismissingState()
	{
		base.StartDismissingState();
		m_uiAppear.ShowUI(show: false);
	}

	public override void UpdateDismissingState()
	{
		if (!m_uiAppear.IsTweening())
		{
			base.UpdateDismissingState();
		}
	}
}
