/*
 * Applies a contact-lens make-up item to the avatar when one is selected; the input, update and
 * stop hooks do nothing. An item that is added successfully is saved, triggers the success
 * animation and, for the contacts category, adds one score unit.
 */
using UnityEngine;

using LordeRix;

public class MakeUpActivityTextureSwap : IMakeUpActivity
{
    private CharacterAvatar m_avatar;
    private CharacterAnimationService m_animService;

    // services
    ActivityValidationService m_validationService;

    public MakeUpActivityTextureSwap(CharacterAvatar avatar, CharacterAnimationService animService)
    {
        m_avatar = avatar;
        m_animService = animService;
    }

    public bool SupportsActivityType(MakeUpActivityType type)
    {
        return type == MakeUpActivityType.CONTACTS;
    }

    public void OnStart()
    {
        // Must run before OnItemSelected, which scores through this service.
        m_validationService = LocalDirector.GetInstance().GetService<ActivityValidationService>();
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

    public void OnItemSelected(string selectedItemId, LockBank.LockType lockedByType, bool automaticSelection)
    {
        // A null result means nothing was added, so there is no save, animation or score, but the
        // tutorial message below is still sent.
        MakeUpData data = m_avatar.MakeUp.AddMakeUp(selectedItemId);
        if (data != null)
        {
            m_avatar.Char.Save(Character.k_saveMakeUpFlag);

            m_animService.HandleEvent(CharacterAnimationService.EventTrigger.SUCCESS);

            // score
            MakeUpCategory category = data.GetCategory();
            if (category == MakeUpCategory.CONTACTS)
            {
                m_validationService.AddScoreToSubTask(1f, "MakeUp_CONTACTS", Vector3.zero);
            }
        }
        // Only picks made by the player reach the tutorial; automatic selections are skipped.
        if (!automaticSelection)
        {
            TutorialBank.GetInstance().ProcessMessage("ContactsSelected_" + selectedItemId);
        }
    }

    public void OnUpdate()
    {

    }

    public void OnStop()
    {

    }
}
