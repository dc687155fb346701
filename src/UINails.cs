/*
 * Builds and runs the nail decoration menus. Initialization instantiates buttons under each menu's
 * SubMenu for palette colours, NailsBank items and sticker or accessory lists, skipping
 * GENERIC-locked ids. It also adds an eraser to each colour menu, then sorts every menu by lock
 * type. Colour, nail-bank and eraser buttons are recorded in m_selectElements for SelectFirstItems
 * and FilterFirstSelectedItemsByActivity; sticker buttons are not recorded. Each presentation
 * shows the finger and nail views, resolves the NailsNavigation manager, hooks analytics onto its
 * tabs once and selects the first tab, so EnableActivityNavigation needs a presentation first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LordeRix;

public class UINails : UIActivity
{

    private const string k_name = "UINails";
    
    /// <summary>
    /// Maps a child of NailsMenus, by name, to the activity its buttons apply and to the
    /// ColourGradientBank palette whose ids become buttons.
    /// </summary>
    private struct ColourMenuPairing
    {
        public string m_uiElementName;
        public NailsActivityType m_activity;
        public string m_colourPaletteName;
        public string m_iconKey;
        public string m_colourIconKey;
    }

    /// <summary>
    /// The name must exist both under NailsMenus, where the eraser is placed, and under
    /// NailsNavigation, whose tab toggles the eraser.
    /// </summary>
    private struct EraseMenuPairing
    {
        public string m_uiElementName;
        public NailsActivityType m_activity;
    }

    /// <summary>
    /// Every category listed is looked up in NailsBank.NailsByCategory, and all usable ids found
    /// become buttons in the one menu.
    /// </summary>
    private struct NailsBankMenuPairing
    {
        public string m_uiElementName;
        public NailsCategory[] m_categories;
        public NailsActivityType m_activity;
    }

    /// <summary>
    /// Names the JSON asset that lists the menu's stickers; both entries below share the STICKERS
    /// activity and differ only in menu and file.
    /// </summary>
    private struct StickerMenuPairing
    {
        public string m_uiElementName;
        public NailsActivityType m_activity;
        public string m_listFile;
    }
    
    /// <summary>
    /// Id keys the lock, sort, tracker and sprite; a non-empty ThemeKey switches the sort key to a
    /// promotion value.
    /// </summary>
    private struct StickerMetaData
    {
        public string Id;
        public string ThemeKey;
    }

    /// <summary>
    /// Both menus read the same Nails palette, so every colour appears in both, kept apart by the
    /// menu name in each tracker name and lock category.
    /// </summary>
    private static readonly ColourMenuPairing[] k_colourMenuPairings = new ColourMenuPairing[]
    {
        new ColourMenuPairing
        {
            m_uiElementName = "ColourThick",
            m_activity = NailsActivityType.COLOUR_THICK,
            m_colourPaletteName = "Nails",
            m_iconKey = "ui_lips_base",
            m_colourIconKey = "ui_lips"
        },
        new ColourMenuPairing
        {
            m_uiElementName = "ColourThin",
            m_activity = NailsActivityType.COLOUR_THIN,
            m_colourPaletteName = "Nails",
            m_iconKey = "ui_lips_base",
            m_colourIconKey = "ui_lips"
        }
    };

    private static readonly NailsBankMenuPairing[] k_nailsBankMenuPairings = new NailsBankMenuPairing[]
    {
        new NailsBankMenuPairing
        {
            m_uiElementName = "NailTips",
            m_activity = NailsActivityType.NAIL_TIPS,
            m_categories = new NailsCategory[1]
        },
        new NailsBankMenuPairing
        {
            m_uiElementName = "NailShape",
            m_activity = NailsActivityType.NAIL_SHAPE,
            m_categories = new NailsCategory[]
            {
                NailsCategory.NAIL_SHAPE
            }
        }
    };

    private static readonly StickerMenuPairing[] k_stickerMenuPairings = new StickerMenuPairing[]
    {
        new StickerMenuPairing
        {
            m_uiElementName = "Stickers",
            m_activity = NailsActivityType.STICKERS,
            m_listFile = "Nails/NailsStickerBank"
        },
        new StickerMenuPairing
        {
            m_uiElementName = "Accessories",
            m_activity = NailsActivityType.STICKERS,
            m_listFile = "Nails/NailsAccessoryBank"
        }
    };

    /// <summary>
    /// These names match the colour menus, so each colour menu gains exactly one eraser.
    /// </summary>
    private static readonly EraseMenuPairing[] k_eraseButtonPairings = new EraseMenuPairing[]
    {
        new EraseMenuPairing
        {
            m_uiElementName = "ColourThick",
            m_activity = NailsActivityType.COLOUR_THICK
        },
        new EraseMenuPairing
        {
            m_uiElementName = "ColourThin",
            m_activity = NailsActivityType.COLOUR_THIN
        }
    };

    private const string k_stickerButtonPrefabPath = "Prefabs/UI/UINailsStickerButton";
    private const string k_selectButtonPrefabPath = "Prefabs/UI/UINailsSelectButton";
    private const string k_colourButtonPrefabPath = "Prefabs/UI/UINailsColourButton";
    private const string k_eraseButtonPrefabPath = "Prefabs/UI/UINailsEraseButton";

    /// <summary>
    /// Each name must be a child of NailsMenus holding a UIScrollViewStartScroll. With the Nails_
    /// prefix it gives the sort category, such as Nails_Stickers, which matches the temporary
    /// category set on that menu's reward-video items.
    /// </summary>
    private static readonly string[] k_sortableMenus = { "ColourThick", "ColourThin", "NailTips", "NailShape", "Stickers", "Accessories" };

    private const string k_lockCategoryPrefix = "Nails_";

    private NailsSceneController m_sceneController;

    private UINavigationManager m_nailsNavManager;

    /// <summary>
    /// Set after the first presentation so later presentations don't attach the analytics handlers
    /// again.
    /// </summary>
    private bool m_analyticsHandlersAdded = false;

    /// <summary>
    /// Links an item id to its button's navigation element and the activity it applies; both eraser
    /// buttons share the id Eraser.
    /// </summary>
    public class SelectedPairing
    {
        public string m_id;
        public UINavigationElement m_navElement;
        public NailsActivityType m_activityType;
    }

    /// <summary>
    /// Filled during initialization in the order colour, nail bank, eraser, so for a colour
    /// activity a selected colour is found before a selected eraser.
    /// </summary>
    private List<SelectedPairing> m_selectElements = new List<SelectedPairing>();

    /// <summary>
    /// The setup calls run before the sorting loop so every button exists when the menus are
    /// sorted, and their order fixes the order of m_selectElements.
    /// </summary>
    public override void StartInitializationState()
    {
        m_UIContainer = transform.GetChild(0).gameObject;
        m_sceneController = FindObjectOfType<NailsSceneController>();

        SetupColourSelectButtons(k_colourMenuPairings, Resources.Load<GameObject>(k_colourButtonPrefabPath));
        SetupNailsBankSelectButtons(k_nailsBankMenuPairings, Resources.Load<GameObject>(k_selectButtonPrefabPath));
        SetupStickerSelectButtons(k_stickerMenuPairings, Resources.Load<GameObject>(k_stickerButtonPrefabPath));
        SetupEraseButtons(k_eraseButtonPairings, Resources.Load<GameObject>(k_eraseButtonPrefabPath));

        GameObject menus = GameObjectUtils.FindChildByName(gameObject, "NailsMenus");

        // Sort the menu options
        for (int i = 0; i < k_sortableMenus.Length; ++i)
        {
            GameObject menu = GameObjectUtils.FindChildByName(menus.gameObject, k_sortableMenus[i]);
            UIScrollViewStartScroll sv = menu.transform.GetComponentInChildren<UIScrollViewStartScroll>(true);
            Interleaver.SortElementsInContainer(sv.transform,
                                                IAPUtils.k_iconSortPattern,
                                                k_lockCategoryPrefix + k_sortableMenus[i]);
        }

        // The base initialization runs last, after all menus are built.
        base.StartInitializationState();
    }

    /// <summary>
    /// For each pairing, walks its categories and then each id in a category, building a button
    /// only for ids that have NailsData and no GENERIC lock. It then initializes the SubMenu's
    /// navigation manager.
    /// </summary>
    private void SetupNailsBankSelectButtons(NailsBankMenuPairing[] menuPairings, GameObject prefab)
    {
        NailsBank nailsBank = NailsBank.GetInstance();
        GameObject menus = GameObjectUtils.FindChildByName(gameObject, "NailsMenus");

        for (int i = 0; i < menuPairings.Length; i++)
        {
            Transform subMenuTransform = GameObjectUtils
                                            .FindChildByName(GameObjectUtils
                                                                .FindChildByName(menus, menuPairings[i].m_uiElementName)
                                                                , "SubMenu")
                                            .transform;

            for (int j = 0; j < menuPairings[i].m_categories.Length; ++j)
            {
                List<string> ids;

                // A category absent from NailsByCategory leaves ids null and adds nothing.
                nailsBank.NailsByCategory.TryGetValue(menuPairings[i].m_categories[j], out ids);
                if (ids != null)
                {
                    for (int k = 0; k < ids.Count; ++k)
                    {
                        NailsData data;

                        // An id listed under a category but missing from NailsBank.Nails is
                        // skipped.
                        if (nailsBank.Nails.TryGetValue(ids[k], out data))
                        {
                            if (LockBank.GetInstance().IsLocked(ids[k]) && LockBank.GetInstance().GetLockType(ids[k]) == LockBank.LockType.GENERIC)
                            {
                                continue;
                            }

                            GameObject button = Instantiate(prefab);
                            button.transform.SetParent(subMenuTransform, false);

                            FANailsApply apply = button.GetComponentInChildren<FANailsApply>();

                            LockBank.LockInfo lockInfo = LockBank.GetInstance().GetLockInfo(ids[k]);
                            // An id with no lock info is treated as NONE, which then feeds both
                            // Setup and the sort key.
                            LockBank.LockType lockType = lockInfo != null ? lockInfo.lockType : LockBank.LockType.NONE;

                            if (lockType == LockBank.LockType.REWARDVIDEO)
                            {
                                // For NailShape this gives Nails_NailShape, the category its menu
                                // is sorted under.
                                lockInfo.SetTempCategory(k_lockCategoryPrefix + menuPairings[i].m_uiElementName);
                            }

                            apply.Setup(menuPairings[i].m_activity, ids[k], lockType);

                            UIButtonInteractionController buttonInteraction = button.GetComponentInChildren<UIButtonInteractionController>();
                            buttonInteraction.m_onClickSfxId = "SFX_Tool_Select_NAILTIP";
                            buttonInteraction.SetBase(this);


                            FALockedButtonController lockController = button.GetComponent<FALockedButtonController>();
                            lockController.m_lockName = ids[k];
                            lockController.m_itemCategory = menuPairings[i].m_uiElementName;

                            // Set the lock icon to be visible
                            button.GetComponent<UILockedButtonStatusController>().SetLockName(ids[k], menuPairings[i].m_uiElementName);

                            // Set sorting type
                            InterleaverSortType sortType = button.GetComponent<InterleaverSortType>();
                            // The sort key is the lock type's integer value.
                            sortType.Type = (int)lockType;
                            sortType.Identifier = ids[k];

                            UISpriteSetter spriteSetter = GameObjectUtils.FindChildByName(button, "Icon").GetComponent<UISpriteSetter>();
                            // The icon comes from the item's IconKey, not from its id.
                            spriteSetter.SetSprite(data.IconKey);

                            TutorialTrackerMono tutorialTracker = button.GetComponent<TutorialTrackerMono>();
                            tutorialTracker.TrackPosition = true;
                            tutorialTracker.SendTutorialMessage = true;
                            // The tracker name is UINailsSelectButton_ followed by the id.
                            tutorialTracker.RenameTracker("UINailsSelectButton_" + ids[k]);

                            UINavigationElement navElement = button.GetComponent<UINavigationElement>();
                            m_selectElements.Add(new SelectedPairing { m_id = ids[k], m_navElement = navElement, m_activityType = menuPairings[i].m_activity });
                        }
                    }
                }
            }
            
            // Once all of a pairing's buttons exist, the SubMenu's manager is initialized and
            // cleared, so the menu starts with nothing selected; the SubMenu must carry a
            // UINavigationManager.
            UINavigationManager nm = subMenuTransform.GetComponent<UINavigationManager>();
            nm.Init();
            nm.DeselectAll(UISelectionType.AUTO);
        }
    }
    
    private void SetupColourSelectButtons(ColourMenuPairing[] in_menuPairings, GameObject prefab)
    {
        GameObject menus = GameObjectUtils.FindChildByName(gameObject, "NailsMenus");

        for (int i = 0; i < in_menuPairings.Length; i++)
        {
            Transform subMenuTransform = GameObjectUtils
                                            .FindChildByName(GameObjectUtils
                                                                .FindChildByName(menus, in_menuPairings[i].m_uiElementName)
                                                                , "SubMenu")
                                            .transform;

            // Palette entries are gradient ids, used as the lock name, the sort id and the tracker
            // suffix.
            string[] colourPalette = ColourGradientBank.GetInstance().GetPalette(in_menuPairings[i].m_colourPaletteName);

            for (int j = 0; j < colourPalette.Length; ++j)
            {
                if (LockBank.GetInstance().IsLocked(colourPalette[j]) && LockBank.GetInstance().GetLockType(colourPalette[j]) == LockBank.LockType.GENERIC)
                {
                    continue;
                }

                GameObject button = Instantiate(prefab);
                button.transform.SetParent(subMenuTransform, false);

                FANailsApply apply = button.GetComponentInChildren<FANailsApply>();

                LockBank.LockInfo lockInfo = LockBank.GetInstance().GetLockInfo(colourPalette[j]);
                LockBank.LockType lockType = lockInfo != null ? lockInfo.lockType : LockBank.LockType.NONE;

                if (lockType == LockBank.LockType.REWARDVIDEO)
                {
                    lockInfo.SetTempCategory(k_lockCategoryPrefix + in_menuPairings[i].m_uiElementName);
                }

                apply.Setup(in_menuPairings[i].m_activity, colourPalette[j], lockType);

                UIButtonInteractionController buttonInteraction = button.GetComponentInChildren<UIButtonInteractionController>();
                buttonInteraction.m_onClickSfxId = "SFX_Tool_Select_COLOR_SMALL";
                buttonInteraction.SetBase(this);

                FALockedButtonController lockController = button.GetComponent<FALockedButtonController>();
                lockController.m_lockName = colourPalette[j];
                // Gives NailsColourThick or NailsColourThin, without the underscore used by the
                // sort category.
                lockController.m_itemCategory = "Nails" + in_menuPairings[i].m_uiElementName;

                // Set the lock icon to be visible
                button.GetComponent<UILockedButtonStatusController>().SetLockName(colourPalette[j], lockController.m_itemCategory);

                // Set sorting type
                InterleaverSortType sortType = button.GetComponent<InterleaverSortType>();
                sortType.Type = (int)lockType;
                sortType.Identifier = colourPalette[j];

                TutorialTrackerMono tutorialTracker = button.GetComponent<TutorialTrackerMono>();
                tutorialTracker.TrackPosition = true;
                tutorialTracker.SendTutorialMessage = true;
                // For example UINailsColourButton_ColourThin_ followed by the id, so the same
                // colour in both menus gets distinct trackers.
                tutorialTracker.RenameTracker("UINailsColourButton_" + in_menuPairings[i].m_uiElementName + "_" + colourPalette[j]);

                GameObject selectIcon = GameObjectUtils.FindChildByName(button, "Colour");
                Image colourIcon = selectIcon.GetComponent<Image>();

                ColourGradient gradient = ColourGradientBank.GetInstance().GetGradient(colourPalette[j]);
                // The swatch tint is halfway between the gradient's fifth and sixth colours, so
                // each gradient needs at least six.
                colourIcon.color = Color.Lerp(gradient.Colors[4], gradient.Colors[5], 0.5f);

                UINavigationElement navElement = button.GetComponent<UINavigationElement>();
                m_selectElements.Add(new SelectedPairing { m_id = colourPalette[j], m_navElement = navElement, m_activityType = in_menuPairings[i].m_activity });
            }

            UINavigationManager nm = subMenuTransform.GetComponent<UINavigationManager>();
            nm.Init();
            nm.DeselectAll(UISelectionType.AUTO);
        }
    }

    /// <summary>
    /// Each pairing parses its own JSON list. Unlike the other setups, these buttons are not added
    /// to m_selectElements and no navigation manager is initialized here.
    /// </summary>
    private void SetupStickerSelectButtons(StickerMenuPairing[] menuPairings, GameObject prefab)
    {
        GameObject menus = GameObjectUtils.FindChildByName(gameObject, "NailsMenus");

        for (int i = 0; i < menuPairings.Length; i++)
        {
            StickerMetaData[] stickerList = JsonUtils.ParseJsonFileFromAsset<StickerMetaData[]>(menuPairings[i].m_listFile);

            Transform subMenuTransform = GameObjectUtils
                                            .FindChildByName(GameObjectUtils
                                                                .FindChildByName(menus, menuPairings[i].m_uiElementName)
                                                                , "SubMenu")
                                            .transform;
            
            for (int j = 0; j < stickerList.Length; ++j)
            {
                if (LockBank.GetInstance().IsLocked(stickerList[j].Id) && LockBank.GetInstance().GetLockType(stickerList[j].Id) == LockBank.LockType.GENERIC)
                {
                    continue;
                }

                GameObject button = Instantiate(prefab);
                button.transform.SetParent(subMenuTransform, false);
                
                FANailsApply apply = button.GetComponentInChildren<FANailsApply>();

                LockBank.LockInfo lockInfo = LockBank.GetInstance().GetLockInfo(stickerList[j].Id);
                LockBank.LockType lockType = lockInfo != null ? lockInfo.lockType : LockBank.LockType.NONE;

                if (lockType == LockBank.LockType.REWARDVIDEO)
                {
                    lockInfo.SetTempCategory(k_lockCategoryPrefix + menuPairings[i].m_uiElementName);
                }

                apply.Setup(menuPairings[i].m_activity, stickerList[j].Id, lockType);

                UIButtonInteractionController buttonInteraction = button.GetComponentInChildren<UIButtonInteractionController>();
                buttonInteraction.m_onClickSfxId = "SFX_Tool_Select_STICKERS";
                buttonInteraction.SetBase(this);

                FALockedButtonController lockController = button.GetComponent<FALockedButtonController>();
                lockController.m_lockName = stickerList[j].Id;
                // Gives NailsStickers or NailsAccessories, which is also passed to the lock icon
                // below.
                lockController.m_itemCategory = "Nails" + menuPairings[i].m_uiElementName;

                // Set sorting type
                InterleaverSortType sortType = button.GetComponent<InterleaverSortType>();
                sortType.Type = (int)lockType;
                sortType.Identifier = stickerList[j].Id;

                // Themed stickers override the lock-based sort key: the active promo weight when
                // their theme is the active priority promotion, otherwise the inactive one.
                if (!string.IsNullOrEmpty(stickerList[j].ThemeKey))
                {
                    string priorityKey;
                    bool hasPriorityPromo = ThemeBank.GetInstance().TryGetPriorityActivePromotion(out priorityKey);
                    sortType.Type = hasPriorityPromo && stickerList[j].ThemeKey == priorityKey ? IAPUtils.k_activePromoSortPatternValue : IAPUtils.k_inactivePromoSortPatternValue;
                }

                // Set the lock icon to be visible
                button.GetComponent<UILockedButtonStatusController>().SetLockName(stickerList[j].Id, lockController.m_itemCategory);

                TutorialTrackerMono tutorialTracker = button.GetComponent<TutorialTrackerMono>();
                tutorialTracker.TrackPosition = true;
                tutorialTracker.SendTutorialMessage = true;
                tutorialTracker.RenameTracker("UINailsStickerButton_" + stickerList[j].Id);

                UISpriteSetter spriteSetter = GameObjectUtils.FindChildByName(button, "Icon").GetComponent<UISpriteSetter>();
                // The sticker id doubles as the sprite key.
                spriteSetter.SetSprite(stickerList[j].Id);
            }
        }
    }

    /// <summary>
    /// Adds one eraser button per pairing at the menu's root rather than under SubMenu. It
    /// registers the button with the menu's navigation manager and in m_selectElements, and shows
    /// it only while the matching NailsNavigation tab is selected.
    /// </summary>
    private void SetupEraseButtons(EraseMenuPairing[] menuPairings, GameObject prefab)
    {
        GameObject menus = GameObjectUtils.FindChildByName(gameObject, "NailsMenus");
        GameObject navigation = GameObjectUtils.FindChildByName(gameObject, "NailsNavigation");

        for (int i = 0; i < menuPairings.Length; i++)
        {
            Transform menuTransform = GameObjectUtils
                                        .FindChildByName(menus, menuPairings[i].m_uiElementName)
                                        .transform;

            Transform navigationTransform = GameObjectUtils
                                            .FindChildByName(navigation, menuPairings[i].m_uiElementName)
                                            .transform;

            GameObject button = Instantiate(prefab);
            button.transform.SetParent(menuTransform, false);

            // Both erasers use this id; their entries differ only by activity.
            string eraseId = "Eraser";

            FANailsApply apply = button.GetComponentInChildren<FANailsApply>();
            apply.Setup(menuPairings[i].m_activity, eraseId, LockBank.LockType.NONE);

            UIButtonInteractionController buttonInteraction = button.GetComponentInChildren<UIButtonInteractionController>();
            buttonInteraction.SetBase(this);
            
            UINavigationElement navElement = button.GetComponentInChildren<UINavigationElement>();
            m_selectElements.Add(new SelectedPairing { m_id = eraseId, m_navElement = navElement, m_activityType = menuPairings[i].m_activity });

            UINavigationElement activityNavElement = navigationTransform.GetComponent<UINavigationElement>();
            UIAppear buttonAppear = button.GetComponentInChildren<UIAppear>();
            // The lambda captures this iteration's buttonAppear, so each tab toggles only its own
            // eraser.
            activityNavElement.OnSelected += (UINavigationElement el, bool selected, UISelectionType selectionType) =>
            {
                buttonAppear.ShowUI(selected);
            };

            // Passing true also finds a manager on an inactive child; the first one found receives
            // the eraser.
            UINavigationManager nm = menuTransform.GetComponentInChildren<UINavigationManager>(true);

            nm.AddNavElement(navElement);
            nm.DeselectAll(UISelectionType.AUTO);
        }
    }

    /// <summary>
    /// Clears every recorded element, then asks the manager of each colour entry to auto-select its
    /// first item.
    /// </summary>
    public void SelectFirstItems()
    {
        // Deselect all first
        for (int i = 0; i < m_selectElements.Count; i++)
        {
            // Deselects through each element directly rather than through a manager.
            m_selectElements[i].m_navElement.Select(false, UISelectionType.AUTO);
        }
        
        for (int i = 0; i < m_selectElements.Count; i++)
        {
            UINavigationManager nm = m_selectElements[i].m_navElement.GetManager();
            // Erasers carry COLOUR_THICK or COLOUR_THIN too, so they count here, and the call
            // repeats for every matching entry even when entries share a manager.
            if (m_selectElements[i].m_activityType == NailsActivityType.COLOUR_THICK || m_selectElements[i].m_activityType == NailsActivityType.COLOUR_THIN)
            {
                nm.SelectFirst(UISelectionType.AUTO);
            }
        }
    }

    /// <summary>
    /// Returns the earliest recorded entry with this activity that is selected, or null when none
    /// is.
    /// </summary>
    public SelectedPairing FilterFirstSelectedItemsByActivity(NailsActivityType activityType)
    {
        return m_selectElements.Find(x => x.m_activityType == activityType && x.m_navElement.IsSelected());
    }

    /// <summary>
    /// m_nailsNavManager is only assigned in StartPresentingState, so this needs a presentation
    /// first.
    /// </summary>
    public void EnableActivityNavigation(bool enabled)
    {
        m_nailsNavManager.EnableManualSelection(enabled);
    }

    public override void StartPresentingState()
    {
        // Base presenting runs first, then the finger and nail views are shown and the nails
        // background is set.
        base.StartPresentingState();
        
        m_sceneController.CustomerFingerView.Enable(true);
        m_sceneController.CustomerNailView.Enable(true);
        m_sceneController.SetBackgroundForNails();

        // Run on every presentation; the analytics handlers are only added the first time.
        m_nailsNavManager = GameObjectUtils.FindChildByName(gameObject, "NailsNavigation").GetComponent<UINavigationManager>();
        
        // The handlers capture the AnalyticsService resolved on the first presentation.
        AnalyticsService analytics = GlobalDirector.Service<AnalyticsService>();
        UINavigationElement[] elements = m_nailsNavManager.GetComponentsInChildren<UINavigationElement>();
        for (int i = 0; i < elements.Length; i++)
        {
            if (!m_analyticsHandlersAdded && elements[i].HasSubMenu())
            {
                elements[i].OnSelected += (UINavigationElement element, bool selected, UISelectionType selectionType) =>
                {
                    if (selected)
                    {
                        // Logs Manually or Automatically, then the active scene name and the tab's
                        // object name joined by an underscore.
                        analytics.LogEvent("RV_Decoration_Category_Open", selectionType == UISelectionType.MANUAL ? "Manually" : "Automatically", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "_" + element.gameObject.name);
                    }
                };
            }
        }

        m_analyticsHandlersAdded = true;

        // Every presentation resets the tabs and auto-selects the first one.
        m_nailsNavManager.DeselectAll(UISelectionType.AUTO);
        m_nailsNavManager.SelectFirst(UISelectionType.AUTO);
    }

    public bool TrySelectPreviousItemForTab()
    {
        // Only an active manager is found; if the previous item can't be selected, the menu is
        // cleared. Returns whether a previous item was selected.
        UINavigationManager nm = GameObjectUtils.FindChildByName(gameObject, "NailsMenus").GetComponentInChildren<UINavigationManager>(false);

        if (nm != null && nm.SelectPrevious(UISelectionType.AUTO) == false)
        {
            nm.DeselectAll(UISelectionType.AUTO);
            return false;
        }

        // With no active manager the condition short-circuits and this returns false; otherwise
        // SelectPrevious succeeded and this returns true.
        return nm != null;
    }

    /// <summary>
    /// Base dismissal runs first, then the finger and nail views are hidden.
    /// </summary>
    public override void StartDismissedState()
    {
        base.StartDismissedState();

        m_sceneController.CustomerFingerView.Enable(false);
        m_sceneController.CustomerNailView.Enable(false);
    }
}
