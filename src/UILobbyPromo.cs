/*
 * Runs a promo panel showing a description, price, old price and discount, with a loading overlay
 * on top. ShowLoading and HideLoading only start an alpha fade. UpdateActiveState advances the
 * fade each frame, keeps raycast blocking in step with visibility and spins the loading wheel.
 */
using LordeRix;
using UnityEngine;
using UnityEngine.UI;
using Time = UnityEngine.Time;

public class UILobbyPromo : UILobbyPanel
{
	private const string k_name = "UILobbyPromo";

	[SerializeField]
	private CanvasGroup m_loadingPanelGroup;

	[SerializeField]
	private Transform m_loadingWheel;

	[SerializeField]
	private TextLocalisationMono m_descText;

	[SerializeField]
	private TextLocalisationMono m_loadingText;

	[SerializeField]
	private TextLocalisationMono m_discountText;

	[SerializeField]
	private Text m_priceText;

	[SerializeField]
	private Text m_oldPriceText;

	private FloatTween m_loadingAssemblyTween = new FloatTween();

	public override void StartInitializationState()
	{
		m_UIContainer = base.transform.Find("UI").gameObject;
		// Cleared so no price shows until SetPrice is called.
		m_priceText.text = string.Empty;
		base.StartInitializationState();
	}

	public void ShowLoading(string masterTextKey, bool allowClosing, float duration, params string[] injectedText)
	{
		m_loadingText.SetText(masterTextKey, injectedText);
		m_loadingAssemblyTween.Initialise(0f, duration, m_loadingPanelGroup.alpha, 1f, EasingType.LINEAR, EasingOption.NORMAL, 1);
		// Blocks input at once, before the fade-in makes the overlay visible.
		m_loadingPanelGroup.blocksRaycasts = true;
	}

	public void HideLoading(float duration)
	{
		// A zero duration hides and unblocks right away, and the tween then runs from 0 to 0.
		if (duration == 0f)
		{
			m_loadingPanelGroup.alpha = 0f;
			m_loadingPanelGroup.blocksRaycasts = false;
		}
		m_loadingAssemblyTween.Initialise(0f, duration, m_loadingPanelGroup.alpha, 0f, EasingType.LINEAR, EasingOption.NORMAL, 1);
	}

	public void SetPrice(string priceString)
	{
		m_priceText.text = priceString;
	}

	public void SetOldPrice(string priceString)
	{
		m_oldPriceText.text = priceString;
	}

	public void SetDiscountPercentage(int discountPercentage)
	{
		// Rounds toward zero to a multiple of five: 37 gives 35 and 4 gives 0.
		int roundedDiscount = discountPercentage / 5 * 5;
		m_discountText.SetParams(roundedDiscount);
	}

	public void SetDescription(string key)
	{
		m_descText.SetText(key);
	}

	public override void UpdateActiveState()
	{
		base.UpdateActiveState();
		if (m_loadingAssemblyTween.IsInitialised() && !m_loadingAssemblyTween.IsFinished())
		{
			m_loadingPanelGroup.alpha = m_loadingAssemblyTween.UpdateWithDeltaX(Time.deltaTime);
			// Input passes through once the fade reaches zero.
			m_loadingPanelGroup.blocksRaycasts = (m_loadingPanelGroup.alpha > 0f);
		}
		// Negative z turns the wheel clockwise at one turn per second.
		m_loadingWheel.Rotate(0f, 0f, -360f * Time.deltaTime);
	}
}
