/*
 * Nail activity that paints a colour gradient on the active nail region, or erases it, as the
 * pointer moves. Press and drag convert the screen position to a UV on the nail view and set
 * m_painting. While painting, OnUpdate draws from the previous to the current UV with a round
 * brush, scores the distance and keeps a painting sound running, stopping it once painting ends.
 * Analytics bracket each tool use: a start event on the first hit after a selection, and a
 * completed event on the next selection or OnStop. The activity type it answers to is fixed by the
 * constructor.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using Spine.Unity;

public class NailsActivityColourPainting : INailsActivity
{
    /// <summary>
    /// Brush width and feather are fractions of the target region's width. CreateBrush turns them
    /// into integer sizes.
    /// </summary>
    private float                           m_normalisedBrushWidth;
    private float                           m_normalisedBrushFeather;
    private float                           m_brushStep;

    private TextureRegion.Brush             m_brush;
    private Transform                       m_skeletonTransform;
    private Color[]                         m_colours;
    private bool                            m_erase;
    private NailsActivityType               m_supportedActivity;
    private CharacterNails                  m_nails;
    private NailsSceneController            m_sceneController;
    private bool                            m_painting;
    private Vector2                         m_currentUV;
    private Vector2                         m_prevUV;
    private Vector2                         m_currentWorldPos;
    private bool                            m_trackingUsageForMetrics;
    private string                          m_selectedColourGradientName;
    private LockBank.LockType               m_lockedByType;
    private ActivityValidationService       m_validationService;
    private string                          m_rewardSuffix;
    /// <summary>
    /// int.MinValue means no sound is held. OnUpdate starts the sound once per painting spell and
    /// stops it afterwards.
    /// </summary>
    private int                             m_audioInstanceID = int.MinValue;
    
    public NailsActivityColourPainting(NailsActivityType supportedActivity, float in_normalisedBrushWidth, float in_normalisedBrushFeather, float in_brushStep)
    {
        m_supportedActivity = supportedActivity;
        m_normalisedBrushWidth = in_normalisedBrushWidth;
        m_normalisedBrushFeather = in_normalisedBrushFeather;
        m_brushStep = in_brushStep;
    }

    public bool SupportsActivityType(NailsActivityType type)
    {
        return type == m_supportedActivity;
    }

    public void OnStart()
    {
        m_sceneController = GameObject.FindObjectOfType<NailsSceneController>();
        m_rewardSuffix = "_" + m_sceneController.CustomerHandAvatar.Nails.GetActiveEditingRegion().ToString().ToLowerInvariant();
        // The brush is built only once, from whichever colour region is active on the first
        // OnStart. Later starts reuse it.
        if (m_brush == null)
        {
            CreateBrush();
        }
        m_validationService = LordeRix.LocalDirector.GetInstance().GetService<ActivityValidationService>();
    }

    public void OnItemSelected(string selectedColourGradient, LockBank.LockType lockedByType)
    {
        // A new selection during a tracked use logs "_Tool_Completed" for the previous gradient
        // and lock type. This happens before those fields are overwritten below.
        if (m_trackingUsageForMetrics)
        {
            m_trackingUsageForMetrics = false;
            string paintType = m_supportedActivity.ToString() + "_" + m_selectedColourGradientName;
            AnalyticsService analytics = LordeRix.GlobalDirector.Service<AnalyticsService>();
            analytics.LogEvent(SceneManager.GetActiveScene().name + "_Tool_Completed", LockBank.GetLockTypeMetricsFormat(m_lockedByType), paintType);
        }
        // "Eraser" is treated specially: it clears the colours and sets erase mode, so Paint
        // receives null colours. Any other id is looked up in the gradient bank.
        if (selectedColourGradient != "Eraser")
        {
            ColourGradient gradient = ColourGradientBank.GetInstance().GetGradient(selectedColourGradient);
            m_colours = gradient.Colors;
            m_erase = false;
        }
        else
        {
            m_colours = null;
            m_erase = true;
        }
        m_selectedColourGradientName = selectedColourGradient;
        m_lockedByType = lockedByType;
    }

    public void OnUpdate()
    {
        LordeRix.AudioService audioService = LordeRix.GlobalDirector.Service<LordeRix.AudioService>();
        if (m_painting)
        {
            m_sceneController.CustomerHandAvatar.Nails.Paint(m_erase ? null : m_colours, m_brush, m_prevUV, m_currentUV, m_brushStep);
            // Score equals the UV distance covered since the previous frame. Moving from (0.2,
            // 0.5) to (0.5, 0.9) adds 0.5, and a still press adds 0.
            m_validationService.AddScoreToSubTask((m_currentUV - m_prevUV).magnitude, "Nails_Colour" + m_rewardSuffix, m_currentWorldPos);
            if (m_audioInstanceID == int.MinValue)
            {
                m_audioInstanceID = audioService.Play2DSound("SFX_Tool_Use_NAILCOLOUR");
            }
        }
        else
        {
            // Once painting stops, the held sound is stopped if still playing. The marker is reset
            // either way so the next stroke starts a new sound.
            if (m_audioInstanceID != int.MinValue)
            {
                if (audioService.IsSoundPlaying(m_audioInstanceID))
                {
                    audioService.StopSound(m_audioInstanceID);
                }
                m_audioInstanceID = int.MinValue;
            }
        }
        // prevUV advances every frame, painting or not, so the next segment starts where this
        // frame ended.
        m_prevUV = m_currentUV;
    }

    public void OnInputDown(Vector2 screenPos)
    {
        Vector2 uv;

        if (m_sceneController.CustomerNailView.ConvertScreenPositionToUV(screenPos, out uv))
        {
            // On a fresh stroke the previous UV is set to the touch point, so no line joins it to
            // where the last stroke ended.
            if (!m_painting)
            {
                m_prevUV = uv;
            }
            m_painting = true;
            m_currentUV = uv;
            m_currentWorldPos = Camera.main.ScreenToWorldPoint(screenPos);

            // The start event is logged once per tracked use. Later presses with the same item add
            // nothing until a selection or OnStop closes the use.
            if (!m_trackingUsageForMetrics)
            {
                m_trackingUsageForMetrics = true;
                string paintType = m_supportedActivity.ToString() + "_" + m_selectedColourGradientName;
                AnalyticsService analytics = LordeRix.GlobalDirector.Service<AnalyticsService>();
                analytics.LogEvent(SceneManager.GetActiveScene().name + "_Tool_Start", LockBank.GetLockTypeMetricsFormat(m_lockedByType), paintType);
            }

            TutorialBank.GetInstance().ProcessMessage("NailsPaintDragStart");
        }
        else
        {
            // A press that misses the nail cancels painting.
            m_painting = false;
        }
    }

    public void OnInputUp()
    {
        if(m_painting)
        {
            TutorialBank.GetInstance().ProcessMessage("NailsPaintDragEnd");
            m_painting = false;
        }
    }

    public void OnInputDragged(Vector2 screenPos)
    {
        Vector2 uv;

        if(m_sceneController.CustomerNailView.ConvertScreenPositionToUV(screenPos, out uv))
        {
            if (!m_painting)
            {
                m_prevUV = uv;
            }
            m_painting = true;
            m_currentUV = uv;
            m_currentWorldPos = Camera.main.ScreenToWorldPoint(screenPos);
        }
        else
        {
            // Dragging off the nail stops painting. Coming back on starts a new stroke at the
            // re-entry point, because prevUV is reset there.
            m_painting = false;
        }
    }

    public void OnStop()
    {
        m_painting = false;

        if (m_trackingUsageForMetrics)
        {
            m_trackingUsageForMetrics = false;
            string paintType = m_supportedActivity.ToString() + "_" + m_selectedColourGradientName;
            AnalyticsService analytics = LordeRix.GlobalDirector.Service<AnalyticsService>();
            analytics.LogEvent(SceneManager.GetActiveScene().name + "_Tool_Completed", LockBank.GetLockTypeMetricsFormat(m_lockedByType), paintType);
        }
    }

    private void CreateBrush()
    {
        TextureRegion target = m_sceneController.CustomerHandAvatar.Nails.GetActiveEditingColourRegion();

        // Example: a region 200 wide with width 0.1 and feather 0.02 gives diameter 20, radius 10
        // and inner radius 10 - 4 = 6. An odd diameter such as 21 still gives radius 10 through
        // integer division.
        int diameter = Mathf.FloorToInt(target.w * m_normalisedBrushWidth);
        int radius = diameter / 2;
        int innerRadius = radius - Mathf.FloorToInt(target.w * m_normalisedBrushFeather);
        m_brush = TextureRegion.GenerateRoundBrush(diameter, diameter, innerRadius, radius);
    }

}
