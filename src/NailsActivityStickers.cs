/*
 * Nail activity for placing stickers on the nail view and moving, pinch-scaling and twisting them.
 * Each selection instantiates a sticker, attaches it to the nail view through a
 * TransformAttachment and adds it to the view's lists. A press picks the top-most sticker hit, and
 * OnUpdate eases it toward the pointer and applies two-finger gestures. On release the sticker is
 * kept or set free depending on the nail mesh bounds. Presses engage the flow service through
 * UIButtonEngager.
 */
using UnityEngine;

public class NailsActivityStickers : INailsActivity
{
    private const string                    k_stickerPrefabPath = "Prefabs/MakeUp/MakeUpSticker";
    private const string                    k_stickerAtlas = "NailAccessories";
    private const float                     k_stickerFingerOffset = 0.5f;      
    private const float                     k_stickerInitialScale = 1.875f;      
    private const float                     k_stickerMinScale = 1.25f;      
    private const float                     k_stickerMaxScale = 4f;      

    private NailsSceneController            m_sceneController;
    private GameObject                      m_stickerPrefab;
    private MakeUpSticker                   m_draggingSticker;
    private int                             m_stickerPhysicsLayer;

    private Spine.Bone                      m_headBone;
    private Vector3                         m_targetPos;

    private float?                          m_previousInputScale = null;
    private float?                          m_previousInputRotation = null;

    private ActivityValidationService       m_validationService;
    private string                          m_rewardSuffix;
    private IFlowServiceExternalEngage      m_uiButtonEngager;

    /// <summary>
    /// The constructor needs the scene controller already loaded.
    /// </summary>
    public NailsActivityStickers()
    {
        m_sceneController = GameObject.FindObjectOfType<NailsSceneController>();
        m_stickerPrefab = Resources.Load<GameObject>(k_stickerPrefabPath);
        m_stickerPhysicsLayer = LayerMask.NameToLayer("Sticker");
        m_uiButtonEngager = new UIButtonEngager(this);
    }

    public bool SupportsActivityType(NailsActivityType type)
    {
        return type == NailsActivityType.STICKERS;
    }

    public void OnStart()
    {
        m_rewardSuffix = "_"+m_sceneController.CustomerHandAvatar.Nails.GetActiveEditingRegion().ToString().ToLowerInvariant();
        m_validationService = LordeRix.LocalDirector.GetInstance().GetService<ActivityValidationService>();
    }

    public void OnItemSelected(string selectedItemId, LockBank.LockType lockedByType)
    {
        // When CanAddSticker is false the selection is ignored: nothing is created or scored.
        if(!m_sceneController.CustomerNailView.Attachments.CanAddSticker)
        {
            return;
        }

        // Multi-touch is switched on here because the scale and rotation gestures in OnUpdate read
        // two touches.
        if (!Input.multiTouchEnabled)
        {
            Input.multiTouchEnabled = true;
        }
            
        GameObject item = GameObject.Instantiate(m_stickerPrefab);
        item.transform.localPosition = Vector3.zero;
        item.transform.localScale = Vector3.one * k_stickerInitialScale;

        LordeRix.UISpriteSetter spriteSetter = item.GetComponentInChildren<LordeRix.UISpriteSetter>();
        spriteSetter.m_atlas = k_stickerAtlas;
        spriteSetter.SetSprite(selectedItemId);

        TransformAttachment attachment = new TransformAttachment(item.transform, m_sceneController.CustomerNailView.transform);

        MakeUpSticker sticker = item.GetComponent<MakeUpSticker>();
        sticker.Attachment = attachment;
        sticker.ImageName = selectedItemId;
        sticker.Atlas = k_stickerAtlas;
        // Each sticker's order is the current count plus one, so later stickers rank higher: with
        // 3 stickers already present, the new one gets 4. Press picking compares these values.
        sticker.SortingOrder = m_sceneController.CustomerNailView.Attachments.Stickers.Count + 1;
        sticker.SetSortingOrder(m_sceneController.CustomerHandAvatar.SortingOrder);

        m_sceneController.CustomerNailView.Attachments.Attachments.Add(attachment);
        m_sceneController.CustomerNailView.Attachments.Stickers.Add(sticker);

        m_validationService.AddScoreToSubTask(1.0f, "Nails_Stickers" + m_rewardSuffix, sticker.transform.position);
    }

