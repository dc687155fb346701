/*
 * Defines the flow lifecycle graph shared by FlowState and UIBase: eleven states and thirteen
 * transitions, each tied to one action and one source state. The main path runs INITIALIZATION,
 * DISMISSED, PRESENTING, PRESENTED, ACTIVE, and ACTIVE and BUSY swap through BUSY and READY. From
 * ACTIVE, deactivation leads to DEACTIVATED, which either dismisses back to DISMISSED or
 * backgrounds to BACKGROUNDED; foregrounding returns to PRESENTED. The static helpers wrap these
 * transitions so a state and its UI are stepped by the same calls and report progress the same
 * way.
 */
using System;

public class FlowStateFSM : LordeRix.FSMDescriptor
{
    public FlowStateFSM()
        : base()
    {
        AddStateInfo((int)State.INITIALIZATION, State.INITIALIZATION.ToString());
        AddStateInfo((int)State.DISMISSED, State.DISMISSED.ToString());
        AddStateInfo((int)State.PRESENTING, State.PRESENTING.ToString());
        AddStateInfo((int)State.PRESENTED, State.PRESENTED.ToString());
        AddStateInfo((int)State.ACTIVE, State.ACTIVE.ToString());
        AddStateInfo((int)State.DEACTIVATED, State.DEACTIVATED.ToString());
        AddStateInfo((int)State.DISMISSING, State.DISMISSING.ToString());
        AddStateInfo((int)State.BACKGROUNDING, State.BACKGROUNDING.ToString());
        AddStateInfo((int)State.BACKGROUNDED, State.BACKGROUNDED.ToString());
        AddStateInfo((int)State.FOREGROUNDING, State.FOREGROUNDING.ToString());
        AddStateInfo((int)State.BUSY, State.BUSY.ToString());

        AddTransitionInfo((int)Action.INITIALIZATION_COMPLETE, Action.INITIALIZATION_COMPLETE.ToString(),
                          (int)State.INITIALIZATION, (int)State.DISMISSED);
        AddTransitionInfo((int)Action.PRESENT, Action.PRESENT.ToString(),
                          (int)State.DISMISSED, (int)State.PRESENTING);
        AddTransitionInfo((int)Action.PRESENT_COMPLETE, Action.PRESENT_COMPLETE.ToString(),
                          (int)State.PRESENTING, (int)State.PRESENTED);
        AddTransitionInfo((int)Action.ACTIVATE, Action.ACTIVATE.ToString(),
                          (int)State.PRESENTED, (int)State.ACTIVE);
        AddTransitionInfo((int)Action.DEACTIVATE, Action.DEACTIVATE.ToString(),
                          (int)State.ACTIVE, (int)State.DEACTIVATED);
        AddTransitionInfo((int)Action.DISMISS, Action.DISMISS.ToString(),
                          (int)State.DEACTIVATED, (int)State.DISMISSING);
        AddTransitionInfo((int)Action.DISMISS_COMPLETE, Action.DISMISS_COMPLETE.ToString(),
                          (int)State.DISMISSING, (int)State.DISMISSED);
        AddTransitionInfo((int)Action.FOREGROUND, Action.FOREGROUND.ToString(),
                          (int)State.BACKGROUNDED, (int)State.FOREGROUNDING);
        AddTransitionInfo((int)Action.FOREGROUND_COMPLETE, Action.FOREGROUND_COMPLETE.ToString(),
                          (int)State.FOREGROUNDING, (int)State.PRESENTED);
        AddTransitionInfo((int)Action.BACKGROUND, Action.BACKGROUND.ToString(),
                          (int)State.DEACTIVATED, (int)State.BACKGROUNDING);
        AddTransitionInfo((int)Action.BACKGROUND_COMPLETE, Action.BACKGROUND_COMPLETE.ToString(),
                          (int)State.BACKGROUNDING, (int)State.BACKGROUNDED);
        AddTransitionInfo((int)Action.BUSY, Action.BUSY.ToString(),
                          (int)State.ACTIVE, (int)State.BUSY);
        AddTransitionInfo((int)Action.READY, Action.READY.ToString(),
                          (int)State.BUSY, (int)State.ACTIVE);


    }


