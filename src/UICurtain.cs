/*
 * Full-screen curtain transition that slides a left and a right panel in to close over the screen,
 * then back out to open it. Both panels are driven by one anchor position tween run through the
 * FSM's presenting and dismissing states. The object is kept across scene loads.
 */
using LordeRix;
using UnityEngine;
using UnityEngine.UI;

public class UICurtain : UIBase
{
    private const string k_name = "UICurtain";
    private const float k_duration = 0.6f;
    /// <summary>
    /// Closed position in anchor units; the open position is k_maxPos - 1 = -0.2.
    /// </summary>
    private const float k_maxPos = 0.8f;

    private RectTransform m_leftContainer;
    private RectTransform m_rightContainer;
    private FloatTween m_tween = new FloatTween();

    public void CloseImmediately()
    {
        // Starts presenting, advances the tween by its full duration so it reports finished, snaps
        // the panels shut, then updates the FSM so presenting can complete right away.
        m_fsm.ExecuteAction((int)FlowStateFSM.Action.PRESENT);
        m_tween.UpdateWithDeltaX(k_duration);
        SetCurtainPositions(k_maxPos);
        m_fsm.UpdateFSM();
    }

    public override void StartInitializationState()
    {
        m_UIContainer = gameObject.transform.Find("UI").gameObject;
        // The whole root is kept alive across scene loads so the curtain can cover a scene change.
        UnityEngine.Object.DontDestroyOnLoad(transform.root.gameObject);

        m_leftContainer = GameObjectUtils.FindChildByName(m_UIContainer, "ContainerLeft").GetComponent<RectTransform>();
        m_rightContainer = GameObjectUtils.FindChildByName(m_UIContainer, "ContainerRight").GetComponent<RectTransform>();
    }


    public override void StartDismissedState()
    {
        m_UIContainer.SetActive(false);

        // Parks both panels at the open, off-screen position.
        SetCurtainPositions(k_maxPos - 1f);
    }

    public override void StartPresentingState()
    {
        m_UIContainer.SetActive(true);
        m_tween.Initialise(0f, k_duration, k_maxPos - 1f, k_maxPos, EasingType.QUAD_EASE_INOUT, EasingOption.NORMAL);
        // Panels start fully open so the close slide begins from off screen even after
        // CloseImmediately.
        SetCurtainPositions(k_maxPos - 1f);

        GlobalDirector.Service<AudioService>().Play2DSound("UI_Transition");
    }

    public override void UpdatePresentingState()
    {
        float pos = m_tween.UpdateWithDeltaX(LordeRix.Time.getDeltaTime(TimeChannel.APP));
        SetCurtainPositions(pos);

        if (m_tween.IsFinished())
        {
            m_fsm.ExecuteAction((int)FlowStateFSM.Action.PRESENT_COMPLETE);
        }
    }

    public override void StartPresentedState()
    {
    }

    public override void StartDismissingState()
    {
        m_UIContainer.SetActive(true);
        // The dismiss tween runs the opposite way, from closed back to open.
        m_tween.Initialise(0f, k_duration, k_maxPos, k_maxPos - 1f, EasingType.QUAD_EASE_INOUT, EasingOption.NORMAL);

        GlobalDirector.Service<AudioService>().Play2DSound("UI_TransitionOut");
    }

    public override void UpdateDismissingState()
    {
        float pos = m_tween.UpdateWithDeltaX(LordeRix.Time.getDeltaTime(TimeChannel.APP));
        SetCurtainPositions(pos);

        if (m_tween.IsFinished())
        {
            m_fsm.ExecuteAction((int)FlowStateFSM.Action.DISMISS_COMPLETE);
        }
    }

    /// <summary>
    /// At 0.8 the left panel spans anchor x -0.2 to 0.8 and the right panel spans 0.2 to 1.2, so
    /// they overlap. At -0.2 the left panel spans -1.2 to -0.2 and the right panel spans 1.2 to
    /// 2.2, both off screen.
    /// </summary>
    protected void SetCurtainPositions(float in_pos)
    {
        m_leftContainer.anchorMin = new Vector2(in_pos - 1f, 0f);
        m_leftContainer.anchorMax = new Vector2(in_pos, 1f);

        m_rightContainer.anchorMin = new Vector2(1f - in_pos, 0f);
        m_rightContainer.anchorMax = new Vector2(1f - in_pos + 1f, 1f);
    }
}
