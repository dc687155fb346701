/*
 * Sends pointer input on the hair-control channel to the selected hair tool. The pointer callbacks
 * only record screen positions. Each ServiceUpdate splits the movement since the last frame into
 * at most five world-space steps, finds for each eligible hair root the first step that hits it,
 * and passes those hits to the tool. Each press triggers one success or fail animation event.
 * Every tool is ticked every frame. OnCompleteInitialisation fills the camera, services and tool
 * table, so it must run before updates.
 */
using UnityEngine;
using LordeRix;
using System.Collections.Generic;

public class ToolService : Service
{
    /// <summary>
    /// Steps are at most 0.5 world units apart, up to 5 steps. A 1.2-unit move gives ceil(2.4) = 3
    /// steps of 0.4. A 4-unit move gives ceil(8) = 8, clamped to 5 steps of 0.8, so fast drags are
    /// sampled more coarsely.
    /// </summary>
    private const float k_iterationDistance = 0.5f;
    private const int k_maxIterations = 5;

    private Camera m_camera;
    private HairService m_hairService;
    private bool m_applyingTool;
    private Vector2 m_inputPosition;
    private Vector2 m_previousInputPosition;
    private HairTool[] m_allTools;
    /// <summary>
    /// This is rebuilt every update and holds at most one entry per hair root.
    /// </summary>
    private List<HairInputData> m_inputData = new List<HairInputData>(20);
    private List<Vector2> m_inputSteps = new List<Vector2>();
    private Dictionary<HairTool.Tool, HairTool> m_hairTools = new Dictionary<HairTool.Tool, HairTool>();
    private CharacterAnimationService m_animationService;
    /// <summary>
    /// This limits the animation event to once per press. OnPointerDown resets it.
    /// </summary>
    private bool m_animationEventTriggered;

    /// <summary>
    /// This blocks only tool changes. Pointer input still reaches the current tool.
    /// </summary>
    public bool ToolLocked
    {
        get;
        set;
    }

    public HairTool CurrentTool
    {
        get;
        private set;
    }
    /// <summary>
    /// The empty default delegate lets it be invoked with no subscribers.
    /// </summary>
    public event System.Action<HairTool.Tool, bool, UISelectionType> OnToolUIActiveChanged = delegate { };

    public void SetTool(HairTool.Tool in_tool, UISelectionType in_selectionType)
    {
        if (ToolLocked)
        {
            return;
        }

        // This runs before the same-tool check, so reselecting the current tool still sends the
        // tutorial message.
        TutorialBank.GetInstance().ProcessMessage("ToolSelected_" + in_tool.ToString());

        if (CurrentTool != null)
        {
            if (CurrentTool.HairToolType == in_tool)
            {
                return;
            }

            // The stroke in progress is ended before deactivating, so the old tool is not left
            // mid-input.
            if (m_applyingTool)
            {
                CurrentTool.EndInput();
            }

            OnToolUIActiveChanged(CurrentTool.HairToolType, false, in_selectionType);

            CurrentTool.Deactivate();
            CurrentTool = null;
            m_applyingTool = false;
        }

        HairTool hairTool;
        // For a tool with no entry, the previous tool is still deactivated and CurrentTool stays
        // null, so presses start no input.
        if (m_hairTools.TryGetValue(in_tool, out hairTool))
        {
            CurrentTool = hairTool;
            CurrentTool.Activate();

            OnToolUIActiveChanged(CurrentTool.HairToolType, true, in_selectionType);
        }
    }

    public override void OnCompleteInitialisation()
    {
        m_camera = Camera.main;
        m_hairService = LocalDirector.GetInstance().GetService<HairService>();
        m_animationService = LocalDirector.GetInstance().GetService<CharacterAnimationService>();

        InputService inputService = GlobalDirector.Service<InputService>();
        inputService.Subscribe(InputSubscribers.k_hairControl, OnPointerDown, OnPointerDragged, OnPointerUp, null);

        // Dictionary.Add throws on a duplicate key, so each Tool value can be registered only
        // once.
        m_hairTools.Add(HairTool.Tool.BACKGROUND, new BackgroundTool());
        m_hairTools.Add(HairTool.Tool.ACCESSORY, new AccessoryTool());
        m_hairTools.Add(HairTool.Tool.SHAMPOO, new ShampooTool());
        m_hairTools.Add(HairTool.Tool.SHOWER, new ShowerTool());
        m_hairTools.Add(HairTool.Tool.DRYER, new DryerTool());
        m_hairTools.Add(HairTool.Tool.MASK, new HairMaskTool());
        m_hairTools.Add(HairTool.Tool.BRUSH, new BrushTool());
        m_hairTools.Add(HairTool.Tool.SCISSORS_FLAT, new CutTool(false));
        m_hairTools.Add(HairTool.Tool.SCISSORS_ANGLED, new CutTool(true));
        m_hairTools.Add(HairTool.Tool.GROW, new GrowTool(HairTool.Tool.GROW, -5, -1, 1.0f, 10.0f));
        m_hairTools.Add(HairTool.Tool.SHAVER_BALD, new ShaverTool(false));
        m_hairTools.Add(HairTool.Tool.SHAVER_BUZZ, new ShaverTool(true));
        m_hairTools.Add(HairTool.Tool.BRAID, new DesignTool(HairTool.Tool.BRAID));
        m_hairTools.Add(HairTool.Tool.ELECTRIFY, new DesignTool(HairTool.Tool.ELECTRIFY));
        m_hairTools.Add(HairTool.Tool.PONYTAIL, new GrowTool(HairTool.Tool.PONYTAIL, 4, 0, 7.5f, 0.0f));
        m_hairTools.Add(HairTool.Tool.MOUSSE, new MousseTool());
        m_hairTools.Add(HairTool.Tool.COLOR_SMALL, new ColorTool(false));
        m_hairTools.Add(HairTool.Tool.COLOR_LARGE, new ColorTool(true));
        m_hairTools.Add(HairTool.Tool.WAVY, new DesignTool(HairTool.Tool.WAVY));
        m_hairTools.Add(HairTool.Tool.CURLER,new DesignTool(HairTool.Tool.CURLER));
        m_hairTools.Add(HairTool.Tool.TOASTER,new DesignTool(HairTool.Tool.TOASTER));
        m_hairTools.Add(HairTool.Tool.STRAIGHTENER,new DesignTool(HairTool.Tool.STRAIGHTENER));

        // This is a snapshot of the table, walked by index in every ServiceUpdate.
        m_allTools = new HairTool[m_hairTools.Count];
        m_hairTools.Values.CopyTo(m_allTools, 0);
    }

