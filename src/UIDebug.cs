/*
 * Debug menu view that binds its container to the child named "UI" and uses the base class's
 * animated presenting and dismissing.
 */
using LordeRix;
using UnityEngine;
using UnityEngine.UI;

public class UIDebug : UIBMonoAnimated
{
    private const string k_name = "UIDebugMenu";
    public override void StartInitializationState()
    {
        m_UIContainer = gameObject.transform.Find("UI").gameObject;
    }
}
