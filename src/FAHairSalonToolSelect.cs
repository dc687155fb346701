/*
 * Finds the UIHairTool among its parents on Awake and passes that tool's Tool to the static select
 * helper on Execute.
 */
using UnityEngine;

public class FAHairSalonToolSelect : MonoBehaviour, IFlowActionMono
{
	private UIHairTool m_UIHairTool;

	private void Awake()
	{
		m_UIHairTool = GetComponentInParent<UIHairTool>();
	}

	public FlowActionResult Execute(FlowState in_state)
	{
		return FAHairSalonToolSelectStatic.Execute(in_state, m_UIHairTool.Tool);
	}
}
