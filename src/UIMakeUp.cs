/*
 * Builds and drives the make-up activity's menus. At initialization it creates colour, product,
 * sticker and eraser buttons under the matching children of MakeUpMenus. Each button is wired to
 * its apply action, lock state, sort key and tutorial tracker, and colour, product and eraser
 * buttons are recorded in m_selectElements. The menus are then sorted, the tabs under
 * MakeUpNavigation log an analytics event when opened, and the first tab is selected. Afterwards
 * SelectItems marks the buttons for make-up already worn, and FilterFirstSelectedItemsByActivity
 * finds the selected one for an activity.
 */
using UnityEngine;
using LordeRix;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

public class UIMakeUp : UIActivity
{
    /// <summary>
    /// Links one created button to the item id it applies and its activity; SelectItems and
    /// FilterFirstSelectedItemsByActivity search these records.
    /// </summary>
    public class SelectedPairing
    {
        public string m_makeUpId;
        public UINavigationElement m_navElement;
        public MakeUpActivityType m_activityType;
    }

    /// <summary>
    /// Describes one colour menu: the child under MakeUpMenus to fill, the palette its buttons come
    /// from, and the base and tint icons drawn on each button.
    /// </summary>
    public struct ColourMenuPairing
    {
        public string m_uiElementName;
        public MakeUpActivityType m_activity;
        public string m_colourPaletteName;
        public string m_iconKey;
        public string m_colourIconKey;
    }

    /// <summary>
    /// One entry read from the MakeUp/MakeUpStickerBank asset; a non-empty ThemeKey makes the
    /// sticker sort as a promotion item.
    /// </summary>
    private struct StickerMetaData
    {
        public string Id;
        public string ThemeKey;
    }

    /// <summary>
    /// Describes one product menu: the child under MakeUpMenus to fill and the bank categories
    /// whose items become buttons, passed through m_filterPolicy.
    /// </summary>
    private struct MakeupBankMenuPairing
    {
        public string m_uiElementName;
        public MakeUpCategory[] m_categories;
        public MakeUpActivityType m_activity;
        public FilterPolicy m_filterPolicy;
    }

    private struct StickerMenuPairing
    {
        public string m_uiElementName;
        public MakeUpActivityType m_activity;
    }

    /// <summary>
    /// Names a menu that gets one eraser button; the element name must exist under both MakeUpMenus
    /// and MakeUpNavigation.
    /// </summary>
    private struct EraseMenuPairing
    {
        public string m_uiElementName;
        public MakeUpActivityType m_activity;
    }

    private const string k_name = "UIMakeUp";
    private const string k_makeUpButtonPrefabPath = "Prefabs/UI/UIMakeUpSelectButton";
    private const string k_stickerButtonPrefabPath = "Prefabs/UI/UIMakeUpStickerButton";
    private const string k_colourButtonPrefabPath = "Prefabs/UI/UIMakeUpColourButton";
    private const string k_eraseButtonPrefabPath = "Prefabs/UI/UIMakeUpEraseButton";

    /// <summary>
    /// Lipstick appears here and in k_colourMenuPairings, so its pattern buttons and colour buttons
    /// are both built in the same SubMenu.
    /// </summary>
    private static readonly MakeupBankMenuPairing[] k_makeUpBankMenuPairings = new MakeupBankMenuPairing[]
    {
        new MakeupBankMenuPairing
        {
            m_uiElementName = "EyeShadow",
            m_activity = MakeUpActivityType.EYESHADOW,
            m_categories = new MakeUpCategory[] {MakeUpCategory.EYESHADOW},
            m_filterPolicy = FilterPolicy.NONE
        },
        new MakeupBankMenuPairing
        {
            m_uiElementName = "Eyeliner",
            m_activity = MakeUpActivityType.EYELINER,
            m_categories = new MakeUpCategory[] {MakeUpCategory.EYELINER},
            m_filterPolicy = FilterPolicy.NONE
        },
        new MakeupBankMenuPairing
        {
            m_uiElementName = "Eyelashes",
            m_activity = MakeUpActivityType.EYELASHES,
            m_categories = new MakeUpCategory[] {MakeUpCategory.EYELASHES},
            m_filterPolicy = FilterPolicy.NONE
        },
        new MakeupBankMenuPairing
        {
            m_uiElementName = "Contacts",
            m_activity = MakeUpActivityType.CONTACTS,
            m_categories = new MakeUpCategory[] {MakeUpCategory.CONTACTS},
            m_filterPolicy = FilterPolicy.NONE
        },
        new MakeupBankMenuPairing
        {
            m_uiElementName = "Lipstick",
            m_activity = MakeUpActivityType.LIPSTICK_PATTERN,
            m_categories = new MakeUpCategory[] {MakeUpCategory.LIPSTICK},
            m_filterPolicy = FilterPolicy.NONE
        }
    };

