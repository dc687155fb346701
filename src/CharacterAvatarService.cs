using System;
using System.Collections.Generic;
using LordeRix;
using UnityEngine;

/// <summary>
/// Keeps at most one avatar per character name and tears avatars down together with their textures.
/// </summary>
public class CharacterAvatarService : Service
{
	/// <summary>
	/// Indexed by the resource level's integer value, so the enum order must match this array.
	/// </summary>
	private static readonly string[] k_prefabForResourceLevels = new string[]
	{
		"CharacterMasterRig/CharacterMed",
		"CharacterMasterRig/Character"
	};

	private Dictionary<Character, CharacterAvatar> m_characters;

	private ExtendedTaggedResources.Levels m_resourceLevel = ResourceLevelSettings.GetInstance().MaxResourceLevelForMemory;

	public CharacterAvatarService()
	{
		m_characters = new Dictionary<Character, CharacterAvatar>();
	}

	public override void OnCompleteInitialisation()
	{
		m_resourceLevel = ResourceLevelSettings.GetInstance().MaxResourceLevelForMemory;
	}

	public override void OnUnregister()
	{
		DestroyAllAvatars();
	}

	public override void ServiceFixedUpdate()
	{
	}

	public override void ServiceUpdate()
	{
	}

	public override void ServiceLateUpdate()
	{
		// Attachments are updated in late update so they follow bones after animation has run.
		foreach (CharacterAvatar value in m_characters.Values)
		{
			value.Attachments.UpdateAttachments();
		}
	}

	public CharacterAvatar CreateAvatar(Character in_char, CharacterAttachments.AttachmentPolicy attachmentPolicy = CharacterAttachments.AttachmentPolicy.ALLOW_ALL, CharacterBody.ClothingMode clothingMode = CharacterBody.ClothingMode.NORMAL, CharacterAvatar.HairMode hairMode = CharacterAvatar.HairMode.NORMAL, int in_editFlags = 0, Vector3? worldPosition = null, Vector3? localScale = null, CharacterAnimationSettings animationSettings = null)
	{
		// Names must be unique: a second avatar for a character with the same name returns null
		// and creates nothing.
		foreach (Character key in m_characters.Keys)
		{
			if (key.Name == in_char.Name)
			{
				return null;
			}
		}
		GameObject gameObject = new GameObject("CharacterContainer");
		gameObject.transform.localScale = Vector3.one;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localRotation = Quaternion.identity;
		GameObject original = Resources.Load<GameObject>(k_prefabForResourceLevels[(int)m_resourceLevel]);
		GameObject gameObject2 = UnityEngine.Object.Instantiate(original);
		// The rig keeps its world pose when parented; worldPosition moves the rig while localScale
		// scales the container.
		gameObject2.transform.SetParent(gameObject.transform, true);
		if (worldPosition.HasValue)
		{
			gameObject2.transform.position = worldPosition.Value;
		}
		if (localScale.HasValue)
		{
			gameObject.transform.localScale = localScale.Value;
		}
		CharacterAvatar characterAvatar = new CharacterAvatar(in_char, gameObject2.transform, m_resourceLevel, attachmentPolicy, clothingMode, hairMode, in_editFlags);
		CharacterAnimationService service = m_ownerDirector.GetService<CharacterAnimationService>();
		if (service != null)
		{
			service.AddCharacter(characterAvatar, animationSettings);
		}
		// Dictionary.Add throws on an existing key; the name check above normally prevents that
		// for the same character.
		m_characters.Add(in_char, characterAvatar);
		in_char.SetAvatar(characterAvatar);
		return characterAvatar;
	}

	public CharacterAvatar TryGetAvatar(Character in_char)
	{
		CharacterAvatar value = null;
		m_characters.TryGetValue(in_char, out value);
		return value;
	}

	public bool DestroyAvatar(Character in_char)
	{
		CharacterAvatar value;
		if (!m_characters.TryGetValue(in_char, out value))
		{
			return false;
		}
		// Hair roots are deleted before textures are unloaded and the object is destroyed.
		if (value.Hair != null)
		{
			value.Hair.DeleteRoots();
		}
		value.UnloadTextures();
		UnityEngine.Object.Destroy(value.Trans.gameObject);
		in_char.SetAvatar(null);
		m_characters.Remove(in_char);
		return true;
	}

	public bool DestroyAllAvatars()
	{
		// The dictionary is cleared only after the loop, since removing entries while enumerating
		// would throw.
		foreach (CharacterAvatar value in m_characters.Values)
		{
			if (value.Hair != null)
			{
				value.Hair.DeleteRoots();
			}
			value.Char.SetAvatar(null);
			value.UnloadTextures();
			UnityEngine.Object.Destroy(value.Trans.gameObject);
		}
		m_characters.Clear();
		return true;
	}
}
