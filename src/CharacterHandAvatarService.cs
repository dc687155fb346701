using System.Collections.Generic;
using LordeRix;
using UnityEngine;

/// <summary>
/// Keeps one hand avatar per character, moves the hands' rings, touch areas and nail attachments
/// each frame, and tears an avatar down together with its textures. The hand twin of
/// CharacterAvatarService.
/// </summary>
public class CharacterHandAvatarService : Service
{
    private const string k_handPrefab = "Nails/HandAvatar/HandAvatar";

    private Dictionary<Character, CharacterHandAvatar> m_hands = new Dictionary<Character, CharacterHandAvatar>();

    public override void OnUnregister()
    {
        foreach (Character character in new List<Character>(m_hands.Keys))
        {
            DestroyAvatar(character);
        }
    }

    public override void ServiceUpdate()
    {
        // Only a shown hand: a hidden one's touch areas are inactive.
        foreach (CharacterHandAvatar hand in m_hands.Values)
        {
            if (hand.Trans.gameObject.activeSelf)
            {
                hand.Hand.Update();
            }
        }
    }

    public override void ServiceLateUpdate()
    {
        // Attachments are updated in late update so they follow bones after animation has run.
        foreach (CharacterHandAvatar hand in m_hands.Values)
        {
            hand.Hand.UpdateAttachments();
            hand.Nails.UpdateAttachments();
        }
    }

    /// <summary>
    /// The hand's own attachments (rings, nail stickers and accessories) take any attachment, so
    /// in_attachmentPolicy is not needed.
    /// </summary>
    public CharacterHandAvatar CreateHandAvatar(Character in_char, CharacterAttachments.AttachmentPolicy in_attachmentPolicy, Vector3? in_worldPosition, Vector3? in_localScale)
    {
        GameObject rig = Object.Instantiate(Resources.Load<GameObject>(k_handPrefab));
        if (in_worldPosition.HasValue)
        {
            rig.transform.position = in_worldPosition.Value;
        }
        if (in_localScale.HasValue)
        {
            rig.transform.localScale = in_localScale.Value;
        }

        CharacterHandAvatar avatar = new CharacterHandAvatar(in_char, rig.transform);
        m_hands.Add(in_char, avatar);
        in_char.SetHandAvatar(avatar);
        return avatar;
    }

    public bool DestroyAvatar(Character in_char)
    {
        CharacterHandAvatar avatar;
        if (!m_hands.TryGetValue(in_char, out avatar))
        {
            return false;
        }
        avatar.UnloadTextures();
        Object.Destroy(avatar.Trans.gameObject);
        in_char.SetHandAvatar(null);
        m_hands.Remove(in_char);
        return true;
    }
}