    public static readonly ColourMenuPairing[] k_colourMenuPairings = new ColourMenuPairing[]
    {
        new ColourMenuPairing
        {
            m_uiElementName = "Lipstick",
            m_activity = MakeUpActivityType.LIPSTICK_COLOUR,
            m_colourPaletteName = "Lips",
            m_iconKey = "ui_lips_base",
            m_colourIconKey = "ui_lips",
        },
        new ColourMenuPairing
        {
            m_uiElementName = "Eyebrows",
            m_activity = MakeUpActivityType.EYEBROWS,
            m_colourPaletteName = "Brows",
            m_iconKey = "ui_brow_base",
            m_colourIconKey = "ui_brow"
        }
    };

    private static readonly StickerMenuPairing[] k_stickerMenuPairings = new StickerMenuPairing[]
    {
        new StickerMenuPairing
        {
            m_uiElementName = "Stickers",
            m_activity = MakeUpActivityType.STICKERS,
        }
    };

    /// <summary>
    /// The Lipstick eraser is set up with LIPSTICK_COLOUR rather than LIPSTICK_PATTERN; Contacts
    /// and Stickers get no eraser.
    /// </summary>
    private static readonly EraseMenuPairing[] k_eraseButtonPairings = new EraseMenuPairing[]
    {
        new EraseMenuPairing
        {
            m_uiElementName = "EyeShadow",
            m_activity = MakeUpActivityType.EYESHADOW
        },
        new EraseMenuPairing
        {
            m_uiElementName = "Eyeliner",
            m_activity = MakeUpActivityType.EYELINER
        },
        new EraseMenuPairing
        {
            m_uiElementName = "Lipstick",
            m_activity = MakeUpActivityType.LIPSTICK_COLOUR
        },
        new EraseMenuPairing
        {
            m_uiElementName = "Eyebrows",
            m_activity = MakeUpActivityType.EYEBROWS
        },
        new EraseMenuPairing
        {
            m_uiElementName = "Eyelashes",
            m_activity = MakeUpActivityType.EYELASHES
        }
    };

    // Lock type category prefix
    private const string k_lockCategoryPrefix = "MakeUp_";

    // List of all the sortable menus
    private static readonly string[] k_sortableMenus =
    {
        "EyeShadow",
        "Eyeliner",
        "Lipstick",
        "Eyebrows",
        "Eyelashes",
        "Contacts",
        "Stickers"
    };

    /// <summary>
    /// REMOVE_OTHER_CHARS makes FilterAllow drop items whose id contains another character's name.
    /// </summary>
    private enum FilterPolicy
    {
        NONE = 0,
        REMOVE_OTHER_CHARS = 1, 
    }

    /// <summary>
    /// Read only by FilterAllow; it holds the enum's default value until Init is called.
    /// </summary>
    private Characters m_character;
    private UINavigationManager m_activitiesNavManager;

    /// <summary>
    /// Filled while buttons are built. It holds colour, product and eraser buttons, but not sticker
    /// buttons.
    /// </summary>
    private List<SelectedPairing> m_selectElements = new List<SelectedPairing>();

    public UIMakeUp()
    {
    }
        
    public void Init(Characters character)
    {
        m_character = character;
    }

