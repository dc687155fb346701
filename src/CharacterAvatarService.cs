/*
 * Keeps at most one avatar per character name and manages each avatar's lifetime. CreateAvatar
 * picks a rig prefab by the memory resource level, instantiates it under a new container, wraps it
 * in a CharacterAvatar, registers it with the animation service when one exists, and links it back
 * to the Character. Each late update refreshes every avatar's attachments. DestroyAvatar and
 * DestroyAllAvatars undo this: they remove hair roots, unload textures, destroy the rig and clear
 * the back-link. Unregistering the service destroys all avatars.
 */
using System;
using System.Collections.Generic;
using LordeRix;
using UnityEngine;

public class CharacterAvatarService : Service
{
	/// <summary>
	/// Indexed by (int)m_resourceLevel, so only levels 0 and 1 have a prefab here.
	/// </summary>
	private static readonly string[] k_prefabForResourceLevels = new string[]
	{
		"CharacterMasterRig/CharacterMed",
		"CharacterMasterRig/Character"
	};

	private Dictionary<Character, CharacterAvatar> m_characters;

	/// <summary>
	/// The initialiser reads the setting when the service is constructed. OnCompleteInitialisation
	/// reads it again, so avatars created after initialisation use the final value.
	/// </summary>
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
		// Runs in late update so attachments follow bones after that frame's animation has been
		// applied.
		foreach (CharacterAvatar avatar in m_characters.Values)
		{
			avatar.Attachments.UpdateAttachments();
		}
	}

	public CharacterAvatar CreateAvatar(Character in_char, CharacterAttachments.AttachmentPolicy attachmentPolicy = CharacterAttachments.AttachmentPolicy.ALLOW_ALL, CharacterBody.ClothingMode clothingMode = CharacterBody.ClothingMode.NORMAL, CharacterAvatar.HairMode hairMode = CharacterAvatar.HairMode.NORMAL, int in_editFlags = 0, Vector3? worldPosition = null, Vector3? localScale = null, CharacterAnimationSettings animationSettings = null)
	{
		// Duplicates are detected by Name, not by dictionary key. A different Character object
		// with the same name still makes this return null, and nothing is instantiated.
		foreach (Character existingCharacter in m_characters.Keys)
		{
			if (existingCharacter.Name == in_char.Name)
			{
				return null;
			}
		}
		GameObject container = new GameObject("CharacterContainer");
		container.transform.localScale = Vector3.one;
		container.transform.localPosition = Vector3.zero;
		container.transform.localRotation = Quaternion.identity;
		GameObject rigPrefab = Resources.Load<GameObject>(k_prefabForResourceLevels[(int)m_resourceLevel]);
		GameObject rig = UnityEngine.Object.Instantiate(rigPrefab);
		// With worldPositionStays true and the container at unit scale, the rig keeps its prefab
		// transform. A scale set on the container afterwards then scales the whole rig.
		rig.transform.SetParent(container.transform, true);
		if (worldPosition.HasValue)
		{
			rig.transform.position = worldPosition.Value;
		}
		if (localScale.HasValue)
		{
			container.transform.localScale = localScale.Value;
		}
		CharacterAvatar characterAvatar = new CharacterAvatar(in_char, rig.transform, m_resourceLevel, attachmentPolicy, clothingMode, hairMode, in_editFlags);
		// The animation service is optional; without it the avatar is created but not animated by
		// that service.
		CharacterAnimationService service = m_ownerDirector.GetService<CharacterAnimationService>();
		if (service != null)
		{
			service.AddCharacter(characterAvatar, animationSettings);
		}
		m_characters.Add(in_char, characterAvatar);
		in_char.SetAvatar(characterAvatar);
		return characterAvatar;
	}

	public CharacterAvatar TryGetAvatar(Character in_char)
	{
		CharacterAvatar avatar = null;
		m_characters.TryGetValue(in_char, out avatar);
		return avatar;
	}

	public bool DestroyAvatar(Character in_char)
	{
		CharacterAvatar avatar;
		if (!m_characters.TryGetValue(in_char, out avatar))
		{
			return false;
		}
		if (avatar.Hair != null)
		{
			// Hair roots are deleted before textures are unloaded and the rig destroyed, and the
			// Character's link is cleared before the entry is removed.
			avatar.Hair.DeleteRoots();
		}
		avatar.UnloadTextures();
		UnityEngine.Object.Destroy(avatar.Trans.gameObject);
		in_char.SetAvatar(null);
		m_characters.Remove(in_char);
		return true;
	}

	public bool DestroyAllAvatars()
	{
		// Every avatar is torn down inside the loop and the dictionary is cleared only afterwards,
		// because removing entries during enumeration would throw.
		foreach (CharacterAvatar avatar in m_characters.Values)
		{
			if (avatar.Hair != null)
			{
				avatar.Hair.DeleteRoots();
			}
			avatar.Char.SetAvatar(null);
			avatar.UnloadTextures();
			UnityEngine.Object.Destroy(avatar.Trans.gameObject);
		}
		m_characters.Clear();
		return true;
	}
}
