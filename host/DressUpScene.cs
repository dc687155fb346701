using System.Collections.Generic;
using LordeRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The dress-up scene "Dressup": the stage cameras, the canvas with UIDressUp (its clothing
    /// menus, the tabs that open them and the validate button) and the scene's director; and the
    /// prefabs of its clothing button and particles. Blank: no art.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// The clothing menus UIDressUp fills (UIDressUp.k_menuPairings), in tab order, and their
        /// tabs, named by section: UIDressUp looks a menu up by name from the screen down, so no
        /// tab before it may share its name.
        /// </summary>
        private static readonly string[] k_dressUpMenus =
        {
            "Clothing-Bottoms", "Clothing-Dresses", "Clothing-Tops", "Clothing-Shoes", "Clothing-Socks", "Clothing-Other",
        };

        private static readonly string[] k_dressUpTabs =
        {
            "BOTTOM", "DRESS", "TOP", "SHOE", "SOCK", "ACCESSORY",
        };

        /// <summary>
        /// Half the height, in world units, that Camera.main shows: enough for the make-up
        /// stage's head (low on the screen) and the point its stickers appear at (the centre).
        /// </summary>
        private const float k_dressingRoomHalfHeight = 10f;

        private static void BuildDressUp()
        {
            GameObject canvas;
            List<GameObject> roots = DressingRoomRoots(out canvas);

            GameObject container;
            GameObject screen = DressingRoomScreen(canvas, "UIDressUp", out container);
            DressingRoomMenus(screen, container, "ClothingMenus", "DressUpNavigation", k_dressUpMenus, k_dressUpTabs, null);
            UIValidateButton validate = DressingRoomValidateButton(container);
            LobbySetField(screen.AddComponent<UIDressUp>(), "m_validateButton", validate);
            DebugButton(container);

            DressingRoomOpen(roots);
            new GameObject("DressUpDirector").AddComponent<DressUpDirector>();
        }

        /// <summary>
        /// The roots both dressing scenes share, inactive until filled in: Camera.main, looking
        /// down +z at the stage's centre (the world origin) k_dressingRoomHalfHeight units up and
        /// down, which the painters and stickers map touches through; the screens' camera and
        /// canvas; the character animation settings; the event system.
        /// </summary>
        private static List<GameObject> DressingRoomRoots(out GameObject out_canvas)
        {
            BuildCurtain();

            List<GameObject> roots = new List<GameObject>();
            GameObject mainCamera = LobbyRoot(roots, "Main Camera");
            mainCamera.transform.position = new Vector3(0f, 0f, -10f);
            Camera camera = mainCamera.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = k_dressingRoomHalfHeight;

            Camera foregroundCamera = LobbyRoot(roots, "ForegroundUICamera").AddComponent<Camera>();
            LobbyRoot(roots, "CharacterAnimationSettings").AddComponent<CharacterAnimationSettingsMono>().Settings = LobbyAnimationSettings();
            LobbyRoot(roots, "EventSystem").AddComponent<EventSystem>();

            out_canvas = LobbyRoot(roots, "UICanvas");
            LobbyCameraCanvas(out_canvas, foregroundCamera);
            return roots;
        }

        /// <summary>
        /// Fills in the serialised defaults and switches the roots on, as a scene file loads; the
        /// reporter prints what the customer is changed into.
        /// </summary>
        private static void DressingRoomOpen(List<GameObject> in_roots)
        {
            new GameObject("DressingRoomReporter").AddComponent<DressingRoomReporter>();

            LobbyOpenRoots(in_roots);
        }

        /// <summary>
        /// A dressing screen and its container (child 0), which stays off until the screen has
        /// initialised (UIBase.UpdateInitializationState switches it on): the tabs in it wake
        /// after the screen has filled the menus, so the menus, beside the container, are still
        /// open while it fills them (UIDressUp and UIMakeUp look their buttons' parts up among
        /// active objects only).
        /// </summary>
        private static GameObject DressingRoomScreen(GameObject in_canvas, string in_name, out GameObject out_container)
        {
            GameObject screen = LobbyUIChild(in_canvas, in_name);
            out_container = LobbyUIChild(screen, "UI");
            out_container.SetActive(false);
            return screen;
        }

        /// <summary>
        /// The menus (each a staggered list around a "SubMenu" scroll view whose navigation
        /// manager the screen fills) and the navigation with one tab per menu, named from in_tabs,
        /// opening it; a tab with a message in in_tabMessages sends it.
        /// </summary>
        private static void DressingRoomMenus(GameObject in_screen, GameObject in_container, string in_menusName, string in_navigationName, string[] in_names, string[] in_tabs, string[] in_tabMessages)
        {
            GameObject menus = LobbyUIChild(in_screen, in_menusName);
            GameObject navigation = LobbyUIChild(in_container, in_navigationName);
            navigation.AddComponent<UINavigationManager>();
            for (int i = 0; i < in_names.Length; ++i)
            {
                GameObject menu = LobbyUIChild(menus, in_names[i]);
                UIAppearStaggeredList list = menu.AddComponent<UIAppearStaggeredList>();
                GameObject subMenu = LobbyUIChild(menu, "SubMenu");
                subMenu.AddComponent<UINavigationManager>();
                ScrollRect scrollRect = subMenu.AddComponent<ScrollRect>();
                scrollRect.content = subMenu.GetComponent<RectTransform>();
                scrollRect.viewport = scrollRect.content;
                LobbySetField(subMenu.AddComponent<UIScrollViewStartScroll>(), "m_scrollRect", scrollRect);

                GameObject tab = LobbyUIChild(navigation, in_tabs[i]);
                if (in_tabMessages != null)
                {
                    LobbyButtonController(tab, in_tabMessages[i]);
                }
                else
                {
                    tab.AddComponent<UIButtonInteractionController>();
                }
                LobbySetField(tab.AddComponent<UINavigationElement>(), "m_subMenu", list);
            }
        }

        /// <summary>
        /// UIValidateButton and the parts it finds by name; its button sends "validate".
        /// </summary>
        private static UIValidateButton DressingRoomValidateButton(GameObject in_container)
        {
            GameObject button = LobbyUIChild(in_container, "Validate_Button");
            button.AddComponent<Image>();
            foreach (string part in new[] { "ProgressFill", "ProgressIcon", "DoneContainer", "DoneRays1", "DoneRays2" })
            {
                LobbyUIChild(button, part).AddComponent<Image>();
            }
            button.AddComponent<UIButtonAnimation>();
            UIValidateButton validate = button.AddComponent<UIValidateButton>();
            LobbyButtonController(button, "validate");
            return validate;
        }

        /// <summary>
        /// The clothing button: the lock answer before the clothing action, the lock status with
        /// its "ButtonStatus", the "Icon", the sort key, the tutorial tracker, the navigation
        /// element and the appear animation of its menu's staggered list.
        /// </summary>
        private static GameObject BuildClothingSelectButton(string in_path)
        {
            GameObject root = DressingRoomButton(in_path);
            root.AddComponent<FADressUpApplyClothing>();
            return root;
        }

        /// <summary>
        /// A menu button of the dressing scenes; its action goes on after the lock answer.
        /// </summary>
        private static GameObject DressingRoomButton(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<RectTransform>();
            root.AddComponent<Image>();
            GameObject icon = LobbyUIChild(root, "Icon");
            icon.AddComponent<Image>();
            icon.AddComponent<UISpriteSetter>();
            GameObject status = LobbyUIChild(root, "ButtonStatus");
            status.AddComponent<Image>();
            status.AddComponent<UISpriteSetter>();
            root.AddComponent<UIButtonInteractionController>();
            root.AddComponent<ImageGraphicProvider>();
            root.AddComponent<FALockedButtonController>();
            root.AddComponent<UIButtonStatus>();
            root.AddComponent<UILockedButtonStatusController>();
            root.AddComponent<InterleaverSortType>();
            root.AddComponent<TutorialTrackerMono>();
            root.AddComponent<UINavigationElement>();
            root.AddComponent<UIAppear>();
            LobbyFillSerializedDefaults(root);
            return root;
        }

        private static GameObject BuildClothingParticles(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<ParticleSystem>();
            return root;
        }

    }

    /// <summary>
    /// Stands in for the screen of the dressing scenes: prints the customer's outfit, make-up and
    /// stickers, and the activity's validation progress, when they change.
    /// </summary>
    public class DressingRoomReporter : MonoBehaviour
    {
        private string m_last = string.Empty;

        private void LateUpdate()
        {
            ActivityDirector director = LordeRix.LocalDirector.GetInstance() as ActivityDirector;
            Game game = LordeRix.GlobalDirector.Service<GameService>().GetGame();
            CharacterAvatar avatar = game.State == Game.GameState.CUSTOMER ? game.GetActiveCustomer().GetCharacter().GetAvatar() : null;
            if (director == null || avatar == null)
            {
                return;
            }

            List<string> clothing = new List<string>(avatar.Body.CreateData().Clothing);
            clothing.Sort();
            List<string> makeUp = new List<string>(avatar.MakeUp.CreateData().MakeUp);
            makeUp.Sort();
            ActivityValidationService validation = director.GetService<ActivityValidationService>();
            string report = "Outfit: " + string.Join(", ", clothing) + "\nMake-up: " + string.Join(", ", makeUp) + "; stickers: " + avatar.Attachments.Stickers.Count
                + "\n" + validation.RewardKey + ": " + Mathf.RoundToInt(validation.GetActualAmountFloat() * 100f) + "%"
                + (game.GetActiveCustomer().GetActivity(director.GetActivityType()).IsValidated() ? ", validated" : string.Empty);
            if (report != m_last)
            {
                m_last = report;
                Debug.Log(report);
            }
        }
    }
}
