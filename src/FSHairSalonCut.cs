/*
 * Hair salon cut tool state. It sets name and in-scene UI mode, runs CommonSetup, initializes the
 * cut UI only when the scene has one, and always starts its state machine.
 */
using UnityEngine;

public class FSHairSalonCut : FSHairSalonToolBase
{
	private const string k_name = "HairSalon-Cut";
	private UIHairSalonCut m_cutUI = null;

	public FSHairSalonCut()
	{
		m_name = k_name;
		m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;
		
		CommonSetup(false);


		m_cutUI = GameObject.FindObjectOfType<UIHairSalonCut>();
		m_ui = m_cutUI;
		if (m_ui != null)
		{
			m_ui.Initialize(this);
		}
		
		m_fsm.Start();
	}

	public override FlowStateType GetFlowStateType()
	{
		return FlowStateType.HAIR_SALON_CUT;
	}
}
