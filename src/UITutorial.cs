/*
 * Tutorial overlay with a pointing hand and a speech bubble. The hand moves back and forth along x
 * from wherever EnablePointer placed it, on a looping ping-pong tween advanced each active update.
 */
using LordeRix;
using UnityEngine;
using UnityEngine.UI;

public class UITutorial : UIBase
{
    private const string k_name = "UITutorial";
    private const float k_handTweenDuration = 0.5f;
    /// <summary>
    /// Distance of the hand's swing in world units along x.
    /// </summary>
    private const float k_handTweenDistance = 1f;

    GameObject m_hand;
    GameObject m_speechBubble;
    Text m_tutorialText;

    FloatTween m_handTween;

    public override void StartInitializationState()
    {
        m_UIContainer = gameObject.transform.Find("UI").gameObject;

        m_hand = GameObjectUtils.FindChildByName(m_UIContainer, "Tutorial_Hand");
        m_speechBubble = GameObjectUtils.FindChildByName(m_UIContainer, "Tutorial_SpeechBubble");

        m_tutorialText = m_speechBubble.GetComponentInChildren<Text>();

        m_hand.SetActive(false);
        m_speechBubble.SetActive(false);

        // Placing the pointer at the origin creates the tween and activates the hand again, so
        // m_handTween is set from initialisation on.
        EnablePointer(Vector3.zero);
    }

    public override void StartPresentingState()
    {
        m_hand.SetActive(true);
        m_speechBubble.SetActive(true);

        base.StartPresentingState();
    }

    public override void UpdateActiveState()
    {
        if (m_handTween != null)
        {
            // Time comes from the GAME_UNSCALED channel.
            m_handTween.UpdateWithDeltaX(LordeRix.Time.getDeltaTime(TimeChannel.GAME_UNSCALED));
            if (m_handTween.IsFinished())
            {
                // A finished tween is reset to time 0, so the ping-pong repeats without end.
                m_handTween.UpdateWithAbsX(0f);
            }

            // Only x follows the tween; y and z stay where EnablePointer put the hand.
            m_hand.transform.position = new Vector3(m_handTween.GetValue(), m_hand.transform.position.y, m_hand.transform.position.z);
        }
    }

    public void EnablePointer(Vector3 pos)
    {
        m_hand.transform.position = pos;

        m_hand.SetActive(true);

        float xPos = m_hand.transform.position.x;
        // The swing runs from the placed x to x + 1 and back over each 0.5-second leg.
        m_handTween = new FloatTween(0f, k_handTweenDuration, xPos, xPos + k_handTweenDistance, EasingType.QUAD_EASE_OUT, EasingOption.PINGPONG);
    }

    public void SetTutorialText(string text)
    {
        m_tutorialText.text = text;
    }
}
