using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Assertions;

using LordeRix;

/// <summary>
/// Flow service. Use for describing the behaviour for a sequence of transitions.
/// Allows changes, pushes and pops from and to states.
/// Exclusive - only a single state may interact with player input at any time.
/// </summary>
public class FlowService : Service
{
    private FSM<FlowFSM> m_fsm;
    /// <summary>
    /// The top of the stack is the last element, and only that state is active and receives the
    /// back command.
    /// </summary>
    private List<FlowState> m_stateStack = new List<FlowState>();
    /// <summary>
    /// Global states live outside the stack and are removed automatically once they report
    /// DISMISSED.
    /// </summary>
    private List<FlowState> m_globalStates = new List<FlowState>();

    /// <summary>
    /// During CHANGE and PUSH this is the incoming state; during POP it is the state being removed,
    /// which has already been taken off the stack.
    /// </summary>
    private FlowState m_transitionState;
    private bool m_presentCurtainForTransition;
    /// <summary>
    /// This is set once the curtain is fully shown, so later frames in the same transition stop
    /// calling Present on it again.
    /// </summary>
    private bool m_curtainPresented;
    private bool m_incomingTransitionActive;
    private TransitionType m_transitionType;

    private IFlowUI m_curtainUI;
    private IFlowServiceBackCommandIntercept m_backCommandIntercept;
    private IFlowServiceExternalEngage m_externalEngage;
    private List<IFlowServiceListener> m_listeners = new List<IFlowServiceListener>();

    /// <summary>
    /// When this is false, a scene exit proceeds without first waiting for the curtain to cover the
    /// screen.
    /// </summary>
    private bool m_closeCurtainOnSceneExit = true; // Set to false to allow for scene loads from layers.
    /// <summary>
    /// An empty value means quit the application instead of loading a scene.
    /// </summary>
    private string m_nextScene = string.Empty;


    /// <summary>
    /// OnCompleteInitialisation.
    /// </summary>
    public override void OnCompleteInitialisation()
	{
        m_fsm = new FSM<FlowFSM>("FlowService", true);
        // READY is marked as the starting binding, so the machine starts ready without any
        // transition.
        m_fsm.AddStateBinding((int) FlowFSM.State.READY,             StartReadyState,           UpdateReadyState,      true);
		m_fsm.AddStateBinding((int) FlowFSM.State.TRANSITIONING,     StartTransitioningState,   UpdateTransitioningState);
		m_fsm.AddStateBinding((int) FlowFSM.State.EXITING_SCENE,     StartExitingSceneState,    UpdateExitingSceneState);
        m_fsm.Start();
    }

	/// <summary>
	/// Is the service ready?
	/// </summary>
    public override bool IsServiceReady()
    {
        return true;
    }

	/// <summary>
	/// Updates the service.
	/// </summary>
    public override void ServiceUpdate()
    {
        m_fsm.UpdateFSM();
    }

    /// <summary>
    /// Start the Ready state.
    /// </summary>
	private void StartReadyState()
	{
        // Re-entering READY after each transition reactivates the new top state, and listeners
        // receive null if the stack is empty.
        if(m_stateStack.Count>0)  
        {
        	m_stateStack[m_stateStack.Count-1].Activate();
        }
        
        for(int i=0; i<m_listeners.Count; i++)
        {
            m_listeners[i].OnReady(m_stateStack.Count>0?m_stateStack[m_stateStack.Count-1]:null);
        }
	}

