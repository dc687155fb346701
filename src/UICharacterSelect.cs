/*
 * Runs a horizontal carousel with one model per Characters value. The model in slot 0 is the
 * selectable one. Slots run from a negative left-most index to a right-most index, spaced
 * k_offsetBetweenCharacters world units apart, and a model pushed past one end reappears at the
 * other. Input handlers move the carousel directly while dragging. UpdateUniversal advances the
 * SNAPPING and SPINNING states each frame. Setup must run after Awake and before any input or
 * update, because it creates the models those paths read.
 */
using UnityEngine;
using TMPro;
using LordeRix;
using Time = UnityEngine.Time;

public class UICharacterSelect : UIBMonoAnimated
{
    private const string k_name = "UICharacterSelect";

    private const float k_offsetBetweenCharacters = 3.0f;
    private const float k_maxCharacterScale = 0.5f;
    private const float k_minCharacterScale = 0.1f;
    private const float k_carouselYPos = -5.25f;

    public enum State
    {
        IDLE,
        DRAGGING,
        SNAPPING,
        SPINNING
    }

    [SerializeField]
    private GameObject[] m_characterPrefabs;
    [SerializeField]
    private TMP_Text m_nameText;

    private MeshRenderer[] m_characterMeshes;
    private GameObject[] m_characterLocks;
    /// <summary>
    /// This holds the current slot of each character, indexed by the Characters value.
    /// </summary>
    private int[] m_characterSlotIndex;
    private int m_leftMostSlotIndex;
    private int m_rightMostSlotIndex;

    private float m_lastWorldInputPos;
    private float m_initWorldInputPos;
    private float m_initWorldInputTime;

    /// <summary>
    /// For 5 characters this is 5 * 3 = 15 world units, the travel that brings every model back to
    /// its own slot.
    /// </summary>
    private float m_fullRevolutionSpinDist;
    private float m_targetSpinDist;
    private float m_currentSpinDist;
    /// <summary>
    /// The sign of the spin; UpdateUniversal moves the carousel the opposite way.
    /// </summary>
    private float m_spinDirection = 1.0f;
    private float m_velocity;

    private State m_state;

    private float m_inputDownX;

    private void Awake()
    {
        m_UIContainer = transform.GetChild(0).gameObject;
        m_characterMeshes = new MeshRenderer[(int)Characters.COUNT];
        m_characterLocks = new GameObject[m_characterMeshes.Length];
        m_characterSlotIndex = new int[m_characterMeshes.Length];

        m_fullRevolutionSpinDist = m_characterMeshes.Length * k_offsetBetweenCharacters;
    }

    public void Setup(Characters defaultCharacter)
    {
        // For 5 characters the slots run from -2 to 2. For 4 characters integer division gives
        // -(3)/2 = -1 and the right end is 2, so an even count puts the extra slot on the right.
        m_leftMostSlotIndex = -(m_characterMeshes.Length - 1) / 2;
        m_rightMostSlotIndex = m_leftMostSlotIndex + m_characterMeshes.Length - 1;

        // The walk starts at defaultCharacter in slot 0 and gives the next characters slots 1, 2,
        // and so on, wrapping to the left end. With 5 characters and default 3 this gives 3→0,
        // 4→1, 0→2, 1→-2, 2→-1.
        for (int i = 0, j = (int)defaultCharacter, slot = 0; i < m_characterMeshes.Length; ++i)
        {
            Characters current = (Characters)j;
            m_characterSlotIndex[j] = slot;
            GameObject instance = Instantiate(m_characterPrefabs[j]);
            m_characterMeshes[j] = instance.GetComponent<MeshRenderer>();
            m_characterLocks[j] = instance.transform.Find("Lock").gameObject;

            m_characterMeshes[j].gameObject.transform.position = new Vector3(m_characterSlotIndex[j] * k_offsetBetweenCharacters, k_carouselYPos, 0.0f);
            // The scale is set after the position because CalcScaleBasedOnPosition reads the
            // position.
            m_characterMeshes[j].gameObject.transform.localScale = CalcScaleBasedOnPosition(j);

            if (m_characterSlotIndex[j] == 0)
            {
                m_nameText.text = CharacterUtils.CharacterToDisplayName(current);
            }

            j = (j + 1) % m_characterMeshes.Length;
            slot = Wrap(slot + 1, m_leftMostSlotIndex, m_rightMostSlotIndex);
        }
    }

    public void OnInputDown(Vector2 screenPos)
    {
        m_velocity = 0.0f;
        m_inputDownX = screenPos.x;
    }

