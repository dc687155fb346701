/*
 * Hair salon color tool state. Name and in-scene UI mode are set before CommonSetup, the scene's
 * color UI is initialized only if found, and the state machine starts either way.
 */
using UnityEngine;

public class FSHairSalonColor : FSHairSalonToolBase
{
	private const string k_name = "HairSalon-Color";
	private UIHairSalonColor m_colorUI = null;

	public FSHairSalonColor()
	{
		m_name = k_name;
		m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;
		
		CommonSetup(false);

		m_colorUI = GameObject.FindObjectOfType<UIHairSalonColor>();
		m_ui = m_colorUI;
		if (m_ui != null)
		{
			m_ui.Initialize(this);
		}
		
		m_fsm.Start();
	}

	public override FlowStateType GetFlowStateType()
	{
		return FlowStateType.HAIR_SALON_COLOR;
	}
}
