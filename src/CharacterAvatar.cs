/*
 * Builds and owns the runtime avatar for one character on an already instantiated rig transform.
 * The constructor takes the rig's Spine animation and renderer, creates the animation controller
 * and a shared texture set, then sets up body clothing, attachments, optional hair and, unless
 * pre-rendered, make-up, all from data stored on the Character. A bit mask of flags decides which
 * parts stay editable; with no edit flag the body is reduced to display-only. The texture and
 * sorting-order methods fan out to each part that exists.
 */
using Spine.Unity;
using System;
using LordeRix;
using UnityEngine;

public class CharacterAvatar
{
	public enum HairMode
	{
		NORMAL,
		FIXED,
		NONE
	}

	public const int k_sortingOrderBackHairOffset = -10;

	public const int k_sortingOrderFrontHairOffset = 10;

	/// <summary>
	/// k_editHair, k_editBody, k_editMakeup and k_preRendered are bits combined into the
	/// constructor's in_flags; the first three are the edit flags.
	/// </summary>
	public const int k_editHair = 1;

	public const int k_editBody = 2;

	public const int k_editMakeup = 4;

	public const int k_preRendered = 8;

	private CharacterTextureSet m_textureSet;

	public Character Char
	{
		get;
		private set;
	}

	public HairHead Hair
	{
		get;
		private set;
	}

	public CharacterBody Body
	{
		get;
		private set;
	}

	public CharacterMakeUp MakeUp
	{
		get;
		private set;
	}

	public CharacterAttachments Attachments
	{
		get;
		private set;
	}

	public Transform Trans
	{
		get;
		private set;
	}

	public SkeletonAnimation SkeletonAnim
	{
		get;
		private set;
	}

	public CharacterAnimationController AnimController
	{
		get;
		private set;
	}

	public int SortingOrder
	{
		get;
		private set;
	}

	public CharacterAvatar(Character in_char, Transform in_trans, ExtendedTaggedResources.Levels in_level, CharacterAttachments.AttachmentPolicy attachmentPolicy, CharacterBody.ClothingMode clothingMode, HairMode in_hairMode, int in_flags)
	{
		SkeletonAnim = in_trans.gameObject.GetComponent<SkeletonAnimation>();
		MeshRenderer meshRenderer = in_trans.gameObject.GetComponent<MeshRenderer>();
		// The pre-rendered bit goes to the texture set and also turns off all make-up setup
		// further down.
		bool isPreRendered = (in_flags & k_preRendered) != 0;
		AnimController = new CharacterAnimationController(SkeletonAnim, meshRenderer, in_char.Name);
		m_textureSet = new CharacterTextureSet(in_char.Name, SkeletonAnim, in_level, isPreRendered);
		Char = in_char;
		Trans = in_trans;
		Body = new CharacterBody(CharacterUtils.CharacterToName(in_char.Char), SkeletonAnim.Skeleton, m_textureSet, false, clothingMode);
		Attachments = new CharacterAttachments(attachmentPolicy);
		if (in_hairMode != HairMode.NONE)
		{
			Hair = Trans.GetComponentInChildren<HairHead>();
			Hair.SetAvatar(this);
			// The second argument is true when hair is not being edited. FIXED mode is passed on
			// as its own flag, and the file name comes from the character's hair persistence name.
			Hair.Init(in_level, (in_flags & k_editHair) == 0, in_hairMode == HairMode.FIXED, Character.GetHairTexturePersistenceFileName(Char) + ".png");
		}
		else
		{
			// In NONE mode the rig's hair child is destroyed, so Hair stays null and every later
			// hair call is guarded.
			UnityEngine.Object.Destroy(Trans.GetComponentInChildren<HairHead>().gameObject);
		}
		Body.ApplyData(Char.BodyData);
		Attachments.ApplyData(Char.AttachmentsData, this);
		// For pre-rendered avatars MakeUp is left null, which is why the texture and sorting
		// methods check it.
		if (!isPreRendered)
		{
			MakeUp = new CharacterMakeUp(in_char, m_textureSet);
			MakeUp.ApplyData(Char.MakeUpData);
			MakeUp.ApplyLoadedTexture();
			if ((in_flags & k_editMakeup) == 0)
			{
				// The make-up result has already been applied to the texture set, so its source
				// textures are released unless make-up is being edited.
				MakeUp.UnloadTextures();
			}
		}
		// A mask of 7 tests the three edit bits only. For example, in_flags = 8 (pre-rendered
		// only) gives 8 & 7 = 0, so the body becomes display-only, while in_flags = 2 keeps it
		// editable.
		if ((in_flags & 7) == 0)
		{
			Body.ConvertToDisplayOnly();
		}
	}

	/// <summary>
	/// The label is forwarded to the hair texture, the shared body texture set and make-up,
	/// skipping whichever parts are absent.
	/// </summary>
	public void AddReferenceToTextures(string in_label)
	{
		if (Hair != null)
		{
			Hair.Tex.AddReferenceToTextures(in_label);
		}
		m_textureSet.AddReferenceToTextures(in_label);
		if (MakeUp != null)
		{
			MakeUp.AddReferenceToTextures(in_label);
		}
	}

	public void ReduceTextures()
	{
		if (Hair != null)
		{
			Hair.Tex.ReduceTextures();
		}
		m_textureSet.ReduceTextures();
		if (MakeUp != null)
		{
			MakeUp.ReduceTextures();
		}
	}

	public void UnloadTextures()
	{
		if (Hair != null)
		{
			Hair.UnloadTextures();
		}
		m_textureSet.UnloadTextures();
		if (MakeUp != null)
		{
			MakeUp.UnloadTextures();
		}
	}

	/// <summary>
	/// The value is stored first, so later readers such as ring stickers in CharacterHand see the
	/// new order before it is pushed to the animation controller, hair and attachments.
	/// </summary>
	public void SetSortingOrder(int in_order)
	{
		SortingOrder = in_order;
		if (AnimController != null)
		{
			AnimController.SetSortingOrder(in_order);
		}
		if (Hair != null)
		{
			Hair.SetSortingOrder(in_order);
		}
		if (Attachments != null)
		{
			Attachments.SetSortingOrder(in_order);
		}
	}
}
