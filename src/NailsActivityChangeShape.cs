/*
 * Nail activity that sets the shape of the nail being edited. OnStart finds the scene controller
 * and validation service and builds a reward suffix from the active editing region. Each selection
 * sets the shape, recomposites the nails and adds one point to that region's "Nails_Shape"
 * subtask. The input and update callbacks do nothing.
 */
using UnityEngine;

public class NailsActivityChangeShape : INailsActivity
{
    private NailsSceneController        m_sceneController;
    private ActivityValidationService   m_validationService;
    private string                      m_rewardSuffix;

    public NailsActivityChangeShape()
    {
    }

    public bool SupportsActivityType(NailsActivityType type)
    {
        return type == NailsActivityType.NAIL_SHAPE;
    }

    public void OnStart()
    {
        m_sceneController = GameObject.FindObjectOfType<NailsSceneController>();
        // The suffix is an underscore plus the region's enum name in lower case, so a member named
        // Index would give "Nails_Shape_index". It is fixed for the whole activity run.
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
        m_sceneController.CustomerHandAvatar.Nails.SetEditingShape(selectedItemId);
        // Composite runs after the shape change so the nail display reflects it.
        m_sceneController.CustomerHandAvatar.Nails.Composite();

        m_validationService.AddScoreToSubTask(1.0f, "Nails_Shape" + m_rewardSuffix, Vector3.zero);
    }

    public void OnUpdate()
    {
    }
        
    public void OnStop()
    {
    }
}
