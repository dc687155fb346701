/*
 * Runs two painters side by side for eyeshadow, so one brush stroke paints both areas. A reveal
 * painter works on the left and right eyeshadow regions, and a colour painter works on the left
 * and right eyelid regions. Every lifecycle and input call is passed to the reveal painter first
 * and then to the eyelid painter. When a palette is selected, the eyelid painter receives that
 * palette's paired entry instead of the palette itself, except for the eraser, which both painters
 * receive unchanged.
 */
using System;
using LordeRix;
using UnityEngine;

public class MakeUpActivityEyeshadow : IMakeUpActivity
{
	private MakeUpActivityRevealPainting m_eyeshadowActivity;

	private MakeUpActivityColourPainting m_eyelidActivity;

	public MakeUpActivityEyeshadow(CharacterAvatar avatar, TextureRegion.Brush brush)
	{
		// Index 0 of each slot array lines up with index 0 of its region array, so each slot's
		// bone places strokes on the region at the same index.
		string[] eyeslots = new string[2]
		{
			"makeup/eyeshadow_left",
			"makeup/eyeshadow_right"
		};
		CharacterMakeUp.Regions[] textureRegions = new CharacterMakeUp.Regions[2]
		{
			CharacterMakeUp.Regions.EYESHADOW_LEFT,
			CharacterMakeUp.Regions.EYESHADOW_RIGHT
		};
		// The reward id means eyeshadow strokes add validation score, the eyes-closed animation
		// groups play on press and release, and the null erase palette means choosing the eraser
		// clears the reveal source to transparent.
		m_eyeshadowActivity = new MakeUpActivityRevealPainting(avatar, MakeUpActivityType.EYESHADOW, textureRegions, eyeslots, brush, "MakeUp_EYESHADOW", FSMakeUp.k_eyesClosedSectionAnims, null, shouldTrackUsageMetrics: true);
		string[] slots = new string[2]
		{
			"makeup/eyelid_left",
			"makeup/eyelid_right"
		};
		CharacterMakeUp.Regions[] textureRegions2 = new CharacterMakeUp.Regions[2]
		{
			CharacterMakeUp.Regions.EYELID_LEFT,
			CharacterMakeUp.Regions.EYELID_RIGHT
		};
		// The eyelid painter shares the same brush and activity type but is built with usage
		// metrics disabled.
		m_eyelidActivity = new MakeUpActivityColourPainting(avatar, MakeUpActivityType.EYESHADOW, textureRegions2, slots, brush, null, new string[0][], CharacterMakeUp.GetLidEraserGradientName(avatar.Char.Char), shouldTrackUsageMetrics: false);
	}

	public bool SupportsActivityType(MakeUpActivityType type)
	{
		return type == MakeUpActivityType.EYESHADOW;
	}

	public void OnStart()
	{
		m_eyeshadowActivity.OnStart();
		m_eyelidActivity.OnStart();
	}

	public void OnInputDown(Vector2 screenPos)
	{
		m_eyeshadowActivity.OnInputDown(screenPos);
		m_eyelidActivity.OnInputDown(screenPos);
	}

	public void OnInputDragged(Vector2 screenPos)
	{
		m_eyeshadowActivity.OnInputDragged(screenPos);
		m_eyelidActivity.OnInputDragged(screenPos);
	}

	public void OnInputUp()
	{
		m_eyeshadowActivity.OnInputUp();
		m_eyelidActivity.OnInputUp();
	}

	public void OnItemSelected(string selectedPalette, LockBank.LockType lockedByType, bool automaticSelection)
	{
		if (selectedPalette != "Eraser")
		{
			// A palette name other than the eraser must be a key in the make-up bank, because its
			// entry supplies the eyelid colour key.
			MakeUpData makeUpData = MakeUpBank.GetInstance().MakeUp[selectedPalette];
			m_eyelidActivity.OnItemSelected(makeUpData.PairedKey, lockedByType, automaticSelection);
			// Tutorial messages are sent only for picks the user makes, not for automatic
			// selections.
			if (!automaticSelection)
			{
				TutorialBank.GetInstance().ProcessMessage("EyeShadowSelected_" + selectedPalette);
			}
		}
		else
		{
			m_eyelidActivity.OnItemSelected(selectedPalette, lockedByType, automaticSelection);
		}
		// The reveal painter always receives the name that was actually selected, eraser included.
		m_eyeshadowActivity.OnItemSelected(selectedPalette, lockedByType, automaticSelection);
	}

	public void OnUpdate()
	{
		m_eyeshadowActivity.OnUpdate();
		m_eyelidActivity.OnUpdate();
	}

	public void OnStop()
	{
		m_eyeshadowActivity.OnStop();
		m_eyelidActivity.OnStop();
	}
}
