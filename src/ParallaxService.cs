/*
 * Scrolls the salon between sections 0 to 5 by moving every ParallaxLayer sideways: world layers
 * by transform position, UI layers by RectTransform anchors, each scaled by its ScrollMultiplier.
 * A touch drag calls BeginTouchScroll, then Scroll for each movement, then FinishTouchScroll,
 * which snaps to the neighbouring or current section. ScrollTo starts an eased animation that
 * ServiceUpdate advances, and ScrollImmediate jumps with no animation. m_sectionCurrentScrollPoint
 * holds the position in units of m_uiSpacing per section; divided by the spacing, it feeds the
 * navigation highlight and the salon background. OnCompleteInitialisation must run first, as it
 * finds the camera, UI layer, helpers and layers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LordeRix;

public class ParallaxService : Service
{
    /// <summary>
    /// World units one section spans. Non-UI layers take it as ScrollScale, so a layer with
    /// multiplier 1 rests at x = -13 × section.
    /// </summary>
    public static readonly float SectionSize = 13.0f;
    public static float UISize { get; private set; }
    /// <summary>
    /// Updated when a scroll starts, so it already names the target while the animation runs.
    /// </summary>
    public static int SectionIndex { get; private set; }
    public float TransitionTime = 5f;
    /// <summary>
    /// Scroll-point units per section: section n sits at scroll point n × 2.
    /// </summary>
    private int m_uiSpacing = 2;

    const int k_maxSectionIndex = 5;
    const int k_minSectionIndex = 0;

    /// <summary>
    /// How far a drag must end beyond the current section, in scroll-point units, to snap to a
    /// neighbour. From section 2 (point 4), ending at 4.2 or more moves to section 3.
    /// </summary>
    private const float k_scrollAllowance = 0.2f;

    static int m_uiLayer;
    /// <summary>
    /// Starts at -1 so the first ScrollTo never plays the transition sound.
    /// </summary>
    int m_prevSectionScrollTarget = -1;


    ParallaxLayer[] m_layers;
    /// <summary>
    /// Start values kept in step with m_layers: x position for world layers, anchorMin for UI
    /// layers. ServiceUpdate tweens from them.
    /// </summary>
    Vector2[] m_layerStartVals;

    NavigationHighlight m_navigationHighlight;
    SalonBackground m_salonBackground;

    bool m_isScrolling;
    Camera m_camera;

    int m_sectionScrollTarget;
    float m_sectionCurrentScrollPoint;
    float m_elapsedTime = 0f;

    FlowService m_flowService;
    UIExternalInteractionController m_interactionController;
    FAHairSalonChangeSection m_hairSalonChangeSection;

    /// <summary>
    /// Scrolling is allowed only while the top flow state is ACTIVE and is a hair salon tool state.
    /// </summary>
    public bool CanScroll()
    {
        FlowState state = m_flowService.GetActiveStackState();
        return (state != null && state.GetCurrentState() == FlowStateFSM.State.ACTIVE && state is FSHairSalonToolBase);
    }

    /// <summary>
    /// Turns the drag into a world delta, divided by the spacing, for world layers, and into a
    /// fraction of screen width for UI anchors. A step is rejected if it would put the scroll point
    /// more than 0.3 of a spacing past either end, that is outside -0.6 to 10.6.
    /// </summary>
    public void Scroll(Vector2 screenStart , Vector2 screenEnd)
    {

        Vector2 worldStart = (Vector2)m_camera.ScreenToWorldPoint(screenStart);
        Vector2 worldEnd = (Vector2)m_camera.ScreenToWorldPoint(screenEnd);
        float deltaX =(worldEnd.x - worldStart.x)/m_uiSpacing;

        float screenToSectionScale = (screenEnd.x - screenStart.x)/ Screen.width;

        // Clearing this stops any ScrollTo animation, so the tween does not fight the finger.
        m_isScrolling = false;


        if(m_sectionCurrentScrollPoint - screenToSectionScale < k_minSectionIndex*m_uiSpacing- m_uiSpacing*0.3 || m_sectionCurrentScrollPoint - screenToSectionScale > k_maxSectionIndex*m_uiSpacing + m_uiSpacing*0.3)
        {
            return;
        }

        for (int i = 0; i < m_layers.Length; i++)
        {
            ParallaxLayer layer= m_layers[i];

            if (layer.gameObject.layer != m_uiLayer)
            {
                layer.transform.position += Vector3.right * deltaX * layer.ScrollMultiplier;

                m_layerStartVals[i] = layer.transform.position;
            }
            else
            {
                RectTransform rTrans = layer.GetComponent<RectTransform>();

                Vector2 baseAnchor = Vector3.right * (rTrans.anchorMin.x + screenToSectionScale * layer.ScrollMultiplier);
                SetUIAnchors(layer , baseAnchor);

                // remove - section multiplier
                m_sectionCurrentScrollPoint = -rTrans.anchorMin.x / layer.ScrollMultiplier;
                m_layerStartVals[i] = baseAnchor;
            }
        }

        if (m_navigationHighlight)
        {
            m_navigationHighlight.UpdateHighlight(m_sectionCurrentScrollPoint / m_uiSpacing);
        }

        if(m_salonBackground)
        {
            m_salonBackground.UpdateColor(m_sectionCurrentScrollPoint / m_uiSpacing);
        }
    }

    /// <summary>
    /// Anchors start at baseAnchor. CustomAnchors keeps the vertical anchors and a width of 1.
    /// Otherwise max is one unit to the right, and also one unit up with scaleVertical; baseAnchor
    /// (-4,0) gives max (-3,0) or (-3,1).
    /// </summary>
    void SetUIAnchors(ParallaxLayer layer , Vector2 baseAnchor)
    {
        RectTransform rTrans = layer.GetComponent<RectTransform>();

        if(layer.CustomAnchors)
        {
            // custom anchors keeps vertical position and push left edge to baseAnchor
            rTrans.anchorMin = baseAnchor.x * Vector2.right + rTrans.anchorMin.y * Vector2.up;
            rTrans.anchorMax = new Vector2(rTrans.anchorMin.x + 1f, rTrans.anchorMax.y);
        }
        else
        {
            rTrans.anchorMin = baseAnchor;

            if (layer.scaleVertical)
            {
                rTrans.anchorMax = baseAnchor + Vector2.one;
            }
            else
            {
                rTrans.anchorMax = baseAnchor + Vector2.right;
            }

        }

    }

    /// <summary>
    /// Requests outside 0 to 5 are ignored. The character animation direction comes from comparing
    /// the target with the old SectionIndex, and an equal target triggers none. Every layer's
    /// current position is saved first, so the tween starts from wherever a drag left it. The
    /// section-change action is then filled in and triggered.
    /// </summary>
    public void ScrollTo(int sectionNumber , UISelectionType selectionType)
    {
        if (sectionNumber > k_maxSectionIndex || sectionNumber < k_minSectionIndex)
        {
            return;
        }


        CharacterAnimationService animService = LocalDirector.GetInstance().GetService<CharacterAnimationService>();

        if (sectionNumber < SectionIndex)
        {   
            animService.HandleEvent(CharacterAnimationService.EventTrigger.TRANSITION_LEFT);
        }
        else if (sectionNumber > SectionIndex)
        {
            animService.HandleEvent(CharacterAnimationService.EventTrigger.TRANSITION_RIGHT);
        }

        if (m_hairSalonChangeSection)
        {
            m_hairSalonChangeSection.m_section = (FSHairSalon.Section)sectionNumber;
            m_hairSalonChangeSection.m_selectionType = selectionType;
            m_hairSalonChangeSection.m_relativeChange = FAHairSalonChangeSection.RelativeChange.NONE;
        }

        m_sectionScrollTarget = sectionNumber;
        SectionIndex = m_sectionScrollTarget;

        m_elapsedTime = 0;
        m_isScrolling = true;

        for (int i = 0; i < m_layers.Length; i++)
        {
            ParallaxLayer layer= m_layers[i];

            if (layer.gameObject.layer != m_uiLayer)
            {
                m_layerStartVals[i] = layer.transform.position;
            }
            else
            {
                RectTransform rTrans = layer.GetComponent<RectTransform>();
                m_layerStartVals[i] = rTrans.anchorMin;
            }

        }
        
        if (sectionNumber != m_prevSectionScrollTarget)
        {
            // The sound plays only when the target changes and the previous target is above 0.
            if (m_prevSectionScrollTarget > 0)
                GlobalDirector.Service<AudioService>().Play2DSound("UI_Transition");
        }
        m_prevSectionScrollTarget = sectionNumber;

        if (m_hairSalonChangeSection)
        {
            m_interactionController.Trigger();
        }
    }

    /// <summary>
    /// Places every layer at its final position at once, with no sound, no character animation and
    /// no tween. m_layers is found on demand if RefreshLayers has not run.
    /// </summary>
    public void ScrollImmediate (int sectionNumber, UISelectionType selectionType)
    {
        if (sectionNumber > k_maxSectionIndex || sectionNumber < k_minSectionIndex)
        {
            return;
        }   
        m_sectionScrollTarget = sectionNumber;
        SectionIndex = m_sectionScrollTarget;

        m_sectionCurrentScrollPoint = SectionIndex * m_uiSpacing;

        if (m_layers == null)
        {
            m_layers = FindObjectsOfType<ParallaxLayer>();
        }
        foreach (ParallaxLayer layer in m_layers)
        {
            if (layer.gameObject.layer != m_uiLayer)
            {
                // cache transform.position 
                Vector3 position = layer.transform.position;

                //set position.x 
                position.x = -m_sectionScrollTarget * layer.ScrollScale * layer.ScrollMultiplier;

                layer.transform.position = position;
            }
            else
            {
                // UI anchor x is -section × spacing × multiplier: section 3 with multiplier 1
                // gives -6.
                Vector2 baseAnchor = Vector3.zero + Vector3.right * ((float)-m_sectionScrollTarget) * m_uiSpacing * layer.ScrollMultiplier;
                SetUIAnchors(layer , baseAnchor);
            }
        }

        if (m_navigationHighlight)
        {
            // Passing the whole section number makes the highlight sit fully on that icon.
            m_navigationHighlight.UpdateHighlight(sectionNumber);
        }

        if (m_hairSalonChangeSection)
        {
            m_hairSalonChangeSection.m_section = (FSHairSalon.Section)SectionIndex;
            m_hairSalonChangeSection.m_selectionType = selectionType;
            m_hairSalonChangeSection.m_relativeChange = FAHairSalonChangeSection.RelativeChange.NONE;

            m_interactionController.Trigger();
        }
    }

    /// <summary>
    /// Marks the active flow state busy so it cannot move on mid-drag; FinishTouchScroll calls
    /// Ready to undo this. Returns false, with nothing marked, when scrolling is not allowed.
    /// </summary>
    public bool BeginTouchScroll()
    {
        if (!CanScroll())
        {
            return false;
        }

        // Prevent fading back to main states
        m_flowService.GetActiveStackState().Busy();

        return true;
    }

    /// <summary>
    /// Moves at most one section per drag. From SectionIndex 2 (point 4): ending at 4.2 or more
    /// goes to 3, at 3.8 or less goes to 1, and anything between returns to 2. The extra bounds
    /// stop a move right at the last section or left at section 0.
    /// </summary>
    public void FinishTouchScroll()
    {
        // allow fading back to main states
        m_flowService.GetActiveStackState().Ready();

        int sectionScrollTarget;

        if (m_sectionCurrentScrollPoint >= SectionIndex * m_uiSpacing + k_scrollAllowance && m_sectionCurrentScrollPoint < m_uiSpacing * k_maxSectionIndex)
        {
            sectionScrollTarget = SectionIndex + 1;
        }
        else if (m_sectionCurrentScrollPoint <= SectionIndex * m_uiSpacing - k_scrollAllowance && m_sectionCurrentScrollPoint > m_uiSpacing * k_minSectionIndex)
        {
            sectionScrollTarget = SectionIndex - 1;
        }
        else
        {
            sectionScrollTarget = SectionIndex;
        }

        ScrollTo(sectionScrollTarget , UISelectionType.MANUAL);
    }

    /// <summary>
    /// Rebuilds the layer list from the scene, refreshes each ScrollScale and resizes the
    /// start-value array to match. Call it after layers are added or removed.
    /// </summary>
    public void RefreshLayers()
    {
        m_layers = FindObjectsOfType<ParallaxLayer>();

        foreach(ParallaxLayer layer in m_layers)
        {
            layer.Refresh();
        }

        m_layerStartVals = new Vector2[m_layers.Length];
    }

    public bool IsScrolling()
    {
        return m_isScrolling;
    }


    public override void OnCompleteInitialisation()
    {
        m_flowService = LocalDirector.GetInstance().GetService<FlowService>();
        
        // Taken from the first CanvasScaler's reference width. It must be set before
        // RefreshLayers, because UI layers copy it.
        UISize = FindObjectOfType<CanvasScaler>().referenceResolution.x;


        m_isScrolling = false;
        m_camera = Camera.main;

        m_uiLayer = LayerMask.NameToLayer("UI");

        m_navigationHighlight = FindObjectOfType<NavigationHighlight>();
        m_salonBackground = FindObjectOfType<SalonBackground>();

        // "TableUI" is optional; without it the section-change fields stay null and ScrollTo and
        // ScrollImmediate skip them.
        GameObject interactionObj = GameObject.Find("TableUI");
        if (interactionObj)
        {
            m_interactionController = interactionObj.GetComponent<UIExternalInteractionController>();
            m_hairSalonChangeSection = interactionObj.GetComponent<FAHairSalonChangeSection>();
        }

        RefreshLayers();
    }

    /// <summary>
    /// t is elapsed time over TransitionTime: 2.5 s of 5 gives 0.5, which is then eased quad
    /// in-out. Each layer moves from its saved start toward its target, and UI layers also update
    /// the scroll point.
    /// </summary>
    public override void ServiceUpdate()
    {
        if(m_isScrolling)
        {   
            m_elapsedTime += LordeRix.Time.getDeltaTime(TimeChannel.GAME_UNSCALED);
            float t = m_elapsedTime/ TransitionTime;

            for (int i = 0; i < m_layers.Length; i++)
            {
                ParallaxLayer layer= m_layers[i];

                if(layer.gameObject.layer != m_uiLayer)
                {
                    // cache transform.position 
                    Vector3 position = layer.transform.position;

                    //set position.x 
                    float targetPosition = -m_sectionScrollTarget * layer.ScrollScale * layer.ScrollMultiplier;
                    position.x = Mathf.LerpUnclamped(m_layerStartVals[i].x , targetPosition , EasingCurves.GetValue(EasingType.QUAD_EASE_INOUT,t));

                    layer.transform.position = position;
                }
                else
                {
                    Vector2 baseAnchor = Vector3.zero + Vector3.right * ((float)-m_sectionScrollTarget) * m_uiSpacing * layer.ScrollMultiplier;
                    Vector2 inbetweenAnchor = Vector2.LerpUnclamped(m_layerStartVals[i] , baseAnchor , EasingCurves.GetValue(EasingType.QUAD_EASE_INOUT , t));
                    SetUIAnchors(layer , inbetweenAnchor);

                    m_sectionCurrentScrollPoint = -inbetweenAnchor.x / layer.ScrollMultiplier;
                }

            }

            // The animation ends once elapsed time reaches TransitionTime; the highlight and
            // background still update on that last frame.
            if(m_elapsedTime >= TransitionTime)
            {
                m_elapsedTime = 0;
                m_isScrolling = false;
            }
            if (m_navigationHighlight)
            {
                m_navigationHighlight.UpdateHighlight(m_sectionCurrentScrollPoint / m_uiSpacing);
            }


            if(m_salonBackground)
            {
                m_salonBackground.UpdateColor(m_sectionCurrentScrollPoint / m_uiSpacing);
            }
        }
    }

}
