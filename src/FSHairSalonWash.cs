using UnityEngine;

public class FSHairSalonWash : FSHairSalonToolBase
{
	private const string k_name = "HairSalon-Wash";
	private UIHairSalonWash m_washUI = null;

	public FSHairSalonWash()
	{
		m_name = k_name;
		m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;
		
		// Setup, then the scene UI lookup, then m_fsm.Start last, as in the other salon tools.
		CommonSetup(false);

		m_washUI = GameObject.FindObjectOfType<UIHairSalonWash>();
		m_ui = m_washUI;
		if (m_ui != null)
		{
			m_ui.Initialize(this);
		}
		m_fsm.Start();
	}

	public override FlowStateType GetFlowStateType()
	{
		return FlowStateType.HAIR_SALON_WASH;
	}
}
