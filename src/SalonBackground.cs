/*
 * Colours the salon backdrop. Images named "BackingBottom" and "BackingTop" under this object get
 * a bottom and a top colour, blended between neighbouring sections as the scroll position moves.
 * Init collects those images, Start calls it if either list is empty, and ParallaxService drives
 * UpdateColor with the section position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SalonBackground : MonoBehaviour 
{

    /// <summary>
    /// Values must match the parallax service's section indices 0 to 5, since UpdateColor switches
    /// on the floored position.
    /// </summary>
    enum SalonSection
    {
        Accessories = 0,
        Design = 1,
        Cut = 2,
        Wash =3,
        Color =4,
        Style =5,
    }

    /// <summary>
    /// Two colours per section, top and bottom, listed in section order.
    /// </summary>
    struct BGColor
    {
        [Header("Accessories Section")]
        public static Color Acc_BotColor = new Color(0.0f, 0.19215687f, 0.76862746f);
        public static Color Acc_TopColor = new Color(0.4509804f, 0.0f, 1.0f);
       
        [Header("Design Section")]
        public static Color Des_BotColor = new Color(0.0f, 0.5019608f, 1.0f);
        public static Color Des_TopColor = new Color(0.73333335f, 0.0f, 1.0f);
     
        [Header("Cut Section")]
        public static Color Cut_BotColor = new Color(0.8392157f, 0.2901961f, 0.36862746f);
        public static Color Cut_TopColor = new Color(0.21568628f, 0.0f, 0.6784314f);
      
        [Header("Wash Section")]
        public static Color Wash_BotColor = new Color(0.9647059f, 0.5803922f, 1.0f);
        public static Color Wash_TopColor = new Color(0.4509804f, 0.0f, 1.0f);
       
        [Header("Color Section")]
        public static Color Col_BotColor = new Color(0.9882353f, 0.4862745f, 0.6627451f);
        public static Color Col_TopColor = new Color(0.4862745f, 0.3372549f, 0.827451f);

        [Header("Style Section")]
        public static Color Sty_BotColor = new Color(0.0f, 0.6509804f, 0.59607846f);
        public static Color Sty_TopColor = new Color(0.0f, 0.53333336f, 1.0f);

    }


    List<Image> m_botRenderers = new List<Image>();
    List<Image> m_topRenderers = new List<Image>();
    
    void Start () 
    {
        if (m_botRenderers.Count <= 0 || m_topRenderers.Count <= 0)
        {
            bool start= Init ();
        }
    }
	
    /// <summary>
    /// Clears both lists, then refills them from this object's active child Images, so calling it
    /// again does not duplicate entries. Returns true if at least one image matched either name.
    /// </summary>
    public bool Init()
    {
        bool success = false;
        m_botRenderers.Clear ();
        m_topRenderers.Clear ();

        Image[] images = transform.GetComponentsInChildren<Image>();

        // get all images with the correct names
        foreach (Image img in images)
        {
            if (img.name == "BackingBottom")
            {
                m_botRenderers.Add (img);
                success = true;
            }
            else if (img.name == "BackingTop")
            {
                m_topRenderers.Add (img);
                success = true;
            }
        }

        return success;
    }

    /// <summary>
    /// Floors the position to pick a section, then blends its colours toward the next section's by
    /// the fractional part: 2.25 is Cut, 25% of the way to Wash. At 5 the Style colours are used as
    /// they are, since no section follows. Positions below 0, or 6 and above, return without
    /// changing any colour.
    /// </summary>
    public void UpdateColor(float sectionPosition)
    {
        
        int leftIndex = (int)Mathf.Floor(sectionPosition);
        
        Color topColor;
        Color botColor;

        switch (leftIndex)
        {
            case (int)SalonSection.Accessories:
                // % 1 of a position at 0 or above stays within 0 to 1, so the unclamped lerp never
                // overshoots here.
                topColor = Color.LerpUnclamped(BGColor.Acc_TopColor, BGColor.Des_TopColor , sectionPosition % 1f);
                botColor = Color.LerpUnclamped(BGColor.Acc_BotColor, BGColor.Des_BotColor , sectionPosition % 1f);
                break;

            case (int)SalonSection.Design:
                topColor = Color.LerpUnclamped(BGColor.Des_TopColor, BGColor.Cut_TopColor , sectionPosition % 1f);
                botColor = Color.LerpUnclamped(BGColor.Des_BotColor, BGColor.Cut_BotColor , sectionPosition % 1f);
                break;

            case (int)SalonSection.Cut:
                topColor = Color.LerpUnclamped(BGColor.Cut_TopColor, BGColor.Wash_TopColor , sectionPosition % 1f);
                botColor = Color.LerpUnclamped(BGColor.Cut_BotColor, BGColor.Wash_BotColor , sectionPosition % 1f);
                break;

            case (int)SalonSection.Wash:
                topColor = Color.LerpUnclamped(BGColor.Wash_TopColor, BGColor.Col_TopColor , sectionPosition % 1f);
                botColor = Color.LerpUnclamped(BGColor.Wash_BotColor, BGColor.Col_BotColor , sectionPosition % 1f);
                break;

            case (int)SalonSection.Color:
                topColor = Color.LerpUnclamped(BGColor.Col_TopColor, BGColor.Sty_TopColor , sectionPosition % 1f);
                botColor = Color.LerpUnclamped(BGColor.Col_BotColor, BGColor.Sty_BotColor , sectionPosition % 1f);
                break;

            case (int)SalonSection.Style:
                topColor = BGColor.Sty_TopColor;
                botColor = BGColor.Sty_BotColor ;
                break;

            default:
                return;
        }
        
        // Every image in a list gets the same colour, so all bottom backings and all top backings
        // match.
        foreach (Image image in m_botRenderers)
        {
            image.color = botColor;
        }

        foreach (Image image in m_topRenderers)
        {
            image.color = topColor;
        }
    }

}
