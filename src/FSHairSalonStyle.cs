/*
 * Hair salon style tool state. Name and in-scene UI mode are set before CommonSetup, the style UI
 * is initialized only if the scene has one, and the state machine starts either way.
 */
using UnityEngine;

public class FSHairSalonStyle : FSHairSalonToolBase
{
	private const string k_name = "HairSalon-Style";
	private UIHairSalonStyle m_styleUI = null;

	public FSHairSalonStyle()
	{
		m_name = k_name;
		m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;
		
		CommonSetup(false);

		m_styleUI = GameObject.FindObjectOfType<UIHairSalonStyle>();
		m_ui = m_styleUI;
		if (m_ui != null)
		{
			m_ui.Initialize(this);
		}
		m_fsm.Start();
	}

	public override FlowStateType GetFlowStateType()
	{
		return FlowStateType.HAIR_SALON_STYLE;
	}
}