    /// <summary>
    /// StartInitializationState must have run first, since the navigation manager is found there.
    /// </summary>
    public void EnableActivityNavigation(bool enabled)
    {
        m_activitiesNavManager.EnableManualSelection(enabled);
    }

    /// <summary>
    /// Order matters. All buttons exist before the menus are sorted, and the analytics handlers are
    /// attached before the first tab is auto-selected, so that selection is logged too.
    /// </summary>
    public override void StartInitializationState()
    {
        // The first child becomes m_UIContainer for the base class.
        m_UIContainer = transform.GetChild(0).gameObject;

        // Setup Buttons
        this.SetupColourSelectButtons(k_colourMenuPairings, Resources.Load<GameObject>(k_colourButtonPrefabPath));
        // Runs after the colour setup. For Lipstick both passes add to the same SubMenu, and each
        // calls Init on its navigation manager.
        this.SetupMakeUpBankSelectButtons(k_makeUpBankMenuPairings, Resources.Load<GameObject>(k_makeUpButtonPrefabPath));
        this.SetupStickerSelectButtons(k_stickerMenuPairings, Resources.Load<GameObject>(k_stickerButtonPrefabPath));
        this.SetupEraseButtons(k_eraseButtonPairings, Resources.Load<GameObject>(k_eraseButtonPrefabPath));

        // Initialize Navigation
        m_activitiesNavManager = GameObjectUtils.FindChildByName(gameObject, "MakeUpNavigation").GetComponent<UINavigationManager>();

        GameObject menus = GameObjectUtils.FindChildByName(gameObject, "MakeUpMenus");
        // Each listed menu's scroll content is reordered by the icon sort pattern. The key is the
        // lock prefix plus the menu name, e.g. MakeUp_Eyeliner, the same temporary category given
        // to reward-video items.
        for (int i = 0; i < k_sortableMenus.Length; ++i)
        {
            GameObject menu = GameObjectUtils.FindChildByName(menus.gameObject, k_sortableMenus[i]);
            // The true argument finds the scroll view even while its menu is inactive.
            UIScrollViewStartScroll scrollView = menu.transform.GetComponentInChildren<UIScrollViewStartScroll>(true);

            Interleaver.SortElementsInContainer(scrollView.transform, IAPUtils.k_iconSortPattern, k_lockCategoryPrefix + k_sortableMenus[i]);
        }

        AnalyticsService analytics = GlobalDirector.Service<AnalyticsService>();
        UINavigationElement[] elements = m_activitiesNavManager.GetComponentsInChildren<UINavigationElement>();
        for (int i = 0; i < elements.Length; ++i)
        {
            // Only tabs with a sub menu log the category-open event.
            if (elements[i].HasSubMenu())
            {
                elements[i].OnSelected += delegate (UINavigationElement element, bool selected, UISelectionType selectionType)
                {
                    if (selected)
                    {
                        // The second value is Manually or Automatically, depending on the
                        // selection type. The third is the active scene name, an underscore and
                        // the tab's object name; e.g. a tab named Lipstick gives the scene name
                        // followed by _Lipstick.
                        analytics.LogEvent("RV_Decoration_Category_Open",
                            selectionType == UISelectionType.MANUAL ? "Manually" : "Automatically",
                            SceneManager.GetActiveScene().name + "_" + element.gameObject.name);
                    }
                };
            }
        }
        
        // Clearing first leaves only the first tab selected, and because that is an AUTO selection
        // the event above reports it as Automatically.
        m_activitiesNavManager.DeselectAll(UISelectionType.AUTO);
        m_activitiesNavManager.SelectFirst(UISelectionType.AUTO);

        base.StartInitializationState();
    }

