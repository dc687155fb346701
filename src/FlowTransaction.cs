/*
 * Carries one request through the states that FlowState.UpdateTransaction steps it through,
 * together with an optional receipt, free commands and per-state command lists. Each setter
 * assigns its state unconditionally, so this class lets any state follow any other.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlowTransaction
{
    public enum State
    {
        PENDING,
        SIDELINED,
        APPROVED,
        DENIED,
        CANCELLED,
        COMPLETED,
        GARBAGE,
        COUNT,
    };

    protected State m_state = State.PENDING;
    protected InventoryReceipt m_receipt = null;
    protected List<IFlowActionCommand> m_commands = null;
    protected Dictionary<State, List<IFlowActionCommand>> m_stateCommands = null;

    public State state { get { return m_state; } }
    public InventoryReceipt receipt { get { return m_receipt; } }
    public List<IFlowActionCommand> commands { get { return m_commands; } }

    /// <summary>
    /// Builds a new list of the commands registered for the current state, so FlowState runs
    /// different actions as the transaction moves on. It returns null when no commands are
    /// registered for that state.
    /// </summary>
    public List<IFlowAction> stateCommands
    {
        get
        {
            if (m_stateCommands != null && m_stateCommands.ContainsKey(m_state))
            {
                List<IFlowAction> stateCommands = new List<IFlowAction>();

                var commands = m_stateCommands[m_state];
                for (int i = 0; i < commands.Count; i++)
                {
                    stateCommands.Add(commands[i]);
                }

                return stateCommands;
            }

            return null;
        }
    }

    public FlowTransaction() { }

    public void Sideline()
    {
        m_state = State.SIDELINED;
    }

    /// <summary>
    /// Puts a sidelined transaction back to PENDING so it goes through approval again.
    /// </summary>
    public void Resume()
    {
        m_state = State.PENDING;
    }

    public void Approve()
    {
        m_state = State.APPROVED;
    }

    public void Deny()
    {
        m_state = State.DENIED;
    }

    public void Cancel()
    {
        m_state = State.CANCELLED;
    }

    public void Complete()
    {
        m_state = State.COMPLETED;
    }

    public void Garbage()
    {
        m_state = State.GARBAGE;
    }

    public void SetReceipt(InventoryReceipt in_receipt)
    {
        m_receipt = in_receipt;
    }

    public void AddCommand(IFlowActionCommand in_command)
    {
        if (m_commands == null)
        {
            m_commands = new List<IFlowActionCommand>();
        }

        m_commands.Add(in_command);
    }

    /// <summary>
    /// Each state's list is created on first use, and its commands run in the order they were
    /// added.
    /// </summary>
    public void AddStateCommand(State in_state, IFlowActionCommand in_command)
    {
        if (m_stateCommands == null)
        {
            m_stateCommands = new Dictionary<State, List<IFlowActionCommand>>();
        }

        List<IFlowActionCommand> commandList;

        if (m_stateCommands.ContainsKey(in_state))
        {
            commandList = m_stateCommands[in_state];
        }
        else
        {
            commandList = new List<IFlowActionCommand>();
            m_stateCommands.Add(in_state, commandList);
        }

        commandList.Add(in_command);
    }
}
