/*
 * Drives the single-nail editing state. It owns five nail activities, routes input to the one
 * matching the selected tab, and handles the messages that write the edited nail back to the hand
 * avatar, move between nails or return to the hand view. Tab messages are turned into a
 * NailsActivityType by ParseActivity and switched through ChangeActivity, which stops the old
 * activity, starts the new one and applies the UI's current selection again. Entering the active
 * state subscribes input and picks an activity. Dismissal clears the active nail and stops the
 * activity, while deactivation only unsubscribes input.
 */
using System.Collections.Generic;
using LordeRix;
using UnityEngine;

public class FSNails : FSActivity
{
    private const string k_name = "Nails";

    private NailsSceneController m_sceneController;
    private CharacterHandAvatar m_avatar;
    private UINails m_nailsUI;
    /// <summary>
    /// The tab messages accepted by HandleGenericMessage; ParseActivity maps each of them to a
    /// type.
    /// </summary>
    private static readonly HashSet<string> k_activityMessages = new HashSet<string>{"colourthick","colourthin","nailtips", "nailshape", "stickers", "accessories"};

    private INailsActivity[] m_activities;

    private INailsActivity m_currentActivity;
    private NailsActivityType m_currentActivityType;

    private bool m_showCurtain = true;

    private bool m_inputDown;

    public FSNails() : base()
    {
        m_name = k_name;
        m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;

        CommonSetup(false);

        m_fsm.Start();

        // Order matters, because ChangeActivity takes the first entry that supports a type. The
        // two colour entries differ only in their constructor values.
        m_activities = new INailsActivity[] {
            new NailsActivityColourPainting(NailsActivityType.COLOUR_THICK, 0.2f, 0.05f, 4),
            new NailsActivityColourPainting(NailsActivityType.COLOUR_THIN, 0.075f, 0.05f, 1.5f),
            new NailsActivityChangeTip(),
            new NailsActivityChangeShape(),
            new NailsActivityStickers()
        };
    }

    /// <summary>
    /// Unknown strings fall back to COLOUR_THICK, and both "stickers" and "accessories" map to
    /// STICKERS, so those two tabs share one activity.
    /// </summary>
    public static NailsActivityType ParseActivity(string activity)
    {
        switch (activity)
        {
            case "colourthick":
                return NailsActivityType.COLOUR_THICK;
            case "colourthin":
                return NailsActivityType.COLOUR_THIN;
            case "nailtips":
                return NailsActivityType.NAIL_TIPS;
            case "nailshape":
                return NailsActivityType.NAIL_SHAPE;
            case "stickers":
                return NailsActivityType.STICKERS;
            case "accessories":
                return NailsActivityType.STICKERS;
            default:
                return NailsActivityType.COLOUR_THICK;
        }
    }

    public override bool AcquireUIFromScene()
    {
        m_nailsUI = Object.FindObjectOfType<UINails>();
        m_ui = m_nailsUI;
        m_activityUI = m_nailsUI;
        m_ui.Initialize(this);
        return (m_ui != null);
    }

    public override void StartPresentingState()
    {
        // hack: try to make the customer hand the active one
        ActivityDirector director = LocalDirector.GetInstance() as ActivityDirector;
        director.SetActivityFlowState(this);

        // hack: find the mockup stuff in scene
        m_sceneController = Object.FindObjectOfType<NailsSceneController>();

        // always call the most derived last
        base.StartPresentingState();
    }

