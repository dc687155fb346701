/*
 * Scrolls the salon's parallax view to the serialized section, using the section's enum value as
 * the target index. The helper returns NOT_EXECUTED when there is no local director, when it is
 * not ready, or when it has no ParallaxService.
 */
using LordeRix;
using UnityEngine;

public class FAHairSalonNavigate : MonoBehaviour, IFlowActionMono
{
	[Tooltip("The index of the table UI to navigate to on button press")]
	[SerializeField]
	private FSHairSalon.Section tableIndex;

	public FlowActionResult Execute(FlowState in_state)
	{
		return FAHairSalonNavigateStatic.Execute(in_state, (int)tableIndex);
	}

	public static class FAHairSalonNavigateStatic
	{
		public static FlowActionResult Execute(FlowState in_currentState, int tableIndex)
		{
			LocalDirector instance = LocalDirector.GetInstance();
			if (instance != null && instance.IsReady())
			{
				ParallaxService service = instance.GetService<ParallaxService>();
				if (service != null)
				{
					service.ScrollTo(tableIndex, UISelectionType.MANUAL);
					return FlowActionResult.EXECUTED;
				}
			}
			return FlowActionResult.NOT_EXECUTED;
		}
	}
}
