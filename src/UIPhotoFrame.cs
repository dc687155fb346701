/*
 * Exposes a serialized RawImage through the read-only Image property.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPhotoFrame : MonoBehaviour
{
	[Header("Photo Frame")]
	[SerializeField]
	private RawImage m_image;

	public RawImage Image { get { return m_image; } }
}