    /// <summary>
    /// Steps the open colour or product menu back one item, clearing it if there is none before; it
    /// returns whether a previous item was selected.
    /// </summary>
    public bool TrySelectPreviousItemForTab()
    {
        GameObject menus = GameObjectUtils.FindChildByName(gameObject, "MakeUpMenus");
        // With false, inactive managers are skipped, so hidden menus are passed over and the first
        // active manager found is used.
        UINavigationManager makeupColourNavManager = menus.GetComponentInChildren<UINavigationManager>(false);
        bool success = false;
        if (makeupColourNavManager != null)
        {
            success = makeupColourNavManager.SelectPrevious(UISelectionType.AUTO);
            if (!success)
            {
                makeupColourNavManager.DeselectAll(UISelectionType.AUTO);
            }
        }
        return success;
    }

    /// <summary>
    /// For each menu, adds a button for each make-up id in its categories that passes the filter
    /// and exists in the bank. It then initializes the SubMenu's navigation manager with nothing
    /// selected.
    /// </summary>
    private void SetupMakeUpBankSelectButtons(MakeupBankMenuPairing[] menuPairings, GameObject prefab)
    {
        MakeUpBank bank = MakeUpBank.GetInstance();
        GameObject menus = GameObjectUtils.FindChildByName(gameObject, "MakeUpMenus");
        for (int j = 0; j < menuPairings.Length; ++j)
        {
            Transform subMenu = GameObjectUtils.FindChildByName(GameObjectUtils.FindChildByName(menus, menuPairings[j].m_uiElementName), "SubMenu").transform;
            
            for (int i = 0; i < menuPairings[j].m_categories.Length; ++i)
            {
                List<string> makeUpIds;
                // A category missing from the bank leaves makeUpIds null and adds no buttons.
                bank.MakeUpByCategory.TryGetValue(menuPairings[j].m_categories[i], out makeUpIds);
                if (makeUpIds != null)
                {
                    for (int k = 0; k < makeUpIds.Count; ++k)
                    {
                        MakeUpData makeUpData;
                        if (this.FilterAllow(menuPairings[j].m_filterPolicy, makeUpIds[k]) && bank.MakeUp.TryGetValue(makeUpIds[k], out makeUpData))
                        {
                            // Items locked with a GENERIC lock get no button, while unlocked items
                            // and items under any other lock type do. For example, a locked
                            // REWARDVIDEO item is shown and a locked GENERIC one is not.
                            if (!LockBank.GetInstance().IsLocked(makeUpIds[k]) || LockBank.GetInstance().GetLockType(makeUpIds[k]) != LockBank.LockType.GENERIC)
                            {
                                GameObject selectButton = Instantiate(prefab);
                                selectButton.transform.SetParent(subMenu, false);

                                FAMakeUpApply makeUpApply = selectButton.GetComponentInChildren<FAMakeUpApply>();

                                LockBank.LockInfo lockInfo = LockBank.GetInstance().GetLockInfo(makeUpIds[k]);
                                // An item with no lock info counts as NONE.
                                LockBank.LockType lockType = lockInfo != null ? lockInfo.lockType : LockBank.LockType.NONE;

                                if (lockType == LockBank.LockType.REWARDVIDEO)
                                {
                                    // Reward-video items are tagged with this menu's category,
                                    // e.g. MakeUp_EyeShadow, the same key the menu is sorted by.
                                    lockInfo.SetTempCategory(k_lockCategoryPrefix + menuPairings[j].m_uiElementName);
                                }

                                makeUpApply.Setup(menuPairings[j].m_activity, makeUpIds[k], lockType);
                                
                                UIButtonInteractionController interactionController = selectButton.GetComponentInChildren<UIButtonInteractionController>();
                                interactionController.SetBase(this);

                                // Only contact lens buttons change their click sound, to
                                // SFX_Tool_Use_CONTACTS.
                                if (menuPairings[j].m_activity == MakeUpActivityType.CONTACTS)
                                    interactionController.m_onClickSfxId = "SFX_Tool_Use_" + MakeUpActivityType.CONTACTS.ToString();

                                UISpriteSetter buttonIconSpriteSetter = GameObjectUtils.FindChildByName(selectButton, "Icon").GetComponent<UISpriteSetter>();

                                buttonIconSpriteSetter.SetSprite(makeUpData.IconKey);

                                UILockedButtonStatusController statusController = selectButton.GetComponent<UILockedButtonStatusController>();
                                if (statusController)
                                {
                                    statusController.SetLockName(makeUpIds[k], menuPairings[j].m_uiElementName);
                                }

                                FALockedButtonController lockController = selectButton.GetComponent<FALockedButtonController>();
                                if (lockController)
                                {
                                    lockController.m_lockName = makeUpIds[k];
                                    lockController.m_itemCategory = menuPairings[j].m_uiElementName;
                                }

                                InterleaverSortType interleaverSortType = selectButton.GetComponent<InterleaverSortType>();
                                // The sort type starts as the lock type's number. A themed item is
                                // instead sorted by whether its theme is the current priority
                                // promotion.
                                interleaverSortType.Type = (int)lockType;
                                interleaverSortType.Identifier = makeUpIds[k];
                                if (!string.IsNullOrEmpty(makeUpData.ThemeKey))
                                {
                                    string priorityPromotion;
                                    bool hasActivePromotion = ThemeBank.GetInstance().TryGetPriorityActivePromotion(out priorityPromotion);
                                    // When an active priority promotion's key equals ThemeKey, the
                                    // item gets the active promo value. With no active promotion,
                                    // or a different one, it gets the inactive value.
                                    interleaverSortType.Type = hasActivePromotion && makeUpData.ThemeKey == priorityPromotion ? IAPUtils.k_activePromoSortPatternValue
                                                                                                                : IAPUtils.k_inactivePromoSortPatternValue;
                                }

                                TutorialTrackerMono tutorialTracker = selectButton.GetComponent<TutorialTrackerMono>();
                                tutorialTracker.TrackPosition = true;
                                tutorialTracker.SendTutorialMessage = true;
                                // Tracker names put the item id after the prefix, e.g.
                                // UIMakeUpSelectButton_ followed by the id.
                                tutorialTracker.RenameTracker("UIMakeUpSelectButton_" + makeUpIds[k]);

                                UINavigationElement navElement = selectButton.GetComponent<UINavigationElement>();
                                m_selectElements.Add(new SelectedPairing { m_makeUpId = makeUpIds[k], m_navElement = navElement, m_activityType = menuPairings[j].m_activity });
                            }
                        }
                    }
                }
            }
            
            UINavigationManager subMenuNavManager = subMenu.GetComponent<UINavigationManager>();
            // Called once all of this menu's buttons are parented; DeselectAll then leaves the
            // menu with nothing chosen.
            subMenuNavManager.Init();
            subMenuNavManager.DeselectAll(UISelectionType.AUTO);
        }
    }

