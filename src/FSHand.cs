/*
 * Drives the whole-hand view of the nails flow. It finds the scene's nail controller and hand UI,
 * then sends each tap either to nail selection or to the current hand activity. Taps on an
 * InvisibleTouch collider whose parent carries a NailTouchArea call EditNail, which opens the
 * single-nail state; other presses go to the activity chosen through ChangeActivity. Stopping an
 * activity records its type, so ResumePreviousActivity can restart it when this state becomes
 * active again after the nail state. m_showCurtain decides whether moving into and out of this
 * state needs the curtain closed.
 */
using System.Collections.Generic;
using LordeRix;
using UnityEngine;

public class FSHand : FSActivity
{
    private const string k_name = "Hand";

    private NailsSceneController m_sceneController;
    private CharacterHandAvatar m_avatar;
    private UIHand m_handUI;
    private static readonly HashSet<string> k_activityMessages = new HashSet<string> {};

    private IHandActivity[] m_activities;

    private IHandActivity m_currentActivity;
    private IHandActivity m_previousActivity;

    /// <summary>
    /// COUNT means there is nothing to resume; StopCurrentActivity overwrites it with the type that
    /// was running.
    /// </summary>
    private HandActivityType m_previousActivityType = HandActivityType.COUNT;

    private HandActivityType m_currentActivityType;

    private int m_invisibleTouchLayer;

    /// <summary>
    /// Starts true, is cleared once the state is active, and is set again by EditNail so that
    /// leaving for the nail state closes the curtain.
    /// </summary>
    private bool m_showCurtain = true;
    private bool m_inputDown;
    /// <summary>
    /// Stays COUNT until a nail is chosen; TryClaimNailCopyScore skips this region when it awards
    /// copied-nail progress.
    /// </summary>
    private CharacterNails.Regions m_lastEditedNail = CharacterNails.Regions.COUNT;

    private ActivityValidationService m_validationService;

    public FSHand() : base()
    {
        m_name = k_name;
        m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;
        m_invisibleTouchLayer = LayerMask.NameToLayer("InvisibleTouch");

        CommonSetup(false);

        m_fsm.Start();

        // Only rings are available here; ChangeActivity takes the first entry whose
        // SupportsActivityType accepts the requested type.
        m_activities = new IHandActivity[] {
            new HandActivityRings()
        };
    }

    public override bool AcquireUIFromScene()
    {
        m_handUI = Object.FindObjectOfType<UIHand>();
        m_ui = m_handUI;
        m_activityUI = m_handUI;
        m_ui.Initialize(this);
        return (m_ui != null);
    }

    public override void StartPresentingState()
    {
        // find the mockup stuff in scene
        m_sceneController = Object.FindObjectOfType<NailsSceneController>();

        // reset hand active nail
        m_sceneController.SetActiveNail(CharacterNails.Regions.COUNT);
        // Attachments are rebuilt on every region so the hand shows what the nail state wrote back
        // into the hand avatar before this state was presented.
        m_sceneController.CustomerHandAvatar.Nails.RebuildAttachmentsForAllRegions();

        // hack: try to make the customer hand the active one
        ActivityDirector director = LocalDirector.GetInstance() as ActivityDirector;
        director.SetActivityFlowState(this);

        // Cached here because TryClaimNailCopyScore, called on activation, uses it, so presenting
        // must come before the active state.
        m_validationService = LocalDirector.GetInstance().GetService<ActivityValidationService>();

        // always call the most derived last
        base.StartPresentingState();
    }

    public override void StartActiveState()
    {
        m_showCurtain = false;

        // subscribe to input
        InputService inputService = GlobalDirector.Service<InputService>();
        // Paired with the Unsubscribe in StartDeactivatedState under the same subscriber key.
        inputService.Subscribe(InputSubscribers.k_handControl, OnInputDown, OnInputDragged, OnInputUp);

        // Each time we active this state we want to assume that we just finished copy painting
        //  calculating the score at this point is plenty gucci
        TryClaimNailCopyScore();

        // Restarts the activity that was stopped at the last deactivation; on the first activation
        // nothing happens because the previous type is still COUNT.
        ResumePreviousActivity();

        // always call the most-derived last
        base.StartActiveState();
    }

