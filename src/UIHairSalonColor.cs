/*
 * Rebuilds the hair colour pickers. It destroys the existing children of SubMenu and creates a
 * picker for each "Hair" palette gradient, except those under a GENERIC lock, tagging each with
 * its lock type and a "HairColour_" identifier. It then sorts the pickers and refreshes their lock
 * state. DoCategoryRefresh derives each lock name again from the picker's gradient name and
 * updates the button status and lock controllers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LordeRix;

public class UIHairSalonColor : UIHairSalonSubScene
{
    private const string k_name = "UIHairSalon-Color";

    /// <summary>
    /// Holds the root object of each created picker so DoCategoryRefresh can revisit them.
    /// </summary>
    List<GameObject> m_colorPickers = new List<GameObject>();
    const string k_hairColourLockPrefix = "HairColour_";

    protected override void DoCategorySetup()
    {
        var containerTransform = GameObjectUtils.FindChildByName(gameObject, "SubMenu").transform;
        var pickerTemplate = Resources.Load<GameObject>("Prefabs/UI/ColorPicker");

        pickerTemplate.SetActive(false);

        // eliminate all placeholders
        int index = containerTransform.childCount;
        // Counts down from childCount - 1 to 0, so each GetChild index is read before any later
        // one; Destroy itself takes effect at the end of the frame.
        while (index-- > 0)
        {
            GameObject.Destroy(containerTransform.GetChild(index).gameObject);
        }

        var gradBank = ColourGradientBank.GetInstance();
        string[] hairColourIDs = gradBank.GetPalette("Hair");

        for (int i = 0; i < hairColourIDs.Length; ++i)
        {

            // For example, a palette id "Red" gives the lock identifier "HairColour_Red".
            string colourLockIdentifier = k_hairColourLockPrefix + hairColourIDs[i];
            LockBank.LockType lockType = LockBank.GetInstance().GetLockType(colourLockIdentifier);

            if (LockBank.GetInstance().IsLocked(colourLockIdentifier) && 
                (LockBank.GetInstance().GetLockType(colourLockIdentifier) == LockBank.LockType.GENERIC))
            {
                continue;
            }

            var grad = gradBank.GetGradient(hairColourIDs[i]);

            var pickerGO = GameObject.Instantiate(pickerTemplate);
            pickerGO.transform.SetParent(containerTransform, false);

            // Passing true finds the component even on inactive children.
            var picker = pickerGO.GetComponentInChildren<ColorPicker>(true);
            picker.name = hairColourIDs[i];
            picker.SetGradient(grad);

            InterleaverSortType interleaverSortType = pickerGO.GetComponentInChildren<InterleaverSortType>(true);
            interleaverSortType.Type = (int)lockType;
            interleaverSortType.Identifier = colourLockIdentifier;
            if (lockType == LockBank.LockType.REWARDVIDEO)
            {
                LockBank.GetInstance().SetTempCategory(colourLockIdentifier, "HairSalonColor");
            }

            pickerGO.SetActive(true);
            m_colorPickers.Add(pickerGO);
        }

        Interleaver.SortElementsInContainer(containerTransform, IAPUtils.k_iconSortPattern, "UIHairSalonColor");
        // Refreshes right away so the new pickers show their current lock status.
        DoCategoryRefresh();
    }

    public override void DoCategoryRefresh()
    {
        for (int i = 0; i < m_colorPickers.Count; i++)
        {
            
            ColorPicker _colorPicker = m_colorPickers[i].GetComponentInChildren<ColorPicker>();
            UIButtonStatus _uiButtonStatus = m_colorPickers[i].GetComponentInChildren<UIButtonStatus>();
            FALockedButtonController _faLockController = m_colorPickers[i].GetComponentInChildren<FALockedButtonController>();
            UILockedButtonStatusController _uiLockController = m_colorPickers[i].GetComponentInChildren<UILockedButtonStatusController>();
            // The gradient name must match the palette id used at setup for the identifier to
            // rebuild to the same lock name.
            string colourLockIdentifier = k_hairColourLockPrefix + _colorPicker.GetGradientName();

            _uiButtonStatus.RefreshLockStatus(colourLockIdentifier);

            _faLockController.m_lockName = colourLockIdentifier;
            _faLockController.m_itemCategory = "HairColours";
            // The UI lock controller is optional; the button status and flow lock controller are
            // expected on every picker.
            if (_uiLockController)
            {
                _uiLockController.SetLockName(colourLockIdentifier, _faLockController.m_itemCategory);
            }
        }
    }
}
