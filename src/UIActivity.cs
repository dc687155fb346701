/*
 * Activity screen view that forwards validation progress and pulse requests to a UIValidateButton.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIActivity : UIBase
{
    [SerializeField]
    protected UIValidateButton m_validateButton;

    public override void StartInitializationState()
    {        
        // An unassigned serialized button falls back to the first UIValidateButton found among the
        // children.
        if (m_validateButton == null)
        {
            m_validateButton = GetComponentInChildren<UIValidateButton>();
        }
    }

    public override void StartDismissedState()
    {
        m_UIContainer.SetActive(false);
    }

    public bool SetValidationProgress(float in_progress)
    {
        // With no button, progress is dropped and false is returned, so callers see the same
        // result as a rejected update.
        if (m_validateButton != null)
        {
            return m_validateButton.SetValidationProgress(in_progress);
        }

        return false;
    }

    public void PulseValidateButton()
    {
        if (m_validateButton != null)
        {
            m_validateButton.Pulse();
        }
    }
}
