/*
 * Shows an event reward. Init builds the item's graphic in the container with an elastic appear
 * effect and fills the unlock and scene texts. Initialization reparents the UI under the main
 * canvas when one exists. Presenting plays a cheer before the base presentation.
 */
using UnityEngine;
using LordeRix;

public class UIEventReward : UIBMonoAnimated
{
	private const string k_name = "UIEventReward";

	[SerializeField]
	private RectTransform m_itemContainer;
	[SerializeField]
	private TextLocalisationMono unlockText;
	[SerializeField]
	private TextLocalisationMono sceneText;

	private EventRewardMetadata.EventRewardInfo m_itemInfo;

	public void Init(EventRewardMetadata.EventRewardInfo itemInfo)
	{
		m_itemInfo = itemInfo;

		// Create item graphic
		var graphic = m_itemInfo.CreateGraphic(m_itemContainer);
		// Passing false keeps the graphic's local position, rotation and scale relative to the
		// container.
		graphic.SetParent(m_itemContainer, false);
		graphic.gameObject.AddComponent<UIAppearElastic>();

		// Update texts
		unlockText.SetText(m_itemInfo.MasterTextID, null);
		sceneText.SetText(m_itemInfo.SceneTextID, null);
	}

    public override void StartInitializationState()
    {
		m_UIContainer = gameObject.transform.Find("UI").gameObject;

		// Need to set the parent of this UI state so the confetti shows up on top
		if (UICanvasController.main != null)
			transform.SetParent(UICanvasController.main.transform, false);
    }

	public override void StartPresentingState()
	{
		GlobalDirector.Service<AudioService>().Play2DSound("UI_Cheering");

		base.StartPresentingState();
	}
}
