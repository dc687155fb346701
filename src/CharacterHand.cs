/*
 * Manages one character's hand: ring stickers attached to five finger ring bones, five nail touch
 * areas with position trackers, and hand colours from per-character metadata. The constructor
 * finds the ring bones, builds the touch areas and ring-slot trackers that follow them, then
 * colours the texture set. Rings is the saved state, mapping ring bone name to sprite name.
 * AddRing, ReattachRing and RemoveRing keep it in step with the ring sticker objects, and
 * ApplyData rebuilds stickers from it. Update fades or pulses the touch areas' alpha each frame;
 * UpdateAttachments moves stickers and trackers to their bones.
 */
using System;
using System.Collections.Generic;
using LordeRix;
using UnityEngine;

public class CharacterHand
{
	public class Data
	{
		public Dictionary<string, string> Rings = new Dictionary<string, string>();
	}

	public enum NailTouchAreaAnimation
	{
		OFF,
		ON,
		PULSE
	}

	private static readonly Color32 k_clearColour = new Color32(0, 0, 0, 0);

	/// <summary>
	/// Indexed in finger order from thumb to little; the same index selects the nail region, the
	/// ring bone and tracker names.
	/// </summary>
	public static readonly string[] k_fingerNames = new string[5]
	{
		"thumb",
		"index",
		"middle",
		"ring_finger",
		"little"
	};

	private const string k_ringAtlas = "NailAccessories";

	private const int k_ringSortingOrder = 2;

	private const string k_stickerPrefabPath = "Prefabs/MakeUp/MakeUpSticker";

	private const string k_nailTouchAreaPrefabPath = "Prefabs/Nails/NailTouchArea";

	/// <summary>
	/// Parallel to m_ringBones and k_ringAdjustments; a ring's bone name and its bone share an
	/// index.
	/// </summary>
	private static readonly string[] k_ringBones = new string[5]
	{
		"thumb_ring_slot",
		"index_ring_slot",
		"middle_ring_slot",
		"ring_finger_ring_slot",
		"little_ring_slot"
	};

	public static Vector3 k_ringScale = new Vector3(1.875f, 1.875f, 1.875f);

	/// <summary>
	/// Distance limit for GetClosestVacantIndexedRingBone; only a vacant ring bone closer than this
	/// can be returned.
	/// </summary>
	private const float k_ringSnapDistance = 4f;

	private const float k_nailTouchAreaAnimationFadeSpeed = 2f;

	private NailTouchAreaAnimation m_nailTouchAreaAnimation;

	private float m_nailTouchAreaVisibility;

	private float m_nailTouchAreaEffectTime;

	/// <summary>
	/// One adjustment per ring bone, applied after the offsets are reset. Each currently has zero
	/// offset, identity rotation and unit scale.
	/// </summary>
	private Attachment.Adjustment[] k_ringAdjustments = new Attachment.Adjustment[5]
	{
		new Attachment.Adjustment(new Vector3(0f, 0f, 0f), Quaternion.identity, new Vector3(1f, 1f, 1f)),
		new Attachment.Adjustment(new Vector3(0f, 0f, 0f), Quaternion.identity, new Vector3(1f, 1f, 1f)),
		new Attachment.Adjustment(new Vector3(0f, 0f, 0f), Quaternion.identity, new Vector3(1f, 1f, 1f)),
		new Attachment.Adjustment(new Vector3(0f, 0f, 0f), Quaternion.identity, new Vector3(1f, 1f, 1f)),
		new Attachment.Adjustment(new Vector3(0f, 0f, 0f), Quaternion.identity, new Vector3(1f, 1f, 1f))
	};

	private HandTextureSet m_textureSet;

	private Spine.Unity.SkeletonAnimation m_skeletonAnim;

	private Character m_character;

	private CharacterHandAvatar m_avatar;

	private GameObject m_ringPrefab;

	private GameObject m_nailTouchAreaPrefab;

	/// <summary>
	/// Filled once in CreateNailTouchAreas with one entry per region.
	/// </summary>
	public Dictionary<CharacterNails.Regions, NailTouchArea> m_nailTouchAreas = new Dictionary<CharacterNails.Regions, NailTouchArea>();

