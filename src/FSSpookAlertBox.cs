/*
 * Shows a timed modal alert from the UIAlertBox prefab, with a message and a vanishing point, and
 * pops itself when the timer inherited from FSGTimed runs out after k_maxTimeShown seconds. The
 * constructors only store the message and point; InstantiateUI passes them to the dialog once the
 * prefab exists.
 */
using UnityEngine;

using LordeRix;

public class FSSpookAlertBox : FSGTimed
{
	private	const		string	k_name			= "SpookAlertBox";						// Key to find the state from config tables.
	private const		string	k_UIPrefab		= "Prefabs/UI/UIAlertBox";
	private const float k_maxTimeShown		= 3.0f;

    private UIAlertBox m_UIBase;
    private string m_message;
	private Vector2 m_screenPoint;

	/// <summary>
	/// Leaves m_screenPoint at its default of (0, 0), which InstantiateUI still passes to
	/// SetVanishingPoint.
	/// </summary>
	public FSSpookAlertBox(string message) : base (FlowStateType.ALERT, FlowStateLayer.MODAL, k_name, k_maxTimeShown, true)
	{
		m_uiAcquisitionMethod = UIAcquisitionMethod.INSTANTIATE;

        m_message = message;
	}

	public FSSpookAlertBox(string message, Vector2 screenPoint) : base (FlowStateType.ALERT, FlowStateLayer.MODAL,k_name, k_maxTimeShown, true)
	{
		m_uiAcquisitionMethod = UIAcquisitionMethod.INSTANTIATE;

		m_message = message;
		m_screenPoint = screenPoint;
	}

	public override bool AcquireUIFromScene()
	{
		m_UIBase = Object.FindObjectOfType<UIAlertBox>();

		m_UIBase.Initialize(this);

		m_ui = m_UIBase;

		return (m_UIBase != null);
	}

	public override bool AllowOtherStatesToPresentDuringDismissal()
	{
		return false;
	}

	public override bool RequireCurtainClosedForPresent()
	{
		return false;
	}

	public override bool InstantiateUI()
	{
		bool found = base.InstantiateUI();

		if(found)
		{
            m_UIBase = m_ui as UIAlertBox;
            m_UIBase.UpdateMessage(m_message);
            m_UIBase.SetVanishingPoint(m_screenPoint);
		}

		return (m_UIBase != null);
	}

	public override string GetUIPrefabPath()
	{
		return k_UIPrefab;
	}

	/// <summary>
	/// Runs once the 3-second limit given to the base constructor has passed, and popping removes
	/// this alert.
	/// </summary>
	public override void OnTimerExpired()
	{
		// Pop to previous state.
		GetFlowService().PopState();
	}
}
