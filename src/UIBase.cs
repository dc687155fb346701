/*
 * A MonoBehaviour view that implements IFlowUI by running its own copy of the FlowStateFSM
 * lifecycle, stepped by Unity's Update once Initialize has built it. A FlowState calls Initialize,
 * then polls Present, Dismiss, Background and Foreground each frame. Each call returns the
 * FlowStateFSM progress, and the UI's update hooks fire the matching *_COMPLETE action on their
 * first update. Reaching ACTIVE or updating FOREGROUNDING turns interaction on for every
 * registered controller; deactivating, dismissing, backgrounding or going busy turns it off.
 * Controllers report interactions back to the linked FlowState through RelayInteraction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LordeRix;


public class UIBase : MonoBehaviour, IFlowUI
{
    protected FSM<FlowStateFSM> m_fsm;
    protected bool m_interactionEnabled = false;
    protected FlowState m_flowState;
    protected GameObject m_UIContainer = null;

    /// <summary>
    /// Public, so Unity serializes it; it decides whether the container stays shown once
    /// initialization completes.
    /// </summary>
    public bool m_activeAfterInitialization;

    protected List<UIInteractionController> m_interactionControllers = new List<UIInteractionController>();

    public UIBase() { }

    public void LinkToFlowState(FlowState in_state)
    {
        m_flowState = in_state;
    }

    public FlowState GetFlowState()
    {
        return m_flowState;
    }

    public GameObject GetGameObject()
    {
        return this.gameObject;
    }

    /// <summary>
    /// Reports COUNT before Initialize has created the FSM.
    /// </summary>
    public FlowStateFSM.State GetFSMState()
    {
        return m_fsm != null ? (FlowStateFSM.State)m_fsm.GetCurrentState() : FlowStateFSM.State.COUNT;
    }

    /// <summary>
    /// Attaches to the main canvas only when the object has no parent, so a UI placed under another
    /// transform keeps that parent. INITIALIZATION is the only binding flagged true, and Start runs
    /// last, after every state is bound.
    /// </summary>
    public void Initialize(FlowState in_state)
    {
        LinkToFlowState(in_state);
        if(this.transform.parent == null)
        {
            AttachToParent();
        }

        m_fsm = new FSM<FlowStateFSM>(this.gameObject.name, true);

        m_fsm.AddStateBinding((int)FlowStateFSM.State.INITIALIZATION, 
                            new Action(StartInitializationState), 
                            new Action(UpdateInitializationState),
                            true);
        m_fsm.AddStateBinding((int)FlowStateFSM.State.DISMISSED,
                            new Action(StartDismissedState),
                            new Action(UpdateDismissedState));
        m_fsm.AddStateBinding((int)FlowStateFSM.State.PRESENTING,
                            new Action(StartPresentingState),
                            new Action(UpdatePresentingState));
        m_fsm.AddStateBinding((int)FlowStateFSM.State.PRESENTED,
                            new Action(StartPresentedState),
                            new Action(UpdatePresentedState));
        m_fsm.AddStateBinding((int)FlowStateFSM.State.ACTIVE,
                            new Action(StartActiveState),
                            new Action(UpdateActiveState));
        m_fsm.AddStateBinding((int)FlowStateFSM.State.DEACTIVATED,
                            new Action(StartDeactivatedState),
                            new Action(UpdateDeactivatedState));
        m_fsm.AddStateBinding((int)FlowStateFSM.State.DISMISSING,
                            new Action(StartDismissingState),
                            new Action(UpdateDismissingState));
        m_fsm.AddStateBinding((int)FlowStateFSM.State.BACKGROUNDING,
                            new Action(StartBackgroundingState),
                            new Action(UpdateBackgroundingState));
        m_fsm.AddStateBinding((int)FlowStateFSM.State.BACKGROUNDED,
                            new Action(StartBackgroundedState),
                            new Action(UpdateBackgroundedState));
        m_fsm.AddStateBinding((int)FlowStateFSM.State.FOREGROUNDING,
                            new Action(StartForegroundingState),
                            new Action(UpdateForegroundingState));
        m_fsm.AddStateBinding((int)FlowStateFSM.State.BUSY,
                            new Action(StartBusyState),
                            new Action(UpdateBusyState));
        
        m_fsm.Start();
    }

    public virtual void AttachToParent()
    {
        StandardAttachToParent();
    }

    protected void StandardAttachToParent()
    {
        this.transform.SetParent(UICanvasController.main.transform, false);
    }

    /// <summary>
    /// Does nothing until Initialize creates the FSM, so an uninitialized UI never runs its hooks.
    /// </summary>
    protected void Update()
    {
        if (m_fsm != null)
        {
            m_fsm.UpdateFSM();
        }
    }

    /// <summary>
    /// While still initializing, this reports IN_PROGRESS instead of the ERROR that ChangeState
    /// would give outside DISMISSED, so the owning FlowState keeps polling.
    /// </summary>
    public FlowStateProgress Present()
    {
        if(m_fsm.GetCurrentState() == (int)FlowStateFSM.State.INITIALIZATION)
        {
            return FlowStateProgress.IN_PROGRESS;
        }

        return FlowStateFSM.Present(m_fsm);
    }

    /// <summary>
    /// From BUSY this goes through Ready, which also ends in ACTIVE; any state other than PRESENTED
    /// or BUSY gives ERROR.
    /// </summary>
    public FlowStateProgress Activate()
    {
        switch (m_fsm.GetCurrentState())
        {
            case (int)FlowStateFSM.State.PRESENTED:
                return FlowStateFSM.Activate(m_fsm);
            case (int)FlowStateFSM.State.BUSY:
                return Ready();
            default:
                return FlowStateProgress.ERROR;
        }
    }

    public FlowStateProgress Deactivate()
    {
        switch (m_fsm.GetCurrentState())
        {
            case (int)FlowStateFSM.State.ACTIVE:
                return FlowStateFSM.Deactivate(m_fsm);
        }

        return FlowStateProgress.ERROR;
    }

    public FlowStateProgress Busy()
    {
        return FlowStateFSM.Busy(m_fsm);
    }

    public FlowStateProgress Ready()
    {
        return FlowStateFSM.Ready(m_fsm);
    }

    public FlowStateProgress Dismiss()
    {
        return FlowStateFSM.Dismiss(m_fsm);
    }

    public FlowStateProgress Background()
    {
        return FlowStateFSM.Background(m_fsm);
    }

    public FlowStateProgress Foreground()
    {
        return FlowStateFSM.Foreground(m_fsm);
    }

    /// <summary>
    /// Controllers are updated only when the flag actually changes, so repeating the same value
    /// does nothing.
    /// </summary>
    public void EnableInteraction(bool in_enable)
    {
        if (in_enable != m_interactionEnabled)
        {
            m_interactionEnabled = in_enable;
            UpdateInteractionControllers();
        }
    }

    /// <summary>
    /// Duplicates are ignored, and a newly added controller is synced to the current flag at once.
    /// </summary>
    public void AddInteractionController(UIInteractionController in_controller)
    {
        if (!m_interactionControllers.Contains(in_controller))
        {
            m_interactionControllers.Add(in_controller);
            in_controller.SetGlobalInteractable(m_interactionEnabled);
        }
    }

    public void RemoveInteractionController(UIInteractionController in_controller)
    {
        m_interactionControllers.Remove(in_controller);
    }

    protected void UpdateInteractionControllers()
    {
        for (int i = 0; i < m_interactionControllers.Count; ++i)
        {
            m_interactionControllers[i].SetGlobalInteractable(m_interactionEnabled);
        }
    }

    /// <summary>
    /// The FlowState only queues the controller. It is acted on in that state's next Update, and
    /// only if the state is ACTIVE then.
    /// </summary>
    public void RelayInteraction(UIInteractionController in_controller)
    {
        m_flowState.AddInteraction(in_controller);
    }

    public virtual void StartInitializationState()
    {
    }

    /// <summary>
    /// Takes one or two updates. With m_activeAfterInitialization false and the container hidden,
    /// the first update shows it and the second hides it again and completes, leaving a hidden UI
    /// in DISMISSED. With the flag true, the first update shows the container and completes at
    /// once. A container that is already active skips the showing update.
    /// </summary>
    public virtual void UpdateInitializationState()
    {
        if(!m_UIContainer.activeSelf)
        {
            m_UIContainer.SetActive(true);
            if(m_activeAfterInitialization)
            {
                m_fsm.ExecuteAction((int)FlowStateFSM.Action.INITIALIZATION_COMPLETE);
            }

            /* BUG WORKAROUND:
             * Unity Bug with UI and CanvasGroup alpha pre-rendering. If we don't have an extra no-op frame, UI elements using CanvasGroup with Alpha=0
             * before initialization will appear stuck on the first rendered frame. Enabling the container here for a frame appears to fix
             * that
             */
        }
        else
        {
            if(!m_activeAfterInitialization)
            {
                m_UIContainer.SetActive(false);
            }

            m_fsm.ExecuteAction((int)FlowStateFSM.Action.INITIALIZATION_COMPLETE);
        }
    }

    public virtual void StartDismissedState()
    {
    }

    public virtual void UpdateDismissedState()
    {
    }

    public virtual void StartPresentingState()
    {
        m_UIContainer.SetActive(true);
    }

    public virtual void UpdatePresentingState()
    {
        m_fsm.ExecuteAction((int)FlowStateFSM.Action.PRESENT_COMPLETE);
    }

    public virtual void StartPresentedState()
    {
    }

    public virtual void UpdatePresentedState()
    {
    }

    public virtual void StartActiveState()
    {
        EnableInteraction(true);
    }

    public virtual void UpdateActiveState()
    {
    }

    public virtual void StartDeactivatedState()
    {
        EnableInteraction(false);
    }

    public virtual void UpdateDeactivatedState()
    {
    }

    public virtual void StartDismissingState()
    {
        EnableInteraction(false);
    }

    /// <summary>
    /// Hides the container and completes on the first DISMISSING update.
    /// </summary>
    public virtual void UpdateDismissingState()
    {
        m_UIContainer.SetActive(false);
        m_fsm.ExecuteAction((int)FlowStateFSM.Action.DISMISS_COMPLETE);
    }

    public virtual void StartBackgroundingState()
    {
        EnableInteraction(false);
    }

    public virtual void UpdateBackgroundingState()
    {
        m_fsm.ExecuteAction((int)FlowStateFSM.Action.BACKGROUND_COMPLETE);
    }

    public virtual void StartBackgroundedState()
    {
        EnableInteraction(false);
    }

    public virtual void UpdateBackgroundedState()
    {
    }

    public virtual void StartForegroundingState()
    {
    }

    /// <summary>
    /// Interaction comes back on here, before FOREGROUND_COMPLETE moves the UI to PRESENTED, so it
    /// is already on before any later Activate.
    /// </summary>
    public virtual void UpdateForegroundingState()
    {
        EnableInteraction(true);
        m_fsm.ExecuteAction((int)FlowStateFSM.Action.FOREGROUND_COMPLETE);
    }

    public virtual void StartBusyState()
    {
        EnableInteraction(false);
    }

    public virtual void UpdateBusyState()
    {
    }
}
