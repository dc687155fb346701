/*
 * Builds a reward icon from the UIUnlockableItem prefab for IUIGraphicProvider callers. The
 * constructor sets the icon sprite and whether the coloured backing sits behind it.
 * SetColorGradient or SetColor provide the backing's sprite and tint, and must be called before
 * CreateGraphic to affect it. Each CreateGraphic call loads and instantiates a fresh copy.
 */
using UnityEngine;
using LordeRix;

public class UIRewardGraphic : IUIGraphicProvider
{
    public const string k_prefabAddress = "Prefabs/UI/UIUnlockableItem";
    /// <summary>
    /// The prefab must hold the icon as child 0 and the colour backing as child 1.
    /// </summary>
    private const int k_iconChildIndex = 0;
    private const int k_colorChildIndex = 1;

    string      m_iconKey;
    string      m_iconAtlas;
    string      m_colorImageKey;
    string      m_colorImageAtlas;
    Color       m_colorImageColor;
    bool        m_colorBackground;


    public UIRewardGraphic(string in_iconKey, string in_iconAtlas, bool in_colorBackground = false)
    {
        m_iconKey = in_iconKey;
        m_iconAtlas = in_iconAtlas;
        m_colorBackground = in_colorBackground;
    }

    public void SetColorGradient(string in_imageKey, string in_imageAtlas, ColourGradient in_gradient)
    {
        m_colorImageKey = in_imageKey;
        m_colorImageAtlas = in_imageAtlas;
        // Blends the fifth and sixth colours halfway, so the gradient needs at least six entries.
        m_colorImageColor = Color.Lerp(in_gradient.Colors[4], in_gradient.Colors[5], 0.5f);
    }

    /// <summary>
    /// Only sets the tint; without SetColorGradient the image key stays null and CreateGraphic
    /// destroys the backing.
    /// </summary>
    public void SetColor(Color color)
    {
        m_colorImageColor = color;
    }


    public RectTransform CreateGraphic(RectTransform in_container)
    {
        GameObject iconGO = Resources.Load<GameObject>(k_prefabAddress);
        // in_container is not used here; the copy is returned without a parent.
        GameObject iconCopy = GameObject.Instantiate(iconGO) as GameObject;

        UISpriteSetter icon = iconCopy.transform.GetChild(k_iconChildIndex).GetComponent<UISpriteSetter>();
        UISpriteSetter baseColor = iconCopy.transform.GetChild(k_colorChildIndex).GetComponent<UISpriteSetter>();

        if (m_colorBackground)
        {
            // First sibling draws the backing behind the icon; both children were fetched by index
            // beforehand, so these references stay valid.
            baseColor.transform.SetAsFirstSibling();
        }

        icon.m_atlas = m_iconAtlas;
        icon.SetSprite(m_iconKey);

        if (m_colorImageKey != null)
        {
            baseColor.m_atlas = m_colorImageAtlas;
            baseColor.SetSprite(m_colorImageKey);

            baseColor.GetComponent<UnityEngine.UI.Image>().color = m_colorImageColor;
        }
        else
        {
            // Unity defers Destroy until the end of the frame, so the backing still exists when
            // the method returns.
            GameObject.Destroy(baseColor.gameObject);
        }

        RectTransform newRect = iconCopy.transform as RectTransform;

        return newRect;
    }
}