	/// <summary>
	/// Key is a ring bone name from k_ringBones and value is the ring sprite; at most one ring per
	/// bone.
	/// </summary>
	public Dictionary<string, string> Rings = new Dictionary<string, string>();

	/// <summary>
	/// Bones found by name at construction; an entry is null if the skeleton has no such bone, and
	/// AddRing then rejects that slot.
	/// </summary>
	public Spine.Bone[] m_ringBones = new Spine.Bone[k_ringBones.Length];

	public CharacterAttachments Attachments
	{
		get;
		private set;
	}

	public CharacterAttachments NailTouchAttachments
	{
		get;
		private set;
	}

	public HandTextureSet TextureSet => m_textureSet;

	public CharacterHand(CharacterHandAvatar in_avatar, Spine.Unity.SkeletonAnimation in_skeletonAnim, HandTextureSet in_textureSet)
	{
		m_textureSet = in_textureSet;
		m_skeletonAnim = in_skeletonAnim;
		m_avatar = in_avatar;
		m_character = m_avatar.Char;
		Attachments = new CharacterAttachments(CharacterAttachments.AttachmentPolicy.ALLOW_ALL);
		NailTouchAttachments = new CharacterAttachments(CharacterAttachments.AttachmentPolicy.ALLOW_ALL);
		// Rings are built from the sticker prefab and get their sprite atlas and bone attachment
		// in AddRing.
		m_ringPrefab = Resources.Load<GameObject>("Prefabs/MakeUp/MakeUpSticker");
		m_nailTouchAreaPrefab = Resources.Load<GameObject>("Prefabs/Nails/NailTouchArea");
		// Ring bones must be found first, because CreateNailTouchAreas attaches the ring-slot
		// trackers to m_ringBones.
		FindRingBones();
		CreateNailTouchAreas();
		ApplyCharacterDataToTextureSet();
	}

	private void FindRingBones()
	{
		for (int i = 0; i < k_ringBones.Length; i++)
		{
			m_ringBones[i] = m_skeletonAnim.Skeleton.FindBone(k_ringBones[i]);
		}
	}

	private void CreateNailTouchAreas()
	{
		// The loop index is cast to CharacterNails.Regions, so regions 0 to 4 are expected to
		// match the finger order.
		for (int i = 0; i < 5; i++)
		{
			GameObject touchAreaObject = UnityEngine.Object.Instantiate(m_nailTouchAreaPrefab);
			touchAreaObject.transform.localPosition = Vector3.zero;
			touchAreaObject.transform.localScale = Vector3.one;
			touchAreaObject.transform.localRotation = Quaternion.identity;
			BoneAttachment boneAttachment = new BoneAttachment(touchAreaObject.transform, m_skeletonAnim, m_skeletonAnim.Skeleton.FindBone(CharacterNails.GetBoneForRegion((CharacterNails.Regions)i)));
			boneAttachment.PositionOffset = Vector3.zero;
			boneAttachment.RotationOffset = Quaternion.identity;
			NailTouchArea nailTouchArea = touchAreaObject.GetComponent<NailTouchArea>();
			nailTouchArea.Region = (CharacterNails.Regions)i;
			m_nailTouchAreas.Add((CharacterNails.Regions)i, nailTouchArea);
			MakeUpSticker touchAreaSticker = touchAreaObject.GetComponent<MakeUpSticker>();
			TutorialTrackerMono tutorialTrackerMono = touchAreaObject.gameObject.AddComponent<TutorialTrackerMono>();
			tutorialTrackerMono.TrackPosition = true;
			tutorialTrackerMono.RenameTracker("NailTouchArea_" + k_fingerNames[i]);
			// The touch area's bone attachment and sticker go into NailTouchAttachments, so they
			// follow the hand and take part in the visibility fade.
			NailTouchAttachments.Attachments.Add(boneAttachment);
			NailTouchAttachments.Stickers.Add(touchAreaSticker);
			// The ring-slot tracker is a bare object that only follows its ring bone. Its
			// attachment goes into NailTouchAttachments, but it adds no sticker, so the fade does
			// not touch it.
			GameObject ringSlotTracker = new GameObject("RingSlotTracker_" + k_fingerNames[i]);
			ringSlotTracker.transform.localPosition = Vector3.zero;
			ringSlotTracker.transform.localScale = Vector3.one;
			ringSlotTracker.transform.localRotation = Quaternion.identity;
			BoneAttachment ringSlotAttachment = new BoneAttachment(ringSlotTracker.transform, m_skeletonAnim, m_ringBones[i]);
			ringSlotAttachment.PositionOffset = Vector3.zero;
			ringSlotAttachment.RotationOffset = Quaternion.identity;
			NailTouchAttachments.Attachments.Add(ringSlotAttachment);
			TutorialTrackerMono ringSlotTutorialTracker = ringSlotTracker.gameObject.AddComponent<TutorialTrackerMono>();
			ringSlotTutorialTracker.TrackPosition = true;
			ringSlotTutorialTracker.RenameTracker("RingSlotTracker_" + k_fingerNames[i]);
		}
	}