    /// <summary>
    /// Builds one button per palette entry, with the same GENERIC lock rule as product buttons, and
    /// tints each button with its colour.
    /// </summary>
    private void SetupColourSelectButtons(ColourMenuPairing[] menuPairings, GameObject prefab)
    {
        GameObject menus = GameObjectUtils.FindChildByName(gameObject, "MakeUpMenus");
        for (int i = 0; i < menuPairings.Length; ++i)
        {
            Transform subMenu = GameObjectUtils.FindChildByName(GameObjectUtils.FindChildByName(menus, menuPairings[i].m_uiElementName), "SubMenu").transform;
            // Palette entries are colour gradient ids, used as item ids for locks, sorting and
            // selection.
            string[] palette = ColourGradientBank.GetInstance().GetPalette(menuPairings[i].m_colourPaletteName);

            for (int j = 0; j < palette.Length; ++j)
            {
                if (!LockBank.GetInstance().IsLocked(palette[j]) || LockBank.GetInstance().GetLockType(palette[j]) != LockBank.LockType.GENERIC)
                {
                    GameObject selectButton = Instantiate(prefab);
                    selectButton.transform.SetParent(subMenu, false);

                    FAMakeUpApply makeUpApply = selectButton.GetComponentInChildren<FAMakeUpApply>();

                    LockBank.LockInfo lockInfo = LockBank.GetInstance().GetLockInfo(palette[j]);
                    LockBank.LockType lockType = lockInfo != null ? lockInfo.lockType : LockBank.LockType.NONE;
                    
                    if (lockType == LockBank.LockType.REWARDVIDEO)
                    {
                        lockInfo.SetTempCategory(k_lockCategoryPrefix + menuPairings[i].m_uiElementName);
                    }

                    makeUpApply.Setup(menuPairings[i].m_activity, palette[j], lockType);

                    UIButtonInteractionController interactionController = selectButton.GetComponentInChildren<UIButtonInteractionController>();
                    interactionController.SetBase(this);

                    UISpriteSetter buttonSpriteSetter = GameObjectUtils.FindChildByName(selectButton, "Icon").GetComponent<UISpriteSetter>();
                    buttonSpriteSetter.SetSprite(menuPairings[i].m_iconKey);

                    GameObject colourIconGO = GameObjectUtils.FindChildByName(selectButton, "Colour");
                    buttonSpriteSetter = colourIconGO.GetComponent<UISpriteSetter>();
                    buttonSpriteSetter.SetSprite(menuPairings[i].m_colourIconKey);

                    Image image = colourIconGO.GetComponent<Image>();
                    ColourGradient gradient = ColourGradientBank.GetInstance().GetGradient(palette[j]);
                    // The swatch shows the midpoint of the gradient's fifth and sixth colours
                    // (indices 4 and 5), so every gradient used here needs at least six colours.
                    image.color = Color.Lerp(gradient.Colors[4], gradient.Colors[5], 0.5f);

                    UILockedButtonStatusController statusController = selectButton.GetComponent<UILockedButtonStatusController>();
                    if (statusController)
                    {
                        statusController.SetLockName(palette[j], menuPairings[i].m_uiElementName);
                    }

                    FALockedButtonController lockController = selectButton.GetComponent<FALockedButtonController>();
                    if (lockController)
                    {
                        lockController.m_lockName = palette[j];
                        lockController.m_itemCategory = menuPairings[i].m_uiElementName;
                    }

                    // Colour buttons have no theme key, so they sort by lock type alone.
                    InterleaverSortType interleaverSortType = selectButton.GetComponent<InterleaverSortType>();
                    interleaverSortType.Type = (int)lockType;
                    interleaverSortType.Identifier = palette[j];

                    TutorialTrackerMono tutorialTracker = selectButton.GetComponent<TutorialTrackerMono>();
                    tutorialTracker.TrackPosition = true;
                    tutorialTracker.SendTutorialMessage = true;
                    tutorialTracker.RenameTracker("UIMakeUpColourButton_" + palette[j]);

                    UINavigationElement navElement = selectButton.GetComponent<UINavigationElement>();
                    m_selectElements.Add(new SelectedPairing { m_makeUpId = palette[j], m_navElement = navElement, m_activityType = menuPairings[i].m_activity });
                }
            }
            
            UINavigationManager subMenuNavManager = subMenu.GetComponent<UINavigationManager>();
            subMenuNavManager.Init();
            subMenuNavManager.DeselectAll(UISelectionType.AUTO);
        }
    }