	/// <summary>
	/// Update the Ready state.
	/// </summary>
    private void UpdateReadyState()
    {
        UpdateAllFlowStates();

        // Escape doubles as the mobile back key, and it is only read here in READY, so back
        // presses during a transition are ignored.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // An intercept that returns true takes the press before any state sees it.
            if (m_backCommandIntercept != null && m_backCommandIntercept.HandleBackCommand())
            {
                return;
            }

            // First let the current stack state deal with the back command.
            FlowActionResult r = FlowActionResult.NO_ACTION;
            if (m_stateStack.Count > 0 && IsReadyForStateChange())
            {
                r = m_stateStack[m_stateStack.Count - 1].HandleBackCommand();
            }

            // If the current state did not spend the back command then give the back command to the global layers.
            if (r == FlowActionResult.NO_ACTION)
            {
                // Every global state is offered the same press, and their results are not checked.
                for (var i = 0; i < m_globalStates.Count; i++)
                {
                    m_globalStates[i].HandleBackCommand();
                }
            }
        }
    }


    /// <summary>
    /// Start the Transitioning state.
    /// </summary>
    private void StartTransitioningState()
    {
        for(int i=0; i<m_listeners.Count; i++)
        {
			// Listeners always get the pair in the order (outgoing, incoming); for POP the popped
			// state is outgoing and the new top is incoming.
			switch (m_transitionType)
			{
                case TransitionType.PUSH:
                case TransitionType.CHANGE:
                    m_listeners[i].OnTransition(m_stateStack.Count > 0 ? m_stateStack[m_stateStack.Count - 1] : null, m_transitionState); 
                    break;
                case TransitionType.POP: 
                    m_listeners[i].OnTransition(m_transitionState, m_stateStack.Count > 0 ? m_stateStack[m_stateStack.Count - 1] : null); 
                    break;
			}
        }
    }


    /// <summary>
    /// Update the Transitioning state.
    /// </summary>
    private void UpdateTransitioningState()
    {
        FlowStateProgress presentProgress   = FlowStateProgress.NONE;
        FlowStateProgress dismissProgress   = FlowStateProgress.NONE;
        FlowStateProgress curtainPresentProgress = FlowStateProgress.NONE;
        FlowStateProgress curtainDismissProgress = FlowStateProgress.NONE;

        // Each of the four progress values has to reach COMPLETE in the same frame for the
        // transition to finish; until then the step is repeated every update, so Present, Dismiss
        // and Background have to tolerate being called again.
        switch (m_transitionType)
        {

			
            case TransitionType.CHANGE:
                if (m_presentCurtainForTransition && m_curtainUI != null)
                {
                    // CHANGE_BEFORE covers the screen before dismissing, CHANGE_DURING does both
                    // at once, and CHANGE_AFTER dismisses first and then covers.
                    switch (m_stateStack[m_stateStack.Count - 1].GetCurtainBehaviourForDismiss())
                    {
                        case CurtainBehaviour.CHANGE_BEFORE:   curtainPresentProgress = (m_curtainPresented ? FlowStateProgress.COMPLETE : m_curtainUI.Present()); 
															   if (curtainPresentProgress == FlowStateProgress.COMPLETE) dismissProgress = m_stateStack[m_stateStack.Count - 1].Dismiss(); 
															   break;
														 
                        case CurtainBehaviour.CHANGE_DURING:   curtainPresentProgress = (m_curtainPresented ? FlowStateProgress.COMPLETE : m_curtainUI.Present()); 
															   dismissProgress = m_stateStack[m_stateStack.Count - 1].Dismiss(); 
															   break;
														   
                        case CurtainBehaviour.CHANGE_AFTER:    dismissProgress = m_stateStack[m_stateStack.Count - 1].Dismiss();
															   if (dismissProgress == FlowStateProgress.COMPLETE) curtainPresentProgress = (m_curtainPresented ? FlowStateProgress.COMPLETE : m_curtainUI.Present()); 
															   break;
                    }
                }
                else
                {
                    dismissProgress         = m_stateStack[m_stateStack.Count - 1].Dismiss();
                    curtainPresentProgress  = FlowStateProgress.COMPLETE;
                }

                // If the outgoing state allows it, the incoming state can start presenting while
                // the old one is still dismissing.
                if (m_stateStack[m_stateStack.Count - 1].AllowOtherStatesToPresentDuringDismissal() || dismissProgress == FlowStateProgress.COMPLETE)
                {
                    if (curtainPresentProgress == FlowStateProgress.COMPLETE)
                    {
						if (m_curtainUI != null)
						{
							// Cycling Activate and Deactivate on a curtain that has just been
							// presented, then setting the flag, makes this happen only once per
							// transition.
							if (m_curtainUI.GetFSMState() == FlowStateFSM.State.PRESENTED)
							{
								m_curtainUI.Activate();
								m_curtainUI.Deactivate();
								
								m_curtainPresented = true;
							}
							
                            switch (m_transitionState.GetCurtainBehaviourForPresent())
                            {
                                case CurtainBehaviour.CHANGE_BEFORE:   curtainDismissProgress = m_curtainUI.Dismiss(); 
																	   if (curtainDismissProgress == FlowStateProgress.COMPLETE) presentProgress = m_transitionState.Present(); 
																	   break;
																	   
                                case CurtainBehaviour.CHANGE_DURING:   curtainDismissProgress = m_curtainUI.Dismiss(); 
																	   presentProgress = m_transitionState.Present(); 
																	   break;
																	   
                                case CurtainBehaviour.CHANGE_AFTER:    presentProgress = m_transitionState.Present();
																	   if (presentProgress == FlowStateProgress.COMPLETE) curtainDismissProgress = m_curtainUI.Dismiss(); 
															           break;
                            }
                        }
                        else
                        {
                            // With no curtain, its dismissal counts as done as soon as the new
                            // state has been presented.
                            presentProgress = m_transitionState.Present();

                            if (presentProgress == FlowStateProgress.COMPLETE)
                            {
                                curtainDismissProgress = FlowStateProgress.COMPLETE;
                            }
                        }
                    }
                }
                break;

            
            case TransitionType.PUSH:

                // An empty stack, for example after popping the last state, has nothing to
                // background, so only the curtain is waited for.
                if (m_stateStack.Count == 0)
                {
                    dismissProgress = FlowStateProgress.COMPLETE;
                    if (m_presentCurtainForTransition && m_curtainUI != null)
                    {
                        curtainPresentProgress = (m_curtainPresented ? FlowStateProgress.COMPLETE : m_curtainUI.Present());
                    }
                    else
                    {
                        curtainPresentProgress = FlowStateProgress.COMPLETE;
                    }
                }
                else if (m_presentCurtainForTransition && m_curtainUI != null)
                {
                    // A push backgrounds the old top instead of dismissing it, so that state stays
                    // on the stack underneath.
                    switch (m_stateStack[m_stateStack.Count - 1].GetCurtainBehaviourForDismiss())
                    {
						case CurtainBehaviour.CHANGE_BEFORE:   curtainPresentProgress = (m_curtainPresented ? FlowStateProgress.COMPLETE : m_curtainUI.Present()); 
															   if (curtainPresentProgress == FlowStateProgress.COMPLETE) dismissProgress = m_stateStack[m_stateStack.Count - 1].Background(); 
															   break;
														 
						case CurtainBehaviour.CHANGE_DURING:   curtainPresentProgress = (m_curtainPresented ? FlowStateProgress.COMPLETE : m_curtainUI.Present()); 
															   dismissProgress = m_stateStack[m_stateStack.Count - 1].Background(); 
															   break;
														  
						case CurtainBehaviour.CHANGE_AFTER:    dismissProgress = m_stateStack[m_stateStack.Count - 1].Background();
															   if (dismissProgress == FlowStateProgress.COMPLETE) curtainPresentProgress = (m_curtainPresented ? FlowStateProgress.COMPLETE : m_curtainUI.Present()); 
															   break;	
                        
                    }
                }
                else
                {
                    dismissProgress = m_stateStack[m_stateStack.Count - 1].Background();
                    curtainPresentProgress = FlowStateProgress.COMPLETE;
                }

                if (m_stateStack.Count == 0 || m_stateStack[m_stateStack.Count - 1].AllowOtherStatesToPresentDuringDismissal() || dismissProgress == FlowStateProgress.COMPLETE)
                {
                    if (curtainPresentProgress == FlowStateProgress.COMPLETE)
                    {
                        if (m_curtainUI != null)
                        {
							if (m_curtainUI.GetFSMState() == FlowStateFSM.State.PRESENTED)
							{
								m_curtainUI.Activate();
								m_curtainUI.Deactivate();
								
								m_curtainPresented = true;
							}
                            switch (m_transitionState.GetCurtainBehaviourForPresent())
                            {
                                case CurtainBehaviour.CHANGE_BEFORE:   curtainDismissProgress = m_curtainUI.Dismiss(); 
																	   if (curtainDismissProgress == FlowStateProgress.COMPLETE) presentProgress = m_transitionState.Present(); 
																	   break;
																	  
                                case CurtainBehaviour.CHANGE_DURING:   curtainDismissProgress = m_curtainUI.Dismiss();
																	   presentProgress = m_transitionState.Present(); 
																	   break;
								
                                case CurtainBehaviour.CHANGE_AFTER:    presentProgress = m_transitionState.Present();
																	   if (presentProgress == FlowStateProgress.COMPLETE) curtainDismissProgress = m_curtainUI.Dismiss(); 
															           break;
                            }
                        }
                        else
                        {
                            presentProgress = m_transitionState.Present();

                            if (presentProgress == FlowStateProgress.COMPLETE)
                            {
                                curtainDismissProgress = FlowStateProgress.COMPLETE;
                            }
                        }
                    }
                }
                break;

            case TransitionType.POP:
                // Are we presenting the curtain for this transition?
                
				if (m_presentCurtainForTransition && m_curtainUI != null)
                {
                    // Do we need to wait for the curtain close to dismiss the active state/transition.
                    switch (m_transitionState.GetCurtainBehaviourForDismiss())
                    {
                        case CurtainBehaviour.CHANGE_BEFORE:   curtainPresentProgress = (m_curtainPresented ? FlowStateProgress.COMPLETE : m_curtainUI.Present()); 
															   if (curtainPresentProgress == FlowStateProgress.COMPLETE) dismissProgress = m_transitionState.Dismiss(); 
															   break;
                        case CurtainBehaviour.CHANGE_DURING:   curtainPresentProgress = (m_curtainPresented ? FlowStateProgress.COMPLETE : m_curtainUI.Present()); 
															   dismissProgress = m_transitionState.Dismiss();
															   break;
														     
						case CurtainBehaviour.CHANGE_AFTER:    dismissProgress = m_transitionState.Dismiss();
															   if (dismissProgress == FlowStateProgress.COMPLETE) curtainPresentProgress = (m_curtainPresented ? FlowStateProgress.COMPLETE : m_curtainUI.Present()); 
															   break;	
                    }
                }
                else
                {
                    // Dismiss the active state now.
                    dismissProgress = m_transitionState.Dismiss();
                    curtainPresentProgress = FlowStateProgress.COMPLETE;
                }
                
				// Present is called on the revealed state even though it was only backgrounded;
				// Foreground is also called further down.
				if (m_stateStack.Count > 0)
				{
					// Check to see if we can join the presentation of the popped to state with the dismissal of the popped from state.
					// If we allow other states to present during dismissal or the dismiss progress is complete we can proceed.
					if (m_transitionState.AllowOtherStatesToPresentDuringDismissal() || dismissProgress == FlowStateProgress.COMPLETE)
					{
						// If the curtain is presented wait for it to completely close before we present the new state.
						if (curtainPresentProgress == FlowStateProgress.COMPLETE)
						{
							if (m_curtainUI != null)
							{
								if (m_curtainUI.GetFSMState() == FlowStateFSM.State.PRESENTED)
								{
									m_curtainUI.Activate();
									m_curtainUI.Deactivate();
									
									m_curtainPresented = true;
								}
								
								switch (m_stateStack[m_stateStack.Count - 1].GetCurtainBehaviourForPresent())
								{
									case CurtainBehaviour.CHANGE_BEFORE:   curtainDismissProgress = m_curtainUI.Dismiss(); 
																		   if (curtainDismissProgress == FlowStateProgress.COMPLETE) presentProgress = m_stateStack[m_stateStack.Count - 1].Present(); 
																		   break;
																		   
                                	case CurtainBehaviour.CHANGE_DURING:   curtainDismissProgress = m_curtainUI.Dismiss();
																		   presentProgress = m_stateStack[m_stateStack.Count - 1].Present(); 
																		   break;
																		   
                                	case CurtainBehaviour.CHANGE_AFTER:    presentProgress = m_stateStack[m_stateStack.Count - 1].Present();
															   			   if (presentProgress == FlowStateProgress.COMPLETE) curtainDismissProgress = m_curtainUI.Dismiss(); 
															   			   break; 
								}
							}
							else
							{
								// Otherwise present the new state and mark the dismiss complete.
								presentProgress = m_stateStack[m_stateStack.Count - 1].Present();
							
								if (presentProgress == FlowStateProgress.COMPLETE)
								{
									curtainDismissProgress = FlowStateProgress.COMPLETE;
								}
							}
						}
					}
				}
                
				else
				{
					// Nothing is revealed, so there is no curtain dismissal to wait for.
					curtainDismissProgress = FlowStateProgress.COMPLETE;
				}

				// Always call the "ToDismiss" state as it may need to progress independently of any time delay.
                dismissProgress = m_transitionState.Dismiss();
                
                
                // This step overwrites presentProgress, so completion depends on Foreground
                // finishing, and an empty stack completes right away.
                if (m_stateStack.Count > 0)
                {
                    // Check to see if we can join the presentation of the popped to state with the dismissal of the popped from state.
                    // If we allow other states to present during dismissal or the dismiss progress is complete we can proceed.
                    if (m_transitionState.AllowOtherStatesToPresentDuringDismissal() || dismissProgress == FlowStateProgress.COMPLETE)
                    {
						presentProgress = m_stateStack[m_stateStack.Count - 1].Foreground();
                    }
                }
                else
                {
                    presentProgress = FlowStateProgress.COMPLETE;
                }
                


                break;
        }

        // The four steps run in order, one after another, so a stage that never returns COMPLETE
        // leaves the service in TRANSITIONING forever.
        if (dismissProgress == FlowStateProgress.COMPLETE && 
			curtainPresentProgress == FlowStateProgress.COMPLETE && 
			presentProgress == FlowStateProgress.COMPLETE &&
            curtainDismissProgress == FlowStateProgress.COMPLETE)
        {
			// We are done transitioning - reset the FSM and event state.
			switch (m_transitionType)
			{
                // For CHANGE the old top is unbound and replaced in place; for POP the stack was
                // already changed in PopState, so nothing is done here.
                case TransitionType.CHANGE:
					m_stateStack[m_stateStack.Count - 1].SetFlowService(null);
					m_stateStack[m_stateStack.Count - 1] = m_transitionState;
					break;
	
                case TransitionType.PUSH:
					m_stateStack.Add(m_transitionState);
					break;
			}
			// This is cleared before COMPLETE_TRANSITION, so StartReadyState and
			// UpdateAllFlowStates no longer see the finished state.
			m_transitionState = null;
			m_fsm.ExecuteAction((int)FlowFSM.Action.COMPLETE_TRANSITION);
        }

        UpdateAllFlowStates();
    }

    /// <summary>
    /// Start the ExitingScene state.
    /// </summary>
	public void StartExitingSceneState()
    {
        if (m_stateStack.Count > 0)
        {
            // Only the top state is deactivated, while the whole stack stays in memory until the
            // scene changes.
            m_stateStack[m_stateStack.Count - 1].Deactivate();
        }

        for(int i=0; i<m_listeners.Count; i++)
        {
            m_listeners[i].OnSceneTransition(m_nextScene);
        }
    }

    /// <summary>
    /// Update the ExitingScene state.
    /// </summary>
    public void UpdateExitingSceneState()
    {
		// While the curtain reports IN_PROGRESS the scene waits; any other result, including a
		// curtain that is already presented, lets the change go ahead.
		if (m_curtainUI == null || 
			!m_closeCurtainOnSceneExit || 
			m_curtainUI.Present() != FlowStateProgress.IN_PROGRESS)
		{
			ChangeSceneNow();
		}
    }

	/// <summary>
	/// Changes the scene.
	/// </summary>
	private void ChangeSceneNow()
	{
        SceneService sceneService = GlobalDirector.Service<SceneService>();
		
		if (!String.IsNullOrEmpty(m_nextScene))
		{
			// Static states are cleared before loading, because they belong to the scene that is
			// being left.
			FlowStateSet.ClearStaticStates();		
			sceneService.LoadScene(m_nextScene);
		}
		else
		{
			sceneService.QuitApplication();
		}
	}


    public void UpdateAllFlowStates()
    {
        for (int i = 0; i < m_stateStack.Count; ++i)
        {
            m_stateStack[i].Update();
        }

        if (m_transitionState != null)
        {
            m_transitionState.Update();
        }

        // The loop runs backwards so RemoveAt does not skip the next global state.
        for(int i=m_globalStates.Count - 1; i>=0; --i)
        {
            m_globalStates[i].Update();

            if (m_globalStates[i].GetCurrentState() == FlowStateFSM.State.DISMISSED)
            {
                m_globalStates.RemoveAt(i);
            }
            else if (m_globalStates[i].GetCurrentState() == FlowStateFSM.State.PRESENTED)
            {
                // Activate is called on every frame while a global state stays PRESENTED.
                m_globalStates[i].Activate();
            }
        }
    }

    // Check to see if the service is ready for state transitions.
    public bool IsReadyForStateChange()
    {
        return m_fsm.GetCurrentState() == (int) FlowFSM.State.READY;
    }

    /// <summary>
    /// This overload also refuses when the stack is empty or already holds in_state.
    /// </summary>
    public bool IsReadyForStateChange(FlowState in_state) 
    { 
        return m_stateStack.Count > 0 && !m_stateStack.Contains(in_state) && m_fsm.GetCurrentState() == (int) FlowFSM.State.READY; 
    }

    public bool IsReadyForStatePush(FlowState in_state)
    {
        return !m_stateStack.Contains(in_state) && m_fsm.GetCurrentState() == (int)FlowFSM.State.READY;
    }

    public bool IsReadyForStatePop()
    {
        // At least two states are needed, so the bottom state cannot be popped through this check.
        return m_stateStack.Count > 1 && m_fsm.GetCurrentState() == (int) FlowFSM.State.READY;
    }

    public void Transition(FlowState in_state, TransitionType in_type)
    {
        switch(in_type)
        {
            case TransitionType.CHANGE:                 ChangeState(in_state); break;
            case TransitionType.PUSH:                   PushState(in_state); break;
            // POP_AND_CHANGE has no case here and does nothing.
            case TransitionType.POP:                    PopState(); break;
        }
    }

    // Add a new state to present. Provide the state to transition to. I.e. the state to discard the current state for.
    public void ChangeState(FlowState in_state)
    {
        // Force to disengage from active input.
        ForceExternalDisengage();
		
		// Wait for other active states to dissaociate from active input.
        // Remember the state to transition to.
        m_transitionState               = in_state;
        // The service is bound before the transition starts, so the incoming state can query it
        // while it presents.
        m_transitionState.SetFlowService(this);
        m_transitionType                = TransitionType.CHANGE;


        // Decide if we need to present the curtain before dismissing the old state and presenting the new.
        m_presentCurtainForTransition   = m_stateStack[m_stateStack.Count - 1].RequireCurtainClosedForDismiss() || m_transitionState.RequireCurtainClosedForPresent();
		m_curtainPresented				= false;

        // We are doing a blocking state transition - tell the active state to give up its external communications.
        m_stateStack[m_stateStack.Count - 1].Deactivate();

        // Kick off the state machine which will drive transition of the current state to the transition state.
        m_fsm.ExecuteAction((int) FlowFSM.Action.TRANSITION);
    }

    // Add a new state to push.
    public void PushState(FlowState in_state)
    {
        // Force to disengage from active input.
        ForceExternalDisengage();
		
		// Wait for other active states to dissaociate from active input.
        m_transitionState               = in_state;
        m_transitionState.SetFlowService(this);
        m_transitionType                = TransitionType.PUSH;

        // Stack may be 0 if we're doing a task swap.
        m_presentCurtainForTransition   = (m_stateStack.Count > 0 && m_stateStack[m_stateStack.Count - 1].RequireCurtainClosedForBackground()) || m_transitionState.RequireCurtainClosedForPresent();
		m_curtainPresented				= false;
		
        // We are doing a blocking state transition - tell the active state to give up its external communications.
        if (m_stateStack.Count > 0)
        {
            m_stateStack[m_stateStack.Count - 1].Deactivate();
        }

        m_fsm.ExecuteAction((int) FlowFSM.Action.TRANSITION);
    }

    // Pop the stack to show the state below.
    public void PopState()
    {
        // Force to disengage from active input.
        ForceExternalDisengage();
		
		// Wait for other active states to dissaociate from active input.
        m_transitionState = m_stateStack[m_stateStack.Count - 1];
        // The popped state is unbound before it dismisses, so CanStateExecute stops granting it
        // ownership straight away.
        m_transitionState.SetFlowService(null);
        // The state is removed at once, so during a POP the stack already shows the state that is
        // being revealed.
        m_stateStack.RemoveAt(m_stateStack.Count - 1);
        m_transitionType = TransitionType.POP;

        // Stack count may be 0 if we are task swapping.
        m_presentCurtainForTransition   = m_transitionState.RequireCurtainClosedForDismiss() || (m_stateStack.Count > 0 && m_stateStack[m_stateStack.Count - 1].RequireCurtainClosedForPresent());
		m_curtainPresented				= false;

        // We are doing a blocking state transition - tell the dismissed state to give up its external communications.
        m_transitionState.Deactivate();

        m_fsm.ExecuteAction((int) FlowFSM.Action.TRANSITION);

    }

    public void ChangeScene(string in_scene)
    {
        // Force to disengage from active input.
        ForceExternalDisengage();

        m_nextScene = in_scene;
        // Only READY accepts EXIT_SCENE, so a request made mid-transition is not accepted by the
        // state machine.
        m_fsm.ExecuteAction((int) FlowFSM.Action.EXIT_SCENE);
    }

    public FlowState GetActiveStackState()
    {
        return m_stateStack.Count > 0 ? m_stateStack[m_stateStack.Count - 1] : null;
    }

    // Seek down the stack for a state with the specified layer index - used by some of the transition methods in scene states.
    public FlowState GetStateInStack(FlowStateLayer in_layer)
    {
        // This searches from the top, so it returns the state nearest the top on that layer.
        for (int i = m_stateStack.Count - 1; i >= 0; --i)
        {
            if (m_stateStack[i].GetFlowStateLayer() == in_layer)
            {
                return m_stateStack[i];
            }
        }

        return null;
    }

    // Seek down the stack for a state with the specified layer index - used by some of the transition methods in scene states.
    public int GetLayerIndexInStack(FlowStateLayer in_layer)
    {
        // This searches from the bottom and returns the lowest index, or -1 when the layer is
        // absent.
        for (int i = 0; i < m_stateStack.Count; ++i)
        {
            if (m_stateStack[i].GetFlowStateLayer() == in_layer)
            {
                return i;
            }
        }

        return -1;
    }

    // Global states are independent of the exclusive state interaction.
    public void AddGlobalState(FlowState in_state)
    {
        in_state.SetFlowService(this);
        m_globalStates.Add(in_state);

        // Global states act independently and can raise alerts whenever they like.
        in_state.Present();
    }

    public void RemoveGlobalState(FlowState in_state)
    {
        // The state is not removed here; UpdateAllFlowStates drops it once it reports DISMISSED.
        in_state.Dismiss();
    }

    // Does the state exclusively own communications with the (globally available) curtain?
	public bool CanStateExecute(FlowState in_state)
    {
        return (m_stateStack.Count > 0 && m_stateStack[m_stateStack.Count - 1] == in_state) || m_globalStates.Contains(in_state);
    }

    public void SetCurtainUI(IFlowUI in_curtain)
    {
        m_curtainUI = in_curtain;
    }

    public void SetBackCommandIntercept(IFlowServiceBackCommandIntercept intercept)
    {
        m_backCommandIntercept = intercept;
    }

	// Listen for changes and scene transitions.
	public void AddListener(IFlowServiceListener in_listener)
	{
		m_listeners.Add(in_listener);
	}
	
	public void RemoveListener(IFlowServiceListener in_listener)
	{
		m_listeners.Remove(in_listener);
	}
	
	// Listen for external events to disengage - used to layer other mechanisms on top.
    public bool TryExternalEngage(IFlowServiceExternalEngage in_engager)
    {
        // Only one engager is held at a time, and any later one is refused until the current one
        // disengages.
        if (m_externalEngage == null)
        {
            m_externalEngage = in_engager;
            return true;
        }

        return false;
    }

    public void ExternalDisengage(IFlowServiceExternalEngage in_engager)
    {
        // Disengaging is ignored unless it comes from the current holder.
        if (m_externalEngage == in_engager)
        {
            m_externalEngage = null;
        }
    }

    private void ForceExternalDisengage()
    {
        if (m_externalEngage != null)
        {
            // The field is cleared before the callback, so the engager can call TryExternalEngage
            // again from inside OnForcedDisengage.
            IFlowServiceExternalEngage cache = m_externalEngage;

            m_externalEngage = null;

            cache.OnForcedDisengage();
        }
    }

    // Do the flow states exclusively own interaction processing?
    public bool ShouldStatesProcessInteractions()
    {
        return m_externalEngage == null;
    }

    // Different types of transitions between states.
    public enum TransitionType
    {
        NONE    = 0,
        CHANGE,                     // A torch to replace the existing current state.
        PUSH,                       // Push the state above the existing state.
        POP,                        // Pop the current state - state underneath will be revealed.
        POP_AND_CHANGE,             // Pops the current state and pushes the provided state.

        COUNT
    }
}
