/*
 * Fills one store entry with a name, a price, a description and a sprite, and tints the entry grey
 * when the item is not available. It shows and hides the entry only by snapping its scale between
 * one and zero, so it never reports an animation and ignores the delay and duration it is given.
 * As a layout element it takes its height from a reference RectTransform and derives its width
 * from that height times a fixed aspect ratio.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using LordeRix;

/// <summary>
/// Contract a store uses to drive its item views: Show fills and reveals an entry, Hide or HideNow
/// conceals it, and OnUpdate and IsAnimating let the caller poll any transition.
/// </summary>
public abstract class IUIStoreItemMono : MonoBehaviour {
	public abstract void Show(string messageId, string name, string description, string imageKey, string price, float delay, float duration, bool available);
	public abstract void Hide(float delay, float duration);
	public abstract void HideNow();
	public abstract void OnUpdate();
	public abstract bool IsAnimating();
}

public class UILargeStoreItemMono : IUIStoreItemMono, ILayoutElement
{
	[SerializeField]
	private TMP_Text m_name;
	[SerializeField]
	private Text m_price;
	[SerializeField]
	private TMP_Text m_description;
	[SerializeField]
	private UISpriteSetter m_image;

	[SerializeField]
	private FAGenericMessage m_genericMessage;
	[SerializeField]
	private UIButtonInteractionController m_button;

	[SerializeField]
	private RectTransform m_heightController;
	[SerializeField]
	private float m_aspectRatio;

	private float m_width;
	private float m_height;
	private bool m_shown;

	public void Awake()
	{
		// Clears the text only if Show has not already run, so content set before Awake is not
		// wiped.
		if (!m_shown)
		{
			if(m_name != null)
				m_name.text = string.Empty;
			if (m_description != null)
				m_description.text = string.Empty;
		}
	}

	/// <summary>
	/// The store passes the price fourth and the image key fifth (UIStore.ShowItems), which is this
	/// override's own order and the reverse of the base's parameter names.
	/// </summary>
	public override void Show(string messageId, string name, string description, string price, string imageKey, float delay, float duration, bool available)
	{
		m_genericMessage.m_message = messageId;
		m_button.SetLocalInteractable(available);
		Image[] components = GetComponentsInChildren<Image>();
		// Every child Image, the price and the description share this tint: white when available,
		// 70% grey when not.
		Color colour = available? Color.white : new Color(0.7f, 0.7f, 0.7f);
		Array.ForEach(components, (Image i) => {
			i.color = colour;
		});
        // Strips each parenthesised part and one space before it, lazily, so "Hat (Blue)" becomes
        // "Hat" and "A (x) B (y)" becomes "A B".
        m_name.text = Regex.Replace(name, @" ?\(.*?\)", string.Empty);
		if (m_price != null)
        {
            m_price.text = price;
			m_price.color = colour;
        }
		if (m_description != null)
		{
			m_description.color = colour;
			m_description.text = description;
		}
		if (m_image != null)
			m_image.SetSprite (imageKey);
		transform.localScale = Vector3.one;
		m_shown = true;
	}
		
	public override void HideNow()
	{
		transform.localScale = Vector3.zero;
	}

	public override void Hide(float delay, float duration)
	{
		transform.localScale = Vector3.zero;
	}

	public override void OnUpdate()
	{
	}
	
	public override bool IsAnimating()
	{
		return false;
	}
	
	#region ILayoutElement implementation
	public float flexibleHeight
	{
		get
		{
			return m_height;
		}
	}
	
	public float flexibleWidth
	{
		get
		{
			return m_width;
		}
	}
	
	/// <summary>
	/// Priority 100 makes these sizes win over lower-priority layout elements on the same object.
	/// </summary>
	public int layoutPriority
	{
		get
		{
			return 100;
		}
	}
	
	public float minHeight
	{
		get
		{
			return m_height;
		}
	}
	
	public float minWidth
	{
		get
		{
			return m_width;
		}
	}
	
	public float preferredHeight
	{
		get
		{
			return m_height;
		}
	}
	
	public float preferredWidth
	{
		get
		{
			return m_width;
		}
	}
	
	public void CalculateLayoutInputHorizontal()
	{
		// Width follows the reference height, so a height of 200 with an aspect ratio of 0.75
		// gives 150; the min, preferred and flexible sizes all return these same two values.
		m_width = m_heightController.rect.height * m_aspectRatio;
	}
	
	public void CalculateLayoutInputVertical()
	{
		m_height = m_heightController.rect.height;
	}
	#endregion
}
