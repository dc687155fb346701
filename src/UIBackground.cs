/*
 * UI state that uses its own game object as the container and deactivates it on dismissal.
 */
using UnityEngine;
using LordeRix;

public class UIBackground : UIBase
{
    private const string k_name = "UIHairSalon";

    public override void StartInitializationState()
    {
        m_UIContainer = gameObject;
    }

    public override void StartDismissedState()
    {
        m_UIContainer.SetActive(false);
    }
}
