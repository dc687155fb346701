/*
 * Lets the player pick up an accessory on the active customer's avatar, drag it with one finger,
 * and rotate and scale it with two. On release it attaches the accessory to the nearest front hair
 * strand or to the head bone, or leaves it loose. UpdateInput hit-tests accessories until one is
 * selected and then moves it each frame, while Select and Deselect bracket that drag and own the
 * glow object. Activate must run before any input, because UpdateInput and Deselect read the
 * avatar and accessory list it fetches. A forced disengage from the flow service ends the gesture
 * through the same EndInput path as lifting the finger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LordeRix;
using Spine.Unity;

public class AccessoryTool : HairTool
{
	/// <summary>
	/// Per-frame input snapshot; with fewer than two touches only position is filled and gesture,
	/// rotation and scale stay zero.
	/// </summary>
	public struct InputData
	{
		public Vector2 position;
		public Vector2 gesture;
		public float rotation;
		public float scale;

		public static InputData Create(Vector2 in_inputPosition, Camera worldCamera)
		{
			InputData data = new InputData();
			data.position = in_inputPosition;

			// Only the multi-touch path converts the first touch to world space; with one touch
			// the caller's position is kept as given.
			if (Input.touchCount > 1)
			{
                if (worldCamera == null)
                {
                    worldCamera = Camera.main;
                }
                data.position = worldCamera.ScreenToWorldPoint(Input.GetTouch(0).position);
				data.gesture = Input.GetTouch(0).position - Input.GetTouch(1).position;
				// Angle of the two-finger vector in degrees, doubled; e.g. gesture (0, 100) gives
				// atan2 of 90 degrees, so rotation is 180. Only frame-to-frame differences are
				// applied.
				data.rotation = 180 / Mathf.PI * Mathf.Atan2(data.gesture.y, data.gesture.x) * k_rotateFactor;
				// Finger spread scaled down; a spread of 200 screen units gives 2.0, and
				// UpdateInput adds the change since the previous frame to the local scale.
				data.scale = data.gesture.magnitude * k_scaleFactor;
			}
			return data;
		}
	}

	private const float k_hairAttachmentScore = 1.0f;
	private const float k_bodyAttachmentScore = 1.0f;
	/// <summary>
	/// Squared radius, so the head catch zone reaches 4 world units from the offset head point.
	/// </summary>
	private const float k_sqrHeadRadius = 16.0f;
	private const float k_scaleFactor = 0.01f;
	private const float k_rotateFactor = 2.0f;
	private const float k_sqrPositionThreshhold = 0.010000001f;
	/// <summary>
	/// Release speed above which the accessory is thrown free; also reused as the per-second lerp
	/// rate while dragging.
	/// </summary>
	private const float k_throwThreshold = 10.0f;
	private const string k_glowPrefab = "Prefabs/AccessoryGlow";
	private static readonly Vector2 k_positionOffset = new Vector2(0, 1.5f);
	private static readonly Vector3 k_headOffset = new Vector3(0, 2.5f, 0);
	private GameObject m_glowPrefab;
	private GameObject m_glowInstance;

	private List<Accessory> m_accessories;
	private InputData m_previousInput;
	private bool m_tap;
	private Accessory m_selected;
	private CharacterAvatar m_avatar;
	private IFlowServiceExternalEngage m_uiButtonEngager;
	private DraggableTable m_table;
	private Vector3 m_rewardSource;

	public AccessoryTool() {
		m_uiButtonEngager = new UIButtonEngager(this);
		m_glowPrefab = Resources.Load<GameObject>(k_glowPrefab);
	}

	public override Vector3 GetRewardSource(){
		return m_rewardSource;
	}

	/// <summary>
	/// Selecting another accessory first runs Deselect on the current one, which may attach it. The
	/// glow is parented without keeping its world position and sorted one step behind the
	/// accessory, and STATIC stops the attachment from moving it while dragged.
	/// </summary>
	public void Select(Accessory in_accessory)
	{
		if (m_selected != null)
		{
			Deselect();
		}

		m_glowInstance = GameObject.Instantiate(m_glowPrefab);
		m_glowInstance.transform.SetParent(in_accessory.transform, false);
		m_glowInstance.SetActive(true);
		m_glowInstance.GetComponent<SpriteRenderer>().sortingOrder = in_accessory.GetComponent<SpriteRenderer>().sortingOrder - 1;
		m_selected = in_accessory;
		m_selected.Attachment.SetState(Attachment.AttachmentState.STATIC);
	}

	/// <summary>
	/// Resolves the released accessory in priority order: tapped or thrown, hair strand, head bone,
	/// free. m_selected is null on every return path.
	/// </summary>
	public void Deselect()
	{
		if (m_selected == null)
		{
			return;
		}

		GameObject.Destroy(m_glowInstance);
		// A tap or a fast release lets the accessory fall free with no attach attempt, no score
		// and no sound.
		if (m_tap || m_selected.Attachment.Velocity.magnitude > k_throwThreshold)
		{
			m_selected.Attachment.SetState(Attachment.AttachmentState.FREE);
			m_selected = null;
			return;
		}

		HairService hairService = LocalDirector.GetInstance().GetService<HairService>();
		Vector3 accessoryPosition = m_selected.transform.position;
		Attachment attachment = null;

		// HAIR
		if (m_selected.Type != Accessory.AccessoryType.HEAD)
		{
			// Runs for every type but HEAD. data is reused for each root and copied into
			// strandData only on a hit nearer than the best so far; starting at infinity lets the
			// first hit win.
			List<HairRoot> roots = hairService.HairRoots;
			HairInputData data = new HairInputData();
			HairInputData strandData = new HairInputData{distance = float.PositiveInfinity};
			for (int i = 0; i < roots.Count; i++)
			{
				// Only default strands take accessories
				if (roots[i].StrandType != HairStrand.StrandType.FRONT)
					continue;
				
				if(roots[i].CalculateHairInputData(accessoryPosition, ref data, 0, 0) && data.distance < strandData.distance)
				{
					strandData = data;			
				}
			}

			if (strandData.strand != null)
			{
				attachment = new HairAttachment(m_selected.transform, strandData.strand, strandData.length);
				m_rewardSource = m_selected.transform.position;
				AddScore(k_hairAttachmentScore);
			}
		}

		// BODY
		if ((attachment == null) && (m_selected.Type != Accessory.AccessoryType.HAIR))
		{
			// Tried only when no strand took the accessory and the type is not HAIR; the Spine
			// head bone is moved into world space and compared in 2D against the raised head
			// point.
			SkeletonAnimation skeletonAnimation = m_avatar.AnimController.Animation;
			Spine.Bone head = skeletonAnimation.Skeleton.FindBone("head");
			if (head != null)
			{
				Vector3 modelPosition = skeletonAnimation.transform.TransformPoint(new Vector3(head.worldX, head.worldY, 0));
				if (((Vector2)(modelPosition + k_headOffset - m_selected.transform.position)).sqrMagnitude < k_sqrHeadRadius)
				{
					attachment = new BoneAttachment(m_selected.transform, m_avatar.AnimController.Animation, head);
					AddScore(k_bodyAttachmentScore);
				}
			}
		}

		// FREE
		if (attachment == null)
		{
			// Nothing attached: the accessory keeps its current attachment object but is set
			// loose.
			m_selected.Attachment.SetState(Attachment.AttachmentState.FREE);
			GlobalDirector.Service<AudioService>().Play2DSound("SFX_Tool_Use_ACCESSORY_Remove");
		}
		else
		{
			// Swaps the old attachment out of the avatar's list for the new one, so the avatar
			// tracks one entry per accessory.
			m_avatar.Attachments.Attachments.Remove(m_selected.Attachment);
			m_selected.Attachment = attachment;
			m_selected.SetSortingOrder(m_avatar.SortingOrder);
			m_avatar.Attachments.Attachments.Add(attachment);
			PlayAudio();
		}

		m_selected = null;
	}

	public override Tool HairToolType { get { return Tool.ACCESSORY; } }

	/// <summary>
	/// Binds to the active customer's avatar and the DraggableTable in the scene; multi-touch is on
	/// only while this tool is active.
	/// </summary>
	public override void Activate()
	{
		CharacterAvatarService avatarService = LocalDirector.GetInstance().GetService<CharacterAvatarService>();
		m_avatar = avatarService.TryGetAvatar(GlobalDirector.Service<GameService>().GetGame().GetActiveCustomer().GetCharacter());
		m_accessories = m_avatar.Attachments.Accessories;
		m_table = GameObject.FindObjectOfType<DraggableTable>();
		Input.multiTouchEnabled = true;
	}

	public override void Deactivate()
	{
		m_avatar = null;
		m_accessories = null;
		Input.multiTouchEnabled = false;
	}

	/// <summary>
	/// Claims the UI flow, stops table dragging and pose mode, and treats the press as a tap until
	/// movement proves otherwise.
	/// </summary>
	public override void BeginInput()
	{
		LocalDirector.GetInstance().GetService<FlowService>().TryExternalEngage(m_uiButtonEngager);
		m_table.EnableDragging(false);
		m_tap = true;
		m_previousInput = new InputData();
		CharacterAnimationService eventService = LocalDirector.GetInstance().GetService<CharacterAnimationService>();
		if (eventService != null)
		{
			eventService.SetPoseMode(false);
		}
	}

	/// <summary>
	/// Reverses BeginInput; a held accessory is resolved through Deselect, otherwise the avatar is
	/// told to pose.
	/// </summary>
	public override void EndInput()
	{
		LocalDirector.GetInstance().GetService<FlowService>().ExternalDisengage(m_uiButtonEngager);
		m_table.EnableDragging(true);

		CharacterAnimationService eventService = LocalDirector.GetInstance().GetService<CharacterAnimationService>();
		if (eventService != null)
		{
			eventService.SetPoseMode(true);
		}

		if (m_selected != null)
		{
			Deselect();
		}
		else if (eventService != null)
		{
			eventService.HandleEvent(CharacterAnimationService.EventTrigger.POSE);
		}
	}

	/// <summary>
	/// Without a selection, accessories are hit-tested from the end of the list backward, so the
	/// last listed wins an overlap.
	/// </summary>
	public override void UpdateInput(Vector2 in_inputPosition, List<HairInputData> in_inputData)
	{
		m_rewardSource = in_inputPosition;
		if (m_selected == null)
		{
			int count = m_accessories.Count;

			while (count-- > 0)
			{
				if (m_accessories[count].Collider.OverlapPoint(in_inputPosition))
				{
					Select(m_accessories[count]);
					m_previousInput = InputData.Create(in_inputPosition, Camera.main);
					break;
				}
			}
		}
		else
		{
			float time = LordeRix.Time.getDeltaTime(TimeChannel.GAME);
			InputData data = InputData.Create(in_inputPosition, Camera.main);

			// Movement past the squared threshold or any second finger ends tap mode for the rest
			// of the gesture.
			if ((data.position - m_previousInput.position).sqrMagnitude >= k_sqrPositionThreshhold || data.scale != 0)
			{
				m_tap =  false;
			}
			
			if (!m_tap)
			{
				Transform transform = m_selected.transform;
				// With a delta time of 0.02 s, each frame closes 0.2 of the distance to the lifted
				// target.
				transform.position = Vector2.Lerp(transform.position, data.position + k_positionOffset + m_selected.Offset, time * k_throwThreshold);
				// Needs two fingers in both this and the previous frame, so the first two-finger
				// frame only sets the baseline.
				if ((data.scale > 0) && (m_previousInput.scale > 0))
				{
					transform.Rotate(0, 0, data.rotation - m_previousInput.rotation);
					// Uniform scale clamped between ScaleLimits.x and ScaleLimits.y.
					float newScale = Mathf.Clamp(transform.localScale.x + (data.scale - m_previousInput.scale), m_selected.ScaleLimits.x, m_selected.ScaleLimits.y);
					transform.localScale = new Vector3(newScale, newScale, 1.0f);
				}

				// Only advances once dragging starts, so tap detection measures from the selection
				// point.
				m_previousInput = data;
			}
		}
	}
    
    public override string GetRewardName()
    {
        return "HairTool_Accessory";
    }
    
    public override bool ShouldTrackDefaultUsageForMetrics()
    {
        return false;
    }

    private class UIButtonEngager : IFlowServiceExternalEngage
    {
        private AccessoryTool m_tool;

        public UIButtonEngager(AccessoryTool tool)
        {
            m_tool = tool;
        }

        public string GetName()
        {
            return "AccessoryTool";
        }

        public void OnForcedDisengage()
        {
            m_tool.EndInput();
        }
    }
}
