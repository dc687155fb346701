/*
 * Shows a modal waiting screen from the UIWaitingScreen prefab and forwards every UniversalUpdate
 * call to its UIWaitingController.
 */
using UnityEngine;

using LordeRix;

public class FSWaitingScreen : FlowState
{
	private const		string				k_name			= "WaitingScreen";					// Key to find the state from config tables.
	private const		string				k_UIPrefab		= "Prefabs/UI/UIWaitingScreen";


	private UIWaitingController m_dialog;						// The dialog itself.


	public FSWaitingScreen()
	{
		m_name = k_name;
		m_uiAcquisitionMethod = UIAcquisitionMethod.INSTANTIATE;

		CommonSetup();
		m_fsm.Start();
	}


	public override FlowStateType GetFlowStateType()			{ return FlowStateType.WAITING_SCREEN; }
	public override FlowStateLayer GetFlowStateLayer()			{ return FlowStateLayer.MODAL; }

	public override string GetUIPrefabPath()
	{
		return k_UIPrefab;
	}

	public override bool InstantiateUI()
	{
		bool found = base.InstantiateUI();
		if (found)
		{
			m_dialog = m_ui as UIWaitingController;
		}

		// False when the prefab's UI is not a UIWaitingController, which leaves m_dialog null.
		return (m_dialog != null);
	}

	public override void UniversalUpdate()
	{
		// Skips updates until InstantiateUI has set m_dialog.
		if(m_dialog!=null)
            m_dialog.OnUpdate();
	}

}
