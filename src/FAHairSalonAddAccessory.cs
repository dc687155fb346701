/*
 * Adds the accessory in Accessory to the current accessorize state. The static Execute returns
 * NOT_EXECUTED when the state is not FSHairSalonAccessorize or when no accessory is set.
 */
using UnityEngine;

public class FAHairSalonAddAccessory : MonoBehaviour, IFlowActionMono
{
	public Accessory.Data Accessory
	{
		get;
		set;
	}

	public FlowActionResult Execute(FlowState in_state)
	{
		return Execute(in_state, Accessory);
	}

	public static FlowActionResult Execute(FlowState in_state, Accessory.Data in_accessory)
	{
		FSHairSalonAccessorize accessorizeState = in_state as FSHairSalonAccessorize;
		if (accessorizeState == null || in_accessory == null)
		{
			return FlowActionResult.NOT_EXECUTED;
		}
		accessorizeState.CreateAccessory(in_accessory);
		return FlowActionResult.EXECUTED;
	}
}
