/*
 * Drives one store entry: Show fills the name, price, description, sprite, button interactivity
 * and message id, then starts a scale tween up to full size, and Hide starts one down to zero. The
 * tween only stores start and end times against Time.time, so OnUpdate must be called each frame
 * to apply its value to the transform's scale, and it does so only while IsAnimating reports the
 * tween initialised and unfinished. HideNow bypasses the tween.
 */
using System;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Nice and simple interface for a UI game object that can be used to display
/// and interact with content, such as putting a clothing item on sale for a
/// certain price, or telling the player how good a choice they're making.
/// </summary>
public class UIStoreItemMono : IUIStoreItemMono
{
    [SerializeField]
    private TMP_Text m_name;
    [SerializeField]
    private Text m_price;
    [SerializeField]
    private TMP_Text m_description;
    [SerializeField]
    private TMP_Text m_quantity;
    [SerializeField]
    private TMP_Text m_quantityShadow;


    [SerializeField]
    private TMP_Text m_quantityX;
    [SerializeField]
    private TMP_Text m_quantityXShadow;

    [SerializeField]
    private LordeRix.UISpriteSetter m_image;

    [SerializeField]
    private FAGenericMessage m_genericMessage;

    [SerializeField]
    private UIButtonInteractionController m_button;

    private LordeRix.FloatTween m_tween = new LordeRix.FloatTween();

    public override void Show(string messageId, string name, string description, string price, string imageKey, float delay, float duration, bool available)
    {
        int quantity = 0;
        m_genericMessage.m_message = messageId;
        m_button.SetLocalInteractable(available);
        // Strips each parenthesised part and one space before it, non-greedily, so "Red Dress
        // (Summer)" becomes "Red Dress" and "A (x) B (y)" becomes "A B".
        m_name.text = Regex.Replace(name, " ?\\(.*?\\)", string.Empty);
        // Price and description labels are optional; unassigned ones are skipped.
        if (m_price != null)
        {
            m_price.text = price;
        }
        if (m_description != null)
        {
            m_description.text = description;
        }

        string quantityStr = quantity > 0 ? quantity.ToString() : string.Empty;
        if (m_quantity != null)
        {
            m_quantity.text = quantityStr;
        }

        if (m_quantityShadow != null)
        {
            m_quantityShadow.text = quantityStr;
        }

        // Unity's object truth test is false for both unassigned and destroyed components.
        if (m_quantityX)
        {
            m_quantityX.gameObject.SetActive(quantity > 0);
        }
        if (m_quantityXShadow)
        {
            m_quantityXShadow.gameObject.SetActive(quantity > 0);
        }

        m_image.SetSprite(imageKey);



        // Grows from the current x scale rather than from zero, so calling Show during a hide
        // continues from where it is; the BACK ease overshoots 1 before settling.
        m_tween.Initialise(Time.time + delay, Time.time + delay + duration, transform.localScale.x, 1.0f, LordeRix.EasingType.BACK_EASE_OUT, LordeRix.EasingOption.NORMAL);
    }

    public override void HideNow()
    {
        // Sets scale directly without stopping the tween, so a tween still running overwrites this
        // on the next OnUpdate.
        transform.localScale = Vector3.zero;
    }

    public override void Hide(float delay, float duration)
    {
        m_tween.Initialise(Time.time + delay, Time.time + delay + duration, transform.localScale.x, 0.0f, LordeRix.EasingType.BACK_EASE_IN, LordeRix.EasingOption.NORMAL);
    }

    public override void OnUpdate()
    {
        if (IsAnimating())
        {
            // The single tween value is applied to all three axes, so any non-uniform scale is
            // lost.
            transform.localScale = Vector3.one * m_tween.UpdateWithAbsX(Time.time);
        }
    }

    public override bool IsAnimating()
    {
        return m_tween.IsInitialised() && !m_tween.IsFinished();
    }

}
