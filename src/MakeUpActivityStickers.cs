/*
 * Lets the player place, drag, pinch-scale and twist face stickers on a character avatar.
 * Selecting an item spawns a sticker attached to the head bone. A press picks the topmost sticker
 * under the finger, and OnUpdate eases it toward a target offset in head-bone space while
 * two-finger input changes its scale and rotation. On release the sticker stays attached if it
 * lies inside a box around the head; otherwise its attachment is freed. One score unit is added
 * either way.
 */
using UnityEngine;

using LordeRix;

public class MakeUpActivityStickers : IMakeUpActivity
{
    // fields - tweakable
    private static readonly Vector3 k_headOffset = new Vector3(0f, 4.5f, 0f);
    private const string k_stickerPrefabPath = "Prefabs/MakeUp/MakeUpSticker";
    private const string k_stickerAtlas = "MakeUpStickers";

    // stickers are placed onto the face region
    private const float k_headHalfWidth = 4.25f;
    /// <summary>
    /// Together with k_headOffset, these half-sizes define the box around the head that OnInputUp
    /// tests against.
    /// </summary>
    private const float k_headHalfHeight = 6f;
    /// <summary>
    /// World units added to the finger's y, so the dragged sticker sits above the touch point.
    /// </summary>
    private const float k_stickerFingerOffset = 0.5f;

    // object references
    private CharacterAvatar m_avatar;
    private GameObject m_stickerPrefab;

    // object references - cached for runtime
    private MakeUpSticker m_draggingSticker;
    private int m_stickerPhysicsLayer;
    private Spine.Bone m_headBone;

    // general state
    private Vector3 m_targetPos;
    /// <summary>
    /// Null until a two-finger gesture starts, so the first frame records a baseline instead of
    /// making a jump.
    /// </summary>
    private float? m_previousInputScale;
    private float? m_previousInputRotation;

    // services
    ActivityValidationService m_validationService;

    // constructor
    public MakeUpActivityStickers(CharacterAvatar avatar)
    {
        m_avatar = avatar;
        m_stickerPrefab = Resources.Load<GameObject>(k_stickerPrefabPath);

        m_stickerPhysicsLayer = LayerMask.NameToLayer("Sticker");
        m_headBone = m_avatar.SkeletonAnim.Skeleton.FindBone("head");

        m_uiButtonEngager = new UIButtonEngager(this);
    }

    // interface IMakeUpActivity
    public bool SupportsActivityType(MakeUpActivityType type)
    {
        return type == MakeUpActivityType.STICKERS;
    }

    public void OnStart()
    {
        // OnStart must run before any release, because OnInputUp scores through this service.
        m_validationService = LocalDirector.GetInstance().GetService<ActivityValidationService>();
    }

    public void OnItemSelected(string selectedItemId, LockBank.LockType lockedByType, bool automaticSelection)
    {
        // Nothing is added when the avatar refuses more stickers.
        if (!m_avatar.Attachments.CanAddSticker)
            return;
        
        // Multi-touch is needed for the pinch and twist in OnUpdate; OnStop turns it off again.
        if (!Input.multiTouchEnabled)
            Input.multiTouchEnabled = true;

        GameObject stickerObject = GameObject.Instantiate(m_stickerPrefab) as GameObject;
        stickerObject.hideFlags = HideFlags.HideInHierarchy;
        stickerObject.transform.localPosition = Vector3.zero;
        stickerObject.GetComponentInChildren<UISpriteSetter>().SetSprite(selectedItemId);

        BoneAttachment boneAttachment = new BoneAttachment(stickerObject.transform, m_avatar.SkeletonAnim, "head");
        MakeUpSticker makeUpSticker = stickerObject.GetComponent<MakeUpSticker>();
        makeUpSticker.Attachment = boneAttachment;
        makeUpSticker.ImageName = selectedItemId;
        makeUpSticker.Atlas = k_stickerAtlas;
        // One more than the current sticker count, so a new sticker sorts above the existing ones.
        // For example, with three stickers it gets order 4.
        makeUpSticker.SortingOrder = m_avatar.Attachments.Stickers.Count + 1;
        makeUpSticker.SetSortingOrder(m_avatar.SortingOrder);

        // Registered in both lists; OnInputDown finds stickers through Stickers.
        m_avatar.Attachments.Attachments.Add(boneAttachment);
        m_avatar.Attachments.Stickers.Add(makeUpSticker);
    }

