/*
 * Sets up a sticker UI element from Data: it caches the RectTransform, keeps the scale limits,
 * sets the sprite by name and sizes the image to that sprite. RectTransform and ScaleLimits stay
 * unset until SetSticker runs.
 */
using UnityEngine;
using UnityEngine.UI;

using LordeRix;

public class SpookygramSticker : MonoBehaviour
{
    public class Data
    {
        public string sprite;
        public Vector2 scaleLimits;
    }

    public RectTransform RectTransform
    {
        get; private set;
    }
    public Vector2 ScaleLimits
    {
        get; private set;
    }

    public void SetSticker(Data in_stickerData)
    {
        RectTransform = GetComponent<RectTransform>();
        ScaleLimits = in_stickerData.scaleLimits;

        GetComponent<UISpriteSetter>().SetSprite(in_stickerData.sprite);
        GetComponent<Image>().SetNativeSize();
    }
}
