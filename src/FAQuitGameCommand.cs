/// <summary>
/// Flow action command that asks the global SceneService to quit the application. It always reports
/// EXECUTED, whatever the state.
/// </summary>
public class FAQuitGameCommand : IFlowActionCommand
{
	public FlowActionResult Execute( FlowState in_state )
	{
		return FAQuitGameCommandStatic.Execute( in_state );
	}
}

public static class FAQuitGameCommandStatic
{
	public static FlowActionResult Execute( FlowState in_state )
	{
		LordeRix.GlobalDirector.Service< LordeRix.SceneService >( ).QuitApplication();

		return FlowActionResult.EXECUTED;
	}
}
