/*
 * Drives an Animator's "attract" and "isPressed" bools from the Attract property and from pointer
 * presses. Presses are gated on an optional UIInteractionController being both globally and
 * locally interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Animator))]
public class UIButtonAnimation : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	private UIInteractionController m_interactionController;
	private Animator animator;

	public bool m_attract = false;

	public bool Attract
	{
		get
		{
			return m_attract;
		}

		set
		{
			// The flag is stored even before Awake has found the Animator; Start and OnEnable push
			// it to the Animator later.
			m_attract = value;
			if (animator != null)
			{
				animator.SetBool("attract", m_attract);
			}
		}
	}

	void Awake ()
	{
		this.animator = GetComponent<Animator>();
		this.m_interactionController = GetComponent<UIInteractionController>();
	}

	void Start()
	{
		animator.SetBool("attract", m_attract);
	}

	void OnEnable()
	{
		animator.SetBool ("attract", m_attract);
	}

	void OnDisable()
	{
		// Attract is cleared only on an initialized Animator; OnEnable restores the stored value.
		if (animator.isInitialized)
		{
			animator.SetBool("attract", false);
		}
	}

	#region Interface Implementations
	public void OnPointerDown(PointerEventData eventData)
	{
		// Without an interaction controller, every press is animated.
		if (this.m_interactionController == null || 
			(this.m_interactionController.GlobalInteractable && this.m_interactionController.m_localInteractable))
		{
			animator.SetBool ("isPressed", true);
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (this.m_interactionController == null || 
			(this.m_interactionController.GlobalInteractable && this.m_interactionController.m_localInteractable))
		{
			animator.SetBool ("isPressed", false);
		}
	}
	#endregion
}
