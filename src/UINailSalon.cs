/*
 * Activity screen that uses its child named UI as its container, and on dismissal only hides that
 * container without calling the base.
 */
using UnityEngine;
using LordeRix;

public class UINailSalon : UIActivity
{
    private const string k_name = "UINailSalon";

    public override void StartInitializationState()
    {
        m_UIContainer = GameObjectUtils.FindChildByName(gameObject, "UI");

        base.StartInitializationState();
    }

    public override void StartDismissedState()
    {
        m_UIContainer.SetActive(false);
    }
}
