/*
 * Nail activity that applies a tip design to the nail being edited. OnStart finds the scene
 * controller and validation service and builds a lower-case region suffix. Each selection clears
 * the full editing colour region, sets the tip and recomposites, then adds one point to
 * "Nails_Tips" plus that suffix.
 */
using UnityEngine;

public class NailsActivityChangeTip : INailsActivity
{
    private NailsSceneController        m_sceneController;
    private ActivityValidationService   m_validationService;
    private string                      m_rewardSuffix;

    public NailsActivityChangeTip()
    {
    }

    public bool SupportsActivityType(NailsActivityType type)
    {
        return type == NailsActivityType.NAIL_TIPS;
    }

    public void OnStart()
    {
        m_sceneController = GameObject.FindObjectOfType<NailsSceneController>();
        m_rewardSuffix = "_" + m_sceneController.CustomerHandAvatar.Nails.GetActiveEditingRegion().ToString().ToLowerInvariant();
        m_validationService = LordeRix.LocalDirector.GetInstance().GetService<ActivityValidationService>();
    }

    public void OnInputDown(Vector2 screenPos)
    {
    }

    public void OnInputDragged(Vector2 screenPos)
    {
    }

    public void OnInputUp()
    {
    }

    public void OnItemSelected(string selectedItemId, LockBank.LockType lockedByType)
    {
        // Clearing comes before the tip is set and Composite comes last, so one recomposite covers
        // both changes.
        m_sceneController.CustomerHandAvatar.Nails.ClearFullEditingColourRegion();
        m_sceneController.CustomerHandAvatar.Nails.SetEditingTip(selectedItemId);
        m_sceneController.CustomerHandAvatar.Nails.Composite();

        m_validationService.AddScoreToSubTask(1.0f, "Nails_Tips" + m_rewardSuffix, Vector3.zero);
    }

    public void OnUpdate()
    {
    }

    public void OnStop()
    {
    }
}