	private void ApplyCharacterDataToTextureSet()
	{
		string[] partList = HandMetaData.GetInstance().GetPartList();
		Dictionary<string, string> characterData = HandMetaData.GetInstance().GetCharacterData(m_character.Name);
		for (int i = 0; i < partList.Length; i++)
		{
			HandMetaData.Part partData = HandMetaData.GetInstance().GetPartData(partList[i]);
			// A part listed in the character data is coloured with its named gradient, or left as
			// painted when the value is "Unchanged".
			if (characterData.ContainsKey(partList[i]))
			{
				if (characterData[partList[i]] != "Unchanged")
				{
					ColourGradient gradient = ColourGradientBank.GetInstance().GetGradient(characterData[partList[i]]);
					for (int j = 0; j < partData.Slots.Length; j++)
					{
						m_textureSet.ColourizeRegion(partData.Slots[j], gradient.Colors);
					}
				}
				continue;
			}
			// A part missing from the character data has every slot cleared to transparent.
			for (int k = 0; k < partData.Slots.Length; k++)
			{
				m_textureSet.OverwriteRegion(partData.Slots[k], k_clearColour);
			}
		}
	}

	private void CreateRingsFromData()
	{
		foreach (KeyValuePair<string, string> ring in Rings)
		{
			// Rebuild mode re-creates stickers for entries already in Rings without adding them
			// again, which would throw on the duplicate key.
			AddRing(ring.Value, ring.Key, true);
		}
	}

	public GameObject AddRing(string in_sprite, string in_bone = null, bool in_rebuild = false)
	{
		Spine.Bone bone = null;
		int ringIndex = -1;
		// With no bone given, the first vacant ring bone from thumb to little is used; if all five
		// are taken, bone stays null and null is returned.
		if (string.IsNullOrEmpty(in_bone))
		{
			for (int i = 0; i < k_ringBones.Length; i++)
			{
				if (!Rings.ContainsKey(k_ringBones[i]))
				{
					bone = m_ringBones[i];
					in_bone = k_ringBones[i];
					ringIndex = i;
					break;
				}
			}
		}
		else
		{
			for (int j = 0; j < k_ringBones.Length; j++)
			{
				if (k_ringBones[j] == in_bone)
				{
					// A named bone that is already occupied is rejected unless rebuilding. An
					// unknown name leaves bone null and also returns null.
					if (!in_rebuild && Rings.ContainsKey(k_ringBones[j]))
					{
						return null;
					}
					bone = m_ringBones[j];
					ringIndex = j;
					break;
				}
			}
		}
		if (bone == null)
		{
			return null;
		}
		GameObject ringObject = UnityEngine.Object.Instantiate(m_ringPrefab);
		ringObject.transform.localPosition = Vector3.zero;
		ringObject.transform.localScale = k_ringScale;
		UISpriteSetter spriteSetter = ringObject.GetComponentInChildren<UISpriteSetter>();
		spriteSetter.m_atlas = "NailAccessories";
		spriteSetter.SetSprite(in_sprite);
		BoneAttachment boneAttachment = new BoneAttachment(ringObject.transform, m_skeletonAnim, bone);
		boneAttachment.PositionOffset = Vector3.zero;
		boneAttachment.RotationOffset = Quaternion.identity;
		// Offsets are reset to zero before the per-finger adjustment, so the adjustment alone sets
		// the placement.
		boneAttachment.Adjust(k_ringAdjustments[ringIndex]);
		MakeUpSticker ringSticker = ringObject.GetComponent<MakeUpSticker>();
		ringSticker.Attachment = boneAttachment;
		ringSticker.ImageName = in_sprite;
		ringSticker.Atlas = "NailAccessories";
		ringSticker.SortingOrder = k_ringSortingOrder;
		// The ring's own sorting order is set, then the avatar's current order is applied, so new
		// rings layer with the rest of the avatar.
		ringSticker.SetSortingOrder(m_avatar.SortingOrder);
		Attachments.Attachments.Add(boneAttachment);
		Attachments.Stickers.Add(ringSticker);
		// Only the first ring placed on an empty hand gets the "FirstRing" tracker; during a
		// rebuild Rings is already filled, so none is added.
		if (Rings.Count == 0)
		{
			TutorialTrackerMono tutorialTrackerMono = ringSticker.gameObject.AddComponent<TutorialTrackerMono>();
			tutorialTrackerMono.TrackPosition = true;
			tutorialTrackerMono.RenameTracker("FirstRing");
		}
		if (!in_rebuild)
		{
			Rings.Add(in_bone, in_sprite);
			TutorialBank.GetInstance().ProcessMessage("RingCreated");
		}
		// The attachment is updated at once so the ring starts at its bone rather than at the
		// origin until the next attachment update.
		boneAttachment.Update();
		return ringObject;
	}

