/*
 * Configures a sticker picker button from sticker data. It names the object after the sprite,
 * hands the data to the add-sticker flow action, sets the sprite, and keys any lock components and
 * the tutorial tracker by that sprite name.
 */
using UnityEngine;

public class UISpookygramSticker : MonoBehaviour
{
	private const string k_TutorialTrackerPrefix = "SpookygramStickerButton_";

	[SerializeField]
	private FASpookygramAddSticker	m_flowAction;
	[SerializeField]
	private LordeRix.UISpriteSetter	m_spriteSetter;

	public void SetSticker(SpookygramSticker.Data in_stickerData)
	{
		name = "Picker-" + in_stickerData.sprite;

		m_flowAction.Sticker = in_stickerData;
		m_spriteSetter.SetSprite(in_stickerData.sprite);
		
		var lockedButtonStatusController = GetComponent<UILockedButtonStatusController>();
		if (lockedButtonStatusController)
		{
			lockedButtonStatusController.SetLockName(in_stickerData.sprite, "SpookygramStickers");
		}
		
		var lockedButtonController = GetComponent<FALockedButtonController>();
		if (lockedButtonController)
		{
			lockedButtonController.m_lockName 	 = in_stickerData.sprite;
			lockedButtonController.m_itemCategory = "SpookygramStickers";
		}
		
		// Unlike the lock components, the tracker is used without checking that it exists.
		var tutorialTracker = GetComponent<TutorialTrackerMono>();
		tutorialTracker.TrackerName = k_TutorialTrackerPrefix + in_stickerData.sprite;
	}
}
