/// <summary>
/// Wraps a hair tool choice as a flow action command. Executing it looks up the local director's
/// ToolService and sets the tool as a manual selection. It reports NOT_EXECUTED when the director
/// is missing or not ready, or when the service is absent.
/// </summary>
public class FAHairSalonToolSelectCommand : IFlowActionCommand
{
	protected HairTool.Tool m_tool;

	public FAHairSalonToolSelectCommand( HairTool.Tool in_tool )
	{
		m_tool = in_tool;
	}

	public FlowActionResult Execute( FlowState in_state )
	{
		return FAHairSalonToolSelectStatic.Execute( in_state, m_tool );
	}
}

public static class FAHairSalonToolSelectStatic
{
	public static FlowActionResult Execute( FlowState in_currentState, HairTool.Tool in_tool )
	{
		LordeRix.LocalDirector localDirector = LordeRix.LocalDirector.GetInstance();
		if( null != localDirector && localDirector.IsReady() == true )
		{
			ToolService hairSalonToolService = localDirector.GetService<ToolService>();
			if( null != hairSalonToolService )
			{
				hairSalonToolService.SetTool( in_tool, UISelectionType.MANUAL );
				return FlowActionResult.EXECUTED;
			}
		}

		return FlowActionResult.NOT_EXECUTED;
	}
}
