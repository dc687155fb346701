/*
 * Hand activity for putting rings on the customer's hand and moving them between fingers.
 * Selecting an item adds a ring and scores the "Nails_Rings" subtask. A press on a collider in the
 * "Sticker" layer detaches that ring for dragging, and OnUpdate eases it toward the pointer while
 * a shared hint object marks where it would land. On release the ring goes to the closest vacant
 * ring bone, or is set free when none is vacant. OnStart must run first, since it fetches the
 * scene controller and validation service.
 */
using UnityEngine;

using Spine.Unity;

public class HandActivityRings : IHandActivity
{
    private const string                    k_stickerPrefabPath = "Prefabs/Nails/HandRingHint";
    private const float                     k_stickerFingerOffset = 0.5f;

    private NailsSceneController            m_sceneController;
    private GameObject                      m_hintPrefab;
    private MakeUpSticker                   m_draggingRing;
    private GameObject                      m_draggingHint;
    private int                             m_stickerPhysicsLayer;

    private Spine.Bone                      m_headBone;
    private Vector3                         m_targetPos;

    private ActivityValidationService       m_validationService;

    public HandActivityRings()
    {
        // The hint is created once per activity instance and reused for every drag. It starts
        // hidden and uses the hand's ring scale.
        m_hintPrefab = Resources.Load<GameObject>(k_stickerPrefabPath);
        m_stickerPhysicsLayer = LayerMask.NameToLayer("Sticker");

        m_draggingHint = GameObject.Instantiate(m_hintPrefab);
        m_draggingHint.transform.localScale = CharacterHand.k_ringScale;
        m_draggingHint.SetActive(false);
    }

    public bool SupportsActivityType(HandActivityType type)
    {
        return type == HandActivityType.RINGS;
    }

    public void OnStart()
    {
        m_sceneController = GameObject.FindObjectOfType<NailsSceneController>();
        m_validationService = LordeRix.LocalDirector.GetInstance().GetService<ActivityValidationService>();
    }

    public void OnItemSelected(string selectedItemId)
    {
        // The sound plays on every selection, but score is added only when AddRing returned an
        // object. The score is placed at that ring's position.
        GameObject ringObj = m_sceneController.CustomerHandAvatar.Hand.AddRing(selectedItemId);
        LordeRix.GlobalDirector.Service<LordeRix.AudioService>().Play2DSound("SFX_Tool_Use_JEWELLERY");
        if (ringObj != null)
        {
            m_validationService.AddScoreToSubTask(1.0f, "Nails_Rings", ringObj.transform.position);
        }
    } 

    public void OnInputDown(Vector2 screenPosition)
    {
        RaycastHit hit;
        // The mask 1 << layer index restricts the ray to the "Sticker" layer. Raycast reports only
        // the nearest hit along it.
        bool castResult = Physics.Raycast(Camera.main.ScreenPointToRay(screenPosition), out hit, float.MaxValue, 1 << m_stickerPhysicsLayer);
        if (castResult)
        {
            // The collider sits on a child, so the MakeUpSticker is read from its parent. The ring
            // is then removed from the hand and its attachment switched to STATIC for the duration
            // of the drag.
            m_draggingRing = hit.collider.transform.parent.GetComponent<MakeUpSticker>();
            m_sceneController.CustomerHandAvatar.Hand.RemoveRing(m_draggingRing);
            m_draggingRing.Attachment.SetState(Attachment.AttachmentState.STATIC);

            // Setting the target on press lets OnUpdate begin easing the ring toward the pointer
            // on the next frame.
            m_targetPos = CalculateTargetPos(screenPosition);

            // The hint takes the dragged ring's sprite key so the preview shows the same ring.
            m_draggingHint.GetComponentInChildren<LordeRix.UISpriteSetter>().SetSprite(m_draggingRing.transform.GetComponentInChildren<LordeRix.UISpriteSetter>().m_key);

            m_draggingHint.SetActive(true);

            TutorialBank.GetInstance().ProcessMessage("RingDragStarted");
        }
    }

