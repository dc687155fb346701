/*
 * Flow state for a debug command menu. Its UI is created from the prefab at k_UIPrefab, and a
 * typed reference to the created UI is kept. Generic messages are never acted on.
 */
using UnityEngine;
using LordeRix;

public class FSDebug : FSGeneric
{
    private const string k_name = "DebugMenu";
    private const string k_UIPrefab = "Prefabs/UI/DebugCommands";
    private UIDebug m_UIBase = null;

    public FSDebug() : base(FlowStateType.CREDITS, FlowStateLayer.MAIN, k_name)
    {
        m_uiAcquisitionMethod = UIAcquisitionMethod.INSTANTIATE;
    }

    public override bool AllowOtherStatesToPresentDuringDismissal()
    {
        return false;
    }

    public override bool RequireCurtainClosedForPresent()
    {
        return false;
    }

    public override bool InstantiateUI()
    {
        // The cast yields null when m_ui is not a UIDebug. Success therefore needs both the base
        // creation to succeed and the created UI to have the right type.
        bool wasInstantiated = base.InstantiateUI(); 

        if (wasInstantiated)
        {
            m_UIBase = m_ui as UIDebug;
        }

        return m_UIBase != null;
    }

    public override string GetUIPrefabPath()
    {
        return k_UIPrefab;
    }

    public override FlowActionResult HandleGenericMessage(string in_message)
    {
        // Generic state does not uses actions. Simply return NOT_EXECUTED always.
        return FlowActionResult.NOT_EXECUTED;
    }
}
