/*
 * Swaps the overlay sprite to match the scroll snap's current screen, indexing m_overlaySprites by
 * CurrentScreen, so the list order must follow screen order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

[RequireComponent(typeof(Image))]
public class UIOverlayBackgroundSwitcher : MonoBehaviour
{
    [SerializeField] private HorizontalScrollSnap m_horizontalScrollSnap = null;
    [SerializeField] private Image m_overlayImage = null;
    [SerializeField] private List<Sprite> m_overlaySprites = null;

    public void SetOverlay()
    {
        m_overlayImage.sprite = m_overlaySprites[m_horizontalScrollSnap.CurrentScreen()];
    }
}