    private void OnInputDown(Vector2 screenPos)
    {
        RaycastHit hitInfo;
        // Only the InvisibleTouch layer is tested, through the bit mask 1 << layer. A hit there
        // counts as nail selection and is never passed to the activity, and if the collider's
        // parent has no NailTouchArea the press is dropped.
        bool hit = Physics.Raycast(Camera.main.ScreenPointToRay(screenPos), out hitInfo, float.MaxValue, 1 << m_invisibleTouchLayer);
        if (hit)
        {
            NailTouchArea nailSelector = hitInfo.collider.transform.parent.GetComponent<NailTouchArea>();
            if (nailSelector != null)
            {
                EditNail(nailSelector.Region);
            }
        }
        else if (m_currentActivity != null)
        {
            // Remembered so StopCurrentActivity and StartBackgroundingState can send the matching
            // OnInputUp if the press is cut short.
            m_inputDown = true;
            m_currentActivity.OnInputDown(screenPos);
        }
    }

    private void OnInputDragged(Vector2 screenPos)
    {
        if (m_currentActivity != null)
        {
            m_currentActivity.OnInputDragged(screenPos);
        }
    }

    private void OnInputUp(Vector2 screenPos)
    {
        if (m_currentActivity != null)
        {
            m_inputDown = false;
            m_currentActivity.OnInputUp();
        }
    }

    public override void UniversalLateUpdate()
    {
        if (m_currentActivity != null)
        {
            m_currentActivity.OnUpdate();
        }
    }

    private void StopCurrentActivity()
    {
        if (m_currentActivity != null)
        {
            // An activity that loses control in the middle of a press gets its release first, so
            // it never reaches OnStop while still holding input.
            if (m_inputDown)
            {
                m_inputDown = false;
                m_currentActivity.OnInputUp();
            }
            m_currentActivity.OnStop();
            // Saved for ResumePreviousActivity before the current type is reset to COUNT.
            m_previousActivityType = m_currentActivityType;
            m_currentActivity = null;
            m_currentActivityType = HandActivityType.COUNT;
        }
    }

    private void ResumePreviousActivity()
    {
        if (m_previousActivityType != HandActivityType.COUNT)
        {
            ChangeActivity(m_previousActivityType);
        }
    }

    // As it is the base class FSActivity.GetFlowStateType is going to return HAND_ACTIVITY.
    // As we need a unique id for serializers, for this particular state, we gotta override it here

    public override FlowStateType GetFlowStateType()
    {
        return FlowStateType.NAILS_HAND;
    }

    public override FlowStateLayer GetFlowStateLayer()
    {
        return FlowStateLayer.MAIN;
    }

    public FlowActionResult ApplyHandItem(HandActivityType type, string id)
    {
        // Switches only when nothing is running or the running activity cannot handle this type,
        // so repeated item picks keep the same activity instance.
        if (m_currentActivity == null || !m_currentActivity.SupportsActivityType(type))
        {
            ChangeActivity(type);
        }
        m_currentActivity.OnItemSelected(id);
        return FlowActionResult.EXECUTED;
    }

    public FlowActionResult EditNail(CharacterNails.Regions in_nail)
    {
        // Set before the state change so RequireCurtainClosedForDismiss returns true for this
        // transition.
        m_showCurtain = true;
        m_sceneController.SetActiveNail(in_nail);
        m_lastEditedNail = in_nail;

        // The tutorial message is the prefix followed by the region's enum name.
        TutorialBank.GetInstance().ProcessMessage("NailSelected_" + in_nail);

        m_flowService.ChangeState(FlowStateSet.GetStaticState(FlowStateType.NAILS_NAIL));

        // The score tracking started here is claimed by TryClaimNailCopyScore when this state
        // becomes active again.
        NailsDirector.GetNailsDirectorInstance().StartTrackingNailScore();

        return FlowActionResult.EXECUTED;
    }

