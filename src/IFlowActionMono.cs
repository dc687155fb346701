/// <summary>
/// A flow action that sits on a MonoBehaviour, such as a button, and is collected from the UI's
/// game objects.
/// </summary>
public interface IFlowActionMono : IFlowAction
{
}
