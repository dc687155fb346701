/*
 * Describes the flow service's state machine, registering each state and action under its enum
 * value and name. Only READY can start a transition or a scene exit, and TRANSITIONING returns to
 * READY only through COMPLETE_TRANSITION. None of the three transitions leaves EXITING_SCENE.
 */
using System;
using LordeRix;
using UnityEngine;

/// <summary>
/// Flow state machine.
/// </summary>
public class FlowFSM : FSMDescriptor
{
	/// <summary>
	/// Initializes a new instance of the <see cref="FlowFSM"/> class.
	/// </summary>
	public FlowFSM()
	{
		AddStateInfo((int) State.READY,			State.READY.ToString());
		AddStateInfo((int) State.TRANSITIONING, State.TRANSITIONING.ToString());
		AddStateInfo((int) State.EXITING_SCENE, State.EXITING_SCENE.ToString());
		
		AddTransitionInfo((int) Action.TRANSITION,			Action.TRANSITION.ToString(),			(int) State.READY,			(int) State.TRANSITIONING);
		AddTransitionInfo((int) Action.COMPLETE_TRANSITION, Action.COMPLETE_TRANSITION.ToString(),	(int) State.TRANSITIONING,	(int) State.READY);
		AddTransitionInfo((int) Action.EXIT_SCENE, 			Action.EXIT_SCENE.ToString(),			(int) State.READY,			(int) State.EXITING_SCENE);
    }

	public enum State
	{
		/// <summary>
		/// NONE and COUNT are never registered; they bound the 0-based ids used above.
		/// </summary>
		NONE = -1,
		READY = 0,
		TRANSITIONING,
		EXITING_SCENE,
		
		COUNT
	}

	public enum Action
	{
		NONE = -1,
		TRANSITION = 0,
		COMPLETE_TRANSITION,
		EXIT_SCENE,
		
		COUNT
	}
}
