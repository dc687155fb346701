/*
 * Shows the post feed with a small pool of views. Spawn builds enough views to fill the viewport,
 * bound to a window of posts starting at m_postIndex. Update recycles views between the ends as
 * the content scrolls and shifts the offsets so nothing jumps. The drag handlers move m_target
 * with elastic resistance, and Update applies fling velocity and eases the content toward
 * m_target. Spawn must run before the other members; Despawn tears everything down.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UISpookygramFeed : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public const float k_scrollFriction = 0.9f;
	public const float k_scrollBoundary = 0.2f;
	public const float k_scrollVelocityThreshold = 1f;
	private const string k_postPrefabPath = "Prefabs/Spookygram/UISpookygramPost";

	[SerializeField]
	private RectTransform m_content = null;
	[SerializeField]
	private RectTransform m_viewport = null;
	[SerializeField]
	private GameObject m_noPostsText = null;

	/// <summary>
	/// Index in m_postData of the first view's post. The views cover m_postIndex through
	/// m_postIndex + m_posts.Length - 1.
	/// </summary>
	private int	m_postIndex;
	private float m_postHeight;
	private float m_postOffset;
	private Spookygram.Post[] m_postData = null;
	private UISpookygramPost[] m_posts = null;
	private CanvasGroup m_canvasGroup = null;

	private bool m_isDragging = false;
	private float m_target = 0f;
	private float m_velocity = 0f;
	/// <summary>
	/// x is the low scroll limit and y the high one. The soft range is where content rests; the
	/// hard range caps how far it can be pulled.
	/// </summary>
	private Vector2 m_softBoundary = Vector2.zero;
	private Vector2 m_hardBoundary = Vector2.zero;

	public void Spawn()
	{
		var layoutGroup = m_content.GetComponent<VerticalLayoutGroup>();

		// Check for posts
		m_postData = Spookygram.GetInstance().GetPosts();
		// With no posts, no views are made: the no-posts text stays and m_posts stays null, so
		// Update and dragging do nothing.
		if (m_postData.Length == 0)
		{
			return;
		}

		// Hide text
		m_noPostsText.SetActive(false);

		// Get original reference
		var post = Resources.Load<UISpookygramPost>(k_postPrefabPath);
		// Deactivating the loaded prefab makes each clone start inactive until its data is set.
		post.gameObject.SetActive(false);

		// Get metrics
		var viewportHeight = m_viewport.rect.height;

		var spacing = layoutGroup.spacing;
		var layout = post.GetComponent<LayoutElement>();
		var postHeight = layout.preferredHeight;

		// Get total height offset
		m_postHeight = postHeight + spacing;
		m_postOffset = layoutGroup.padding.top;

		// Get required post count
		var clampedPostCount = Mathf.Min(m_postData.Length, 1 + Mathf.CeilToInt(viewportHeight / m_postHeight));

		m_postIndex = 0;
		// The pool is one more view than fits in the viewport, capped by the data. A viewport of
		// 1000 with a post step of 420 gives ceil(2.38) + 1 = 4 views.
		m_posts = new UISpookygramPost[clampedPostCount];
		for (var i = 0; i < m_posts.Length; i++)
		{
			var nextPost = UnityEngine.Object.Instantiate<UISpookygramPost>(post);
			nextPost.name = string.Format("{0}-{1}", post.name, i);
			nextPost.transform.SetParent(m_content, false);

			// Set data
			nextPost.SetPost(m_postData[i]);

			// Set in array
			m_posts[i] = nextPost;

			// Show object
			nextPost.gameObject.SetActive(true);
		}

		// Get scroll boundary
		m_softBoundary = new Vector2(0f, m_postOffset + (m_postHeight * m_posts.Length * 1.1f) - viewportHeight);
		// With offset 0, 4 views of 420 and a viewport of 1000, the soft range is 0 to 848 and the
		// hard range is -200 to 1048.
		m_hardBoundary = m_softBoundary + (new Vector2(-1f, 1f) * (viewportHeight * k_scrollBoundary));

		// Reset target position
		m_target = 0f;
		m_content.anchoredPosition = new Vector2(m_content.anchoredPosition.x, m_target);

		// Create locker
		m_canvasGroup = m_content.gameObject.AddComponent<CanvasGroup>();
	}

	public void Despawn()
	{
		if (m_posts != null)
		{
			for (var i = 0; i < m_posts.Length; i++)
			{
				// Clearing the post first lets SetPost unload its data before the view is
				// destroyed.
				m_posts[i].SetPost(null);
				UnityEngine.Object.Destroy(m_posts[i].gameObject);
			}
		}
		m_posts = null;
		m_postData = null;

		m_isDragging = false;
		m_target = 0f;

		// Destroy locker
		UnityEngine.Object.DestroyImmediate(m_canvasGroup, false);
	}

	public void DeletePost(UISpookygramPost in_post)
	{
		if (Spookygram.GetInstance().DeletePost(in_post.Post.Data.timestamp))
		{
			// Get new data
			m_postData = Spookygram.GetInstance().GetPosts();
			m_noPostsText.SetActive(m_postData.Length == 0);

			if (m_postData.Length < m_posts.Length)
			{
				// Recreate posts
				Despawn();
				Spawn();
			}
			else
			{
				// The deleted post's view is refilled. While posts remain below the window, it
				// takes the last slot; at the end of the data, the window moves up one. With 10
				// posts, 4 views and index 6, the count drops to 9 and 6 + 4 > 9, so the view
				// shows post 5 at the top.
				if ((m_postIndex == 0) || (m_postIndex + m_posts.Length <= m_postData.Length))
				{
					// Refresh at bottom
					in_post.SetPost(m_postData[m_postIndex + m_posts.Length - 1]);
					in_post.transform.SetAsLastSibling();
				}
				else
				{
					// Refresh at top
					--m_postIndex;
					in_post.SetPost(m_postData[m_postIndex]);
					in_post.transform.SetAsFirstSibling();
				}
			}
		}
	}

	public bool CanScroll()
	{
		var currentState   = LordeRix.LocalDirector.GetInstance().GetService<FlowService>().GetActiveStackState();

		return (m_posts != null) && (currentState.GetCurrentState() == FlowStateFSM.State.ACTIVE) && (currentState is FSSpookygram);
	}

	public void OnBeginDrag(PointerEventData in_data)
	{
		// Get drag flag
		m_isDragging = CanScroll();
		if (m_isDragging)
		{
			// Disable raycast
			m_canvasGroup.blocksRaycasts = false;

			// Reset velocity
			m_velocity = 0f;
		}
	}

	public void OnDrag(PointerEventData in_data)
	{
		if (!m_isDragging)
		{
			return;
		}

		var delta = Vector2.zero;
		Vector2 prev, curr;
		// Movement is measured in viewport-local units; if either point fails to convert, the drag
		// adds nothing.
		if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_viewport, in_data.position - in_data.delta, in_data.pressEventCamera, out prev) && RectTransformUtility.ScreenPointToLocalPointInRectangle(m_viewport, in_data.position, in_data.pressEventCamera, out curr))
		{
			delta = curr - prev;
		}

		var target = m_target + delta.y;

		// Each progress value measures how far the target is past a soft limit toward its hard
		// limit, and is negative inside the soft range. Mathf.Lerp clamps it to 0..1. With soft 0
		// and hard -200, a target of -100 keeps half the step.
		var softProgress = (target - m_softBoundary.x) / (m_hardBoundary.x - m_softBoundary.x);
		var hardProgress = (target - m_softBoundary.y) / (m_hardBoundary.y - m_softBoundary.y);

		m_target = Mathf.Lerp(target, m_target, Mathf.Max(softProgress, hardProgress));
	}

	public void OnEndDrag(PointerEventData in_data)
	{
		if (!m_isDragging)
		{
			return;
		}

		var delta = Vector2.zero;
		Vector2 prev, curr;
		if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_viewport, in_data.position - in_data.delta, in_data.pressEventCamera, out prev) && RectTransformUtility.ScreenPointToLocalPointInRectangle(m_viewport, in_data.position, in_data.pressEventCamera, out curr))
		{
			delta = curr - prev;
		}
		m_isDragging = false;
		// The last pointer step becomes the fling velocity that Update applies.
		m_velocity = delta.y;

		// Enable raycast
		m_canvasGroup.blocksRaycasts = true;
	}

	private void Update()
	{
		if (m_posts == null)
		{
			return;
		}

		// Once the target passes one post beyond the top offset, the first post's view shows the
		// next post at the bottom. Going the other way, the last view moves to the top. Target and
		// position shift by one post height so nothing moves on screen, and at most one view moves
		// per frame.
		var currentPosition = m_content.anchoredPosition;

		// Update posts
		if (m_target > (m_postOffset + m_postHeight))
		{
			// Check last index
			if (m_postIndex + m_posts.Length < m_postData.Length)
			{
				// Get timestamp
				var oldTimestamp = m_postData[m_postIndex].Data.timestamp;
				// Views are matched by timestamp, so each timestamp must belong to exactly one
				// view.
				var oldPost = Array.Find<UISpookygramPost>(m_posts, (UISpookygramPost _post) => { return (_post.Post.Data.timestamp == oldTimestamp); });

				// Update post
				++m_postIndex;
				oldPost.SetPost(m_postData[m_postIndex + m_posts.Length - 1]);
				oldPost.transform.SetAsLastSibling();

				// Keep view at the same position
				m_target -= m_postHeight;
				currentPosition.y -= m_postHeight;
			}
		}
		else if (m_target < m_postOffset)
		{
			// Check first index
			if (m_postIndex > 0)
			{
				// Get timestamp
				var oldTimestamp = m_postData[m_postIndex + m_posts.Length - 1].Data.timestamp;
				var oldPost = Array.Find<UISpookygramPost>(m_posts, (UISpookygramPost _post) => { return (_post.Post.Data.timestamp == oldTimestamp); });

				// Update post
				--m_postIndex;
				oldPost.SetPost(m_postData[m_postIndex]);
				oldPost.transform.SetAsFirstSibling();

				// Keep view at the same position
				m_target += m_postHeight;
				currentPosition.y += m_postHeight;
			}
		}

		// Update target
		if (m_isDragging)
		{
			// Move by drag
		}
		else if (Mathf.Abs(m_velocity) > k_scrollVelocityThreshold)
		{
			// Scroll elastics
			if (m_target < m_softBoundary.x)
			{
				// Bounce elastics in low boundary
				m_velocity = Mathf.LerpUnclamped(m_velocity, 0f, (m_target - m_softBoundary.x) / (m_hardBoundary.x - m_softBoundary.x));
			}
			else if (m_target > m_softBoundary.y)
			{
				// Bounce elastics in high boundary
				m_velocity = Mathf.LerpUnclamped(m_velocity, 0f, (m_target - m_softBoundary.y) / (m_hardBoundary.y - m_softBoundary.y));
			}

			// Scroll
			m_target += m_velocity;

			// Update friction
			m_velocity *= k_scrollFriction;

			// Stop scroll if velocity is too slow
			if (Mathf.Abs(m_velocity) <= k_scrollVelocityThreshold)
			{
				m_velocity = 0f;
			}
		}
		else if (m_target < m_softBoundary.x)
		{
			// Bounce back to low boundary
			m_target = Mathf.LerpUnclamped(m_target, m_softBoundary.x, LordeRix.Time.getDeltaTime(TimeChannel.GAME_UNSCALED) / 0.1f);
		}
		else if (m_target > m_softBoundary.y)
		{
			// Bounce back to high boundary
			m_target = Mathf.LerpUnclamped(m_target, m_softBoundary.y, LordeRix.Time.getDeltaTime(TimeChannel.GAME_UNSCALED) / 0.1f);
		}
		// Past a soft limit, a fling loses velocity in proportion to its depth into the margin, so
		// halfway in halves it. Friction then keeps 90% per frame, and an idle target eases back.
		// This clamp bounds every case.
		m_target = Mathf.Clamp(m_target, m_hardBoundary.x, m_hardBoundary.y);

		// Lerp to target
		currentPosition.y = Mathf.LerpUnclamped(currentPosition.y, m_target, LordeRix.Time.getDeltaTime(TimeChannel.GAME_UNSCALED) / 0.1f);

		// The position above closes dt/0.1 of the gap each unscaled frame, which is 16% at dt
		// 0.016.
		m_content.anchoredPosition = currentPosition;
	}
}
