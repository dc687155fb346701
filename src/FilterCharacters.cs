/*
 * Holds two face-filter overlays updated from the filter Render call. FilterUnicorn ping-pongs a
 * tween between 0 and 1 and uses it to swing the ears in opposite directions, stretch the horn and
 * fade in the horn overlay. FilterWebby lowers a Spine object from above the screen and raises it
 * again after a timed wait. On each Spine animation completion it mirrors to the other side and
 * repeats.
 */
using Spine;
using Spine.Unity;
using LordeRix;
using UnityEngine;

public class FilterUnicorn : FilterCharacter
{
	[Header("Unicorn")]
	[SerializeField]
	private Transform m_earLeft;

	[SerializeField]
	private Transform m_earRight;

	[SerializeField]
	private Transform m_horn;

	[SerializeField]
	private SpriteRenderer m_hornOverlay;

	[SerializeField]
	private float m_animationDuration = 1f;

	private Vector3 m_baseHornScale = Vector3.one;

	private float m_baseEarRotation;

	private FloatTween m_animTween;

	public override void Initialize()
	{
		base.Initialize();
		m_animTween = new FloatTween();
		m_animTween.Initialise(0f, m_animationDuration, 0f, 1f, EasingType.QUAD_EASE_INOUT, EasingOption.PINGPONG, -1);
		// The base horn scale and left-ear angle are captured once here, so Render offsets from
		// the authored pose instead of accumulating.
		m_baseHornScale = m_horn.localScale;
		m_baseEarRotation = m_earLeft.rotation.eulerAngles.z;
	}

	public override void Render(FaceMesh in_faceMesh, Matrix4x4 in_matrix)
	{
		base.Render(in_faceMesh, in_matrix);
		m_animTween.UpdateWithDeltaX(LordeRix.Time.getDeltaTime(TimeChannel.GAME));
		float value = m_animTween.GetValue();
		Vector3 eulerAngles = m_earLeft.rotation.eulerAngles;
		// With a base angle of 0 and a tween value of 1, z becomes -10, so the left ear is set to
		// 10 degrees and the right ear to -10.
		eulerAngles.z = m_baseEarRotation + value * -10f;
		m_earLeft.rotation = Quaternion.Euler(eulerAngles.x, eulerAngles.y, 0f - eulerAngles.z);
		m_earRight.rotation = Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z);
		// The horn's Y scale grows by up to 0.1 over its base: a base of 1 and a value of 0.5 give
		// 1.05. The overlay shares this scale, and its alpha equals the tween value.
		float hornScaleY = m_baseHornScale.y + value * 0.1f;
		m_horn.localScale = new Vector3(m_baseHornScale.x, hornScaleY, m_baseHornScale.z);
		m_hornOverlay.transform.localScale = new Vector3(m_baseHornScale.x, hornScaleY, m_baseHornScale.z);
		Color color = m_hornOverlay.color;
		color.a = value;
		m_hornOverlay.color = color;
	}
}
public class FilterWebby : IFilter
{
	[Header("Webby")]
	[SerializeField]
	private float m_referenceWidth;

	[SerializeField]
	private Transform m_webby;

	private Skeleton m_webbySkeleton;

	private Spine.AnimationState m_webbyAnimState;

	private float m_animDurationTotal;

	private float m_animDurationDescend;

	private float m_animDurationAscend;

	private float m_startAscendTimer;

	private bool m_isAscending;

	[Header("Ascend/Descend Animation")]
	[SerializeField]
	private float m_leftDescendPerc = 1f;

	[SerializeField]
	private float m_rightDescendPerc = 0.8f;

	[SerializeField]
	private int m_framesDescendAnim = 15;

	[SerializeField]
	private int m_framesAscendAnim = 10;

	[SerializeField]
	private int m_framesTotal = 175;

	[SerializeField]
	private int m_fps = 30;

	private Vector3Tween m_webbyVerticalAnim = new Vector3Tween();

	private Vector3 m_hidePos = Vector3.zero;