    public void OnInputDragged(Vector2 screenPos)
    {
        // Dragging starts only after the pointer moves 5% of the screen width from the press. It
        // can take over from SNAPPING or SPINNING as well as IDLE.
        if(m_state != State.DRAGGING && Mathf.Abs(screenPos.x - m_inputDownX) >= Screen.width * 0.05f)
        {
            FSCharacterSelect parentFlow = GetFlowState() as FSCharacterSelect;
            if (parentFlow.IsCharacterSelectionAllowed())
            {
                m_state = State.DRAGGING;
                m_velocity = 0.0f;
                // The world X at drag start is the baseline for the per-event deltas below and for
                // the flick velocity in OnInputUp.
                m_lastWorldInputPos = Camera.main.ScreenToWorldPoint(screenPos).x;

                m_initWorldInputPos = m_lastWorldInputPos;
                m_initWorldInputTime = Time.time;

                TutorialBank.GetInstance().ProcessMessage("CharacterSelectDragStart");
            }
        }

        if (m_state == State.DRAGGING)
        {
            float worldPos = Camera.main.ScreenToWorldPoint(screenPos).x;
            float dragDelta = worldPos - m_lastWorldInputPos;
            MoveCarousel(dragDelta);

            m_lastWorldInputPos = worldPos;
        }
    }

