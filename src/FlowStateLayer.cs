/// <summary>
/// Layers for flow states: main, modal and global; COUNT equals three.
/// </summary>
public enum FlowStateLayer
{
	MAIN = 0,
	MODAL,
	GLOBAL,
	COUNT
}
