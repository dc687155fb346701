/*
 * Slides two stacked UI images in and out by easing each one's anchorMin.y between 1 (collapsed at
 * the top) and 0 (fully open), and cycles them through the serialized sprite names and overlay
 * colours. Awake clones the serialized image so there is a current and a next copy. Next loads the
 * following sprite into the next copy and starts it sliding down over the current one. A later
 * call, once it is fully shown, swaps the two roles. Update eases both copies every frame and
 * disables any copy that is retracted or fully covered.
 */
using System;

using UnityEngine;
using UnityEngine.UI;


public class PhotoboothBackground : MonoBehaviour
{
    public enum State
    {
        Hidden,
        Hiding,
        Showing,
        Shown
    }    

    public event Action OnBackgroundChanged;

    /// <summary>
    /// Only the current image is set to slide in; the next image's state is left as it is.
    /// </summary>
    public void Show()
    {
        m_currentState = State.Showing;
    }

    public void Hide()
    {
        m_currentState = State.Hiding;
        m_nextState = State.Hiding;
    }

    public void Next()
    {
        // After the incoming image has fully covered the old one, the two swap roles. The old
        // image is collapsed and moved last among its siblings so it draws on top when it next
        // slides in.
        if(m_nextState == State.Shown)
        {
            Image tmp = m_current;
            m_current = m_next;
            m_currentState = State.Shown;
            m_next = tmp;
            m_next.rectTransform.anchorMin = new Vector2(0.0f, 1.0f);
            m_next.rectTransform.SetAsLastSibling();
            m_nextState = State.Hidden;
        }

        // If the next image is still Showing or Hiding, this block is skipped and the sprite stays
        // unchanged.
        if(m_nextState == State.Hidden)
        {
            m_backgroundIndex++;
            // Wraps around the list, e.g. with 3 sprites the index goes from 2 to 3 and 3 % 3 = 0.
            // m_overlayColours uses the same index, so it needs at least as many entries.
            int backgroundIndex = m_backgroundIndex % m_backgroundSprites.Length;
            m_next.GetComponent<LordeRix.UISpriteSetter>().SetSprite(m_backgroundSprites[backgroundIndex]);
            m_next.transform.Find("OverlayBottom").GetComponent<Image>().color = m_overlayColours[backgroundIndex];
        }

        m_nextState = State.Showing;

        if (OnBackgroundChanged != null)
        {
            OnBackgroundChanged();
        }
    }

    /// <summary>
    /// Returns the sprite last chosen by Next, which may belong to the image that is still sliding
    /// in.
    /// </summary>
    public string GetCurrentBackgroundSpriteName()
    {
        return(m_backgroundSprites[m_backgroundIndex % m_backgroundSprites.Length]);
    }

    [SerializeField]
    private Image m_background;
    [SerializeField]
    private string[] m_backgroundSprites;
    [SerializeField]
    private Color[] m_overlayColours;

    private int m_backgroundIndex = 0;

    private Image m_current;    
    private Image m_next;

	private State m_currentState;
	private State m_nextState;

    private void UpdateBackground(RectTransform in_background, ref State ref_state)
	{
        // This is used as the Lerp fraction, so each frame closes a fixed share of the remaining
        // gap. At 60 fps that share is about 0.133. Lerp clamps the fraction at 1, so a long frame
        // snaps straight to the target.
        float fLerpDeltaSpeed = LordeRix.Time.getDeltaTime(TimeChannel.GAME) * 8.0f;
        switch(ref_state)
		{
        case State.Hidden:
            break;
        case State.Hiding:
            Vector2 Amin = in_background.anchorMin;
            Amin.y = Mathf.Lerp(Amin.y, 1.0f, fLerpDeltaSpeed);
            // Exponential easing never quite reaches the target, so the value is snapped once it
            // is within 0.001.
            if((1.0f - Amin.y) < 0.001f)
			{
                Amin.y = 1.0f;
				ref_state = State.Hidden;
			}
            in_background.anchorMin = Amin;
			break;
        case State.Showing:
            Amin = in_background.anchorMin;
            Amin.y = Mathf.Lerp(Amin.y, 0.0f, fLerpDeltaSpeed);
            if(Amin.y < 0.001f)
			{
                Amin.y = 0.0f;
				ref_state = State.Shown;
			}
            in_background.anchorMin = Amin;
			break;
        case State.Shown:
            break;
        }
	}

    private void Awake()
    {
        m_current = m_background;
        m_current.rectTransform.anchorMin = new Vector2(0.0f, 1.0f);
        m_next = (Image)Instantiate(m_background);
        m_next.rectTransform.SetParent(m_current.rectTransform.parent, false);
        m_currentState = State.Hiding;
        m_nextState = State.Hiding;
        m_current.GetComponent<LordeRix.UISpriteSetter>().SetSprite(m_backgroundSprites[m_backgroundIndex]);
        m_current.transform.Find("OverlayBottom").GetComponent<Image>().color = m_overlayColours[m_backgroundIndex];
    }

    private void Update()
    {
        UpdateBackground(m_current.rectTransform, ref m_currentState);
        UpdateBackground(m_next.rectTransform, ref m_nextState);
        m_next.enabled = (m_nextState != State.Hidden);
        // The current image is hidden once the next one fully covers it.
        m_current.enabled = (m_currentState != State.Hidden && m_nextState != State.Shown);
    }
}