    public override void OnUnregister()
    {
        InputService inputService = GlobalDirector.Service<InputService>();
        inputService.Unsubscribe(InputSubscribers.k_hairControl);

        if (CurrentTool != null)
        {
            if (m_applyingTool)
            {
                CurrentTool.EndInput();
            }

            CurrentTool.Deactivate();
            CurrentTool = null;
            m_applyingTool = false;
        }
    }

    public override void ServiceUpdate()
    {
        if (m_applyingTool)
        {
            m_inputData.Clear();

            // The Vector3 result is converted to Vector2, which drops z.
            Vector2 currentWorldPosition = m_camera.ScreenToWorldPoint(m_inputPosition);
            Vector2 previousWorldPosition = m_camera.ScreenToWorldPoint(m_previousInputPosition);

            Vector2 positionDifference = currentWorldPosition - previousWorldPosition;
            float distance = positionDifference.magnitude;

            int numIterations = Mathf.CeilToInt(distance / k_iterationDistance);
            numIterations = Mathf.Clamp(numIterations, 1, k_maxIterations);

            m_inputSteps.Clear();

            Vector2 positionIncrement = positionDifference / numIterations;
            // Steps start at i = 1, so the previous point, already tested last frame, is skipped
            // and the last step equals the current point.
            for (int i = 1; i <= numIterations; i++)
            {
                m_inputSteps.Add(previousWorldPosition + (positionIncrement * i));
            }

            for (int rootIt = 0; rootIt < m_hairService.HairRoots.Count; rootIt++)
            {
                if (CurrentTool.CanInteractWithStrandType(m_hairService.HairRoots[rootIt].StrandType))
                {
                    HairInputData tempData = new HairInputData();
                    // The loop breaks on the first step that hits, so each root adds at most one
                    // entry, taken from the earliest step along the stroke.
                    for (int inputStepIt = 0; inputStepIt < numIterations; inputStepIt++)
                    {
                        if (m_hairService.HairRoots[rootIt].CalculateHairInputData(
                                m_inputSteps[inputStepIt],
                                ref tempData,
                                CurrentTool.InputWidthRadius,
                                CurrentTool.InputEndRadius))
                        {
                            m_inputData.Add(tempData);
                            break;
                        }
                    }
                }
            }

            // Only the first update after a press decides success or fail, by whether that frame
            // hit any hair.
            if (!m_animationEventTriggered && m_animationService != null)
            {
                if (m_inputData.Count > 0)
                {
                    m_animationService.HandleEvent(CharacterAnimationService.EventTrigger.SUCCESS);
                }
                else
                {
                    m_animationService.HandleEvent(CharacterAnimationService.EventTrigger.FAIL);
                }

                m_animationEventTriggered = true;
            }

            CurrentTool.UpdateInput(currentWorldPosition, m_inputData);
            // The previous position advances only while a stroke is active.
            m_previousInputPosition = m_inputPosition;
        }

        // This runs even with no input. With no current tool, every tool gets InactiveUpdate.
        for (int toolIt = 0; toolIt < m_allTools.Length; ++toolIt)
        {
            if (m_allTools[toolIt] != CurrentTool)
            {
                m_allTools[toolIt].InactiveUpdate();
            }
            else
            {
                m_allTools[toolIt].ActiveUpdate();
            }
        }
    }

    private void OnPointerDown(Vector2 in_pointerLocation)
    {
        // Setting both positions to the same point gives the first update a zero distance, so it
        // runs one step at the press point.
        m_previousInputPosition = in_pointerLocation;
        m_inputPosition = in_pointerLocation;

        if (CurrentTool != null)
        {
            m_applyingTool = true;
            CurrentTool.BeginInput();

            TutorialBank.GetInstance().ProcessMessage("ToolInput_" + CurrentTool.HairToolType.ToString());
        }

        m_animationEventTriggered = false;
    }

    private void OnPointerDragged(Vector2 in_pointerLocation)
    {
        m_inputPosition = in_pointerLocation;
    }

    private void OnPointerUp(Vector2 in_pointerLocation)
    {
        m_previousInputPosition = in_pointerLocation;
        m_inputPosition = in_pointerLocation;
        // The flag is cleared before any update runs, so movement since the last ServiceUpdate is
        // never sent to the tool.
        m_applyingTool = false;

        if (CurrentTool != null)
        {
            CurrentTool.EndInput();
        }
    }
}
