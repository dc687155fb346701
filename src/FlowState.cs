/*
 * Models one step of a UI flow: it runs a lifecycle state machine built from the FlowStateFSM
 * table, steps a matching IFlowUI through present, activate, background, foreground, busy and
 * dismiss, and handles interactions and transactions while ACTIVE. The owner calls Update each
 * frame, which runs the hook pair for the current state. The transition hooks poll the UI and fire
 * the matching *_COMPLETE action once it reports COMPLETE or NONE. The UI forwards controllers
 * through AddInteraction, and they are acted on only during that frame's ACTIVE update before the
 * list is cleared. Subclasses must call CommonSetup before Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LordeRix;

public abstract class FlowState
{
    /// <summary>
    /// Chooses how AcquireUI obtains m_ui and how ManageUIOnDismiss releases it: NONE leaves m_ui
    /// alone, IN_SCENE relies on an overridden AcquireUIFromScene and keeps the reference on
    /// dismiss, and INSTANTIATE loads GetUIPrefabPath and destroys the object on dismiss.
    /// </summary>
    public enum UIAcquisitionMethod
    {
        NONE,
        IN_SCENE,
        INSTANTIATE,
    }

    public abstract FlowStateType GetFlowStateType();
    public abstract FlowStateLayer GetFlowStateLayer();

    /// <summary>
    /// Used as the name of both the FSM and the message handler built in CommonSetup, so it must be
    /// set before that call.
    /// </summary>
    protected string m_name = string.Empty;

    protected FSM<FlowStateFSM> m_fsm;
    protected IFlowUI m_ui;

    protected UIAcquisitionMethod m_uiAcquisitionMethod;

    protected MessageHandler m_inputMessageHandler;

    /// <summary>
    /// UpdateTransactions resumes this to PENDING whenever it is SIDELINED, but it is not stepped
    /// or removed here unless it was also added through AddTransaction.
    /// </summary>
    protected FlowTransaction m_invocationTransaction;
    protected FlowService m_flowService;

    /// <summary>
    /// Controllers queued by the UI since the last Update; the list is emptied at the end of every
    /// Update.
    /// </summary>
    protected List<UIInteractionController> m_interactions = new List<UIInteractionController>();
    protected List<FlowTransaction> m_transactions = new List<FlowTransaction>();

    protected FlowState() { }

    public virtual bool AllowOtherStatesToPresentDuringDismissal() { return false; }

    public virtual bool RequireCurtainClosedForPresent() { return false; }
    public virtual bool RequireCurtainClosedForDismiss() { return false; }
    public virtual bool RequireCurtainClosedForForeground() { return false; }
    public virtual bool RequireCurtainClosedForBackground() { return false; }

    public virtual CurtainBehaviour GetCurtainBehaviourForPresent() { return CurtainBehaviour.CHANGE_DURING; }
    public virtual CurtainBehaviour GetCurtainBehaviourForDismiss() { return CurtainBehaviour.CHANGE_DURING; }
    public virtual CurtainBehaviour GetCurtainBehaviourForForeground() { return CurtainBehaviour.CHANGE_DURING; }
    public virtual CurtainBehaviour GetCurtainBehaviourForBackground() { return CurtainBehaviour.CHANGE_DURING; }

    /// <summary>
    /// Creates the FSM and input handler, then binds every FlowStateFSM state to its Start/Update
    /// virtual pair. The flag goes to INITIALIZATION and its negation to DISMISSED, so exactly one
    /// of those two bindings gets true. Update and every transition method dereference m_fsm, so
    /// subclasses must call this first.
    /// </summary>
    protected void CommonSetup(bool in_useInitialization = false)
    {
        m_fsm = new FSM<FlowStateFSM>(m_name, false);

        m_inputMessageHandler = new MessageHandler(m_name, true);

        m_fsm.AddStateBinding((int)FlowStateFSM.State.INITIALIZATION,
                              new Action(StartInitializationState),
                              new Action(UpdateInitializationState),
                              in_useInitialization);
        m_fsm.AddStateBinding((int)FlowStateFSM.State.DISMISSED,
                              new Action(StartDismissedState),
                              new Action(UpdateDismissedState),
                              !in_useInitialization);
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
    }

    public void SetInvocationTransaction(FlowTransaction in_transaction)
    {
        m_invocationTransaction = in_transaction;
    }

    public void SetFlowService(FlowService in_service)
    {
        m_flowService = in_service;
    }
    public FlowService GetFlowService()
    {
        return m_flowService;
    }

    /// <summary>
    /// Clearing after the FSM step matters: UpdateActiveState is where m_interactions is consumed,
    /// so any interaction that arrives while the state is not ACTIVE is dropped rather than fired
    /// later.
    /// </summary>
    public void Update()
    {
        UniversalUpdate();

        m_fsm.UpdateFSM();

        m_interactions.Clear();

        UniversalLateUpdate();
    }

    public virtual void UniversalUpdate() { }
    public virtual void UniversalLateUpdate() { }

    protected FlowActionResult ProcessActions(List<IFlowAction> in_actions)
    {
        return ProcessActions(this, in_actions);
    }

    /// <summary>
    /// Runs the actions in order and folds their results. NO_ACTION counts as nothing, NOT_EXECUTED
    /// as an attempt, and EXECUTED as a successful attempt. EXECUTED_EXCLUSIVE returns at once and
    /// skips the rest. Example: EXECUTED, NOT_EXECUTED, NO_ACTION gives 2 attempts and 1 success,
    /// so EXECUTED_PARTIAL. An empty list, or one holding only NO_ACTION, returns NOT_EXECUTED,
    /// never NO_ACTION.
    /// </summary>
    public static FlowActionResult ProcessActions(FlowState in_state, List<IFlowAction> in_actions)
    {
        int numExecutions = 0;
        int numSuccessfulExecutions = 0;

        for (int i = 0; i < in_actions.Count; i++)
        {
            var result = in_actions[i].Execute(in_state);

            switch (result)
            {
                case FlowActionResult.NO_ACTION:
                    break;
                case FlowActionResult.NOT_EXECUTED:
                    numExecutions++;
                    break;
                case FlowActionResult.EXECUTED:
                    numExecutions++;
                    numSuccessfulExecutions++;
                    break;
                case FlowActionResult.EXECUTED_EXCLUSIVE:
                    return FlowActionResult.EXECUTED_EXCLUSIVE;
            }
        }

        if (numSuccessfulExecutions == 0)
        {
            return FlowActionResult.NOT_EXECUTED;
        }
        else if (numSuccessfulExecutions < numExecutions)
        {
            return FlowActionResult.EXECUTED_PARTIAL;
        }
        else
        {
            return FlowActionResult.EXECUTED;
        }
    }

    public virtual void AddInteraction(UIInteractionController in_controller)
    {
        m_interactions.Add(in_controller);
    }

    /// <summary>
    /// Does nothing while the service says states should not process interactions. Otherwise it
    /// handles the queued controllers in the order added, and only an EXECUTED_EXCLUSIVE result
    /// stops the loop early.
    /// </summary>
    public virtual void ProcessInteractions()
    {
        if (!m_flowService.ShouldStatesProcessInteractions())
        {
            return;
        }

        for (int i = 0; i < m_interactions.Count; ++i)
        {
            var actionResult = ProcessInteraction(m_interactions[i]);

            if (actionResult == FlowActionResult.EXECUTED_PARTIAL)
            {
                continue;
            }
            else if (actionResult == FlowActionResult.EXECUTED_EXCLUSIVE)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Every IFlowActionMono component on the controller's object is run as an action, and the
    /// custom hook also always runs. The result with the larger enum value is returned.
    /// </summary>
    public virtual FlowActionResult ProcessInteraction(UIInteractionController in_controller)
    {
        var actionMonos = in_controller.transform.GetComponents<IFlowActionMono>();
        var actions = new List<IFlowAction>(actionMonos.Length);

        for (int i = 0; i < actionMonos.Length; i++)
        {
            actions.Add(actionMonos[i]);
        }

        FlowActionResult flowStateResult = ProcessActions(actions);
        FlowActionResult customInteractionResult = HandleCustomInteraction(in_controller);

        return flowStateResult > customInteractionResult ? flowStateResult : customInteractionResult;
    }

    public void AddTransaction(FlowTransaction in_transaction)
    {
        m_transactions.Add(in_transaction);
    }

    protected void UpdateTransactions()
    {
        // Only the invocation transaction is resumed here; SIDELINED entries in m_transactions are
        // cancelled by UpdateTransaction instead.
        if (m_invocationTransaction != null && m_invocationTransaction.state == FlowTransaction.State.SIDELINED)
        {
            m_invocationTransaction.Resume();
        }

        // The index advances only when nothing was removed, so the element that shifts into slot i
        // is not skipped.
        int i = 0;
        while (i < m_transactions.Count)
        {
            UpdateTransaction(m_transactions[i]);

            if (m_transactions[i].state == FlowTransaction.State.GARBAGE)
            {
                m_transactions.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }
    }

    /// <summary>
    /// The checks are sequential ifs, not else-ifs, so one call can carry a transaction through
    /// several states. A PENDING transaction can be approved, completed, have its COMPLETED actions
    /// and callback run and be marked GARBAGE in the same frame. A SIDELINED one is cancelled and
    /// finished the same way.
    /// </summary>
    protected void UpdateTransaction(FlowTransaction in_transaction)
    {
        bool finishTransaction = false;

        if (in_transaction.state == FlowTransaction.State.PENDING)
        {
            TryApproveTransaction(in_transaction);
        }

        if (in_transaction.state == FlowTransaction.State.APPROVED)
        {
            TryCompleteTransaction(in_transaction);
        }

        if (in_transaction.state == FlowTransaction.State.DENIED)
        {
            // stateCommands is keyed on the transaction's current state, so this runs the DENIED
            // list; the CANCELLED and COMPLETED branches run their own lists.
            ProcessTransactionStateActions(in_transaction);
            OnTransactionDenied(in_transaction);

            finishTransaction = true;
        }

        if (in_transaction.state == FlowTransaction.State.SIDELINED)
        {
            in_transaction.Cancel();
        }

        if (in_transaction.state == FlowTransaction.State.CANCELLED)
        {
            ProcessTransactionStateActions(in_transaction);
            OnTransactionCancelled(in_transaction);

            finishTransaction = true;
        }

        if (in_transaction.state == FlowTransaction.State.COMPLETED)
        {
            ProcessTransactionStateActions(in_transaction);
            OnTransactionCompleted(in_transaction);

            finishTransaction = true;
        }

        if (finishTransaction)
        {
            in_transaction.Garbage();
        }
    }

    /// <summary>
    /// By default transactions stay PENDING; an override must call Approve or Deny for them to move
    /// on.
    /// </summary>
    public virtual void TryApproveTransaction(FlowTransaction in_transaction) { }

    /// <summary>
    /// Runs the APPROVED list and completes only on EXECUTED. Partial, failed or absent actions
    /// leave the transaction APPROVED, so it is retried on the next update.
    /// </summary>
    public virtual void TryCompleteTransaction(FlowTransaction in_transaction)
    {
        var processResult = ProcessTransactionStateActions(in_transaction);

        if (processResult == FlowActionResult.EXECUTED)
        {
            in_transaction.Complete();
        }
    }

    public virtual void OnTransactionDenied(FlowTransaction in_transaction) { }
    public virtual void OnTransactionCancelled(FlowTransaction in_transaction) { }
    public virtual void OnTransactionCompleted(FlowTransaction in_transaction) { }

    protected FlowActionResult ProcessTransactionStateActions(FlowTransaction in_transaction)
    {
        // Null when the transaction has no commands for its current state, which is reported as
        // NO_ACTION.
        var actions = in_transaction.stateCommands;

        if (actions != null)
        {
            return ProcessActions(actions);
        }
        else
        {
            return FlowActionResult.NO_ACTION;
        }
    }

    public virtual FlowActionResult HandleCustomInteraction(UIInteractionController in_controller)
    {
        return FlowActionResult.NO_ACTION;
    }

    public virtual FlowActionResult HandleGenericMessage(string in_message)
    {
        return FlowActionResult.NO_ACTION;
    }

    /// <summary>
    /// Pops through the service only when it reports ready; otherwise it returns NO_ACTION so the
    /// back command counts as unhandled.
    /// </summary>
    public virtual FlowActionResult HandleBackCommand()
    {
        var flowService = GetFlowService();

        if (flowService.IsReadyForStatePop())
        {
            GetFlowService().PopState();
            return FlowActionResult.EXECUTED;
        }

        return FlowActionResult.NO_ACTION;
    }

    /// <summary>
    /// NONE returns true, since there is no UI to acquire.
    /// </summary>
    public virtual bool AcquireUI()
    {
        switch (m_uiAcquisitionMethod)
        {
            case UIAcquisitionMethod.IN_SCENE:
                return AcquireUIFromScene();
            case UIAcquisitionMethod.INSTANTIATE:
                return InstantiateUI();
        }

        return true;
    }

    /// <summary>
    /// Fails by default, so states using IN_SCENE must override this to set m_ui.
    /// </summary>
    public virtual bool AcquireUIFromScene()
    {
        return false;
    }

    /// <summary>
    /// Creates the UI only when none is held, so repeated calls reuse the first instance. The
    /// IFlowUI is looked up on the prefab root or its children and handed this state through
    /// Initialize. A failed load, or a prefab without an IFlowUI, returns false.
    /// </summary>
    public virtual bool InstantiateUI()
    {
        if (m_ui == null)
        {
            var uiRoot = GameObjectUtils.InstantiateFromPrefabPath(GetUIPrefabPath(), false);

            if (uiRoot != null)
            {
                m_ui = uiRoot.transform.GetComponentInChildren<IFlowUI>();

                if (m_ui != null)
                {
                    m_ui.Initialize(this);
                }
            }
        }

        return m_ui != null;
    }

    public virtual string GetUIPrefabPath()
    {
        return string.Empty;
    }

    public virtual bool ManageUIOnDismiss()
    {
        switch (m_uiAcquisitionMethod)
        {
            case UIAcquisitionMethod.IN_SCENE:
                return true;
            case UIAcquisitionMethod.INSTANTIATE:
                return ReleaseUIReferenceAndDestroyGameObject();
        }

        return true;
    }

    protected bool ReleaseUIReferenceOnly()
    {
        m_ui = null;
        return true;
    }
    /// <summary>
    /// A state that never made its UI (FSEventReward with no reward left) has nothing to destroy.
    /// </summary>
    protected bool ReleaseUIReferenceAndDestroyGameObject()
    {
        if (m_ui != null)
        {
            UnityEngine.Object.Destroy(m_ui.GetGameObject());
        }
        m_ui = null;
        return true;
    }

    public virtual void StartInitializationState() { }
    public virtual void UpdateInitializationState() { }
    public virtual void StartDismissedState() { }
    public virtual void UpdateDismissedState() { }
    public virtual void StartPresentingState()
    {
        // The AcquireUI result is not checked. If it fails, m_ui stays null, and
        // UpdatePresentingState treats that as NONE and completes presentation without a UI.
        if (m_ui == null && m_uiAcquisitionMethod != UIAcquisitionMethod.NONE)
        {
            AcquireUI();
        }
    }

    public virtual void UpdatePresentingState()
    {
        // Polled on every update while PRESENTING; any result other than COMPLETE or NONE keeps
        // the state here, and it polls again next frame.
        var uiResult = m_ui != null ? m_ui.Present() : FlowStateProgress.NONE;

        switch (uiResult)
        {
            case FlowStateProgress.COMPLETE:
            case FlowStateProgress.NONE:
                m_fsm.ExecuteAction((int)FlowStateFSM.Action.PRESENT_COMPLETE);
                break;
        }
    }

    public virtual void StartPresentedState() { }
    public virtual void UpdatePresentedState() { }
    public virtual void StartActiveState()
    {
        if (m_ui != null)
        {
            m_ui.Activate();
        }
    }
    /// <summary>
    /// Transactions are stepped before interactions, so a transaction added while interactions are
    /// handled waits until the next frame's update.
    /// </summary>
    public virtual void UpdateActiveState()
    {
        UpdateTransactions();
        ProcessInteractions();
    }
    public virtual void StartDeactivatedState()
    {
        if (m_ui != null)
        {
            m_ui.Deactivate();
        }
    }
    public virtual void UpdateDeactivatedState() { }
    public virtual void StartDismissingState() { }
    /// <summary>
    /// ManageUIOnDismiss runs before DISMISS_COMPLETE, so an instantiated UI is already destroyed
    /// and m_ui cleared when DISMISSED is reached. The next presentation then acquires a fresh UI
    /// in StartPresentingState.
    /// </summary>
    public virtual void UpdateDismissingState()
    {
        var uiResult = m_ui != null ? m_ui.Dismiss() : FlowStateProgress.NONE;

        switch (uiResult)
        {
            case FlowStateProgress.COMPLETE:
            case FlowStateProgress.NONE:
                ManageUIOnDismiss();
                m_fsm.ExecuteAction((int)FlowStateFSM.Action.DISMISS_COMPLETE);
                break;
        }
    }
    public virtual void StartBackgroundingState() { }
    public virtual void UpdateBackgroundingState()
    {
        var uiResult = m_ui != null ? m_ui.Background() : FlowStateProgress.NONE;

        switch (uiResult)
        {
            case FlowStateProgress.COMPLETE:
            case FlowStateProgress.NONE:
                m_fsm.ExecuteAction((int)FlowStateFSM.Action.BACKGROUND_COMPLETE);
                break;
        }
    }
    public virtual void StartBackgroundedState() { }
    public virtual void UpdateBackgroundedState() { }
    public virtual void StartForegroundingState() { }
    public virtual void UpdateForegroundingState()
    {
        var uiResult = m_ui != null ? m_ui.Foreground() : FlowStateProgress.NONE;

        switch (uiResult)
        {
            case FlowStateProgress.COMPLETE:
            case FlowStateProgress.NONE:
                m_fsm.ExecuteAction((int)FlowStateFSM.Action.FOREGROUND_COMPLETE);
                break;
        }
    }
    public virtual void StartBusyState()
    {
        if (m_ui != null)
        {
            m_ui.Busy();
        }
    }
    public virtual void UpdateBusyState() { }

    /// <summary>
    /// Returns the FlowStateFSM progress, so callers can repeat the call each frame until COMPLETE.
    /// </summary>
    public FlowStateProgress Present()
    {
        return FlowStateFSM.Present(m_fsm);
    }

    /// <summary>
    /// Unlike the other transitions, this fires its action directly and reports no progress.
    /// </summary>
    public void Activate()
    {
        m_fsm.ExecuteAction((int)FlowStateFSM.Action.ACTIVATE);
    }

    public void Deactivate()
    {
        m_fsm.ExecuteAction((int)FlowStateFSM.Action.DEACTIVATE);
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

    public FlowStateProgress Busy()
    {
        return FlowStateFSM.Busy(m_fsm);
    }

    public FlowStateProgress Ready()
    {
        return FlowStateFSM.Ready(m_fsm);
    }

    public string name { get { return m_name; } }

    public FlowStateFSM.State GetCurrentState()
    {
        return (FlowStateFSM.State)m_fsm.GetCurrentState();
    }

    public FlowTransaction GetInvocationTransaction()
    {
        return m_invocationTransaction;
    }
}
