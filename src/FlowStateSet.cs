/*
 * Keeps one shared FlowState per FlowStateType in a static dictionary that persists until
 * ClearStaticStates is called.
 */
using System.Collections.Generic;

public static class FlowStateSet
{
    static private Dictionary<FlowStateType, FlowState> m_staticStates = new Dictionary<FlowStateType, FlowState>();

    static public void ClearStaticStates()
    {
        m_staticStates.Clear();
    }

    static public void AddStaticState(FlowStateType in_type, FlowState in_state)
    {
        // Dictionary.Add throws if the type is already registered.
        m_staticStates.Add(in_type, in_state);
    }

    static public FlowState GetStaticState(FlowStateType in_type)
    {
        // The indexer throws for an unregistered type, so check HasStaticState first.
        return m_staticStates[in_type];
    }

    static public bool HasStaticState(FlowStateType type)
    {
        return m_staticStates.ContainsKey(type);
    }
}
