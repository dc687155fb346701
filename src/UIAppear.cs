/*
 * Moves a RectTransform between a hidden and a shown anchored position over AnimationTime seconds,
 * optionally scaling it between 0 and 1, and switches the object and an optional overlay on or off
 * to match. ShowUI builds new position and scale tweens, which Update advances on the
 * GAME_UNSCALED time channel. ShowUIInstant jumps straight to the end state and clears the tweens.
 * Update does nothing while either tween is null. When a hide tween ends, the object is
 * deactivated and reset to its hidden position.
 */
using LordeRix;
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
// Attach onto an object you want to move on and off the screen
public class UIAppear : MonoBehaviour, IMonoBasedUIAnimation
{
	public Vector3 HiddenPostion;
	public Vector3 ShownPosition;
	[Tooltip("Want some easing for your position? Set it here")]
    public EasingType ShowEasing = EasingType.QUAD_EASE_OUT;
    [Tooltip("Want some easing for your position? Set it here")]
    public EasingType HideEasing = EasingType.QUAD_EASE_IN;
	[Tooltip("Controls whether the animation includes scaling from 0 to 1")]
	public bool AppearWithScaling;
	[Tooltip("An overlay to show, leave null if no overlay required.")]
	public GameObject Overlay;
    public float AnimationTime = 0.15f;
    public bool StartDisabled = false;

    Vector3Tween m_posTween = null;
    FloatTween m_scaleTween = null;

    RectTransform rectTrans;

    public bool Showing { get; private set; }

    /// <summary>
    /// Fetches the RectTransform lazily, so ShowUI and ShowUIInstant still work if they are called
    /// before Awake has run.
    /// </summary>
    RectTransform m_rectTrans
    {
        get {
            if (!rectTrans)
            {
                rectTrans = GetComponent<RectTransform>();
            }
            return rectTrans;
        }
        set
        {
            rectTrans = value;
        }
    }

    void Awake()
    {
        m_rectTrans = GetComponent<RectTransform>();
    }

    void Start()
    {
        // With StartDisabled, the object is switched off and placed at its hidden position and
        // scale, ready for a later ShowUI.
        if (StartDisabled)
        {
            this.gameObject.SetActive(false);
            m_rectTrans.anchoredPosition = HiddenPostion;
            if (AppearWithScaling)
            {
                m_rectTrans.localScale = Vector3.zero;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (m_posTween != null && m_scaleTween != null)
        {
            m_posTween.UpdateWithDeltaX(LordeRix.Time.getDeltaTime(TimeChannel.GAME_UNSCALED));
            if (AppearWithScaling)
            {
                m_scaleTween.UpdateWithDeltaX(LordeRix.Time.getDeltaTime(TimeChannel.GAME_UNSCALED));
            }


            // Either tween ending snaps to exact end values. The tweens are kept after they
            // finish, so this branch repeats every frame while the object stays active. With
            // AppearWithScaling off, the scale tween is never advanced, so the position tween
            // alone decides.
            if (m_posTween.IsFinished() || m_scaleTween.IsFinished())
            {
                m_rectTrans.anchoredPosition = m_posTween.GetEndValue();
                
                if (AppearWithScaling)
                {
                    m_rectTrans.localScale = Vector3.one * m_scaleTween.GetEndValue();
                }

                if (Showing == false)
                {
                    this.gameObject.SetActive(false);
					m_rectTrans.anchoredPosition = this.HiddenPostion;
                }
            }
            else
            {
                m_rectTrans.anchoredPosition = m_posTween.GetValue();
                if (AppearWithScaling)
                {
                    m_rectTrans.localScale = Vector3.one*m_scaleTween.GetValue();
                }
            }
        }
    }
    public void ShowUI(bool show)
    {
        if(show)
        {
            
            // Showing starts from the hidden pose before the object is activated, so the first
            // frame draws at the hidden spot rather than wherever the object was left.
            m_rectTrans.anchoredPosition = HiddenPostion;
            if (AppearWithScaling)
            {
                m_rectTrans.localScale = Vector3.zero;
            }
            this.gameObject.SetActive(true);

            m_posTween = new Vector3Tween(0, AnimationTime, HiddenPostion, ShownPosition, ShowEasing);
            m_scaleTween = new FloatTween(0, AnimationTime, 0, 1);
        }
        else
        {
            // Hiding leaves the object active; Update deactivates it once the hide tween ends.
            m_posTween = new Vector3Tween(0, AnimationTime, ShownPosition, HiddenPostion, HideEasing);
            m_scaleTween = new FloatTween(0, AnimationTime, 1, 0);
        }

        Showing = show;

        if(Overlay)
        {
            Overlay.gameObject.SetActive(show);
        }
    }

    public void ShowUIInstant(bool in_show)
    {
		Showing = in_show;
		if (Showing)
		{
			m_rectTrans.anchoredPosition = this.ShownPosition;
			if (AppearWithScaling)
			{
				m_rectTrans.localScale = Vector3.one;
			}
        }
        else
        {
            m_rectTrans.anchoredPosition = this.HiddenPostion;
            if (AppearWithScaling)
            {
                m_rectTrans.localScale = Vector3.zero;
            }
        }
		this.gameObject.SetActive(Showing);
        if (Overlay)
        {
            Overlay.gameObject.SetActive(Showing);
        }
        m_posTween = null;
        m_scaleTween = null;
	}

	public bool IsTweening()
	{
		// Returns false before the first ShowUI and after ShowUIInstant, because both tweens are
		// null then; otherwise it is true only while neither tween has finished.
		if (m_posTween == null || m_scaleTween == null)
		{
			return false; 
		}
		else
		{ 
			return !m_posTween.IsFinished() && !m_scaleTween.IsFinished();
		}
	}
}
