/*
 * Fades and scales child images named "Highlight" as the section position moves between whole
 * numbers, so the highlight slides from one navigation icon to the next. Awake collects and clears
 * the icons, and UpdateHighlight takes a fractional section position from the parallax service.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LordeRix;

public class NavigationHighlight : MonoBehaviour 
{
    static readonly Color k_clearColour  = new Color(1.0f,1.0f,1.0f,0.0f);

    Image[] m_highlightIcons;
    private const float k_highlightStartT = 0.6f;
    private const float k_highlightedScale = 1.12f;

    void Awake ()
    {
        // Icon order follows the hierarchy order that GetComponentsInChildren returns, so index i
        // is taken as section i.
        m_highlightIcons = Array.FindAll(GetComponentsInChildren<Image>(), i => i.gameObject.name == "Highlight");

        for (int i = 0; i < m_highlightIcons.Length; i++)
        {
            m_highlightIcons[i].color = k_clearColour; 
        }
    }

    /// <summary>
    /// Example 1.3: left 1, right 2, t 0.3. The left icon's adjustedT is 0.6, so it is 60% faded
    /// toward clear. For the right icon, (0.3-0.6)/0.4 gives -0.75, which Color.Lerp clamps, so it
    /// stays clear until t passes 0.6.
    /// </summary>
    public void UpdateHighlight(float sectionPosition)
    {
        int leftIndex = (int)Mathf.Floor(sectionPosition);
        int rightIndex = (int)Mathf.Ceil(sectionPosition);
        float t = sectionPosition % 1f;


        // Positions outside the icon range return early and leave the current highlight as it is.
        if(leftIndex < 0 || rightIndex >= m_highlightIcons.Length)
            return;


        for (int i = 0; i < m_highlightIcons.Length; i++)
        {
            m_highlightIcons[i].color = k_clearColour;
        }

        // At a whole position such as 2.0, left and right are the same icon. With t set to 1, the
        // left step clears it and the right step then sets it fully white, with the eased scale at
        // adjustedT 1.
        if(t == 0)
            t = 1;

        
        // Gradient start 0, end at 0.5
        float adjustedT = t * 2f;

        // Left to clear
        m_highlightIcons[leftIndex].color = Color.Lerp(Color.white , k_clearColour , adjustedT);     
        m_highlightIcons[leftIndex].transform.localScale = Vector3.one * Mathf.Lerp(k_highlightedScale , 1f , adjustedT);

        // Gradient start 0.6, end at 1.0
        adjustedT = (t - k_highlightStartT) / (1.0f - k_highlightStartT);

        // Clear to Right
        m_highlightIcons[rightIndex].color = Color.Lerp(k_clearColour , Color.white , adjustedT);
        m_highlightIcons[rightIndex].transform.localScale = Vector3.one * Mathf.LerpUnclamped(1f , k_highlightedScale , 
                                                                EasingCurves.GetValue(EasingType.BACK_EASE_OUT , adjustedT));
    }
}