    /// <summary>
    /// Every sticker in the bank asset is offered in each sticker menu, with the same GENERIC lock
    /// rule. These buttons are not added to m_selectElements, and no navigation manager is
    /// initialized here.
    /// </summary>
    private void SetupStickerSelectButtons(StickerMenuPairing[] menuPairings, GameObject prefab)
    {
        StickerMetaData[] stickerBank = JsonUtils.ParseJsonFileFromAsset<StickerMetaData[]>("MakeUp/MakeUpStickerBank");
        GameObject menus = GameObjectUtils.FindChildByName(gameObject, "MakeUpMenus");

        for (int j = 0; j < menuPairings.Length; ++j)
        {
            Transform subMenu = GameObjectUtils.FindChildByName(GameObjectUtils.FindChildByName(menus, menuPairings[j].m_uiElementName), "SubMenu").transform;

            for (int i = 0; i < stickerBank.Length; ++i)
            {
                if (!LockBank.GetInstance().IsLocked(stickerBank[i].Id) || LockBank.GetInstance().GetLockType(stickerBank[i].Id) != LockBank.LockType.GENERIC)
                {
                    GameObject selectButton = Instantiate(prefab);
                    selectButton.transform.SetParent(subMenu, false);

                    FAMakeUpApply makeUpApply = selectButton.GetComponentInChildren<FAMakeUpApply>();

                    LockBank.LockInfo lockInfo = LockBank.GetInstance().GetLockInfo(stickerBank[i].Id);
                    LockBank.LockType lockType = lockInfo != null ? lockInfo.lockType : LockBank.LockType.NONE;
                    
                    if (lockType == LockBank.LockType.REWARDVIDEO)
                    {
                        lockInfo.SetTempCategory(k_lockCategoryPrefix + menuPairings[j].m_uiElementName);
                    }
                   
                    makeUpApply.Setup(menuPairings[j].m_activity, stickerBank[i].Id, lockType);

                    UIButtonInteractionController interactionController = selectButton.GetComponentInChildren<UIButtonInteractionController>();
                    // The click sound follows the activity name, e.g. SFX_Tool_Use_STICKERS.
                    interactionController.m_onClickSfxId = "SFX_Tool_Use_" + menuPairings[j].m_activity.ToString();
                    interactionController.SetBase(this);

                    UILockedButtonStatusController statusController = selectButton.GetComponent<UILockedButtonStatusController>();
                    if (statusController)
                    {
                        // The category here is MakeUp joined directly to the menu name, e.g.
                        // MakeUpStickers.
                        statusController.SetLockName(stickerBank[i].Id, "MakeUp" + menuPairings[j].m_uiElementName);
                    }

                    FALockedButtonController lockController = selectButton.GetComponent<FALockedButtonController>();
                    if (lockController)
                    {
                        lockController.m_lockName = stickerBank[i].Id;
                        lockController.m_itemCategory = "MakeUp" + menuPairings[j].m_uiElementName;
                    }

                    InterleaverSortType interleaverSortType = selectButton.GetComponent<InterleaverSortType>();
                    interleaverSortType.Type = (int)lockType;
                    interleaverSortType.Identifier = stickerBank[i].Id;
                    if (!string.IsNullOrEmpty(stickerBank[i].ThemeKey))
                    {
                        string priorityPromotion;
                        bool hasActivePromotion = ThemeBank.GetInstance().TryGetPriorityActivePromotion(out priorityPromotion);
                        interleaverSortType.Type = hasActivePromotion && stickerBank[i].ThemeKey == priorityPromotion ? IAPUtils.k_activePromoSortPatternValue
                                                                                                        : IAPUtils.k_inactivePromoSortPatternValue;
                    }

                    TutorialTrackerMono tutorialTracker = selectButton.GetComponent<TutorialTrackerMono>();
                    tutorialTracker.TrackPosition = true;
                    tutorialTracker.SendTutorialMessage = true;
                    tutorialTracker.RenameTracker("UIMakeUpStickerButton_" + stickerBank[i].Id);

                    UISpriteSetter buttonIconSpriteSetter = GameObjectUtils.FindChildByName(selectButton, "Icon").GetComponent<UISpriteSetter>();

                    // The sticker id doubles as its icon sprite key.
                    buttonIconSpriteSetter.SetSprite(stickerBank[i].Id);
                }
            }
        }
    }

