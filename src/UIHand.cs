/*
 * Builds and runs the hand decoration menu. At initialization it creates one ring button per id
 * from a JSON ring list under the Rings submenu, skipping ids with a GENERIC lock. It then sorts
 * that menu by lock type, hooks analytics onto the category tabs and auto-selects the first tab.
 * Presenting shows the customer hand with pulsing nail touch areas and the hand background, and
 * dismissal hides the hand and stops the pulse. SelectItems and FilterFirstSelectedItemsByActivity
 * drive and query selection through m_selectElements.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LordeRix;
using UnityEngine.SceneManagement;

public class UIHand : UIActivity
{
    private const string k_name = "UIHand";

    /// <summary>
    /// Each entry names a child of HandMenus whose SubMenu receives the ring buttons, along with
    /// the activity those buttons apply; the single entry maps Rings to RINGS.
    /// </summary>
    private static readonly RingMenuPairing[] k_ringMenuPairings = new RingMenuPairing[]
    {
        new RingMenuPairing
        {
            m_uiElementName = "Rings",
            m_activity = HandActivityType.RINGS
        }
    };

    private struct RingMenuPairing
    {
        public string m_uiElementName;
        public HandActivityType m_activity;
    }

    private const string k_ringButtonPrefabPath = "Prefabs/UI/UIHandRingButton";

    /// <summary>
    /// With k_lockCategoryPrefix in front, each name gives the sort category, here Hand_Rings,
    /// which is also the temporary category given to reward-video rings, so the two strings must
    /// stay in step.
    /// </summary>
    private static readonly string[] k_sortableMenus = { "Rings" };

    private const string k_lockCategoryPrefix = "Hand_";
    private const string k_buttonTrackerPrefix = "UIHandRingButton_";

    private NailsSceneController m_sceneController;
    private List<SelectedPairing> m_selectElements = new List<SelectedPairing>();

    public class SelectedPairing
    {
        public string m_id;
        public UINavigationElement m_navElement;
        public HandActivityType m_activityType;
    }

    public override void StartInitializationState()
    {
        m_UIContainer = transform.GetChild(0).gameObject;

        m_sceneController = FindObjectOfType<NailsSceneController>();

        // Buttons are built before the sorting loop so the instantiated rings exist when the menu
        // is sorted.
        SetupRingSelectButtons(k_ringMenuPairings, Resources.Load<GameObject>(k_ringButtonPrefabPath));

        GameObject menus = GameObjectUtils.FindChildByName(gameObject, "HandMenus");

        // Sort the ring options
        for (int i = 0; i < k_sortableMenus.Length; ++i)
        {
            GameObject menu = GameObjectUtils.FindChildByName(menus.gameObject, k_sortableMenus[i]);
            UIScrollViewStartScroll sv = menu.transform.GetComponentInChildren<UIScrollViewStartScroll>(true);
            // Sorts with the shared icon pattern under the category Hand_Rings; the lookup above
            // passes true so an inactive scroll view is still found.
            Interleaver.SortElementsInContainer(sv.transform,
                                                IAPUtils.k_iconSortPattern,
                                                k_lockCategoryPrefix + k_sortableMenus[i]);
        }

        UINavigationManager navManager = GameObjectUtils.FindChildByName(gameObject, "HandNavigation").GetComponent<UINavigationManager>();

        AnalyticsService analytics = GlobalDirector.Service<AnalyticsService>();
        UINavigationElement[] elements = navManager.GetComponentsInChildren<UINavigationElement>();
        for (int i = 0; i < elements.Length; i++)
        {
            if (elements[i].HasSubMenu())
            {
                // Only tabs with a submenu get the handler, and it logs only selections, never
                // deselections.
                elements[i].OnSelected += (UINavigationElement element, bool selected, UISelectionType selectionType) =>
                {
                    if (selected)
                    {
                        // The second value records whether the tab was picked by hand or
                        // automatically, and the third joins the active scene name and the tab's
                        // object name with an underscore.
                        analytics.LogEvent("RV_Decoration_Category_Open", selectionType == UISelectionType.MANUAL ? "Manually" : "Automatically", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "_" + element.gameObject.name);
                    }
                };
            }
        }

        navManager.DeselectAll(UISelectionType.AUTO);
        navManager.SelectFirst(UISelectionType.AUTO);

        base.StartInitializationState();
    }

    private void SetupRingSelectButtons(RingMenuPairing[] menuPairings, GameObject prefab)
    {
        // One ring list serves every pairing, so with several pairings each menu would receive the
        // same rings.
        string[] itemList = JsonUtils.ParseJsonFileFromAsset<string[]>("Nails/HandRingBank");

        GameObject menus = GameObjectUtils.FindChildByName(gameObject, "HandMenus");

        for (int i = 0; i < menuPairings.Length; i++)
        {
            Transform subMenuTransform = GameObjectUtils
                                            .FindChildByName(GameObjectUtils
                                                                .FindChildByName(menus, menuPairings[i].m_uiElementName)
                                                                , "SubMenu")
                                            .transform;

            for (int j = 0; j < itemList.Length; ++j)
            {
                // A GENERIC lock hides the ring entirely; rings locked any other way still get a
                // button, with the lock icon shown.
                if (LockBank.GetInstance().IsLocked(itemList[j]) && LockBank.GetInstance().GetLockType(itemList[j]) == LockBank.LockType.GENERIC)
                {
                    continue;
                }

                GameObject button = Instantiate(prefab);
                button.transform.SetParent(subMenuTransform, false);

                FAHandApply apply = button.GetComponentInChildren<FAHandApply>();
                // Unlike the nail buttons, this apply component is given only the activity and
                // ring id, not the lock type.
                apply.Setup(menuPairings[i].m_activity, itemList[j]);

                FALockedButtonController lockController = button.GetComponent<FALockedButtonController>();
                lockController.m_lockName = itemList[j];
                // The lock category is the bare menu name, Rings.
                lockController.m_itemCategory = menuPairings[i].m_uiElementName;

                // Set the lock icon to be visible
                button.GetComponent<UILockedButtonStatusController>().SetLockName(itemList[j], menuPairings[i].m_uiElementName);

                // Set sorting type
                LockBank.LockType lockType = LockBank.GetInstance().GetLockType(itemList[j]);
                InterleaverSortType sortType = button.GetComponent<InterleaverSortType>();
                sortType.Type = (int)lockType;
                sortType.Identifier = itemList[j];

                // Set tab to default based on the type of lock
                if (lockType == LockBank.LockType.REWARDVIDEO)
                {
                    // Reward-video rings are placed in Hand_Rings, matching the category passed to
                    // the sort in StartInitializationState.
                    LockBank.GetInstance().SetTempCategory(itemList[j], k_lockCategoryPrefix + menuPairings[i].m_uiElementName);
                }

                button.GetComponent<TutorialTrackerMono>().RenameTracker(k_buttonTrackerPrefix + itemList[j]);

                UIButtonInteractionController buttonInteraction = button.GetComponentInChildren<UIButtonInteractionController>();
                buttonInteraction.SetBase(this);

                UISpriteSetter spriteSetter = GameObjectUtils.FindChildByName(button, "Icon").GetComponent<UISpriteSetter>();
                // The ring id doubles as the sprite key.
                spriteSetter.SetSprite(itemList[j]);
            }
        }
    }
    
    /// <summary>
    /// Selects every tracked element whose id is in the set and deselects every other one, each
    /// through its own navigation manager with selection type AUTO; an empty set deselects them
    /// all.
    /// </summary>
    public void SelectItems(HashSet<string> activeMakeUp)
    {
        for (int i = 0; i < m_selectElements.Count; i++)
        {
            UINavigationManager nm = m_selectElements[i].m_navElement.GetManager();
            if (activeMakeUp.Contains(m_selectElements[i].m_id))
            {
                nm.Select(m_selectElements[i].m_navElement, UISelectionType.AUTO, false);
            }
            else
            {
                nm.Deselect(m_selectElements[i].m_navElement, UISelectionType.AUTO);
            }
        }
    }

    /// <summary>
    /// Returns the first tracked entry, in insertion order, that has the given activity and is
    /// currently selected, or null when none is.
    /// </summary>
    public SelectedPairing FilterFirstSelectedItemsByActivity(HandActivityType activityType)
    {
        return m_selectElements.Find(x => x.m_activityType == activityType && x.m_navElement.IsSelected());
    }

    /// <summary>
    /// Runs the base presenting step first, then shows the hand avatar, pulses its nail touch areas
    /// and sets the hand background.
    /// </summary>
    public override void StartPresentingState()
    {
        base.StartPresentingState();

        var view = m_sceneController.CustomerHandAvatar;
        view.Enable(true);
        view.Hand.SetNailTouchAreaVisibilityAnimationType(CharacterHand.NailTouchAreaAnimation.PULSE);

        m_sceneController.SetBackgroundForHand();
    }

    /// <summary>
    /// Mirrors presenting: after the base dismissal it hides the avatar and turns the nail touch
    /// pulse off.
    /// </summary>
    public override void StartDismissedState()
    {
        base.StartDismissedState();

        var view = m_sceneController.CustomerHandAvatar;
        view.Enable(false);
        view.Hand.SetNailTouchAreaVisibilityAnimationType(CharacterHand.NailTouchAreaAnimation.OFF);
    }
}
