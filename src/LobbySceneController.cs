/*
 * Manages the customer avatar in the lobby scene. Init looks up the customer node, the door and
 * the menu camera, and it must run before SetCustomer or Update, which use them. SetCustomer
 * replaces the avatar parented under the customer node and sets it to the small, behind-the-door
 * pose. BeginPresentingCustomer raises a flag that Update polls. Once the door reports open and a
 * short game-time delay has passed, PresentCustomer tweens the camera, plays the intro animation
 * and scales the character from wait size to active size.
 */
using UnityEngine;

public class LobbySceneController : MonoBehaviour {

	public const float k_characterWaitScale = 0.14f;
	public const float k_characterActiveScale = 0.20f;
	public const float k_characterScaleTime = 1.1f;
	private const float k_inFrontOfDoorYPosition = 1.87f;
    private float characterMoveForwardTimer = 0.0f;
    private const float k_characterMoveForwardDelay = 0.8f;

	MenuCameraControl m_cameraControl;
    DoorControl m_doorControl;
    public bool m_doPresentCustomer { get; private set; }
    private Transform m_customerNode;

    public Character CustomerCharacter { get; private set; }
    public CharacterAvatar CustomerAvatar { get; private set; }

    public const string k_customerTextureReferenceLabelPrefix = "Customer";
	/// <summary>
	/// Static, so every instance shares it. A value of -1 means nothing is retained; otherwise
	/// RemoveAllTextureReferences builds the owner label from the prefix, so number 3 gives
	/// "Customer3".
	/// </summary>
	static int m_retainTextureForCustomerNumber = -1;

    private bool m_initialized = false;
    public void Init()
    {
       // Lookups run only on the first call; later calls only set the flag again.
       if (!m_initialized)
       {
            // Needs a scene object named "CustomerNode"; GameObject.Find returns null otherwise,
            // and reading .transform then throws.
            m_customerNode = GameObject.Find("CustomerNode").transform;
            m_doorControl = FindObjectOfType<DoorControl>();
            m_doPresentCustomer = false;
            m_cameraControl = FindObjectOfType<MenuCameraControl>();
       }
       m_initialized = true;
    }

    /// <summary>
    /// Returns true when the same character is already shown, when null clears the avatar, or after
    /// a new avatar is created and parented.
    /// </summary>
    public bool SetCustomer(Character in_character)
    {
        CharacterAvatarService avatarService = LordeRix.LocalDirector.GetInstance().GetService<CharacterAvatarService>();

        // check to see if we should destroy the current avatar.
        if (CustomerAvatar != null)
        {
            // A different character destroys the old avatar through the service; the same
            // character returns early so the avatar is not rebuilt.
            if (in_character != CustomerAvatar.Char)
            {
                avatarService.DestroyAvatar(CustomerAvatar.Char);
                CustomerAvatar = null;
            }
            else
            {
                return true;
            }
        }

        // if valid character passed, create that avatar
        if (in_character != null)
        {
            avatarService.CreateAvatar(in_character);
            CustomerAvatar = in_character.GetAvatar();
            CustomerAvatar.Trans.SetParent(m_customerNode, false);
            // New avatars always start at wait scale with the behind-door sorting order.
            MoveCharacterBehindDoor();

            return (CustomerAvatar != null);
        }
        else
        {
            return true;
        }
	}

    public void BeginPresentingCustomer()
    {
        m_doPresentCustomer = true;
    }

    public void RemoveAllTextureReferences()
    {
        if (m_retainTextureForCustomerNumber >= 0)
        {
            LordeRix.GlobalDirector.Service<CustomisableTextureService>().RemoveAllTextureReferencesForOwner(k_customerTextureReferenceLabelPrefix + m_retainTextureForCustomerNumber);
            m_retainTextureForCustomerNumber = -1;
        }
    }

    private void PresentCustomer()
	{
        // validate game service is valid
        Game game = LordeRix.GlobalDirector.Service<GameService>().GetGame();

		// A vacant game presents nothing, but Update still clears the present flag and resets the
		// timer.
		if (game.State == Game.GameState.VACANT)
			return;

        // Resets to wait scale so the scale tween below starts from 0.14.
        MoveCharacterBehindDoor();

        m_cameraControl.TweenTo(MenuCameraControl.CameraState.CentredOut, k_characterScaleTime);

        CharacterAnimationService animService  = LordeRix.LocalDirector.GetInstance().GetService<CharacterAnimationService>();
        animService.HandleEvent(CharacterAnimationService.EventTrigger.INTRO);
        // Scales from 0.14 to 0.20 over 1.1 s, the same duration as the camera tween above.
        animService.ScaleCharacter(k_characterWaitScale, k_characterActiveScale, k_characterScaleTime);
    }

    private void Update()
    {
        if (m_doPresentCustomer)
        {
            // SetOpen is requested on every frame while presentation is pending.
            m_doorControl.SetOpen(true);

            if (m_doorControl.IsOpen())
            {
                // The timer advances on the GAME time channel only while the door is open; after
                // more than 0.8 s the customer is presented once and the flag and timer reset.
                characterMoveForwardTimer += LordeRix.Time.getDeltaTime(TimeChannel.GAME);
                if (characterMoveForwardTimer > k_characterMoveForwardDelay)
                {
                    PresentCustomer();
                    m_doPresentCustomer = false;
                    characterMoveForwardTimer = 0.0f;
                }
            }
        }
    }

    public void SetDoorOpen(bool in_open, bool inFrontOfCustomer)
    {
		m_doorControl.SetOpen(in_open);
	}

    public void MoveCharacterBehindDoor()
    {
        // Only scale and sorting change here; the node position stays wherever
        // MoveCharacterInFrontOfDoor last put it.
        m_customerNode.localScale = Vector3.one * k_characterWaitScale;
        // A sorting order of -30 draws the avatar behind; MoveCharacterInFrontOfDoor uses 10.
        CustomerAvatar.SetSortingOrder(-30);
    }

    public void MoveCharacterInFrontOfDoor()
    {
        // Keeps x and z and sets only y to 1.87.
        m_customerNode.position = new Vector3(m_customerNode.position.x, k_inFrontOfDoorYPosition, m_customerNode.position.z);
        m_customerNode.localScale = Vector3.one * k_characterActiveScale;
        CustomerAvatar.SetSortingOrder(10);
    }
}
