/*
 * Gift-box popup that moves under the main canvas during initialization and keeps the base
 * presenting behaviour. It dismisses in one update by hiding its "UI" container and reporting
 * DISMISS_COMPLETE.
 */
using UnityEngine;

public class UIEventGiftBox : UIBMonoAnimated
{
    private const string k_name = "UIEventGiftBox";


    public override void StartInitializationState()
    {
        m_UIContainer = gameObject.transform.Find("UI").gameObject;

        if (UICanvasController.main != null)
        {
            // Passing false keeps the popup's local layout values under the canvas.
            transform.SetParent(UICanvasController.main.transform, false);
        }
    }

    public override void StartPresentingState()
    {
        base.StartPresentingState();
    }

    public override void StartDismissingState()
    {
        
    }

    public override void UpdateDismissingState()
    {
        m_UIContainer.SetActive(false);
        m_fsm.ExecuteAction((int)FlowStateFSM.Action.DISMISS_COMPLETE);
    }
}