    /// <summary>
    /// Adds one eraser button to each listed menu and shows it only while the matching tab under
    /// MakeUpNavigation is selected.
    /// </summary>
    private void SetupEraseButtons(EraseMenuPairing[] menuPairings, GameObject prefab)
    {
        GameObject menus = GameObjectUtils.FindChildByName(gameObject, "MakeUpMenus");
        GameObject manager = GameObjectUtils.FindChildByName(gameObject, "MakeUpNavigation");
        for (int i = 0; i < menuPairings.Length; i++)
        {
            Transform menu = GameObjectUtils.FindChildByName(menus, menuPairings[i].m_uiElementName).transform;
            Transform uiManager = GameObjectUtils.FindChildByName(manager, menuPairings[i].m_uiElementName).transform;
            GameObject eraseButton = Instantiate(prefab);
            // Parented to the menu itself, not to its SubMenu.
            eraseButton.transform.SetParent(menu, false);
            
            // Every eraser uses the same id, so SelectItems selects all of them when Eraser is in
            // its set.
            string makeUpId = "Eraser";
            FAMakeUpApply makeUpApply = eraseButton.GetComponentInChildren<FAMakeUpApply>();
            makeUpApply.Setup(menuPairings[i].m_activity, makeUpId, LockBank.LockType.NONE);

            UIButtonInteractionController interactionController = eraseButton.GetComponentInChildren<UIButtonInteractionController>();
            interactionController.m_onClickSfxId = "SFX_Tool_Select_ERASE";
            interactionController.SetBase(this);
            
            UINavigationElement navElement = eraseButton.GetComponentInChildren<UINavigationElement>();
            m_selectElements.Add(new SelectedPairing { m_makeUpId = makeUpId, m_navElement = navElement, m_activityType = menuPairings[i].m_activity });
            UINavigationElement managerElement = uiManager.GetComponent<UINavigationElement>();
            UIAppear buttonAppear = eraseButton.GetComponentInChildren<UIAppear>();
            // Shows the eraser while its tab is selected and hides it when the tab is deselected.
            managerElement.OnSelected += delegate (UINavigationElement el, bool selected, UISelectionType selectionType)
            {
                buttonAppear.ShowUI(selected);
            };

            // Registers the eraser with the first navigation manager found under the menu,
            // inactive ones included, since the button was built after the menus were set up.
            UINavigationManager subMenuNavManager = menu.GetComponentInChildren<UINavigationManager>(true);
            subMenuNavManager.AddNavElement(navElement);

            subMenuNavManager.DeselectAll(UISelectionType.AUTO);
        }
    }

