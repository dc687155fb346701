/*
 * Adds a character badge to the photo frame. Characters.NONE hides the icon's parent; any other
 * character shows it with the icon sprite and display name from CharacterUtils.
 */
using TMPro;
using UnityEngine;

public class UISpookygramFrame : UIPhotoFrame
{
	[Header("Spookygram Frame")]
	[SerializeField]
	private LordeRix.UISpriteSetter m_characterIcon = null;
	[SerializeField]
	private TMP_Text m_characterName = null;

	public void SetCharacter(Characters in_character)
	{
		if (in_character == Characters.NONE)
		{
			// No character
			m_characterIcon.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			// Set icon
			m_characterIcon.transform.parent.gameObject.SetActive(true);
			m_characterIcon.SetSprite("Icon_" + CharacterUtils.CharacterToName(in_character));
			m_characterName.text = CharacterUtils.CharacterToDisplayName(in_character);
		}
	}
}
