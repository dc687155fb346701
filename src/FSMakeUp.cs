/*
 * Drives the make-up salon flow state. The constructor builds a fixed list of painting and swap
 * activities, each bound to avatar regions, and pins a scene "Towel" object to the avatar's head
 * bone. Tab messages and applied items go through ChangeActivity, which stops the current
 * activity, takes the first listed activity that supports the type, and re-applies the UI's
 * current selection for it. Input arrives through an InputService subscription made on activation
 * and removed on deactivation, and is forwarded to the current activity. m_inputDown records an
 * open stroke so that stopping or backgrounding can close it with OnInputUp.
 */
using System.Collections.Generic;

using UnityEngine;
using LordeRix;

public class FSMakeUp : FSActivity
{
    /// <summary>
    /// Four animation sections, indexed by the painting activities: row 0 and row 1 play when a
    /// stroke starts, row 2 and row 3 play on release. One name is picked at random from each row.
    /// The eyeliner uses this eyes-closed set.
    /// </summary>
    public static readonly string[][] k_eyesClosedSectionAnims = new string[][] {
        new string[] { "makeup_start" },
        new string[] { "makeup_middle" },
        new string[] { "makeup_end" },
        new string[] { "makeup_success01", "hairscene_success01", "hairscene_success02", "hairscene_success03", "hairscene_success04" },
    };

    /// <summary>
    /// Eyes-open variant of the same four rows, used by the eyelash, lipstick and eyebrow
    /// activities.
    /// </summary>
    public static readonly string[][] k_eyesOpenSectionAnims = new string[][] {
        new string[] { "makeup_lipstick_start" },
        new string[] { "makeup_lipstick_middle" },
        new string[] { "makeup_lipstick_end" },
        new string[] { "hairscene_success01", "hairscene_success02", "hairscene_success03", "hairscene_success04" },
    };

    private const string k_name = "MakeUp";

    private CharacterAvatar m_avatar;
    private UIMakeUp m_makeUpUI;
    /// <summary>
    /// Order matters, because ChangeActivity takes the first entry whose SupportsActivityType
    /// matches.
    /// </summary>
    private IMakeUpActivity[] m_activities;
    private IMakeUpActivity m_currentActivity;
    private MakeUpActivityType m_currentActivityType;
    /// <summary>
    /// True between OnInputDown and OnInputUp. It lets StopCurrentActivity and
    /// StartBackgroundingState end a stroke the user is still holding.
    /// </summary>
    private bool m_inputDown;
    /// <summary>
    /// Tab names accepted by HandleGenericMessage. Each one has its own case in ParseActivity.
    /// </summary>
    private static readonly HashSet<string> k_activityMessages = new HashSet<string>
    {
        "eyelashes", "eyeshadow", "lipstick", "contacts", "eyeliner", "eyebrows", "stickers"
    };

    private Attachment m_towelAttachment;

