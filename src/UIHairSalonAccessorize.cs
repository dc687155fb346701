/*
 * Builds accessory pickers from the accessory bank JSON, skipping accessories under a GENERIC
 * lock, and orders them with the shared icon sort pattern. When presented it turns on character
 * pose mode and shows the photobooth background; while dismissing it turns pose mode off and hides
 * the background.
 */
using UnityEngine;
using LordeRix;

public class UIHairSalonAccessorize : UIHairSalonSubScene
{
    private const string k_name = "UIHairSalon-Accessorize";

    PhotoboothBackground m_photoboothBackground;

    protected override void DoCategorySetup()
    {
        m_photoboothBackground = GameObject.FindObjectOfType<PhotoboothBackground>();

        var pickerTemplate = Resources.Load<UIHairSalonAccessoryPicker>("Prefabs/Accessories/UIAccessoryPicker");
        var accessories = JsonUtils.ParseJsonFileFromAsset<Accessory.Data[]>("Metadata/AccessoryBank");

        var containerTransform = GameObjectUtils.FindChildByName(gameObject, "SubMenu").transform;
        // The loaded template is deactivated, so each clone starts inactive until SetAccessory has
        // configured it.
        pickerTemplate.gameObject.SetActive(false);

        int pickersToCreate = accessories.Length;


        for (int i = 0; i < pickersToCreate; ++i)
        {
            // Accessories locked with any other lock type still get a picker, so they can show
            // their lock state.
            if (LockBank.GetInstance().IsLocked(accessories[i].sprite) &&
                (LockBank.GetInstance().GetLockType(accessories[i].sprite) == LockBank.LockType.GENERIC))
            {
                continue;
            }

            var picker = GameObject.Instantiate(pickerTemplate);
            picker.transform.SetParent(containerTransform, false);
            picker.SetAccessory(accessories[i]);
            picker.gameObject.SetActive(true);
        }

        // Sorting runs after all pickers exist, using the InterleaverSortType each picker set.
        Interleaver.SortElementsInContainer(containerTransform, IAPUtils.k_iconSortPattern, "UIHairSalonAccessorize");

    }

    public override void UpdateDismissingState()
    {
        base.UpdateDismissingState();

        CharacterAnimationService animService = LocalDirector.GetInstance().GetService<CharacterAnimationService>();
        if (animService != null)
            animService.SetPoseMode(false);

        // Unity's object test is false for a null or destroyed background, so scenes without one
        // are skipped.
        if (m_photoboothBackground)
            m_photoboothBackground.Hide();
    }

    public override void StartPresentedState()
    {
        base.StartPresentedState();

        CharacterAnimationService animService = LocalDirector.GetInstance().GetService<CharacterAnimationService>();
        if (animService != null)
            animService.SetPoseMode(true);

        if (m_photoboothBackground)
            m_photoboothBackground.Show();
    }

}
