/*
 * Configures one accessory picker from its data. It names the object, gives the data to the flow
 * action and sets the sprite. It points any lock controllers at the sprite name under
 * "HairAccessories" and sets the interleaver sort type and identifier.
 */
using System;
using UnityEngine;

public class UIHairSalonAccessoryPicker : MonoBehaviour
{
    [SerializeField]
    FAHairSalonAddAccessory m_flowAction;
    [SerializeField]
    LordeRix.UISpriteSetter m_spriteSetter;

    public void SetAccessory(Accessory.Data in_data)
    {
        gameObject.name = "Picker-" + in_data.sprite;
        m_flowAction.Accessory = in_data;
        m_spriteSetter.SetSprite(in_data.sprite);

        UILockedButtonStatusController lockController = GetComponent<UILockedButtonStatusController>();

        if (lockController != null)
        {
            lockController.SetLockName(in_data.sprite, "HairAccessories");
        }

        FALockedButtonController logicLockController = GetComponent<FALockedButtonController>();
        if (logicLockController != null)
        {
            logicLockController.m_lockName = in_data.sprite;
            logicLockController.m_itemCategory = "HairAccessories";
        }

        LockBank.LockType lockType = LockBank.GetInstance().GetLockType(in_data.sprite);

        InterleaverSortType interleaverSortType = GetComponent<InterleaverSortType>();
        // An untheme accessory sorts by its lock type's integer value. A themed one gets 6 when it
        // matches the current priority promotion and 2 otherwise.
        if (String.IsNullOrEmpty(in_data.themeKey))
        {
            interleaverSortType.Type = (int)lockType;
        }
        else
        {
            string themeKey;
            bool hasTheme = ThemeBank.GetInstance().TryGetPriorityActivePromotion(out themeKey);
            interleaverSortType.Type = hasTheme && (in_data.themeKey == themeKey) ? 6 : 2;
        }

        interleaverSortType.Identifier = in_data.sprite;
        // Reward-video locks also get the temporary category "HairSalonAccessory".
        if (lockType == LockBank.LockType.REWARDVIDEO)
        {
            LockBank.GetInstance().SetTempCategory(in_data.sprite, "HairSalonAccessory");
        }
    }
}
