/*
 * Hair salon accessorize tool state. Its name and in-scene UI mode are set before CommonSetup, the
 * scene's accessorize UI is initialized only if one is found, the state machine is then started,
 * and accessory creation is passed straight to Accessory.
 */
using UnityEngine;

public class FSHairSalonAccessorize : FSHairSalonToolBase
{
	private const string k_name = "HairSalon-Accessorize";
	private UIHairSalonAccessorize m_accessorizeUI = null;

	public FSHairSalonAccessorize()
	{
		m_name = k_name;
		m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;
		
		CommonSetup(false);

		m_accessorizeUI = GameObject.FindObjectOfType<UIHairSalonAccessorize>();
		m_ui = m_accessorizeUI;
		if (m_ui != null)
		{
			m_ui.Initialize(this);
		}

		m_fsm.Start();
	}

	public void CreateAccessory(Accessory.Data in_accessory)
	{
		Accessory.CreateAccessory(in_accessory);
	}

	public override FlowStateType GetFlowStateType()
	{
		return FlowStateType.HAIR_SALON_ACCESSORIZE;
	}
}