	public bool ReattachRing(MakeUpSticker in_ring, string in_bone)
	{
		// Fails on an occupied or empty bone name. The ring's previous entry is not removed here;
		// RemoveRing is what clears it.
		if (Rings.ContainsKey(in_bone) || string.IsNullOrEmpty(in_bone))
		{
			return false;
		}
		int ringIndex = -1;
		Spine.Bone bone = null;
		for (int i = 0; i < k_ringBones.Length; i++)
		{
			if (k_ringBones[i] == in_bone)
			{
				bone = m_ringBones[i];
				ringIndex = i;
				break;
			}
		}
		if (bone == null)
		{
			return false;
		}
		BoneAttachment boneAttachment = in_ring.Attachment as BoneAttachment;
		// The existing sticker and attachment are moved to the new bone; no new object is made.
		boneAttachment.AttachToBone(m_skeletonAnim, bone);
		boneAttachment.PositionOffset = Vector3.zero;
		boneAttachment.RotationOffset = Quaternion.identity;
		boneAttachment.Adjust(k_ringAdjustments[ringIndex]);
		Rings.Add(in_bone, in_ring.ImageName);
		return true;
	}

	public bool RemoveRing(MakeUpSticker in_ring)
	{
		// Only the Rings entry is removed, looked up through the attachment's current bone; the
		// sticker object and its attachment stay in place.
		BoneAttachment boneAttachment = in_ring.Attachment as BoneAttachment;
		string ringBoneName = GetRingBoneName(boneAttachment.Bone);
		if (!Rings.ContainsKey(ringBoneName))
		{
			return false;
		}
		Rings.Remove(ringBoneName);
		return true;
	}

	public int GetClosestVacantIndexedRingBone(Vector2 in_pos)
	{
		int result = -1;
		// Starting from the snap distance, only closer bones win. For example, vacant bones 5, 3
		// and 2 units away give the index of the last one; if all are 4 or more away, -1 is
		// returned.
		float closestDistance = k_ringSnapDistance;
		for (int i = 0; i < m_ringBones.Length; i++)
		{
			if (!Rings.ContainsKey(k_ringBones[i]))
			{
				// Bone world coordinates are in skeleton space, so they are moved into scene space
				// through the skeleton's transform before measuring.
				float distance = Vector2.Distance(in_pos, m_skeletonAnim.transform.TransformPoint(new Vector2(m_ringBones[i].worldX, m_ringBones[i].worldY)));
				if (distance < closestDistance)
				{
					result = i;
					closestDistance = distance;
				}
			}
		}
		return result;
	}

	public Spine.Bone GetIndexedRingBone(int in_index)
	{
		return m_ringBones[in_index];
	}

	public string GetIndexedRingBoneName(int in_index)
	{
		return k_ringBones[in_index];
	}

	public string GetRingBoneName(Spine.Bone in_bone)
	{
		// Bones are compared by reference; a bone that is not a ring bone gives null.
		for (int i = 0; i < m_ringBones.Length; i++)
		{
			if (m_ringBones[i] == in_bone)
			{
				return k_ringBones[i];
			}
		}
		return null;
	}

