using UnityEngine;

/// <summary>
/// UI side of a flow state. Initialize must run before the UI is shown or made interactive. Each
/// stage method returns IN_PROGRESS until it is done, then COMPLETE, or ERROR on failure. NONE
/// means the stage has nothing to do. GetFlowState must return the same instance that was passed to
/// Initialize.
/// </summary>
public interface IFlowUI
{
	/// <summary>
	/// Initialize the UI to the given flow state. This should be called
	/// BEFORE this flow UI instance is made visible or interactive.
	/// </summary>
	void Initialize( FlowState in_state );

	/// <summary>
	/// Start the visual presentation of this state, such as UI slides or transitions.
	/// </summary>
	FlowStateProgress Present();

	/// <summary>
	/// Enable controls on the UI for the ongoing duration of the state.
	/// </summary>
	FlowStateProgress Activate();

	/// <summary>
	/// Disable controls on the UI.
	/// </summary>
	FlowStateProgress Deactivate();

	/// <summary>
	/// Start the visual presentation of the removal of this state.
	/// </summary>
	FlowStateProgress Dismiss();

	/// <summary>
	/// Command the UI to enter a reduced activity state during a busy action,
	/// such as a server communication request or similar.
	/// </summary>
	FlowStateProgress Background();

	/// <summary>
	/// Command the UI to return to its normal state from a background
	/// state.
	/// </summary>
	FlowStateProgress Foreground();

	/// <summary>
	/// Command the UI to begin a busy loop possibly with range, such as
	/// cycling from 0 to 100% to give an impression of a download.
	/// </summary>
	FlowStateProgress Busy();

	/// <summary>
	/// Command the UI to cease from a busy loop.
	/// </summary>
	FlowStateProgress Ready();

	/// <summary>
	/// Retrieve the state for this UI panel. This should be the identical
	/// state instance as provided in Prepping.
	/// </summary>
	FlowState GetFlowState();

	/// <summary>
	/// Get the GameObject for this UI. Used for prefabbing new content.
	/// </summary>
	GameObject GetGameObject();

	/// <summary>
	/// Get the FSM state for this UI.
	/// </summary>
	FlowStateFSM.State GetFSMState();
}
