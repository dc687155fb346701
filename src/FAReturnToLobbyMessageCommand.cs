/// <summary>
/// Flow action command that sends the generic message "finish" to the current state through
/// FAGenericMessageStatic and returns that call's result.
/// </summary>
public class FAReturnToLobbyMessageCommand : IFlowActionCommand
{
	public FlowActionResult Execute( FlowState in_state )
	{
		return FAReturnToLobbyCommandStatic.Execute( in_state );
	}
}

public static class FAReturnToLobbyCommandStatic
{
	public static FlowActionResult Execute( FlowState in_state )
	{
		return FAGenericMessageStatic.Execute( in_state, "finish" );
	}
}