    public void OnInputDragged(Vector2 screenPosition)
    {
        if (m_draggingRing == null)
        {
            return;
        }
        m_targetPos = CalculateTargetPos(screenPosition);

        UpdateHintState();
    }

    private Vector3 CalculateTargetPos(Vector2 screenPosition)
    {
        Vector3 screenPos = Camera.main.ScreenToWorldPoint(screenPosition);
        // Raises the target by k_stickerFingerOffset (0.5 world units) so the ring sits above the
        // touch point, and flattens z to 0.
        screenPos.y += k_stickerFingerOffset;
        screenPos.z = 0;
        return screenPos;
    }

    private void UpdateHintState()
    {
        // GetClosestVacantIndexedRingBone returns -1 when no bone qualifies. The hint is shown
        // only for a real index.
        int closest = m_sceneController.CustomerHandAvatar.Hand.GetClosestVacantIndexedRingBone(m_targetPos);
        m_draggingHint.SetActive(!(closest == -1));
    }

    private void UpdateHintPosition()
    {
        int closest = m_sceneController.CustomerHandAvatar.Hand.GetClosestVacantIndexedRingBone(m_targetPos);
        if (closest != -1)
        {
            Spine.Bone ringBone = m_sceneController.CustomerHandAvatar.Hand.GetIndexedRingBone(closest);
            // Spine bone world coordinates are relative to the skeleton, so position and rotation
            // are passed through the SkeletonAnim transform to reach scene space.
            Vector3 localPosition = new Vector3(ringBone.worldX, ringBone.worldY, 0);
            Quaternion localRotation = Quaternion.Euler(0f, 0f, ringBone.WorldRotationX);

            m_draggingHint.transform.position = m_sceneController.CustomerHandAvatar.SkeletonAnim.transform.TransformPoint(localPosition);
            m_draggingHint.transform.rotation = m_sceneController.CustomerHandAvatar.SkeletonAnim.transform.rotation * localRotation;
        }
    }

    public void OnInputUp()
    {
        if (m_draggingRing == null)
        {
            return;
        }
        // The drop uses the last target position, not the ring's eased position. For -1 the ring
        // is set FREE with the removal sound; otherwise it is reattached at the named bone.
        int closest = m_sceneController.CustomerHandAvatar.Hand.GetClosestVacantIndexedRingBone(m_targetPos);
        if (closest == -1)
        {
            m_draggingRing.Attachment.SetState(Attachment.AttachmentState.FREE);
            LordeRix.GlobalDirector.Service<LordeRix.AudioService>().Play2DSound("SFX_Tool_Use_JEWELLERY_Remove");
        }
        else
        {
            m_sceneController.CustomerHandAvatar.Hand.ReattachRing(m_draggingRing, m_sceneController.CustomerHandAvatar.Hand.GetIndexedRingBoneName(closest));
            LordeRix.GlobalDirector.Service<LordeRix.AudioService>().Play2DSound("SFX_Tool_Use_JEWELLERY");
        }
            
        // Clearing the ring ends the drag, so later drag and release events return early until a
        // press hits another ring.
        m_draggingRing = null;
        m_draggingHint.SetActive(false);

        TutorialBank.GetInstance().ProcessMessage("RingDragEnded");
    }

    public void OnUpdate()
    {
        if (m_draggingRing != null)
        {
            // Lerp with t = deltaTime × 10 covers a fraction of the remaining gap each frame:
            // about 0.167 at 60 fps, so the ring eases in. Lerp clamps t, so a deltaTime of 0.1 or
            // more lands the ring on the target in one frame.
            m_draggingRing.transform.position = Vector3.Lerp(m_draggingRing.transform.position, m_targetPos, LordeRix.Time.getDeltaTime(TimeChannel.GAME) * 10.0f);
        }

        if (m_draggingHint != null)
        {
            if (m_draggingHint.activeSelf)
            {
                UpdateHintPosition();
            }
        }
    }

    public void OnStop()
    {
    }
    
}
