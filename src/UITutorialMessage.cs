/*
 * Lays out and animates the tutorial speech bubble. SetMessage chooses which corner of the
 * container is its pivot and moves the tail to that corner. SetPosition then places that corner at
 * a world point. Show and Hide animate, or snap, every active animation under the object.
 */
using UnityEngine;
using UnityEngine.UI;
using LordeRix;

public class UITutorialMessage : MonoBehaviour
{
	[SerializeField]
	private TextLocalisationMono m_text;

	[SerializeField]
	private RectTransform m_container;

	[SerializeField]
	private RectTransform m_tail;

	public enum Pivot {
		BottomLeft = 0,
		BottomRight,
		TopLeft,
		TopRight
	}

	#region Public Methods

	public void SetMessage(string in_localisationKey, string[] in_injection, Pivot in_pivot)
	{
		switch(in_pivot)
		{
			// Bottom pivots put the tail first among siblings and flip it vertically, while top
			// pivots put it last. Right pivots mirror the tail horizontally. In every case the
			// tail sits 16 units inward from the corner.
			case Pivot.BottomLeft:
				m_container.pivot = new Vector2(0, 0);
				m_tail.SetAsFirstSibling();
				m_tail.anchorMax = new Vector2(0f, 0f);
				m_tail.anchorMin = new Vector2(0f, 0f);
				m_tail.anchoredPosition = new Vector2(16, 0f);
				m_tail.localScale = new Vector3(1, -1, 1);
				break;

			case Pivot.BottomRight:
				m_container.pivot = new Vector2(1, 0);
				m_tail.SetAsFirstSibling();
				m_tail.anchorMax = new Vector2(1f, 0f);
				m_tail.anchorMin = new Vector2(1f, 0f);
				m_tail.anchoredPosition = new Vector2(-16, 0f);
				m_tail.localScale = new Vector3(-1, -1, 1);
				break;

			case Pivot.TopLeft:
				m_container.pivot = new Vector2(0, 1);
				m_tail.SetAsLastSibling();
				m_tail.anchorMax = new Vector2(0f, 1f);
				m_tail.anchorMin = new Vector2(0f, 1f);
				m_tail.anchoredPosition = new Vector2(16, 0f);
				m_tail.localScale = new Vector3(1, 1, 1);
				break;

			case Pivot.TopRight:
				m_container.pivot = new Vector2(1, 1);
				m_tail.SetAsLastSibling();
				m_tail.anchorMax = new Vector2(1f, 1f);
				m_tail.anchorMin = new Vector2(1f, 1f);
				m_tail.anchoredPosition = new Vector2(-16, 0f);
				m_tail.localScale = new Vector3(-1, 1, 1);
				break;
		}
		// The text and its injected values are set after the layout.
		m_text.SetText(in_localisationKey, in_injection);
	}

	public void Show(bool in_immediate = false)
	{
		// Looks up the animations on every call and finds only active ones.
		IMonoBasedUIAnimation[] animations = transform.GetComponentsInChildren<IMonoBasedUIAnimation>();
		foreach (IMonoBasedUIAnimation animation in animations)
		{
			if (in_immediate)
			{
				animation.ShowUIInstant(true);
			}
			else
			{
				animation.ShowUI(true);
			}
		}
	}

	public void Hide(bool in_immediate = false)
	{
		IMonoBasedUIAnimation[] animations = transform.GetComponentsInChildren<IMonoBasedUIAnimation>();
		foreach (IMonoBasedUIAnimation animation in animations)
		{
			if (in_immediate)
			{
				animation.ShowUIInstant(false);
			}
			else
			{
				animation.ShowUI(false);
			}
		}
	}

	public void SetPosition(Vector2 in_pos)
	{
		// Moves the pivot corner to the world position.
		m_container.position = in_pos;
	}

	#endregion
}