    /// <summary>
    /// Selects each recorded button whose id is in activeMakeUp. A button not in the set is
    /// deselected only for contacts and stickers; others keep their current state.
    /// </summary>
    public void SelectItems(HashSet<string> activeMakeUp)
    {
        for (int i = 0; i < m_selectElements.Count; ++i)
        {
            // Every recorded navigation element is expected to have a manager, since the result is
            // used without a null check.
            UINavigationManager navManager = m_selectElements[i].m_navElement.GetManager();
            if (activeMakeUp.Contains(m_selectElements[i].m_makeUpId))
            {
                navManager.Select(m_selectElements[i].m_navElement, UISelectionType.AUTO, false);
            }
            else if (m_selectElements[i].m_activityType == MakeUpActivityType.CONTACTS || m_selectElements[i].m_activityType == MakeUpActivityType.STICKERS)
            {
                navManager.Deselect(m_selectElements[i].m_navElement, UISelectionType.AUTO);
            }
        }
    }

    /// <summary>
    /// Returns the first recorded button of that activity that is selected, in creation order, or
    /// null when none is.
    /// </summary>
    public SelectedPairing FilterFirstSelectedItemsByActivity(MakeUpActivityType activityType)
    {
        return m_selectElements.Find(x => (x.m_activityType == activityType && x.m_navElement.IsSelected()));
    }

    /// <summary>
    /// With NONE every id passes. With REMOVE_OTHER_CHARS it checks character values 0 to 7 except
    /// m_character and rejects the id if it contains that character's name. For example, with
    /// m_character 2, an id holding the name of character 5 is rejected.
    /// </summary>
    private bool FilterAllow(FilterPolicy filterPolicy, string itemId)
    {
        if (filterPolicy == FilterPolicy.REMOVE_OTHER_CHARS)
        {
            // Skip ones with character names in them in they aren't this
            for (int j = 0; j < 8; ++j)
            {
                if (j != (int)m_character)
                {
                    Characters character = (Characters)j;
                    if (itemId.Contains(CharacterUtils.CharacterToName(character)))
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }
}