    public FSMakeUp(CharacterAvatar avatar, CharacterAnimationService animService)
    {
        m_avatar = avatar;
        m_name = k_name;
        m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;
        CommonSetup(false);
        m_fsm.Start();

        IMakeUpActivity eyelashesActivity = new MakeUpActivityRevealPainting(
            m_avatar,
            MakeUpActivityType.EYELASHES,
            new CharacterMakeUp.Regions[] { CharacterMakeUp.Regions.EYELASH_LEFT, CharacterMakeUp.Regions.EYELASH_RIGHT },
            new string[] { "eyelash_left", "eyelash_right" },
            TextureRegion.GenerateRoundBrush(80, 80, 40f, 40f, 1f, 1f, false),
            "MakeUp_EYELASHES",
            k_eyesOpenSectionAnims,
            CharacterMakeUp.GetEyelashName(avatar.Char.Char),
            true
        );

        IMakeUpActivity lipstickColourActivity = new MakeUpActivityColourPainting(
            m_avatar,
            MakeUpActivityType.LIPSTICK_COLOUR,
            new CharacterMakeUp.Regions[] { CharacterMakeUp.Regions.LIP_TOP, CharacterMakeUp.Regions.LIP_BOTTOM },
            new string[] { "lip_top", "lip_bottom" },
            TextureRegion.GenerateRoundBrush(64, 64, 10f, 32f, 1f, 1f, false),
            "MakeUp_LIPS",
            k_eyesOpenSectionAnims,
            CharacterMakeUp.GetLipGradientName(avatar.Char.Char),
            true
        );

        // Shares the lip regions, slots and brush with the colour activity, but is a separate
        // type. HandleGenericMessage keeps it selected when "lipstick" arrives.
        IMakeUpActivity lipstickPatternActivity = new MakeUpActivityPatternPainting(
            m_avatar,
            MakeUpActivityType.LIPSTICK_PATTERN,
            new CharacterMakeUp.Regions[] { CharacterMakeUp.Regions.LIP_TOP, CharacterMakeUp.Regions.LIP_BOTTOM },
            new string[] { "lip_top", "lip_bottom" },
            TextureRegion.GenerateRoundBrush(64, 64, 10f, 32f, 1f, 1f, false),
            "MakeUp_LIPS",
            k_eyesOpenSectionAnims,
            true
        );

        IMakeUpActivity eyebrowActivity = new MakeUpActivityColourPainting(
            m_avatar,
            MakeUpActivityType.EYEBROWS,
            new CharacterMakeUp.Regions[] { CharacterMakeUp.Regions.EYEBROW_LEFT, CharacterMakeUp.Regions.EYEBROW_RIGHT },
            new string[] { "eyebrow_left", "eyebrow_right" },
            TextureRegion.GenerateRoundBrush(64, 64, 10f, 32f, 1f, 1f, false),
            "MakeUp_EYEBROWS",
            k_eyesOpenSectionAnims,
            CharacterMakeUp.GetBrowGradientName(avatar.Char.Char),
            true
        );

        m_activities = new IMakeUpActivity[] {
            eyelashesActivity,
            new MakeUpActivityEyeliner(avatar, TextureRegion.GenerateRoundBrush(60, 60, 2f, 30f, 1f, 1f, false)),
            lipstickColourActivity,
            lipstickPatternActivity,
            eyebrowActivity,
            new MakeUpActivityEyeshadow(m_avatar, TextureRegion.GenerateRoundBrush(60, 60, 2f, 30f, 1f, 1f, false)),
            new MakeUpActivityTextureSwap(m_avatar, animService),
            new MakeUpActivityStickers(m_avatar)
        };

        // Towel over her head
        Spine.Unity.SkeletonAnimation skeleton = avatar.AnimController.Animation;
        // The Towel object must exist in the scene when the state is built. It is attached to the
        // "head" bone at once and repositioned in UniversalLateUpdate.
        GameObject towelOverHead = GameObject.Find("Towel");
        m_towelAttachment = new BoneAttachment(towelOverHead.transform, avatar.SkeletonAnim, "head");
        m_towelAttachment.SetState(Attachment.AttachmentState.ATTACHED);
    }

    /// <summary>
    /// "lipstick" always maps to LIPSTICK_COLOUR, and any unknown string falls back to EYELASHES.
    /// LIPSTICK_PATTERN is reached only through the remap in HandleGenericMessage or through
    /// ApplyMakeUpItem.
    /// </summary>
    public static MakeUpActivityType ParseActivity(string activity)
    {
        switch (activity)
        {
            case "eyelashes": return MakeUpActivityType.EYELASHES;
            case "eyeshadow": return MakeUpActivityType.EYESHADOW;
            case "lipstick": return MakeUpActivityType.LIPSTICK_COLOUR;
            case "contacts": return MakeUpActivityType.CONTACTS;
            case "eyeliner": return MakeUpActivityType.EYELINER;
            case "eyebrows": return MakeUpActivityType.EYEBROWS;
            case "stickers": return MakeUpActivityType.STICKERS;
            default: return MakeUpActivityType.EYELASHES;
        }
    }