    public void OnInputUp(Vector2 screenPos)
    {
        if (m_state == State.DRAGGING)
        {
            float worldPos = Camera.main.ScreenToWorldPoint(screenPos).x;
            float time = Time.time - m_initWorldInputTime;

            // A flick counts only if the whole drag took 0.4 s or less. For example, 6 units in
            // 0.3 s gives 20 units/s. A longer drag gives 0 and goes straight to the lerp snap.
            m_velocity = time > 0.4f ?
                0.0f :
                (worldPos - m_initWorldInputPos) / time;

            StartSnapping();
        }
        else if (m_state == State.IDLE)
        {
            // A tap in IDLE raycasts into the scene. Hitting the slot-0 model confirms the
            // selection; hitting another model starts a spin that brings it to the centre.
            Ray ray = Camera.main.ScreenPointToRay(screenPos);

            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                for (int i = 0; i < m_characterMeshes.Length; ++i)
                {
                    if (m_characterMeshes[i].gameObject == hit.collider.gameObject)
                    {
                        if (m_characterSlotIndex[i] == 0)
                        {
                            FAGenericMessageStatic.Execute(m_flowState, "charSelected");
                        }
                        else
                        {
                            FSCharacterSelect parentFlow = GetFlowState() as FSCharacterSelect;
                            if (parentFlow.IsCharacterSelectionAllowed())
                            {
                                m_state = State.SPINNING;
                                m_currentSpinDist = 0.0f;
                                // The spin distance is the model's distance from x = 0, and the
                                // sign points toward it. UpdateUniversal negates the sign so the
                                // model travels toward the centre.
                                m_targetSpinDist = Mathf.Abs(m_characterMeshes[i].transform.localPosition.x);
                                m_spinDirection = Mathf.Sign(m_characterMeshes[i].transform.localPosition.x);
                                TutorialBank.GetInstance().ProcessMessage("CharacterSelectDragStart");
                            }
                        }

                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// An out-of-range value is shifted by one range length (max - min + 1). With min -2 and max 2,
    /// 3 gives -2, 4 gives -1 and -3 gives 2.
    /// </summary>
    private static int Wrap(int value, int min, int max)
    {
        if (value > max)
        {
            return min + (value - max - 1);
        }
        else if (value < min)
        {
            return max + (value - min + 1);
        }
        return value;
    }

    public State GetState()
    {
        return m_state;
    }

    /// <summary>
    /// Returns the character in slot 0, or Characters.COUNT when no slot index is 0.
    /// </summary>
    public Characters GetSelectableCharacter()
    {
        for (int i = 0; i < m_characterMeshes.Length; ++i)
        {
            if (m_characterSlotIndex[i] == 0)
            {
                Characters ret = (Characters)i;
                return ret;
            }
        }

        return Characters.COUNT;
    }

    /// <summary>
    /// Because the spin moves the carousel by the negated direction, a full revolution shifts
    /// everything left by m_fullRevolutionSpinDist, and each model ends in its starting slot.
    /// </summary>
    public void SpinCarouselFull()
    {
        m_state = State.SPINNING;
        m_currentSpinDist = 0.0f;
        m_targetSpinDist = m_fullRevolutionSpinDist;
        m_spinDirection = 1.0f;
    }

    /// <summary>
    /// Moves every model by moveBy. It shifts every slot index by the number of whole slots the
    /// current slot-0 model now sits from the centre.
    /// </summary>
    private void MoveCarousel(float moveBy)
    {
        float sinceLastInt = 0;
        int wholeNumSpots = 0;
        for(int i = 0; i < m_characterMeshes.Length; i++)
        {
            if (m_characterSlotIndex[i] == 0)
            {
                sinceLastInt = (m_characterMeshes[i].gameObject.transform.position.x + moveBy) / k_offsetBetweenCharacters;
                // This is the slot-0 model's distance from x = 0 in slots, rounded. For example, x
                // = 0 plus moveBy 1.6 gives 1.6 / 3 = 0.53, which rounds to 1.
                wholeNumSpots = Mathf.RoundToInt(Mathf.Abs(sinceLastInt));
                sinceLastInt %= 1;
                sinceLastInt *= sinceLastInt > 0.5f ? -1.0f : 1.0f;
                break;
            }
        }

        for (int i = 0; i < m_characterMeshes.Length; ++i)
        {
            m_characterMeshes[i].transform.Translate(moveBy, 0.0f, 0.0f);

            int direction = (int)Mathf.Sign(moveBy);

            int idx = m_characterSlotIndex[i];

            // The shift follows the sign of moveBy, so the example above raises every slot index
            // by 1.
            int targetIdx = idx + (wholeNumSpots * direction);
            if ((direction > 0 && targetIdx > m_rightMostSlotIndex) ||
                (direction < 0 && targetIdx < m_leftMostSlotIndex))
            {
                // This is the model's offset from where the overshooting slot would be. With 5
                // characters, a model in slot 2 now at x = 7.6 targets slot 3 at 9, so the offset
                // is -1.4.
                float offset = m_characterMeshes[i].transform.position.x - (targetIdx * k_offsetBetweenCharacters);

                targetIdx = Wrap(targetIdx, m_leftMostSlotIndex, m_rightMostSlotIndex);

                float targetX = (targetIdx * k_offsetBetweenCharacters) + offset;

                // The wrapped model keeps that offset at its new slot. In the example it moves to
                // slot -2 at -6 - 1.4 = -7.4.
                m_characterMeshes[i].gameObject.transform.position = new Vector3(targetX, k_carouselYPos, 0.0f);
            }

            // Sorting uses the slot index from before this call: slot 0 draws on top and models
            // further out draw behind.
            m_characterMeshes[i].sortingOrder = -Mathf.Abs(m_characterSlotIndex[i]);
            m_characterMeshes[i].gameObject.transform.localScale = CalcScaleBasedOnPosition(i);

            m_characterSlotIndex[i] = targetIdx;
        }
    }

    private void StartSnapping()
    {
        m_state = State.SNAPPING;
    }

    /// <summary>
    /// The name label and each character's lock icon are refreshed every frame whatever the state.
    /// </summary>
    public void UpdateUniversal()
    {
        m_nameText.text = CharacterUtils.CharacterToDisplayName(GetSelectableCharacter());

        LockBank lockBank = LockBank.GetInstance();
        for (int i = 0; i < m_characterMeshes.Length; ++i)
        {
            Characters character = (Characters)i;

            m_characterLocks[i].SetActive(lockBank.IsLocked(CharacterUtils.CharacterToName(character)));
        }

        if (m_state == State.SNAPPING)
        {
            // The flick phase hands over to the lerp snap once speed drops below 0.1 units/s.
            if (Mathf.Abs(m_velocity) < k_minCharacterScale)
            {
                for (int i = 0; i < m_characterMeshes.Length; ++i)
                {
                    // Snap to closest int multiple of the offset
                    int slotIdx = m_characterSlotIndex[i];
                    // Each frame closes a deltaTime * 5 fraction of the gap to the slot position,
                    // about 8% at 60 fps, so the approach slows as it nears.
                    m_characterMeshes[i].gameObject.transform.position = Vector3.Lerp(m_characterMeshes[i].gameObject.transform.position, new Vector3(slotIdx * k_offsetBetweenCharacters, k_carouselYPos, 0.0f), Time.deltaTime * 5.0f);
                    m_characterMeshes[i].gameObject.transform.localScale = CalcScaleBasedOnPosition(i);
                }

                // Only the model of character 0 is checked; snapping ends when it is within 0.1
                // units of its slot.
                if(Mathf.Abs(m_characterMeshes[0].transform.localPosition.x - (m_characterSlotIndex[0] * k_offsetBetweenCharacters)) <= k_minCharacterScale)
                {
                    m_state = State.IDLE;
                }
            }
            else
            {
                // Speed decays by 10% per update, so 20 goes to 18 and then 16.2 until it falls
                // under the threshold above.
                MoveCarousel(m_velocity * Time.deltaTime);
                m_velocity *= 0.9f;
            }
        }
        else if(m_state == State.SPINNING)
        {
            // The check comes before moving, so the frame that reaches the target moves nothing
            // further.
            if (m_currentSpinDist >= m_targetSpinDist)
            {
                m_state = State.IDLE;
                return;
            }

            // The spin travels at 12 units/s, and the last step is clipped to what remains. A
            // 6-unit spin takes about 30 frames at 60 fps.
            float lerpDelta = Mathf.Min(12.0f * Time.deltaTime, m_targetSpinDist - m_currentSpinDist);
            m_currentSpinDist += lerpDelta;
            MoveCarousel(lerpDelta * m_spinDirection * -1.0f);
        }
    }

    private Vector3 CalcScaleBasedOnPosition(int index)
    {
        // Scale shrinks from 0.5 at the centre toward 0.1 at half a revolution away, and the
        // unclamped t extrapolates beyond that. With 5 characters, x = 3 gives t = 3 / 7.5 = 0.4
        // and a scale of 0.34 on each axis.
        return Vector3.SlerpUnclamped(Vector3.one * k_maxCharacterScale, Vector3.one * k_minCharacterScale, Mathf.Abs(m_characterMeshes[index].gameObject.transform.position.x / (m_fullRevolutionSpinDist * 0.5f)));
    }
}