    public void OnInputDown(Vector2 screenPosition)
    {
        LocalDirector.GetInstance().GetService<FlowService>().TryExternalEngage(m_uiButtonEngager);

        if (m_draggingSticker == null)
        {
            // All hits are collected and the one with the highest SortingOrder wins. For example,
            // overlapping stickers with orders 2 and 5 under the finger select order 5. A hit
            // matches a sticker when its collider is the sticker's first child.
            RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(screenPosition), float.MaxValue, 1 << m_stickerPhysicsLayer);
            for (int i = 0; i < hits.Length; i++)
            {
                RaycastHit hit = hits[i];
                MakeUpSticker tempSticker = m_avatar.Attachments.Stickers.Find(x => x.transform.GetChild(0) == hit.collider.transform);

                if (tempSticker != null)
                {
                    if (m_draggingSticker == null || m_draggingSticker.SortingOrder < tempSticker.SortingOrder)
                    {
                        m_draggingSticker = tempSticker;
                    }
                }
            }

            // Computed even when nothing was hit, but OnUpdate ignores it while no sticker is
            // being dragged.
            m_targetPos = CalculateTargetPos(screenPosition);
        }
    }

    public void OnInputDragged(Vector2 screenPosition)
    {
        if (m_draggingSticker == null)
            return;

        m_targetPos = CalculateTargetPos(screenPosition);
    }

    private Vector3 CalculateTargetPos(Vector2 screenPosition)
    {
        // The touch point is moved into the skeleton's local space, made relative to the head bone
        // and rotated back by the bone's world rotation. This gives an offset in the head bone's
        // frame, which OnUpdate eases PositionOffset toward. z is set to zero.
        Quaternion headRotation = Quaternion.Euler(0f, 0f, m_headBone.WorldRotationX);
        Quaternion inverseHeadRotation = Quaternion.Inverse(headRotation);
        Vector3 worldPosition = Camera.main.ScreenToWorldPoint(screenPosition);
        worldPosition.y += k_stickerFingerOffset;  // doesn't cover her up
        Vector3 targetPos =
            inverseHeadRotation *
            ((m_avatar.SkeletonAnim.transform.InverseTransformPoint(worldPosition)) -
            new Vector3(m_headBone.worldX, m_headBone.worldY));
        targetPos.z = 0;
        return targetPos;
    }

    public void OnInputUp()
    {
        // Disengage runs even when no sticker is being dragged, matching the engage made on every
        // press.
        LocalDirector.GetInstance().GetService<FlowService>().ExternalDisengage(m_uiButtonEngager);

        if (m_draggingSticker == null)
            return;
       
        // The box test is done in world space. For example, with the head bone at world (0, 10)
        // the centre is (0, 14.5), so x must lie in [-4.25, 4.25] and y in [8.5, 20.5].
        Vector3 headPosition = m_avatar.SkeletonAnim.transform.TransformPoint(new Vector3(m_headBone.worldX, m_headBone.worldY, 0f)) + k_headOffset;
        Vector3 stickerPosition = m_draggingSticker.transform.position; // in world space
        bool stickOnFace =
            stickerPosition.x >= headPosition.x - k_headHalfWidth &&
            stickerPosition.x <= headPosition.x + k_headHalfWidth &&
            stickerPosition.y >= headPosition.y - k_headHalfHeight &&
            stickerPosition.y <= headPosition.y + k_headHalfHeight;

        // A sticker dropped outside the box has its attachment set to FREE.
        if (!stickOnFace)
            m_draggingSticker.Attachment.SetState(Attachment.AttachmentState.FREE);

        {
            string soundEvent = stickOnFace ? "SFX_Tool_Use_STICKERS" : "SFX_Tool_Use_STICKERS_Remove";
            GlobalDirector.Service<AudioService>().Play2DSound(soundEvent, 0);
        }

        // Score is added whether the sticker stayed on or was freed.
        m_validationService.AddScoreToSubTask(
            1f,
            "MakeUp_STICKERS",
            m_draggingSticker.transform.position
        );

        m_draggingSticker = null;
        m_previousInputScale = null;
        m_previousInputRotation = null;
    }

    public void OnUpdate()
    {
        if (m_draggingSticker == null)
            return;

        // Closes dt times 10 of the remaining gap each frame; at dt = 0.05 the offset covers half
        // the distance.
        m_draggingSticker.Attachment.PositionOffset = Vector3.Lerp(m_draggingSticker.Attachment.PositionOffset, m_targetPos, LordeRix.Time.getDeltaTime(TimeChannel.GAME) * 10f);

        if (Input.touchCount > 1)
        {
            // calculate scale
            Vector3 pos1 = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
            Vector3 pos2 = Camera.main.ScreenToWorldPoint(Input.GetTouch(1).position);
            Vector3 posDiff = pos1 - pos2;

            float currentInputMagnitude = posDiff.magnitude;

            if (!m_previousInputScale.HasValue)
                m_previousInputScale = currentInputMagnitude;

            // Scale follows the change in finger spacing in world units, times 0.3, clamped to the
            // range 0.5 to 2. For example, spacing that grows from 2 to 3 adds 0.3, taking the
            // scale from 1.0 to 1.3. Only x of the current scale is read, and the result is
            // applied to all axes.
            float inputDiff = (currentInputMagnitude - m_previousInputScale.Value) * 0.3f;

            float targetScale = Mathf.Clamp(m_draggingSticker.Attachment.ScaleOffset.x + inputDiff, 0.5f, 2f);
            m_draggingSticker.Attachment.ScaleOffset = targetScale * Vector3.one;

            m_previousInputScale = currentInputMagnitude;

            // calculate rotation
            Vector2 diff = Input.GetTouch(0).position - Input.GetTouch(1).position;
            float inputTotalRotation = 57.29578f * Mathf.Atan2(diff.y, diff.x); // x57.29578 = RADIANS_TO_DEGREES
            
            if (!m_previousInputRotation.HasValue)
                m_previousInputRotation = inputTotalRotation;

            // Only the change in the angle of the line between the fingers since the last frame is
            // added to z, so the sticker turns on from the rotation it already has.
            float inputDelta = inputTotalRotation - m_previousInputRotation.Value;

            Vector3 itemRotation = m_draggingSticker.Attachment.RotationOffset.eulerAngles;
            itemRotation.z += inputDelta;
            m_draggingSticker.Attachment.RotationOffset = Quaternion.Euler(itemRotation);

            m_previousInputRotation = inputTotalRotation;
        }
        else
        {
            // Falling below two touches clears the baselines, so the next pinch starts fresh.
            m_previousInputScale = null;
            m_previousInputRotation = null;
        }
    }

    public void OnStop()
    {
        // Undoes the multi-touch enable made in OnItemSelected.
        Input.multiTouchEnabled = false;
    }

    private IFlowServiceExternalEngage m_uiButtonEngager;
    private class UIButtonEngager : IFlowServiceExternalEngage
    {
        private MakeUpActivityStickers m_activity;

        public UIButtonEngager(MakeUpActivityStickers activity)
        {
            m_activity = activity;
        }

        public string GetName()
        {
            // The atlas name is reused as the engager's name.
            return k_stickerAtlas;
        }

        public void OnForcedDisengage()
        {
            // A forced disengage runs the normal release path, which ends any drag in progress.
            m_activity.OnInputUp();
        }
    }
}
