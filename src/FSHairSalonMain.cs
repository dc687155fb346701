/*
 * Global-layer hair salon state; the tool states signal Ready and Busy to it.
 */
using UnityEngine;

public class FSHairSalonMain : FlowState
{
	public FSHairSalonMain() : base()
	{

	}

	public override FlowStateType GetFlowStateType()
	{
		return FlowStateType.HAIR_SALON;
	}

	public override FlowStateLayer GetFlowStateLayer()
	{
		return FlowStateLayer.GLOBAL;
	}
}
