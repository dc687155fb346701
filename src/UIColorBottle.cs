/*
 * Shows a gradient on a bottle by tinting two images with fixed entries of its colour list, and
 * can spawn a copy sized to a UI container. The gradient must hold at least six colours, since
 * indexes 4 and 5 are read. Either image may be unset and is then skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIColorBottle : MonoBehaviour, IUIGraphicProvider
{
	private const int k_colorIndex = 4;
	private const int k_colorGradientIndex = 5;

	[SerializeField]
	private Image m_color;
	[SerializeField]
	private Image m_colorGradient;
	private ColourGradient m_colors;

	public void SetGradient(ColourGradient in_gradient)
	{
		m_colors = in_gradient;
		if (m_color)
		{
			m_color.color = in_gradient.Colors[k_colorIndex];
		}

		if (m_colorGradient)
		{
			m_colorGradient.color = in_gradient.Colors[k_colorGradientIndex];
		}
	}

	/// <summary>
	/// Copies this bottle's gradient into a new instance and sizes it to fill the container; the
	/// static overload applies a given gradient instead.
	/// </summary>
	public RectTransform CreateGraphic(RectTransform in_container)
	{
		UIColorBottle graphicPrefab = Resources.Load<UIColorBottle>("Prefabs/UI/UIColorBottle");
		UIColorBottle graphicInstance = (UIColorBottle)GameObject.Instantiate(graphicPrefab);
		CopyGradient(graphicInstance);

		RectTransform rectTransform = graphicInstance.transform as RectTransform;
		rectTransform.sizeDelta = in_container.rect.size;

		return rectTransform;
	}

	public static RectTransform CreateGraphic(RectTransform in_container, ColourGradient in_gradient)
	{
		UIColorBottle graphicPrefab = Resources.Load<UIColorBottle>("Prefabs/UI/UIColorBottle");
		UIColorBottle graphicInstance = (UIColorBottle)GameObject.Instantiate(graphicPrefab);
		graphicInstance.SetGradient(in_gradient);

		RectTransform rectTransform = graphicInstance.transform as RectTransform;
		rectTransform.sizeDelta = in_container.rect.size;

		return rectTransform;
	}

	/// <summary>
	/// Copies the gradient reference and tints the other bottle's own images, leaving this bottle
	/// unchanged.
	/// </summary>
	private void CopyGradient(UIColorBottle otherBottle)
	{
		otherBottle.m_colors = m_colors;
		if (otherBottle.m_color)
		{
			otherBottle.m_color.color = m_colors.Colors[k_colorIndex];
		}

		if (otherBottle.m_colorGradient)
		{
			otherBottle.m_colorGradient.color = m_colors.Colors[k_colorGradientIndex];
		}
	}

}
