/*
 * Handles eyeliner as two reveal paintings driven in step. The base painting covers the base
 * eyeliner regions, with a reward id, eyes-closed animations and usage metrics. The extended
 * painting covers the outer eyeliner slots, with no reward, no animation sections and no metrics.
 * Every lifecycle and input call is forwarded to both, base first, so a single stroke paints both
 * layers.
 */
using UnityEngine;
using LordeRix;

public class MakeUpActivityEyeliner : IMakeUpActivity
{
    private MakeUpActivityRevealPainting m_baseActivity;
    private MakeUpActivityRevealPainting m_extendedActivity;

    private Characters m_character;

    public MakeUpActivityEyeliner(CharacterAvatar avatar, TextureRegion.Brush brush)
    {
        m_baseActivity = new MakeUpActivityRevealPainting(
            avatar,
            MakeUpActivityType.EYELINER,
            new CharacterMakeUp.Regions[] { CharacterMakeUp.Regions.EYELINER_BASE_LEFT, CharacterMakeUp.Regions.EYELINER_BASE_RIGHT },
            new string[] { "eyeliner_left_base", "eyeliner_right_base" },
            brush,
            "MakeUp_EYELINER",
            FSMakeUp.k_eyesClosedSectionAnims,
            null,
            true
        );

        m_extendedActivity = new MakeUpActivityRevealPainting(
            avatar,
            MakeUpActivityType.EYELINER,
            new CharacterMakeUp.Regions[] { CharacterMakeUp.Regions.EYELINER_LEFT, CharacterMakeUp.Regions.EYELINER_RIGHT },
            new string[] { "makeup/eyeliner_left", "makeup/eyeliner_right" },
            brush,
            null,
            new string[0][],
            null,
            false
        );

        // Kept so that the eraser can reset the base layer to this character's own base eyeliner.
        m_character = avatar.Char.Char;
    }

    public bool SupportsActivityType(MakeUpActivityType type)
    {
        return type == MakeUpActivityType.EYELINER;
    }

    public void OnStart()
    {
        m_baseActivity.OnStart();
        m_extendedActivity.OnStart();
    }

    public void OnInputDown(Vector2 screenPos)
    {
        m_baseActivity.OnInputDown(screenPos);
        m_extendedActivity.OnInputDown(screenPos);
    }

    public void OnInputDragged(Vector2 screenPos)
    {
        m_baseActivity.OnInputDragged(screenPos);
        m_extendedActivity.OnInputDragged(screenPos);
    }

    public void OnInputUp()
    {
        m_baseActivity.OnInputUp();
        m_extendedActivity.OnInputUp();
    }

    public void OnItemSelected(string selectedPalette, LockBank.LockType lockedByType, bool automaticSelection)
    {
        if (selectedPalette != "Eraser")
        {
            // The selected id is a make-up bank key. The base layer is given its paired key, and
            // the extended layer is given the id itself.
            MakeUpData makeupData = MakeUpBank.GetInstance().MakeUp[selectedPalette];
            m_baseActivity.OnItemSelected(makeupData.PairedKey, lockedByType, automaticSelection);

            if (!automaticSelection)
            {
                // Only user picks send the tutorial message, for example "EyelinerSelected_"
                // followed by the selected id.
                TutorialBank.GetInstance().ProcessMessage("EyelinerSelected_" + selectedPalette);
            }
        }
        else
        {
            // Erasing sets the base layer back to the character's base eyeliner, while the
            // extended layer receives "Eraser" unchanged below.
            m_baseActivity.OnItemSelected(CharacterMakeUp.GetBaseEyelinerName(m_character), lockedByType, automaticSelection);
        }
        m_extendedActivity.OnItemSelected(selectedPalette, lockedByType, automaticSelection);
    }

    public void OnUpdate()
    {
        m_baseActivity.OnUpdate();
        m_extendedActivity.OnUpdate();
    }

    public void OnStop()
    {
        m_baseActivity.OnStop();
        m_extendedActivity.OnStop();
    }
}
