/*
 * Builds a UI image on request that shows the sprite named by the atlas and key fields, sized to
 * fill a given container with its aspect ratio kept.
 */
using LordeRix;
using UnityEngine;
using UnityEngine.UI;

public class ImageGraphicProvider : MonoBehaviour, IUIGraphicProvider
{
    public string m_atlas;
    public string m_key;

    public RectTransform CreateGraphic(RectTransform in_container)
    {
        RectTransform rect = new GameObject("ImageGraphic", typeof(Image), typeof(UISpriteSetter) ).GetComponent<RectTransform>();

        UISpriteSetter spriteSetter = rect.GetComponent<UISpriteSetter>();
        spriteSetter.m_atlas = m_atlas;
        spriteSetter.m_key = m_key;
        spriteSetter.Refresh();

        Image image = rect.GetComponent<Image>();
        image.preserveAspect = true;

        // The new object is not parented here; only the container's current rect size is copied.
        rect.sizeDelta = in_container.rect.size;

        return rect; 
    }

}
