/*
 * Keeps one customer's hand avatar and a close-up nail and finger view in step for the nail scene.
 * Init must run first, because SetCustomer and SetActiveNail use the views it finds. SetCustomer
 * swaps the avatar and keeps the nail being edited. SetActiveNail changes that nail. Both push its
 * texture, bone and attachments to the nail view, which LateUpdate refreshes each frame.
 */
using UnityEngine;
using LordeRix;

public class NailsSceneController : MonoBehaviour
{
    private static readonly Vector3 k_handViewLocation = new Vector3(-1.75f, 0.8f, 0f);
    private static readonly Vector3 k_backgroundScaleForHand = new Vector3(1f, 1f, 1f);
    private static readonly Vector3 k_backgroundScaleForNail = new Vector3(2f, 2f, 2f);

    public const string k_customerTextureReferenceLabelPrefix = "Customer";

    /// <summary>
    /// Guards Init so that repeated calls keep the views found the first time.
    /// </summary>
    private bool m_initialized;

    public Character CustomerCharacter { get; private set; }        // Currently loaded character
    public CharacterHandAvatar CustomerHandAvatar { get; private set; }     // Hand avatar of the currently loaded character

    public GameObject CustomerFingerAndNail { get; private set; }
    public NailView CustomerNailView { get; private set; }
    public FingerView CustomerFingerView { get; private set; }

    public GameObject Background { get; private set; }
       
    public void Init()
    {
        if (!m_initialized)
        {
            CustomerNailView = FindObjectOfType<NailView>();
            CustomerNailView.InitComponents();

            CustomerFingerView = FindObjectOfType<FingerView>();
            CustomerFingerView.InitComponents();

            // The nail view's parent is taken as the object that holds both the finger and the
            // nail.
            CustomerFingerAndNail = CustomerNailView.transform.parent.gameObject;
            Background = GameObject.Find("NailsBackground");

            m_initialized = true;
        }
    }

    /// <summary>
    /// Does nothing when the same character is passed again, and returns true in every path. Init
    /// must have run, since the nail and finger views are used without a null check.
    /// </summary>
    public bool SetCustomer(Character in_character)
    {
        if (CustomerCharacter != in_character)
        {
            CharacterHandAvatarService service = LocalDirector.GetInstance().GetService<CharacterHandAvatarService>();

            // COUNT stays when there was no earlier avatar, and is passed on unchanged to the new
            // avatar.
            CharacterNails.Regions activeRegion = CharacterNails.Regions.COUNT;
            if (CustomerHandAvatar != null)
            {
                activeRegion = CustomerHandAvatar.Nails.GetActiveEditingRegion();

                // The old avatar is destroyed by way of the old character, so this must come
                // before CustomerCharacter is reassigned below.
                service.DestroyAvatar(CustomerCharacter);
            }
            if (CustomerFingerView != null)
            {
                CustomerFingerView.ReleaseFingerTexture();
            }

            CustomerCharacter = in_character;
            CustomerHandAvatar = service.CreateHandAvatar(CustomerCharacter, CharacterAttachments.AttachmentPolicy.ALLOW_ALL, null, null);
            CustomerHandAvatar.SetSortingOrder(0);
            CustomerHandAvatar.Trans.position = k_handViewLocation;

            // Carries the nail being edited over from the previous avatar, so switching customers
            // keeps the same nail open.
            CustomerHandAvatar.Nails.SetActiveEditingRegion(activeRegion);
            CustomerNailView.SetNailTexture(CustomerHandAvatar.Nails.GetActiveEditingDisplayRegion());

            CharacterNails.Data.Nail nailData = CustomerHandAvatar.Nails.GetDataForRegion(activeRegion);
            // Without data for the region, the bone replacement and attachments of the previous
            // nail stay on the view.
            if (nailData != null)
            {
                CustomerNailView.SetBoneReplacement(CharacterNails.GetBoneForRegion(activeRegion));
                CustomerNailView.SetAttachments(nailData.Attachments);
            }

            CustomerFingerView.SetFingerTexture(CustomerCharacter);
        }

        return true;
    }

    /// <summary>
    /// Ignored until a customer is set. As in SetCustomer, the bone and attachments change only
    /// when the region has nail data.
    /// </summary>
    public void SetActiveNail(CharacterNails.Regions in_nail)
    {
        if (CustomerHandAvatar != null)
        {
            CustomerHandAvatar.Nails.SetActiveEditingRegion(in_nail);

            // Set nail view (CustomerNailView) Side to this
            if (CustomerNailView != null)
            {
                CustomerNailView.SetNailTexture(CustomerHandAvatar.Nails.GetActiveEditingDisplayRegion());

                CharacterNails.Data.Nail nailData = CustomerHandAvatar.Nails.GetDataForRegion(in_nail);
                if (nailData != null)
                {
                    CustomerNailView.SetBoneReplacement(CharacterNails.GetBoneForRegion(in_nail));
                    CustomerNailView.SetAttachments(nailData.Attachments);
                }
            }
        }
    }

    /// <summary>
    /// Init must have found NailsBackground. The hand view uses scale 1 on each axis and the nail
    /// close-up uses scale 2.
    /// </summary>
    public void SetBackgroundForHand()
    {
        Background.transform.localScale = k_backgroundScaleForHand;
    }

    public void SetBackgroundForNails()
    {
        Background.transform.localScale = k_backgroundScaleForNail;
    }

    public void SceneControllerUpdate()
    {
    }

    /// <summary>
    /// Runs after every Update, so attachments follow changes made earlier in the frame. It is
    /// skipped while the nail view is inactive.
    /// </summary>
    public void LateUpdate()
    {
        if (CustomerNailView != null && CustomerNailView.isActiveAndEnabled)
        {
            CustomerNailView.UpdateAttachments();
        }
    }
    
    public void OnUnload()
    {
        if (CustomerFingerView != null)
        {
            CustomerFingerView.ReleaseFingerTexture();
        }
    }
}