	public NailTouchArea GetNailTouchArea(CharacterNails.Regions in_nail)
	{
		if (m_nailTouchAreas.ContainsKey(in_nail))
		{
			return m_nailTouchAreas[in_nail];
		}
		return null;
	}

	public void SetNailTouchAreaVisibilityAnimationType(NailTouchAreaAnimation in_type)
	{
		// Entering PULSE restarts the pulse at time zero; switching to ON or OFF fades from the
		// current visibility.
		m_nailTouchAreaAnimation = in_type;
		if (m_nailTouchAreaAnimation == NailTouchAreaAnimation.PULSE)
		{
			m_nailTouchAreaEffectTime = 0f;
		}
	}

	private void UpdateNailTouchAreaVisiblityAnimation()
	{
		float visibility = m_nailTouchAreaVisibility;
		switch (m_nailTouchAreaAnimation)
		{
		case NailTouchAreaAnimation.OFF:
			// ON and OFF change visibility by 2 per second of game time, so a full fade in or out
			// takes half a second.
			visibility = Mathf.Clamp01(m_nailTouchAreaVisibility - LordeRix.Time.getDeltaTime(TimeChannel.GAME) * k_nailTouchAreaAnimationFadeSpeed);
			break;
		case NailTouchAreaAnimation.ON:
			visibility = Mathf.Clamp01(m_nailTouchAreaVisibility + LordeRix.Time.getDeltaTime(TimeChannel.GAME) * k_nailTouchAreaAnimationFadeSpeed);
			break;
		case NailTouchAreaAnimation.PULSE:
			// Effect time advances 2 radians per second and wraps at 4π, a cycle of about 6.3
			// seconds. Clamping at 2π and Clamp01 show only the positive half of the sine: a bump
			// over the first π/2 seconds, then zero for the rest of the cycle.
			m_nailTouchAreaEffectTime = Mathf.Repeat(m_nailTouchAreaEffectTime + LordeRix.Time.getDeltaTime(TimeChannel.GAME) * 2f, (float)Math.PI * 4f);
			visibility = Mathf.Clamp01(Mathf.Sin(Mathf.Clamp(m_nailTouchAreaEffectTime, 0f, (float)Math.PI * 2f)));
			break;
		}
		if (m_nailTouchAreaVisibility != visibility)
		{
			// The value is scaled by 0.75 for display; the unscaled value is kept so the next
			// frame starts from it.
			SetNailTouchAreaVisibility(visibility * 0.75f);
			m_nailTouchAreaVisibility = visibility;
		}
	}

	public void SetNailTouchAreaVisibility(float in_value)
	{
		// The stored value is clamped to 0 to 1, and each touch sticker's sprite is tinted white
		// with that alpha.
		m_nailTouchAreaVisibility = Mathf.Clamp01(in_value);
		Color color = new Color(1f, 1f, 1f, m_nailTouchAreaVisibility);
		for (int i = 0; i < NailTouchAttachments.Stickers.Count; i++)
		{
			NailTouchAttachments.Stickers[i].GetComponentInChildren<SpriteRenderer>().color = color;
		}
	}

	public void Update()
	{
		UpdateNailTouchAreaVisiblityAnimation();
	}

	public void UpdateAttachments()
	{
		Attachments.UpdateAttachments();
		NailTouchAttachments.UpdateAttachments();
	}

	public void EnableAttachments(bool in_show)
	{
		Attachments.EnableAttachments(in_show);
		NailTouchAttachments.EnableAttachments(in_show);
	}

	public void SetSortingOrder(int in_order)
	{
		// Only ring stickers take the sorting order; nail touch areas keep their own.
		Attachments.SetSortingOrder(in_order);
	}

	public Data CreateData()
	{
		// The same dictionary object is handed out, so later ring changes also appear in the
		// returned Data.
		return new Data
		{
			Rings = Rings
		};
	}

	public bool ApplyData(Data in_data)
	{
		// The data's dictionary replaces Rings, and the stickers are then rebuilt from it in
		// rebuild mode without adding entries again.
		Rings = in_data.Rings;
		CreateRingsFromData();
		return true;
	}
}
