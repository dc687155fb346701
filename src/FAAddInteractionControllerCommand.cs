/// <summary>
/// Adds a UI interaction controller to a chosen flow state when run as a command. The constructor
/// stores the target state and the controller. Execute forwards them to the static helper, which
/// adds the controller to the stored target and does not use the state passed to Execute.
/// </summary>
public class FAAddInteractionControllerCommand : IFlowActionCommand
{
	private FlowState m_targetState;

	private UIInteractionController m_interactionController;

	public FAAddInteractionControllerCommand(FlowState in_targetState, UIInteractionController in_interactionController)
	{
		m_targetState = in_targetState;
		m_interactionController = in_interactionController;
	}

	public FlowActionResult Execute(FlowState in_state)
	{
		return FAAddInteractionControllerStatic.Execute(in_state, m_targetState, m_interactionController);
	}
}
public static class FAAddInteractionControllerStatic
{
	public static FlowActionResult Execute(FlowState in_state, FlowState in_targetState, UIInteractionController in_interactionController)
	{
		in_targetState.AddInteraction(in_interactionController);
		return FlowActionResult.EXECUTED;
	}
}
