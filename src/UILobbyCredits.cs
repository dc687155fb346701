/*
 * Fills a scrollable credits text from a text asset at Start, and scrolls back to the top each
 * time the panel is presented.
 */
using LordeRix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UILobbyCredits : UILobbyPanel
{
	private const string k_name = "UILobbyCredits";

	[SerializeField]
	private TMP_Text m_creditsText;

	[SerializeField]
	private ScrollRect m_scrollRect;

	private void Start()
	{
		TextAsset textAsset = GlobalDirector.Service<TaggedResourceLoadService>().LoadUnmanagedResource<TextAsset>("Text/Credits", ".txt");
		m_creditsText.text = textAsset.text;
		// Only the string is kept, so the loaded asset is released.
		Resources.UnloadAsset(textAsset);
		textAsset = null;
	}

	public override void StartPresentedState()
	{
		m_scrollRect.velocity = Vector2.zero;
		m_scrollRect.normalizedPosition = new Vector2(0f, 1f);
		base.StartPresentedState();
	}
}
