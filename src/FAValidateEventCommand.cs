/// <summary>
/// Command form of the event validation action, which delegates to FAValidateEventStatic.
/// </summary>
public class FAValidateEventCommand : IFlowActionCommand
{
	public FlowActionResult Execute( FlowState in_state )
	{
		return FAValidateEventStatic.Execute( in_state );
	}
}
