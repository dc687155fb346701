/*
 * Animated confirmation screen using its child Container; dismissal hides that container before
 * running the base dismissed state.
 */
using UnityEngine;

public class UISpookygramConfirmDelete : UIBMonoAnimated
{
    private const string k_name = "UISpookygramConfirmDelete";

    public override void StartInitializationState()
    {
        m_UIContainer = transform.Find("Container").gameObject;

        base.StartInitializationState();
    }

    public override void StartDismissedState()
    {
        m_UIContainer.SetActive(false);

        base.StartDismissedState();
    }
}