    public override bool AcquireUIFromScene()
    {
        m_makeUpUI = GameObject.FindObjectOfType<UIMakeUp>();
        m_ui = m_makeUpUI;
        // The same UI object serves as both the generic UI and the activity UI. It is initialised
        // with the avatar's character before Initialize is called.
        m_activityUI = m_makeUpUI;

        m_makeUpUI.Init(m_avatar.Char.Char);

        m_ui.Initialize(this);
        return m_ui != null;
    }

    public override void StartActiveState()
    {
        InputService inputService = GlobalDirector.Service<InputService>();
        // Subscribed on each activation and unsubscribed in StartDeactivatedState, so the two
        // calls stay paired.
        inputService.Subscribe(InputSubscribers.k_makeUpControl, OnInputDown, OnInputDragged, OnInputUp, null);

        // On the first activation the UI selection is loaded from the avatar's current make-up,
        // and eyeshadow becomes the opening activity.
        if (m_currentActivity == null)
        {
            m_makeUpUI.SelectItems(m_avatar.MakeUp.CreateData().MakeUp);
            ChangeActivity(MakeUpActivityType.EYESHADOW);
        }
        else
        {
            // When returning to this state, the current tab's first selected item is re-applied.
            // If that item is locked, the UI is asked to fall back to the previous item for the
            // tab instead of applying it.
            UIMakeUp.SelectedPairing firstMatchingPairing = m_makeUpUI.FilterFirstSelectedItemsByActivity(m_currentActivityType);
            if(firstMatchingPairing != null)
            {
                if (LockBank.GetInstance().IsLocked(firstMatchingPairing.m_makeUpId))
                {
                    m_makeUpUI.TrySelectPreviousItemForTab();
                }
                else
                {
                    // Passed as an automatic selection, so the activity does not treat it as a
                    // user pick (for example, it sends no tutorial message).
                    m_currentActivity.OnItemSelected(firstMatchingPairing.m_makeUpId, LockBank.LockType.NONE, true);
                }
            }
        }

        base.StartActiveState();
    }

    private void OnInputDown(Vector2 screenPos)
    {
        m_inputDown = true;
        // Activity navigation stays disabled while a finger is down and is re-enabled in
        // OnInputUp.
        m_makeUpUI.EnableActivityNavigation(false);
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
        m_makeUpUI.EnableActivityNavigation(true);
        if (m_currentActivity != null)
        {
            m_currentActivity.OnInputUp();
        }
    }

    public override void UniversalLateUpdate()
    {
        if (m_currentActivity != null)
        {
            // The activity is updated first; then the towel attachment is moved to follow the head
            // bone.
            m_currentActivity.OnUpdate();
        }

        // Towel following her head
        m_towelAttachment.Update();
    }

    public override FlowStateType GetFlowStateType()
    {
        return FlowStateType.MAKEUP_MAIN;
    }

    public override FlowStateLayer GetFlowStateLayer()
    {
        return FlowStateLayer.MAIN;
    }

    public FlowActionResult ApplyMakeUpItem(MakeUpActivityType type, string id, LockBank.LockType lockedByType)
    {
        // Switches activity only when needed. Applying an item of the current type keeps the
        // activity and its stroke state.
        if (m_currentActivity == null || !m_currentActivity.SupportsActivityType(type)) {
            ChangeActivity(type);
        }
        // Passed as a user selection (automaticSelection false), unlike the re-applications in
        // ChangeActivity and StartActiveState.
        m_currentActivity.OnItemSelected(id, lockedByType, false);
        return FlowActionResult.EXECUTED;
    }

