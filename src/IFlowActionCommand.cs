/// <summary>
/// A flow action held as a plain object, queued in a FlowTransaction or mapped to a message.
/// </summary>
public interface IFlowActionCommand : IFlowAction
{
}
