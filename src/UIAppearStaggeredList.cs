/*
 * Shows or hides each child UIAppear in turn, one every animationDelay seconds of unscaled game
 * time, and sets this object's own active state to match when the run ends. ShowUI starts the
 * timed run that Update drives. ShowUIInstant sets every child at once. The child list is cached
 * on first use and is not refreshed afterwards.
 */
using LordeRix;
using UnityEngine;

// Staggers UIAppears based on a delay value.
[RequireComponent(typeof(RectTransform))]
public class UIAppearStaggeredList : MonoBehaviour, IMonoBasedUIAnimation
{
    [Tooltip("The duration between each element animating")]
	[SerializeField]
	float animationDelay = 1f;

	UIAppear[] m_appearUI;
	float m_animationTimer;
    bool m_animating;
    bool m_showing;

	// Use this for initialization
	void Awake ()
    {
        // ShowUI may have found the elements, inactive ones too, before this ran.
        if (m_appearUI == null || m_appearUI.Length == 0)
        {
            m_appearUI = gameObject.transform.GetComponentsInChildren<UIAppear>();
        }
	}

    // Update is called once per frame
	void Update ()
    {
        if (m_animating)
        {
			m_animationTimer += LordeRix.Time.getDeltaTime(TimeChannel.GAME_UNSCALED);

            for (int i = 0; i < m_appearUI.Length; i++)
            {
                // Child i is due once the timer reaches i times the delay: with a 1 second delay,
                // child 0 starts at once and child 2 at 2 seconds. The loop stops at the first
                // child that is not yet due.
                if (i <= (m_animationTimer / animationDelay))
                {
					// A child is not restarted while it is tweening or already in the requested
					// active state.
					if (m_appearUI[i].gameObject.activeSelf != m_showing && !m_appearUI[i].IsTweening())
					{
						m_appearUI[i].ShowUI(m_showing); 
					}
                }
                else
                {
                    break;
                }
                
            }

			// The run lasts one delay slot per child plus one more, plus the last child's own
			// animation time: four children with a 1 second delay and 0.15 seconds of animation
			// end at 5.15 seconds.
			if (m_animationTimer >= (animationDelay * (m_appearUI.Length + 1)) + m_appearUI[m_appearUI.Length - 1].AnimationTime)
			{
                m_animating = false;
                gameObject.SetActive(m_showing);
			}
		}
	}

    public void ShowUI(bool show)
    {
        if (m_appearUI == null || m_appearUI.Length == 0)
        {
            m_appearUI = gameObject.transform.GetComponentsInChildren<UIAppear>(true);
        }

        if (m_appearUI.Length > 0)
        {
            m_animating = true;

			// This object is activated even when hiding, so that Update runs and drives the
			// stagger.
			this.gameObject.SetActive(true);

			m_showing = show;
            m_animationTimer = 0;
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    public void ShowUIInstant(bool in_show)
    {
		if (m_appearUI == null || m_appearUI.Length == 0)
		{
			m_appearUI = gameObject.transform.GetComponentsInChildren<UIAppear>(true);
		}

		if (m_appearUI.Length > 0)
		{
            m_animating = false;
            m_showing = in_show;

            this.gameObject.SetActive(m_showing);
			m_animationTimer = 0;
            for (int i = 0; i < this.m_appearUI.Length; ++i)
            {
                this.m_appearUI[i].ShowUIInstant(m_showing);
            }
        }
        else
        {
            this.gameObject.SetActive(false);
        }
	}

     public void ToggleUI()
    {
        ShowUI(!m_showing);
    }

	public bool IsTweening()
	{
		// Whether the animator is currently playing its staggered list of animations.
		return m_animating;
	}
}
