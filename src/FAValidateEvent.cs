/*
 * Component form of the event validation action, which delegates to FAValidateEventStatic.
 */
using UnityEngine;

public class FAValidateEvent : MonoBehaviour, IFlowActionMono
{
	public FlowActionResult Execute( FlowState in_state )
	{
		return FAValidateEventStatic.Execute( in_state );
	}
}