    private void ChangeActivity(MakeUpActivityType type) {
        // Picking the tab that is already active leaves everything untouched, including any stroke
        // in progress.
        if (m_currentActivity != null && type == m_currentActivityType)
        {
            // user re-selected current activity, do nothing
            return;
        }

        // After this, m_currentActivity is null. If no listed activity supports the type, it stays
        // null and the block below is skipped.
        StopCurrentActivity();
        for (int i = 0; i < m_activities.Length; ++i) {
            if (m_activities[i].SupportsActivityType(type)) {
                m_currentActivity = m_activities[i];
                m_currentActivityType = type;
                break;
            }
        }
        if (m_currentActivity != null) {
            m_currentActivity.OnStart();

            // Loads the UI's first selected item for the new type into the activity, so the brush
            // has a colour before the first drag.
            UIMakeUp.SelectedPairing firstMatchingPairing = m_makeUpUI.FilterFirstSelectedItemsByActivity(m_currentActivityType);
            if(firstMatchingPairing != null)
            {
                m_currentActivity.OnItemSelected(firstMatchingPairing.m_makeUpId, LockBank.LockType.NONE, true);
            }
        }
    }

    public override FlowActionResult HandleGenericMessage(string message)
    {
        // The base class gets first refusal. Only messages it reports as NO_ACTION are checked
        // against the tab names.
        FlowActionResult result = base.HandleGenericMessage(message);
        if ((result == FlowActionResult.NO_ACTION) && k_activityMessages.Contains(message))
        {
            // Before each tab switch, the UI selection is refreshed from the avatar's current
            // make-up data.
            m_makeUpUI.SelectItems(m_avatar.MakeUp.CreateData().MakeUp);
            MakeUpActivityType type = ParseActivity(message);
            // While the lipstick pattern is active, the "lipstick" message maps to LIPSTICK_PATTERN.
            // Other tool messages switch activity as usual.
            if (m_currentActivityType == MakeUpActivityType.LIPSTICK_PATTERN && type == MakeUpActivityType.LIPSTICK_COLOUR)
            {
                type = MakeUpActivityType.LIPSTICK_PATTERN;
            }

            // If the current activity already supports the mapped type, the message counts as
            // EXECUTED without any switch.
            if (m_currentActivity == null || !m_currentActivity.SupportsActivityType(type))
            {
                ChangeActivity(type);
            }
            return FlowActionResult.EXECUTED;
        }
        return result;
    }

    public override void StartBackgroundingState()
    {
        base.StartBackgroundingState();
        // Ends a stroke left open when another state covers this one, so the activity receives its
        // release handling.
        if (m_currentActivity != null && m_inputDown)
        {
            m_inputDown = false;
            m_currentActivity.OnInputUp();
        }
    }

    private void StopCurrentActivity()
    {
        if (m_currentActivity != null)
        {
            if (m_inputDown)
            {
                m_inputDown = false;
                m_currentActivity.OnInputUp();
            }
            m_currentActivity.OnStop();
            m_currentActivity = null;
        }
    }

    public override void StartDismissedState()
    {
        // Stopping here closes any open stroke, discards work arrays and logs completion metrics
        // before the base dismissal runs.
        StopCurrentActivity();
        base.StartDismissedState();
    }

    public override void StartDeactivatedState()
    {
        InputService inputService = GlobalDirector.Service<InputService>();
        inputService.Unsubscribe(InputSubscribers.k_makeUpControl);
        base.StartDeactivatedState();
    }

    public override void StartPresentingState()
    {
        MusicService musicService = LordeRix.GlobalDirector.Service<MusicService>();
        musicService.PlayMusic("Music_SalonTheme");
        base.StartPresentingState();
    }

    protected override bool SaveCustomer()
    {
        if (m_avatar.Char != null)
        {
            // Saves the make-up and attachment data together. Without a character nothing is saved
            // and false is returned.
            m_avatar.Char.Save(Character.k_saveMakeUpFlag | Character.k_saveAttachmentsFlag);
            return true;
        }
        return false;
    }

    public override FlowActionResult HandleBackCommand()
    {
        return BackCommandUtils.BackCommandReturnToLobbyStyle(GetFlowService(), this);
    }
}
