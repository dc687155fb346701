/*
 * Sets a RawImage's uvRect so the texture keeps its aspect ratio, either covering the rect and
 * cropping (Fill) or fitting whole inside it (Fit), centred on m_UVOrigin. The scale rule is
 * chosen once in Awake, and Update recalculates only when the texture reference changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class UIRawImageUVAspectMode : MonoBehaviour
{
	public enum Mode
	{
		Fill,
		Fit
	};
	[SerializeField]
	private Mode m_mode;
	[SerializeField]
	private Vector2 m_UVOrigin = new Vector2(0.5f, 0.5f);

	private RawImage m_image;
	private Texture m_texture;
	private Func<float, float, float> m_calculation;

	void Awake()
	{
		m_image = GetComponent<RawImage>();
		switch (m_mode)
		{
			case Mode.Fill:
				m_calculation = Mathf.Max;
				break;
			case Mode.Fit:
				m_calculation = Mathf.Min;
				break;
		}
	}

	void Update()
	{
		if (m_texture != m_image.texture)
		{
			m_texture = m_image.texture;

			// RawImage may get assigned null texture reference between scenes.
			if(m_texture == null)
				return;
			
			float imageWidth = m_texture.width;
			float imageHeight = m_texture.height;

			Rect imageRect = m_image.rectTransform.rect;
			// Example: a 200x100 rect and a 100x100 texture. Fill gives max(2, 1) = 2, so the UV
			// size is 1 by 0.5 and the rect is (0, 0.25, 1, 0.5). Fit gives 1, so the UV size is 2
			// by 1 and x starts at -0.5.
			float multiplier = m_calculation(imageRect.width / imageWidth, imageRect.height / imageHeight);
			float UVWidth = imageRect.width / (multiplier * imageWidth);
			float UVHeight = imageRect.height / (multiplier * imageHeight);

			m_image.uvRect = new Rect(m_UVOrigin.x - UVWidth * 0.5f, m_UVOrigin.y - UVHeight * 0.5f, UVWidth, UVHeight);
		}
	}
}
