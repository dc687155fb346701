/*
 * Hair salon design tool state. Name and in-scene UI mode are set before CommonSetup, the scene's
 * design UI is initialized only if one exists, and the state machine then starts regardless.
 */
using UnityEngine;

public class FSHairSalonDesign : FSHairSalonToolBase
{
	private const string k_name = "HairSalon-Design";
	private UIHairSalonDesign m_designUI = null;

	public FSHairSalonDesign()
	{
		m_name = k_name;
		m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;
		
		CommonSetup(false);

		m_designUI = GameObject.FindObjectOfType<UIHairSalonDesign>();
		m_ui = m_designUI;
		if (m_ui != null)
		{
			m_ui.Initialize(this);
		}
		m_fsm.Start();
	}

	public override FlowStateType GetFlowStateType()
	{
		return FlowStateType.HAIR_SALON_DESIGN;
	}
}