    /// <summary>
    /// Fires the action only when the FSM is in the start state, then reads the state again rather
    /// than assuming it moved. The in-between state reports IN_PROGRESS, the target reports
    /// COMPLETE, and anything else reports ERROR. Example for Present: from DISMISSED the first
    /// call fires PRESENT and, once in PRESENTING, returns IN_PROGRESS. Later calls find
    /// PRESENTING, fire nothing, and keep returning IN_PROGRESS until the PRESENTING update hook
    /// fires PRESENT_COMPLETE; after that they return COMPLETE. Called from ACTIVE, it returns
    /// ERROR.
    /// </summary>
    static public FlowStateProgress ChangeState(LordeRix.FSM<FlowStateFSM> in_fsm, Action in_action,
        State in_start, State in_transition, State in_target)
    {
        State state = (State)in_fsm.GetCurrentState();

        if (state == in_start)
        {
            in_fsm.ExecuteAction((int)in_action);
            state = (State)in_fsm.GetCurrentState();
        }

        if (state == in_transition)
        {
            return FlowStateProgress.IN_PROGRESS;
        }
        else if (state == in_target)
        {
            return FlowStateProgress.COMPLETE;
        }
        else
        {
            return FlowStateProgress.ERROR;
        }
    }

    static public FlowStateProgress Present(LordeRix.FSM<FlowStateFSM> in_fsm)
    {
        return ChangeState(in_fsm, Action.PRESENT, State.DISMISSED, State.PRESENTING, State.PRESENTED);
    }

    static public FlowStateProgress Activate(LordeRix.FSM<FlowStateFSM> in_fsm)
    {
        // One-step moves pass COUNT as the in-between state. No state is registered as COUNT, so
        // these report only COMPLETE or ERROR.
        return ChangeState(in_fsm, Action.ACTIVATE, State.PRESENTED, State.COUNT, State.ACTIVE);
    }

    static public FlowStateProgress Deactivate(LordeRix.FSM<FlowStateFSM> in_fsm)
    {
        return ChangeState(in_fsm, Action.DEACTIVATE, State.ACTIVE, State.COUNT, State.DEACTIVATED);
    }

    static public FlowStateProgress Dismiss(LordeRix.FSM<FlowStateFSM> in_fsm)
    {
        return ChangeState(in_fsm, Action.DISMISS, State.DEACTIVATED, State.DISMISSING, State.DISMISSED);
    }

    static public FlowStateProgress Background(LordeRix.FSM<FlowStateFSM> in_fsm)
    {
        return ChangeState(in_fsm, Action.BACKGROUND, State.DEACTIVATED, State.BACKGROUNDING, State.BACKGROUNDED);
    }

    static public FlowStateProgress Foreground(LordeRix.FSM<FlowStateFSM> in_fsm)
    {
        // Foregrounding ends in PRESENTED, not ACTIVE, so a foregrounded state still needs a
        // separate activation.
        return ChangeState(in_fsm, Action.FOREGROUND, State.BACKGROUNDED, State.FOREGROUNDING, State.PRESENTED);
    }

    static public FlowStateProgress Busy(LordeRix.FSM<FlowStateFSM> in_fsm)
    {
        return ChangeState(in_fsm, Action.BUSY, State.ACTIVE, State.COUNT, State.BUSY);
    }

    static public FlowStateProgress Ready(LordeRix.FSM<FlowStateFSM> in_fsm)
    {
        return ChangeState(in_fsm, Action.READY, State.BUSY, State.COUNT, State.ACTIVE);
    }

    /// <summary>
    /// The values serve as integer action ids in the transition table; NONE and COUNT have no
    /// transition registered.
    /// </summary>
    public enum Action
    {
        NONE = -1,
        INITIALIZATION_COMPLETE,
        PRESENT,
        PRESENT_COMPLETE,
        ACTIVATE,
        DEACTIVATE,
        DISMISS,
        DISMISS_COMPLETE,
        BACKGROUND,
        BACKGROUND_COMPLETE,
        FOREGROUND,
        FOREGROUND_COMPLETE,
        BUSY,
        READY,
        COUNT,
    };

    /// <summary>
    /// INITIALIZATION is pinned to 0 so the registered states take ids 0 to 10. NONE and COUNT are
    /// never registered and serve as out-of-range markers.
    /// </summary>
    public enum State
    {
        NONE = -1,
        INITIALIZATION = 0,
        DISMISSED,
        PRESENTING,
        PRESENTED,
        ACTIVE,
        DEACTIVATED,
        DISMISSING,
        BACKGROUNDING,
        BACKGROUNDED,
        FOREGROUNDING,
        BUSY,
        COUNT,
    };
}