    public override void StartActiveState()
    {
        m_showCurtain = false;

        // subscribe to input
        InputService inputService = GlobalDirector.Service<InputService>();
        inputService.Subscribe(InputSubscribers.k_nailsControl, OnInputDown, OnInputDragged, OnInputUp);

        // if we don't have a current activity, select the first one from the UI
        if (m_currentActivity == null)
        {
            m_nailsUI.SelectFirstItems();
            // COLOUR_THICK matches the fallback in ParseActivity. SelectFirstItems runs before
            // ChangeActivity, which reads the UI's first selected item for the type.
            ChangeActivity(NailsActivityType.COLOUR_THICK);
        }
        else
        {
            // When returning to an activity that is already running, the tab's current item is
            // applied again. A locked item is not applied; instead the UI is asked to fall back to
            // the previous item.
            UINails.SelectedPairing selectedItem = m_nailsUI.FilterFirstSelectedItemsByActivity(m_currentActivityType);

            if (selectedItem != null)
            {
                if (LockBank.GetInstance().IsLocked(selectedItem.m_id))
                {
                    m_nailsUI.TrySelectPreviousItemForTab();
                }
                else
                {
                    // Passed as not locked because the lock was checked just above.
                    m_currentActivity.OnItemSelected(selectedItem.m_id, LockBank.LockType.NONE);
                }
            }
        }

        // always call the most-derived last
        base.StartActiveState();
    }

