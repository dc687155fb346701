using System;
using UnityEngine;


/// <summary>
/// Receives flow service lifecycle events. OnReady fires once, after the first state is active.
/// OnTransition fires on every state change, even between two states of the same type.
/// OnSceneTransition fires whenever a scene switch starts. When a state triggers the switch, it
/// fires after that state finishes, so listeners must not assume the old state is still running.
/// </summary>
public interface IFlowServiceListener
{
    /// <summary>
    /// Triggered when the flow service has finished initialisation and
    /// configured itself with the timeline data, so that the first
    /// state in the flow is now active.
    /// This is intended to allow other content to be initialised, or
    /// in the case of the 'loader' section initial loading tasks to start.
    /// </summary>
    void OnReady( FlowState in_state );

    /// <summary>
    /// Triggered when moving from one state to another. The difference
    /// between this and transition by state instance swapping  is that
    /// this is guaranteed to occur even if the same state type is loaded
    /// more than once.
    ///
    /// This is intended to allow other content to progress as appropriate
    /// in response to the state changing. A common implementation is moving
    /// between sections such as the start sequence to the main lobby.
    /// </summary>
    void OnTransition( FlowState in_oldState, FlowState in_newState );

    /// <summary>
    /// Triggered when a scene transition is initiated. This can occur either
    /// as a scene action on a state (e.g. fade to black then begin loading scene),
    /// or as part of a new state becoming active (by default). Note that when this is
    /// triggered by a state, it occurs after the state it has triggered with the
    /// scene transition has finished.
    /// Configuration of the flow via Scene Action (e.g. transition now to a scene)
    /// should not be used as the exclusive method for switching scenes, as some contexts
    /// require reassigning a scene switch post-load (e.g. loading content within
    /// a section scene, then swapping active scene to let FlowService do another
    /// scene transition).
    /// </summary>
    /// <param name="in_newScene">
    /// The name of the new scene to transition towards.
    /// </param>
    void OnSceneTransition( string in_newScene );
}
