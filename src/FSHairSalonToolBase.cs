/*
 * Shared base for the hair salon tool states. They sit on the main layer, send back presses to the
 * lobby, and relay "finish" to the current activity's flow state. Each of them mirrors its own
 * busy or ready phase onto the static HAIR_SALON state.
 */
using UnityEngine;
using LordeRix;

public abstract class FSHairSalonToolBase : FlowState
{
	protected FSHairSalonToolBase() : base()
	{

	}

	public override FlowActionResult HandleBackCommand ()
	{
		return BackCommandUtils.BackCommandReturnToLobbyStyle (GetFlowService (), this);
	}

	public override bool AllowOtherStatesToPresentDuringDismissal()
	{
		return true;
	}

	public override FlowStateLayer GetFlowStateLayer()
	{
		return FlowStateLayer.MAIN;
	}

	public override FlowActionResult HandleGenericMessage(string in_message)
	{
		// Only the exact string "finish" is handled; it goes to the activity's flow state, and any
		// other message returns NO_ACTION.
		if (in_message == "finish")
		{
			ActivityDirector activityDirector = LocalDirector.GetInstance() as ActivityDirector;
			FAGenericMessageStatic.Execute(activityDirector.GetActivityFlowState(), in_message);
			return FlowActionResult.EXECUTED;
		}
		return FlowActionResult.NO_ACTION;
	}

	public override void StartActiveState ()
	{
		base.StartActiveState ();
		FlowStateSet.GetStaticState (FlowStateType.HAIR_SALON).Ready ();
	}

	public override void StartBusyState ()
	{
		base.StartBusyState ();
		FlowStateSet.GetStaticState (FlowStateType.HAIR_SALON).Busy ();
	}

	/// <summary>
	/// Backgrounding counts as busy and foregrounding as ready, the same as the busy and active
	/// phases.
	/// </summary>
	public override void StartBackgroundingState ()
	{
		base.StartBackgroundingState ();
		FlowStateSet.GetStaticState (FlowStateType.HAIR_SALON).Busy ();
	}

	public override void StartForegroundingState ()
	{
		base.StartForegroundingState ();
		FlowStateSet.GetStaticState (FlowStateType.HAIR_SALON).Ready ();
	}
}
