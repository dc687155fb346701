/*
 * Places up to three character avatars onto marker transforms under a scene object named
 * "CharacterArrangements". Init has to run first: it finds that object and stores the avatars and
 * the avatar service. SetCharacterArrangement then picks an arrangement child by name and avatar
 * count. It moves each avatar's parent transform onto the matching marker. DestroyAvatars passes
 * cleanup to the stored service.
 */
using UnityEngine;

public class EventSceneController : MonoBehaviour
{
    private Transform m_characterArrangementSet;

    private bool m_initialized;
    private CharacterAvatarService m_avatarService;

    public CharacterAvatar CustomerAvatar { get; private set; }
    public CharacterAvatar LeftFriendAvatar { get; private set; }
    public CharacterAvatar RightFriendAvatar { get; private set; }

    public void Init(CharacterAvatarService avatarService, CharacterAvatar in_customer, CharacterAvatar in_leftFriend, CharacterAvatar in_rightFriend)
    {
        // Only the first call takes effect, so later calls cannot swap the avatars or the service.
        if (!m_initialized)
        {
            m_characterArrangementSet = GameObject.Find("CharacterArrangements").transform;
            CustomerAvatar = in_customer;
            LeftFriendAvatar = in_leftFriend;
            RightFriendAvatar = in_rightFriend;
            m_avatarService = avatarService;

            m_initialized = true;
        }
    }

    public void SetCharacterArrangement(string in_arrangement)
    {
        // The count includes the customer, so a customer with only a left friend gives 2, and
        // "Party" becomes "Party2".
        int numAvatarsExcludingCustomer = 1 + (LeftFriendAvatar != null ? 1 : 0) + (RightFriendAvatar != null ? 1 : 0);
        Transform arrangement = m_characterArrangementSet.Find(in_arrangement + numAvatarsExcludingCustomer);

        Transform leftMarker = arrangement.Find("Left");
        Transform middleMarker = arrangement.Find("Middle");
        Transform rightMarker = arrangement.Find("Right");

        // Without a Middle marker the customer takes the Right one. The avatar's parent is moved
        // rather than the avatar itself, so the avatar keeps its own local offset.
        CustomerAvatar.Trans.parent.SetParent(middleMarker != null ? middleMarker : rightMarker);
        // Resetting the local position, scale and rotation makes the wrapper sit exactly on the
        // marker.
        CustomerAvatar.Trans.parent.localPosition = Vector3.zero;
        CustomerAvatar.Trans.parent.localScale = Vector3.one;
        CustomerAvatar.Trans.parent.localRotation = Quaternion.identity;

        if (LeftFriendAvatar != null)
        {
            LeftFriendAvatar.Trans.parent.SetParent(leftMarker);
            LeftFriendAvatar.Trans.parent.localPosition = Vector3.zero;
            LeftFriendAvatar.Trans.parent.localScale = Vector3.one;
            LeftFriendAvatar.Trans.parent.localRotation = Quaternion.identity;
        }

        if (RightFriendAvatar != null)
        {
            RightFriendAvatar.Trans.parent.SetParent(rightMarker);
            RightFriendAvatar.Trans.parent.localPosition = Vector3.zero;
            RightFriendAvatar.Trans.parent.localScale = Vector3.one;
            RightFriendAvatar.Trans.parent.localRotation = Quaternion.identity;
        }
    }

    public void DestroyAvatars()
    {
        // This stays null when Init was never called, so the call is skipped.
        if (m_avatarService != null)
        {
            m_avatarService.DestroyAllAvatars();
        }
    }
}