	public override void Initialize()
	{
		// Frame counts become seconds. With the defaults, 175, 15 and 10 frames at 30 fps give
		// about 5.83, 0.5 and 0.33 seconds.
		m_animDurationTotal = (float)m_framesTotal / (float)m_fps;
		m_animDurationDescend = (float)m_framesDescendAnim / (float)m_fps;
		m_animDurationAscend = (float)m_framesAscendAnim / (float)m_fps;
		SkeletonAnimation skeletonAnimation = m_webby.GetComponent<SkeletonAnimation>();
		m_webbySkeleton = skeletonAnimation.Skeleton;
		m_webbyAnimState = skeletonAnimation.AnimationState;
		Deactivate();
	}

	public override void Activate()
	{
		base.gameObject.SetActive(value: true);
		Camera mainCamera = Camera.main;
		float orthographicSize = mainCamera.orthographicSize;
		float halfWidth = orthographicSize * mainCamera.aspect;
		MeshRenderer meshRenderer = m_webby.GetComponent<MeshRenderer>();
		float hiddenY = orthographicSize + (meshRenderer.bounds.center.y - meshRenderer.bounds.min.y);
		m_hidePos = new Vector3(halfWidth - meshRenderer.bounds.size.x * 0.5f, hiddenY, 1f);
		m_webby.position = m_hidePos;
		// Each Activate adds OnAnimationEnd and only Deactivate removes it. The calls must pair,
		// or the handler runs more than once per completion.
		m_webbyAnimState.Complete += OnAnimationEnd;
		StartDescendAnim();
	}

	public override void Deactivate()
	{
		base.gameObject.SetActive(value: false);
		m_webbyAnimState.Complete -= OnAnimationEnd;
	}

	public override void Render(FaceMesh in_faceMesh, Matrix4x4 in_matrix)
	{
		if (!m_isAscending)
		{
			// The countdown runs only before the ascent. Once it reaches zero, the ascent starts
			// from wherever the object currently is.
			m_startAscendTimer -= LordeRix.Time.getDeltaTime(TimeChannel.GAME);
			if (m_startAscendTimer <= 0f)
			{
				StartAscendAnim();
			}
		}
		m_webbyVerticalAnim.UpdateWithDeltaX(LordeRix.Time.getDeltaTime(TimeChannel.GAME));
		m_webby.position = m_webbyVerticalAnim.GetValue();
	}

	private void StartDescendAnim()
	{
		Camera mainCamera = Camera.main;
		float screenHeight = mainCamera.orthographicSize * 2f;
		// A hide position at x >= 0 uses m_rightDescendPerc, otherwise m_leftDescendPerc. With
		// orthographicSize 5 the view is 10 units tall, so the right default of 0.8 lowers the
		// object 8 units.
		float descendPerc = ((m_hidePos.x >= 0f) ? m_rightDescendPerc : m_leftDescendPerc);
		Vector3 endValue = m_hidePos + new Vector3(0f, (0f - descendPerc) * screenHeight, 0f);
		m_webby.position = m_hidePos;
		m_webbySkeleton.FlipX = m_hidePos.x < 0f;
		m_webbyAnimState.SetAnimation(0, "animation", loop: false);
		m_webbyVerticalAnim.Initialise(0f, m_animDurationDescend, m_hidePos, endValue, EasingType.LINEAR, EasingOption.NORMAL, 1);
		// The ascent is scheduled to finish at the total frame time: with the defaults, 5.83 minus
		// 0.33 gives 5.5 seconds.
		m_startAscendTimer = m_animDurationTotal - m_animDurationAscend;
		m_isAscending = false;
	}

	private void StartAscendAnim()
	{
		m_isAscending = true;
		m_webbyVerticalAnim.Initialise(0f, m_animDurationAscend, m_webby.position, m_hidePos, EasingType.LINEAR, EasingOption.NORMAL, 1);
	}

	private void OnAnimationEnd(TrackEntry trackEntry)
	{
		// Negating x moves the next descent to the opposite side, and the flip follows from the
		// sign.
		m_hidePos = new Vector3(m_hidePos.x * -1f, m_hidePos.y, m_hidePos.z);
		StartDescendAnim();
	}
}