    private void OnInputDown(Vector2 screenPos)
    {
        // Unlike the hand state, the flag is set even when no activity is running.
        m_inputDown = true;
        // Activity navigation stays disabled while a finger is down and is enabled again in
        // OnInputUp.
        m_nailsUI.EnableActivityNavigation(false);
        if (m_currentActivity != null)
        {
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
        m_inputDown = false;
        m_nailsUI.EnableActivityNavigation(true);
        if (m_currentActivity != null)
        {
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

    // As it is the base class FSActivity.GetFlowStateType is going to return HAND_ACTIVITY.
    // As we need a unique id for serializers, for this particular state, we gotta override it here
    public override FlowStateType GetFlowStateType()
    {
        return FlowStateType.MAKEUP_MAIN;
    }

    public override FlowStateLayer GetFlowStateLayer()
    {
        return FlowStateLayer.MAIN;
    }

    public FlowActionResult ApplyNailsItem(NailsActivityType type, string id, LockBank.LockType lockedByType)
    {
        // Passes the item to the running activity without switching, so ChangeActivity must
        // already have run for the matching tab.
        m_currentActivity.OnItemSelected(id, lockedByType);
        return FlowActionResult.EXECUTED;
    }

    private void ChangeActivity(NailsActivityType type)
    {
        // The running activity is kept when its own type is requested again.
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
            m_currentActivity.OnStart();

            UINails.SelectedPairing selectedItem = m_nailsUI.FilterFirstSelectedItemsByActivity(m_currentActivityType);

            if (selectedItem != null)
            {
                // Applies the tab's current item again, marked as not locked.
                m_currentActivity.OnItemSelected(selectedItem.m_id, LockBank.LockType.NONE);
            }
        }
    }

    private void StopCurrentActivity()
    {
        if (m_currentActivity != null)
        {
            // A press in progress is released before OnStop. m_currentActivityType keeps its old
            // value, so only the null activity shows that nothing is running.
            if (m_inputDown)
            {
                m_inputDown = false;
                m_currentActivity.OnInputUp();
            }
            m_currentActivity.OnStop();
            m_currentActivity = null;
        }
    }

    #region subclassed states


    public override FlowActionResult HandleGenericMessage(string message)
    {
        // The curtain flag is raised before the base class handles the finish command.
        if(message == k_finishCommand)
        {
            m_showCurtain = true;
        }

        FlowActionResult result = base.HandleGenericMessage(message);

        if (result == FlowActionResult.NO_ACTION)
        {            
            // Writes the nail view's attachments into the hand avatar's active editing region and
            // saves the nails before switching, so the hand state shows the edit.
            if (message == "hand")
            {
                m_showCurtain = true;
                m_sceneController.CustomerHandAvatar.Nails.SetAttachmentDataForActiveEditingRegion(m_sceneController.CustomerNailView.GetAttachmentDataConvertedForHandAvatar());
                m_sceneController.CustomerHandAvatar.Char.Save(Character.k_saveNailsFlag);
                m_flowService.ChangeState(FlowStateSet.GetStaticState(FlowStateType.NAILS_HAND));
            }
            else if (message == "copy_to_all")
            {
                // This edit becomes every nail's design. The hand state later claims the
                // copied-nail score from the director when it becomes active.
                m_showCurtain = true;
                // apply current nail attachments to active nail and hand avatar
                m_sceneController.CustomerHandAvatar.Nails.SetAttachmentDataForActiveEditingRegion(m_sceneController.CustomerNailView.GetAttachmentDataConvertedForHandAvatar());
                m_sceneController.CustomerHandAvatar.Char.Save(Character.k_saveNailsFlag);

                // copy the current nail to all other nails
                m_sceneController.CustomerHandAvatar.Nails.CopyEditingRegionToAllRegions();

                //Inform the director that we did this - director will kick off an analytics event
                NailsDirector.GetNailsDirectorInstance().OnNailCopiedToAll();

                // Change back to hand view
                m_flowService.ChangeState(FlowStateSet.GetStaticState(FlowStateType.NAILS_HAND));
            }

            else if (message == "prev_nail")
            {
                // When choosing a new nail, the previously edited nail needs to be saved
                m_sceneController.CustomerHandAvatar.Nails.SetAttachmentDataForActiveEditingRegion(m_sceneController.CustomerNailView.GetAttachmentDataConvertedForHandAvatar());

                // Moves to the neighbour of the current editing region; the curtain flag is
                // untouched because the flow state does not change.
                m_sceneController.SetActiveNail(CharacterNails.GetRegionToLeft(m_sceneController.CustomerHandAvatar.Nails.GetActiveEditingRegion()));
            }
            
            else if (message == "next_nail")
            {
                 // When choosing a new nail, the previously edited nail needs to be saved
                m_sceneController.CustomerHandAvatar.Nails.SetAttachmentDataForActiveEditingRegion(m_sceneController.CustomerNailView.GetAttachmentDataConvertedForHandAvatar());

                m_sceneController.SetActiveNail(CharacterNails.GetRegionToRight(m_sceneController.CustomerHandAvatar.Nails.GetActiveEditingRegion()));
            }

            else if(k_activityMessages.Contains(message))
            {
                NailsActivityType type = ParseActivity(message);

                if (m_currentActivity == null || !m_currentActivity.SupportsActivityType(type))
                {
                    // A tab switch resets the UI to its first items before ChangeActivity applies
                    // the selection again.
                    m_nailsUI.SelectFirstItems();
                    ChangeActivity(type);
                }
                // Returns EXECUTED even when the running activity already supports the type, so
                // the message is used up without restarting anything.
                return FlowActionResult.EXECUTED;
            }
        }
        return result;
    }

    public override void StartDismissedState()
    {
        // Unity's object test skips this when the controller was never found or has been
        // destroyed.
        if ( m_sceneController )
        {
            m_sceneController.SetActiveNail( CharacterNails.Regions.COUNT );
        }

        // Here the activity is torn down on dismissal, whereas the hand state does it on
        // deactivation.
        StopCurrentActivity();

        base.StartDismissedState();
    }
    #endregion

    public override void StartBackgroundingState()
    {
        base.StartBackgroundingState();
        if (m_currentActivity != null && m_inputDown)
        {
            m_inputDown = false;
            m_currentActivity.OnInputUp();
        }
    }

    public override void StartDeactivatedState()
    {
        // hack: unsubscribe to input
        InputService inputService = GlobalDirector.Service<InputService>();
        // Only input is released here; the activity is not stopped until StartDismissedState.
        inputService.Unsubscribe(InputSubscribers.k_nailsControl);

        // always call the most-derived last
        base.StartDeactivatedState();
    }

    #region saving

    protected override bool SaveCustomer()
    {
        GameService gameService = GlobalDirector.Service<GameService>();
        Character character = gameService.GetGame().GetActiveCustomer().GetCharacter();

        if( character != null )
        {
            // Returns false without saving when the active customer has no character.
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
        // Back is sent on as the "hand" generic message, the same one that saves the nail and
        // returns to the hand view.
        return FAGenericMessageStatic.Execute(this, "hand");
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
