/*
 * Hub screen view that binds its container to the child named "UI" and hides the container when
 * dismissed.
 */
using LordeRix;
using UnityEngine;
using UnityEngine.UI;

public class UIHub : UIBase
{
    private const string k_name = "UIHub";

    public override void StartInitializationState()
    {
        m_UIContainer = gameObject.transform.Find("UI").gameObject;
    }

    public override void StartDismissedState()
    {
        m_UIContainer.SetActive(false);
    }
}
