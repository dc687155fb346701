/*
 * Shows and hides the tutorial avatar by driving every animation under it. The avatar object is
 * activated on show and deactivated in Update only once a hide's animations have finished.
 */
using LordeRix;
using UnityEngine;
using UnityEngine.UI;

public class UITutorialAvatar : MonoBehaviour, IMonoBasedUIAnimation
{
	[SerializeField]
	private GameObject m_avatar;
	[SerializeField]
	private Transform m_messageAnchor;

	private bool m_shown;

	private IMonoBasedUIAnimation[] m_animations;

	public Vector2 MessageAnchorPosition { get { return m_messageAnchor.position; } }

	#region IMonoBasedAnimation Implementation

	public void ShowUI(bool in_show)
	{
		m_shown = in_show;

		if (m_shown)
		{
			m_avatar.SetActive(true);
			// Moves the avatar to the end of its siblings, which draws it above them.
			transform.SetAsLastSibling();
		}

		for (int i = 0; i < m_animations.Length; ++i)
		{
			m_animations[i].ShowUI(m_shown);
		}
	}

	public void ShowUIInstant(bool in_show)
	{
		m_shown = in_show;

		m_avatar.SetActive(m_shown);

		for (int i = 0; i < m_animations.Length; ++i)
		{
			m_animations[i].ShowUIInstant(m_shown);
		}		
	}

	public bool IsTweening()
	{
		bool foundActiveAnimation = false;
		for (int i = 0; i < m_animations.Length; ++i)
		{
			if (m_animations[i].IsTweening())
				foundActiveAnimation = true;
		}

		return foundActiveAnimation;
	}

	#endregion

	#region MonoBehaviour Methods

	private void Awake()
	{
		m_shown = false;
		// Includes inactive children, since the avatar may be inactive at Awake.
		m_animations = m_avatar.GetComponentsInChildren<IMonoBasedUIAnimation>(true);
	}

	private void Update()
	{
		if (m_avatar.activeSelf && !m_shown)
		{
			// Stays active while a hide tween is running, then turns off.
			m_avatar.SetActive(IsTweening());
		}
	}

	#endregion
}
