/*
 * Dialog that tells the player an event activity is locked. It shows the activity's icon and a
 * body text naming the active customer, and uses the animated base for showing and hiding.
 */
using LordeRix;
using UnityEngine;
using UnityEngine.UI;

public class UIUnlockEventInstruction : UIBMonoAnimated
{
    [SerializeField]
    private TextLocalisationMono m_bodyText;

    [SerializeField]
    private UISpriteSetter m_activityIcon;

    private const string k_name = "UIUnlockEventyInstruction";

    public override void StartInitializationState()
    {
        m_UIContainer = transform.Find("Container").gameObject;

        base.StartInitializationState();
    }

    public void SetActivity(Game.ActivityType activity)
    {
        // Activity types without a mapped icon pass an empty sprite key.
        m_activityIcon.SetSprite(activity.ToSpriteKey());
    }

    public override void StartPresentingState()
    {        
        // The customer name is read again on each present, so it follows the game's current active
        // customer.
        string characterName = CharacterUtils.CharacterToShortDisplayName(GlobalDirector.Service<GameService>().GetGame().ActiveCustomer);
        m_bodyText.SetText("BODY_EVENT_LOCKED", characterName);

       // Moving to the last sibling draws the dialog above the other UI under the same parent.
       this.transform.SetAsLastSibling();

        base.StartPresentingState();
    }

    public override void StartDismissedState()
    {
        m_UIContainer.SetActive(false);
        base.StartDismissedState();
    }
}
