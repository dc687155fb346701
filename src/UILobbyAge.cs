/*
 * Runs a horizontal carousel for picking an age from 1 to 99, with a "-" entry for 0.
 * StartInitializationState lays out one text per age in wrapping slots. Drag input moves the
 * carousel and leaves a fling velocity, which UpdateUniversal coasts out before snapping to the
 * nearest slot and going IDLE. SpinCarousel feeds the same snap path. The number in slot 0 is the
 * selection.
 */
using LordeRix;
using UnityEngine;
using Time = UnityEngine.Time;

public class UILobbyAge : UIBase
{
	public enum State
	{
		IDLE,
		DRAGGING,
		SNAPPING,
		SPINNING
	}

	private const string k_name = "UILobbyAge";

	[SerializeField]
	private GameObject m_numberPrefab;

	[SerializeField]
	private UIButtonInteractionController m_confirmButton;

	private const int k_maxAge = 99;

	private const float k_offsetBetweenNumbers = 200f;

	private const float k_carouselYPos = 0f;

	/// <summary>
	/// Indexed by age: m_numberSlotIndex[a] is the slot of the text showing a, and slot 0 is the
	/// selected position.
	/// </summary>
	private TMPro.TMP_Text[] m_numbers;

	private int[] m_numberSlotIndex;

	private int m_leftMostSlotIndex;

	private int m_rightMostSlotIndex;

	private float m_spinDist;

	private float m_currentSpinDist;

	/// <summary>
	/// The last two drag samples of world x and Time.time, newest at index 1; their difference
	/// gives both the drag step and the release velocity.
	/// </summary>
	private float[] m_lastWorldInputPositions = new float[2];

	private float[] m_lastWorldInputTimes = new float[2];

	private float m_velocity;

	private Color m_defaultColour;

	private RectTransform m_viewport;

	private float m_worldOffsetBetweenNumbers;

	private Camera m_uiCamera;

	private State m_state;

	private void Awake()
	{
		m_UIContainer = base.transform.GetChild(0).gameObject;
		m_numbers = new TMPro.TMP_Text[100];
		m_numberSlotIndex = new int[m_numbers.Length];
	}

	public override void StartInitializationState()
	{
		// Integer division truncates toward zero: -99 / 2 = -49, so the 100 slots run -49..50.
		m_leftMostSlotIndex = (-1 * (m_numbers.Length - 1)) / 2;
		m_rightMostSlotIndex = m_leftMostSlotIndex + m_numbers.Length - 1;
		m_viewport = GameObjectUtils.FindChildByName(m_UIContainer, "Viewport").transform as RectTransform;
		m_uiCamera = GameObject.Find("ForegroundUICamera").GetComponent<Camera>();
		int slotIndex = 0;
		// Age 10 starts at slot 0 and ages rise rightward; 61 wraps to slot -49 and 0 lands at
		// slot -10, so 10 is selected first.
		int age = 10;
		for (int i = 0; i < m_numbers.Length; i++)
		{
			m_numberSlotIndex[age] = slotIndex;
			GameObject numberObject = Object.Instantiate(m_numberPrefab);
			m_numbers[age] = numberObject.GetComponent<TMPro.TMP_Text>();
			m_numbers[age].transform.SetParent(m_viewport.transform, worldPositionStays: false);
			m_numbers[age].transform.localPosition = new Vector3(slotIndex * k_offsetBetweenNumbers, 0f, 0f);
			m_numbers[age].text = age.ToString();
			if (age == 0)
			{
				m_numbers[age].text = "-";
			}
			age = (age + 1) % m_numbers.Length;
			slotIndex = Wrap(slotIndex + 1, m_leftMostSlotIndex, m_rightMostSlotIndex);
		}
		m_defaultColour = m_numbers[0].color;
		m_worldOffsetBetweenNumbers = Mathf.Abs(m_numbers[1].transform.position.x - m_numbers[0].transform.position.x);
		// One slot in world units, measured between the adjacent numbers 0 and 1. The spin covers
		// 10.4 slots, and the extra 0.4 rounds away, so it settles ten slots along.
		m_spinDist = 10f * m_worldOffsetBetweenNumbers + m_worldOffsetBetweenNumbers * 0.4f;
	}

	public void OnInputDown(Vector2 screenPos)
	{
		if (RectTransformUtility.RectangleContainsScreenPoint(m_viewport, screenPos, m_uiCamera))
		{
			m_state = State.DRAGGING;
			m_velocity = 0f;
			float x = m_uiCamera.ScreenToWorldPoint(screenPos).x;
			m_lastWorldInputPositions[0] = x;
			m_lastWorldInputPositions[1] = x;
			m_lastWorldInputTimes[0] = Time.time;
			m_lastWorldInputTimes[1] = Time.time;
		}
	}

	public void OnInputDragged(Vector2 screenPos)
	{
		if (m_state == State.DRAGGING)
		{
			float x = m_uiCamera.ScreenToWorldPoint(screenPos).x;
			m_lastWorldInputPositions[0] = m_lastWorldInputPositions[1];
			m_lastWorldInputPositions[1] = x;
			m_lastWorldInputTimes[0] = m_lastWorldInputTimes[1];
			m_lastWorldInputTimes[1] = Time.time;
			float moveBy = m_lastWorldInputPositions[1] - m_lastWorldInputPositions[0];
			MoveCarousel(moveBy);
		}
	}