    public void OnInputDown(Vector2 screenPosition)
    {
        // Engagement is tried on every press, even one that hits nothing. OnInputUp always
        // disengages.
        LordeRix.LocalDirector.GetInstance().GetService<FlowService>().TryExternalEngage(m_uiButtonEngager);
        if (m_draggingSticker == null)
        {
            // RaycastAll returns hits in no guaranteed order. The loop therefore keeps the sticker
            // with the highest SortingOrder among them.
            RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(screenPosition), float.MaxValue, 1 << m_stickerPhysicsLayer);

            // bigger number = closer to the screen...

            for (int i=0; i<hits.Length; i++)
            {
                RaycastHit hit = hits[i];
                // A hit counts only when its collider is the first child of a sticker in the
                // view's list. Other objects on the layer are ignored.
                MakeUpSticker sticker = m_sceneController.CustomerNailView.Attachments.Stickers.Find(x => x.transform.GetChild(0) == hit.collider.transform);
                if(sticker != null){
                    if(m_draggingSticker == null || m_draggingSticker.SortingOrder < sticker.SortingOrder)
                    {
                        m_draggingSticker = sticker;
                    }
                }
            }

            // The target is set even when no sticker was picked, but nothing reads it until a
            // sticker is dragged.
            m_targetPos = CalculateTargetPos(screenPosition);
        }
    }

    public void OnInputDragged(Vector2 screenPosition)
    {
        if (m_draggingSticker == null)
        {
            return;
        }
        m_targetPos = CalculateTargetPos(screenPosition);
    }

    private Vector3 CalculateTargetPos(Vector2 screenPosition)
    {
        Vector3 screenWorldPos = Camera.main.ScreenToWorldPoint(screenPosition);
        screenWorldPos.y += k_stickerFingerOffset;
        // The target is expressed in the nail view's local space, matching the PositionOffset that
        // OnUpdate eases toward it.
        Vector3 screenPos = m_sceneController.CustomerNailView.transform.InverseTransformPoint(screenWorldPos);
        screenPos.z = 0;
        return screenPos;
    }

    public void OnInputUp()
    {
        LordeRix.LocalDirector.GetInstance().GetService<FlowService>().ExternalDisengage(m_uiButtonEngager);
        if (m_draggingSticker == null)
        {
            return;
        }

        string audioSFX = "SFX_Tool_Use_STICKERS";

        // The bounds box is centred on NailMeshOrigin, with half sizes equal to the mesh width and
        // height times the view's x scale; both axes use lossyScale.x. Example: width 2, height 3
        // and scale 0.5 give half sizes 0.5 and 0.75. The sticker's world position is tested
        // against it.
        float halfWidth = m_sceneController.CustomerNailView.NailMeshWidth * 0.5f * m_sceneController.CustomerNailView.transform.lossyScale.x;
        float halfHeight = m_sceneController.CustomerNailView.NailMeshHeight * 0.5f * m_sceneController.CustomerNailView.transform.lossyScale.x;
        Vector2 center = m_sceneController.CustomerNailView.NailMeshOrigin;
        Vector3 stickerLocalPos = m_draggingSticker.transform.position;

        bool inBoundsX = stickerLocalPos.x >= center.x - halfWidth && stickerLocalPos.x <= center.x + halfWidth;
        bool inBoundsY = stickerLocalPos.y >= center.y - halfHeight && stickerLocalPos.y <= center.y + halfHeight;

        // Outside the box the sticker is set FREE and the removal sound plays. Inside, it keeps
        // its attachment.
        if (!(inBoundsX && inBoundsY))
        {
            m_draggingSticker.Attachment.SetState(Attachment.AttachmentState.FREE);
            audioSFX = "SFX_Tool_Use_STICKERS_Remove";
        }
        LordeRix.GlobalDirector.Service<LordeRix.AudioService>().Play2DSound(audioSFX);
        m_draggingSticker = null;

        // Gesture baselines are cleared so the next pinch measures from its own first frame.
        m_previousInputScale = null;
        m_previousInputRotation = null;
    }

    public void OnUpdate()
    {
        if (m_draggingSticker != null)
        {
            // The offset covers deltaTime × 10 of the remaining gap per frame, about a sixth at 60
            // fps. It reaches the target in one frame once deltaTime is 0.1 or more.
            m_draggingSticker.Attachment.PositionOffset = Vector3.Lerp(m_draggingSticker.Attachment.PositionOffset, m_targetPos, LordeRix.Time.getDeltaTime(TimeChannel.GAME) * 10.0f);

            if(Input.touchCount > 1)
            {  
              Vector3 worldDelta = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position) - Camera.main.ScreenToWorldPoint(Input.GetTouch(1).position);
              float distance = worldDelta.magnitude;

              if(m_previousInputScale == null)
              {
                  // On the first two-finger frame the baseline equals the current distance, so the
                  // change is 0 and the scale does not jump.
                  m_previousInputScale = distance;
              }

              // Scale changes by a tenth of the change in finger distance in world units. Fingers
              // moving 1 unit further apart add 0.1.
              float diff = (distance - m_previousInputScale.Value) * 0.1f;

              // Limits are divided by the view's scale so the clamp bounds the resulting world
              // size. With a view scale of 0.5, the local scale is kept within 2.5 to 8, which is
              // 1.25 to 4 after the parent.
              float parentScale = 1/m_sceneController.CustomerNailView.transform.lossyScale.x;
              float scale = Mathf.Clamp(m_draggingSticker.Attachment.ScaleOffset.x + diff, k_stickerMinScale * parentScale, k_stickerMaxScale * parentScale);
              m_draggingSticker.Attachment.ScaleOffset = Vector3.one * scale;

              m_previousInputScale = distance;

              Vector2 screenDelta = Input.GetTouch (0).position - Input.GetTouch (1).position;
              // This is the angle of the line between the two touches, in degrees. Its change
              // since the previous frame is added to the z rotation.
              float angle = Mathf.Rad2Deg * Mathf.Atan2 (screenDelta.y, screenDelta.x);

              if(m_previousInputRotation == null)
              {
                  m_previousInputRotation = angle;
              }

              float rotDiff = angle - m_previousInputRotation.Value;

              Vector3 eRot = m_draggingSticker.Attachment.RotationOffset.eulerAngles;
                eRot.z += rotDiff;
              m_draggingSticker.Attachment.RotationOffset = Quaternion.Euler(eRot);

              m_previousInputRotation = angle;
            }
            else
            {
              // With fewer than two touches both baselines reset. Lifting a finger and putting it
              // back starts a fresh gesture.
              m_previousInputScale = null;
              m_previousInputRotation = null;
            }
        }
    }

    public void OnStop()
    {
        // Turns multi-touch off when the activity stops; the next sticker selection turns it back
        // on.
        Input.multiTouchEnabled = false;
    }


    /// <summary>
    /// Engagement handle that names this activity "NailStickers" to the flow service. When the
    /// service forces a disengage, it ends any drag through OnInputUp, which also clears the
    /// gesture baselines.
    /// </summary>
    private class UIButtonEngager : IFlowServiceExternalEngage
    {
        private NailsActivityStickers m_activity;

        public UIButtonEngager(NailsActivityStickers activity)
        {
            m_activity = activity;
        }

        public string GetName( )
        {
            return "NailStickers";
        }

        public void OnForcedDisengage()
        {
            m_activity.OnInputUp();
        }
    }
}