    private void ChangeActivity(HandActivityType type)
    {
        // Asking again for the running type does nothing, so the activity is neither restarted nor
        // given its UI selection again.
        if (m_currentActivity != null && type == m_currentActivityType)
        {
            return;
        }
        StopCurrentActivity();
        for (int i = 0; i < m_activities.Length; i++)
        {
            if (m_activities[i].SupportsActivityType(type))
            {
                m_currentActivity = m_activities[i];
                m_currentActivityType = type;
                break;
            }
        }
        if (m_currentActivity != null)
        {
            // After OnStart, the UI's first selected item for this type, if there is one, is
            // applied so the activity matches what the tab already shows.
            m_currentActivity.OnStart();

            UIHand.SelectedPairing selectedItem = m_handUI.FilterFirstSelectedItemsByActivity(m_currentActivityType);

            if(selectedItem != null)
            {
                m_currentActivity.OnItemSelected(selectedItem.m_id);
            }
        }
    }

    private void TryClaimNailCopyScore()
    {
        float scoreToApply = NailsDirector.GetNailsDirectorInstance().TryClaimCopiedNailScore();

        // Zero or a negative value means there is nothing to claim, so no progress is added.
        if(scoreToApply <= 0f)
        {
            return;
        }

        // Awards progress once for each region index from 0 to 4 except the one just edited,
        // placed at that region's touch area. For example, if region 2 was edited, regions 0, 1, 3
        // and 4 each receive the claimed score.
        for (int i = 0; i < 5; i++)
        {
            if (i != (int)m_lastEditedNail)
            {
                m_validationService.AddProgress(
                    scoreToApply,
                    1,
                    m_sceneController.CustomerHandAvatar.Hand.GetNailTouchArea((CharacterNails.Regions)i).transform.position);
            }
        }
    }

    #region subclassed states

    public override FlowActionResult HandleGenericMessage(string message)
    {
        // The base class sees the message first; the local messages are considered only when it
        // returns NO_ACTION.
        FlowActionResult result = base.HandleGenericMessage(message);

        if (result == FlowActionResult.NO_ACTION)
        {
            if (message == "rings")
            {
                ChangeActivity(HandActivityType.RINGS);
                return FlowActionResult.EXECUTED;
            }
            else if(k_activityMessages.Contains(message))
            {
                StopCurrentActivity();
                m_handUI.SelectItems(new HashSet<string>());
                return FlowActionResult.EXECUTED;
            }
        }
        return result;
    }

    #endregion

    public override void StartBackgroundingState()
    {
        base.StartBackgroundingState();
        // Releases a held press so the activity does not keep dragging while another state is on
        // top.
        if (m_currentActivity != null && m_inputDown)
        {
            m_inputDown = false;
            m_currentActivity.OnInputUp();
        }
    }

    public override void StartDeactivatedState()
    {
        // Stopping first records the running type, so the next activation can resume it.
        StopCurrentActivity();
        
        // hack: unsubscribe to input
        InputService inputService = GlobalDirector.Service<InputService>();
        inputService.Unsubscribe(InputSubscribers.k_handControl);

        // always call the most-derived last
        base.StartDeactivatedState();
    }
    #region saving

    protected override bool SaveCustomer()
    {
        GameService gameService = GlobalDirector.Service<GameService>();
        Character character = gameService.GetGame().GetActiveCustomer().GetCharacter();

        // Returns false without saving the game when the active customer has no character.
        if( character != null )
        {
            character.Save( Character.k_saveNailsFlag );
            gameService.SaveGame();
            return true;
        }
        return false;
    }

    #endregion

    #region back command

    public override FlowActionResult HandleBackCommand()
    {
        // Back leaves through the lobby-style return rather than to another nails state.
        return BackCommandUtils.BackCommandReturnToLobbyStyle(GetFlowService(), this);
    }
    #endregion

    #region curtain

    public override bool RequireCurtainClosedForPresent()
    {
        return m_showCurtain;
    }

    public override bool RequireCurtainClosedForDismiss()
    {
        return m_showCurtain;
    }

    public override CurtainBehaviour GetCurtainBehaviourForDismiss()
    {
        return CurtainBehaviour.CHANGE_BEFORE;
    }
    #endregion
}
