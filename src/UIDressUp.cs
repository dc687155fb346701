/*
 * Builds the dress-up screen's clothing buttons during initialization, one for each known outfit
 * in the categories of each tab. Each button is wired into its tab's navigation manager. Buttons
 * are created first, then each tab's scroll view is sorted, top-level tabs get an analytics
 * handler, and the first tab is auto-selected before base initialization. Every created button is
 * stored as an outfit-id/navigation-element pair. Select uses those pairs to mirror the worn
 * outfits, and FilterFirstSelectedItemsByCurrentCategory uses them to find the selected item in
 * the open tab.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using LordeRix;

public class UIDressUp : UIActivity
{
    private const string k_name = "UIDressUp";

    private const string k_clothingButtonPrefabPath = "Prefabs/UI/UIClothingSelectButton";
    /// <summary>
    /// This prefix is joined with a tab name, as in "DressUp_Clothing-Tops". The result is both the
    /// sort key in StartInitializationState and the temporary lock category for reward-video
    /// outfits.
    /// </summary>
    private const string k_lockCategoryPrefix = "DressUp_";

    /// <summary>
    /// Links an outfit id to the navigation element of the button made for it.
    /// </summary>
    public class SelectedPairing
    {
        public string m_outfitId;
        public UINavigationElement m_navElement;
    }

    private List<SelectedPairing> m_selectElements = new List<SelectedPairing>();

    public override void StartInitializationState()
    {
        m_UIContainer = transform.GetChild(0).gameObject;
        // The buttons must exist before the loop below, which sorts the contents of each tab.
        SetupSelectButtons(k_menuPairings, Resources.Load<GameObject>(k_clothingButtonPrefabPath));

        GameObject clothingMenus = GameObjectUtils.FindChildByName(gameObject, "ClothingMenus");
        for (int i = 0; i < k_sortableMenus.Length; i++)
        {
            GameObject menu = GameObjectUtils.FindChildByName(clothingMenus.gameObject, k_sortableMenus[i]);
            UIScrollViewStartScroll scrollView = menu.transform.GetComponentInChildren<UIScrollViewStartScroll>(true);
            // The key built here matches the category set through SetTempCategory in
            // SetupSelectButtons.
            Interleaver.SortElementsInContainer(scrollView.transform, IAPUtils.k_iconSortPattern, k_lockCategoryPrefix + k_sortableMenus[i]);
        }

        UINavigationManager navManager = GameObjectUtils.FindChildByName(gameObject, "DressUpNavigation").GetComponent<UINavigationManager>();
        AnalyticsService analytics = GlobalDirector.Service<AnalyticsService>();
        UINavigationElement[] elements = navManager.GetComponentsInChildren<UINavigationElement>();
        for (int i = 0; i < elements.Length; i++)
        {
            // Only elements with a sub menu, the tabs, get the handler. It logs each selection as
            // manual or automatic, tagged with the scene name and the element name.
            if (elements[i].HasSubMenu())
            {
                elements[i].OnSelected += delegate (UINavigationElement element, bool selected, UISelectionType selectionType)
                {
                    if (selected)
                    {
                        analytics.LogEvent("RV_Decoration_Category_Open", selectionType == UISelectionType.MANUAL ? "Manually" : "Automatically", SceneManager.GetActiveScene().name + "_" + element.gameObject.name);
                    }
                };
            }
        }

        // Clearing and then auto-selecting opens the first tab; the AUTO type makes its analytics
        // event read "Automatically".
        navManager.DeselectAll(UISelectionType.AUTO);
        navManager.SelectFirst(UISelectionType.AUTO);

        base.StartInitializationState();
    }

    /// <summary>
    /// The section name feeds the click sound id, the element name locates the tab, and the
    /// categories choose which outfits it lists.
    /// </summary>
    private struct MenuPairing
    {
        public string m_sectionName;
        public string m_uiElementName;
        public OutfitCategory[] m_outfitCategories;
    }

    private static readonly MenuPairing[] k_menuPairings = new MenuPairing[]
    {
        new MenuPairing()
        {
            m_sectionName = "BOTTOM",
            m_uiElementName = "Clothing-Bottoms",
            m_outfitCategories = new OutfitCategory[] { OutfitCategory.SHORTS, OutfitCategory.TROUSERS, OutfitCategory.SKIRT }
        },
        new MenuPairing()
        {
            m_sectionName = "DRESS",
            m_uiElementName = "Clothing-Dresses",
            m_outfitCategories = new OutfitCategory[] { OutfitCategory.DRESS_LONG }
        },
        new MenuPairing()
        {
            m_sectionName = "TOP",
            m_uiElementName = "Clothing-Tops",
            m_outfitCategories = new OutfitCategory[] { OutfitCategory.TOP }
        },
        new MenuPairing()
        {
            m_sectionName = "SHOE",
            m_uiElementName = "Clothing-Shoes",
            m_outfitCategories = new OutfitCategory[] { OutfitCategory.SHOES, OutfitCategory.BOOTS }
        },
        new MenuPairing()
        {
            m_sectionName = "SOCK",
            m_uiElementName = "Clothing-Socks",
            m_outfitCategories = new OutfitCategory[] { OutfitCategory.SOCKS }
        },
        new MenuPairing()
        {
            m_sectionName = "ACCESSORY",
            m_uiElementName = "Clothing-Other",
            m_outfitCategories = new OutfitCategory[] { OutfitCategory.NECKLACES, OutfitCategory.EARRINGS }
        },
    };

    /// <summary>
    /// These names match the m_uiElementName values in k_menuPairings, so each built tab is also
    /// sorted.
    /// </summary>
    private static readonly string[] k_sortableMenus = new string[]
   {
            "Clothing-Bottoms",
            "Clothing-Dresses",
            "Clothing-Tops",
            "Clothing-Shoes",
            "Clothing-Socks",
            "Clothing-Other"
   };

    public bool TrySelectPreviousItemForTab()
    {
        // GetComponentInChildren with false skips inactive objects, so this finds the manager of
        // the visible tab, or null when none is active.
        UINavigationManager activeNav = GameObjectUtils.FindChildByName(gameObject, "ClothingMenus").GetComponentInChildren<UINavigationManager>(false);
        bool result = false;
        if (activeNav != null)
        {
            result = activeNav.SelectPrevious(UISelectionType.AUTO);

            if (!result)
            {
                // When there is no previous item, the tab is cleared instead.
                activeNav.DeselectAll(UISelectionType.AUTO);
            }
        }

        // Returns whether a previous item was selected.
        return result;
    }

    private void SetupSelectButtons(MenuPairing[] menuPairings, GameObject prefab)
    {
        OutfitBank bank = OutfitBank.GetInstance();
        for (int i = 0; i < menuPairings.Length; ++i)
        {
            // Each tab's SubMenu child is both the parent of its buttons and the holder of its
            // navigation manager.
            Transform subMenuTrans = GameObjectUtils.FindChildByName(GameObjectUtils.FindChildByName(gameObject, menuPairings[i].m_uiElementName), "SubMenu").transform;
            for (int j = 0; j < menuPairings[i].m_outfitCategories.Length; ++j)
            {
                List<string> outfitsInCat;
                // A category missing from OutfitsByCategory leaves the list null and adds no
                // buttons.
                bank.OutfitsByCategory.TryGetValue(menuPairings[i].m_outfitCategories[j], out outfitsInCat);
                if (outfitsInCat != null)
                {
                    for (int k = 0; k < outfitsInCat.Count; ++k)
                    {
                        //Generic unlock items are non-selectable, don't show an unlockable button for them
                        if (LockBank.GetInstance().IsLocked(outfitsInCat[k]) && LockBank.GetInstance().GetLockType(outfitsInCat[k]) == LockBank.LockType.GENERIC)
                        {
                            continue;
                        }

                        OutfitData outfitData;
                        // An id with no OutfitData entry gets no button.
                        if (bank.Outfits.TryGetValue(outfitsInCat[k], out outfitData))
                        {
                            GameObject instance = Instantiate(prefab);
                            // Passing false keeps the prefab's local layout under the sub menu.
                            instance.transform.SetParent(subMenuTrans, false);

                            IFADressUpApply dressUpApply = instance.GetComponentInChildren<IFADressUpApply>();
                            dressUpApply.SetDressUpId(outfitsInCat[k]);

                            UIButtonInteractionController uiButtonInter = instance.GetComponentInChildren<UIButtonInteractionController>();
                            // The section name selects the sound; "TOP" gives
                            // "SFX_Tool_Select_TOP_Short".
                            uiButtonInter.m_onClickSfxId = "SFX_Tool_Select_" + menuPairings[i].m_sectionName + "_Short";
                            uiButtonInter.SetBase(this);

                            UISpriteSetter iconSetter = GameObjectUtils.FindChildByName(instance, "Icon").GetComponent<UISpriteSetter>();
                            iconSetter.SetSprite(outfitData.IconKey);

                            UIButtonStatus uiButtonStatus = instance.GetComponentInChildren<UIButtonStatus>();
                            uiButtonStatus.RefreshLockStatus(outfitsInCat[k]);

                            UILockedButtonStatusController uiButtonLock = instance.GetComponent<UILockedButtonStatusController>();
                            // Both lock components are optional on the prefab and are set only
                            // when present.
                            if (uiButtonLock)
                            {
                                uiButtonLock.SetLockName(outfitsInCat[k], outfitData.Category);
                            }

                            FALockedButtonController faLocked = instance.GetComponent<FALockedButtonController>();
                            if(faLocked)
                            {
                                faLocked.m_lockName = outfitsInCat[k];
                                faLocked.m_itemCategory = outfitData.Category;
                            }

                            LockBank.LockType lockType = LockBank.GetInstance().GetLockType(outfitsInCat[k]);
                            InterleaverSortType interleaverSort = instance.GetComponent<InterleaverSortType>();
                            // The lock type's numeric value is the default sort weight. The themed
                            // branch below overwrites it.
                            interleaverSort.Type = (int)lockType;
                            interleaverSort.Identifier = outfitsInCat[k];

                            if (!string.IsNullOrEmpty(outfitData.ThemeKey))
                            {
                                string currentPromotionThemeKey;
                                bool promotionAvailable = ThemeBank.GetInstance().TryGetPriorityActivePromotion(out currentPromotionThemeKey);

                                // A themed outfit sorts as an active promotion only when its theme
                                // is the current priority promotion; otherwise it sorts as
                                // inactive, whatever its lock type.
                                interleaverSort.Type = promotionAvailable && outfitData.ThemeKey == currentPromotionThemeKey ? IAPUtils.k_activePromoSortPatternValue : IAPUtils.k_inactivePromoSortPatternValue;
                            }

                            if(lockType == LockBank.LockType.REWARDVIDEO)
                            {
                                // Only reward-video outfits get the tab-specific temporary
                                // category.
                                LockBank.GetInstance().SetTempCategory(outfitsInCat[k], k_lockCategoryPrefix + menuPairings[i].m_uiElementName);
                            }

                            TutorialTrackerMono tracker = instance.GetComponent<TutorialTrackerMono>();
                            tracker.TrackPosition = true;
                            tracker.SendTutorialMessage = true;
                            // Each tracker name carries the outfit id so a tutorial can point at
                            // one button.
                            tracker.RenameTracker("UIClothingSelectButton_" + outfitsInCat[k]);

                            UINavigationElement navElem = instance.GetComponent<UINavigationElement>();
                            m_selectElements.Add(new SelectedPairing()
                            {
                                m_outfitId = outfitsInCat[k],
                                m_navElement = navElem
                            });
                        }
                    }
                }
            }

            UINavigationManager manager = subMenuTrans.GetComponent<UINavigationManager>();
            // The manager is initialized after all of its buttons are added, then cleared so the
            // tab opens with nothing selected.
            manager.Init();
            manager.DeselectAll(UISelectionType.AUTO);
        }
    }

    public void Select(HashSet<string> activeClothes)
    {
        for (int i = 0; i < m_selectElements.Count; ++i)
        {
            // Each button is selected or deselected through its own tab's manager.
            UINavigationManager navManager = m_selectElements[i].m_navElement.GetManager();

            if (activeClothes.Contains(m_selectElements[i].m_outfitId))
            {
                // deselectOthers is false so that every worn item of a tab stays selected.
                navManager.Select(m_selectElements[i].m_navElement, UISelectionType.AUTO, false);
            }
            else
            {
                // Deselecting unworn buttons clears any selection left from an earlier call.
                navManager.Deselect(m_selectElements[i].m_navElement, UISelectionType.AUTO);
            }
        }
    }

    /// <summary>
    /// Returns the first pair, in creation order, that belongs to the visible tab and is selected.
    /// List.Find gives null when none matches.
    /// </summary>
    public SelectedPairing FilterFirstSelectedItemsByCurrentCategory()
    {
        UINavigationManager activeNav = GameObjectUtils.FindChildByName(gameObject, "ClothingMenus").GetComponentInChildren<UINavigationManager>(false);
        return m_selectElements.Find((SelectedPairing x) => x.m_navElement.GetManager() == activeNav && x.m_navElement.IsSelected());
    }
}