	public void OnInputUp(Vector2 screenPos)
	{
		if (m_state == State.DRAGGING)
		{
			float interval = m_lastWorldInputTimes[1] - m_lastWorldInputTimes[0];
			float distance = m_lastWorldInputPositions[1] - m_lastWorldInputPositions[0];
			// Only the last drag step counts; a gap over 0.4 s means the pointer had stopped, so
			// the release gives no fling.
			if (interval > 0.4f || interval <= 0f)
			{
				m_velocity = 0f;
			}
			else
			{
				m_velocity = distance / interval;
			}
			float direction = (m_velocity > 0f) ? 1 : ((m_velocity < 0f) ? (-1f) : 0f);
			// Keeps the sign and caps speed at 50: a 2-unit step over 0.02 s gives 100, which is
			// clamped to 50.
			m_velocity = Mathf.Min(Mathf.Abs(m_velocity), 50f) * direction;
			m_state = State.SNAPPING;
		}
	}

	public State GetState()
	{
		return m_state;
	}

	/// <summary>
	/// Folds a value one step past an end back in: Wrap(51, -49, 50) is -49 and Wrap(-50, -49, 50)
	/// is 50.
	/// </summary>
	private static int Wrap(int value, int min, int max)
	{
		if (value > max)
		{
			return min + (value - max - 1);
		}
		if (value < min)
		{
			return max + (value - min + 1);
		}
		return value;
	}

	public void SpinCarousel()
	{
		m_state = State.SPINNING;
		m_currentSpinDist = 0f;
	}

	private void MoveCarousel(float moveBy)
	{
		for (int i = 0; i < m_numbers.Length; i++)
		{
			m_numbers[i].transform.Translate(moveBy, 0f, 0f);
			float rightEdge = (m_rightMostSlotIndex + 0.5f) * k_offsetBetweenNumbers;
			float leftEdge = (m_leftMostSlotIndex - 0.5f) * k_offsetBetweenNumbers;
			if (m_numbers[i].transform.localPosition.x >= rightEdge)
			{
				float overshoot = m_numbers[i].transform.localPosition.x - rightEdge;
				// Edges sit half a slot past the end slots, at local 10100 and -9900. Keeping the
				// overshoot preserves spacing, so 10150 becomes -9850, which is slot -49.
				m_numbers[i].transform.localPosition = new Vector3(leftEdge + overshoot, 0f, 0f);
			}
			else if (m_numbers[i].transform.localPosition.x <= leftEdge)
			{
				float overshoot = m_numbers[i].transform.localPosition.x - leftEdge;
				m_numbers[i].transform.localPosition = new Vector3(rightEdge + overshoot, 0f, 0f);
			}
			// Slots are re-rounded on every move, so the highlight follows the nearest number
			// without waiting for the snap.
			m_numberSlotIndex[i] = Mathf.RoundToInt(m_numbers[i].transform.localPosition.x / k_offsetBetweenNumbers);
		}
	}

	public void UpdateUniversal()
	{
		for (int i = 0; i < m_numbers.Length; i++)
		{
			m_numbers[i].color = ((m_numberSlotIndex[i] == 0) ? Color.white : m_defaultColour);
		}
		if (m_state == State.SNAPPING)
		{
			// Under 0.1 the fling is over: the numbers ease to their exact slot positions, and
			// IDLE follows once number 0 is within 10 local units of its slot.
			if (Mathf.Abs(m_velocity) < 0.1f)
			{
				for (int j = 0; j < m_numbers.Length; j++)
				{
					int slotIndex = m_numberSlotIndex[j];
					m_numbers[j].transform.localPosition = Vector3.Lerp(m_numbers[j].transform.localPosition, new Vector3(slotIndex * k_offsetBetweenNumbers, 0f, 0f), Time.deltaTime * 5f);
				}
				if (Mathf.Abs(m_numbers[0].transform.localPosition.x - m_numberSlotIndex[0] * k_offsetBetweenNumbers) <= 10f)
				{
					m_state = State.IDLE;
				}
			}
			else
			{
				MoveCarousel(m_velocity * Time.deltaTime);
				// The decay is per frame, so coasting depends on frame rate; 50 drops below 0.1
				// after about 122 frames.
				m_velocity *= 0.95f;
			}
		}
		else
		{
			if (m_state != State.SPINNING)
			{
				return;
			}
			if (m_currentSpinDist >= m_spinDist)
			{
				m_state = State.SNAPPING;
				return;
			}
			// Moves ten slots per second, clamped so the total stops exactly at m_spinDist.
			float spinStep = Mathf.Min(m_worldOffsetBetweenNumbers * 10f * Time.deltaTime, m_spinDist - m_currentSpinDist);
			m_currentSpinDist += spinStep;
			MoveCarousel(spinStep);
		}
	}

	public int GetSelectedAge()
	{
		for (int i = 0; i < m_numbers.Length; i++)
		{
			if (m_numberSlotIndex[i] == 0)
			{
				return i;
			}
		}
		return -1;
	}

	public override void UpdateActiveState()
	{
		// Age 0 is the "-" entry, so it and -1 both keep confirm disabled.
		m_confirmButton.SetLocalInteractable(m_state == State.IDLE && GetSelectedAge() > 0);
		base.UpdateActiveState();
	}
}
