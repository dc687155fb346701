using System.Collections.Generic;
using LordeRix;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The nails scene "Nails": the cameras, the background, the enlarged finger and nail, the hand
    /// and nail screens, and the nails director; and the prefabs the scene loads (the hand rig, its
    /// nail touch areas, rings and stickers, the item buttons). Blank: no art.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// The enlarged finger and nail stand at the origin, ten times their mesh size, so the nail
        /// fills the middle of the screen (Camera.main and the CharacterCamera both look at it).
        /// </summary>
        private const float k_nailViewScale = 10f;

        /// <summary>
        /// Bones of the hand rig by name, with their place on the hand: the nail tips (the touch
        /// areas and the nail attachments follow them, CharacterNails.cs:723) and the ring slots
        /// (CharacterHand.cs:46). The hand stands at (-1.75, 0.8) (NailsSceneController.cs:10),
        /// so the nail tips are at screen (300 + 96 i, 1344), thumb first.
        /// </summary>
        private static readonly string[] k_handNailBones = { "thumb_bone_tip", "index_bone_tip", "middle_bone_tip", "ring_bone_tip", "little_bone_tip" };
        private static readonly string[] k_handRingBones = { "thumb_ring_slot", "index_ring_slot", "middle_ring_slot", "ring_finger_ring_slot", "little_ring_slot" };
        private const float k_handNailBoneY = 1.2f;
        private const float k_handRingBoneY = 0.6f;

        /// <summary>
        /// The menus of the nail screen (UINails.cs:134) with the tab message each sends
        /// (FSNails.cs:19), and the messages of its other buttons (FSNails.cs:254-293).
        /// </summary>
        private static readonly string[,] k_nailsMenus =
        {
            { "ColourThick", "colourthick" },
            { "ColourThin", "colourthin" },
            { "NailTips", "nailtips" },
            { "NailShape", "nailshape" },
            { "Stickers", "stickers" },
            { "Accessories", "accessories" },
        };
        private static readonly string[] k_nailsButtons = { "hand", "copy_to_all", "prev_nail", "next_nail" };

        /// <summary>
        /// Built as the lobby is: every root inactive until filled in, then switched on; the
        /// director last.
        /// </summary>
        private static void BuildNails()
        {
            BuildCurtain();

            List<GameObject> roots = new List<GameObject>();

            GameObject mainCamera = LobbyRoot(roots, "Main Camera");
            mainCamera.transform.position = new Vector3(0f, 0f, -10f);
            mainCamera.AddComponent<Camera>();

            GameObject characterCamera = LobbyRoot(roots, "CharacterCamera");
            characterCamera.transform.position = new Vector3(0f, 0f, -10f);
            characterCamera.AddComponent<Camera>();

            GameObject uiCamera = LobbyRoot(roots, "ForegroundUICamera");
            Camera foregroundCamera = uiCamera.AddComponent<Camera>();

            LobbyRoot(roots, "NailsBackground");
            LobbyRoot(roots, "NailsSceneController").AddComponent<NailsSceneController>();

            // The nail view's parent is the finger-and-nail object (NailsSceneController.cs:41).
            GameObject fingerAndNail = LobbyRoot(roots, "FingerAndNail");
            fingerAndNail.transform.localScale = Vector3.one * k_nailViewScale;
            GameObject finger = Child(fingerAndNail, "FingerView");
            finger.AddComponent<MeshFilter>();
            finger.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default"));
            finger.AddComponent<FingerView>();
            GameObject nail = Child(fingerAndNail, "NailView");
            nail.AddComponent<MeshFilter>();
            nail.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default"));
            nail.AddComponent<MeshCollider>();
            nail.AddComponent<NailView>();

            GameObject canvas = LobbyRoot(roots, "UICanvas");
            LobbyCameraCanvas(canvas, foregroundCamera);
            BuildHandScreen(canvas);
            BuildNailsScreen(canvas);

            LobbyOpenRoots(roots);

            new GameObject("NailsDirector").AddComponent<NailsDirector>();
            new GameObject("NailsReporter").AddComponent<NailsReporter>();
        }

        /// <summary>
        /// UIHand: its container (child 0) with the "HandMenus" (the Rings menu the ring buttons go
        /// into) and the "HandNavigation" with the Rings tab, which sends "rings".
        /// </summary>
        private static void BuildHandScreen(GameObject in_canvas)
        {
            GameObject screen = LobbyUIChild(in_canvas, "UIHand");
            GameObject container = LobbyUIChild(screen, "UI");
            GameObject menus = LobbyUIChild(container, "HandMenus");
            GameObject navigation = LobbyUIChild(container, "HandNavigation");
            screen.AddComponent<UIHand>();
            NailsMenu(menus, navigation, "Rings", "rings");
            navigation.AddComponent<UINavigationManager>();
        }

        /// <summary>
        /// UINails: its container (child 0) with the "NailsMenus", the "NailsNavigation" tabs that
        /// pick each menu's activity, and the buttons that go back to the hand, copy the nail to
        /// all, or move to another nail.
        /// </summary>
        private static void BuildNailsScreen(GameObject in_canvas)
        {
            GameObject screen = LobbyUIChild(in_canvas, "UINails");
            GameObject container = LobbyUIChild(screen, "UI");
            GameObject menus = LobbyUIChild(container, "NailsMenus");
            GameObject navigation = LobbyUIChild(container, "NailsNavigation");
            screen.AddComponent<UINails>();
            for (int i = 0; i < k_nailsMenus.GetLength(0); ++i)
            {
                NailsMenu(menus, navigation, k_nailsMenus[i, 0], k_nailsMenus[i, 1]);
            }
            navigation.AddComponent<UINavigationManager>();
            foreach (string message in k_nailsButtons)
            {
                LobbyButton(container, LobbyButtonName(message), message);
            }
        }

        /// <summary>
        /// A menu, whose scroll view's content ("SubMenu") holds the item buttons, and its tab, which
        /// sends in_message. The menus stay shown (the tabs have no submenu to open): the screen
        /// fills them when it initialises, which needs them active.
        /// </summary>
        private static void NailsMenu(GameObject in_menus, GameObject in_navigation, string in_name, string in_message)
        {
            GameObject menu = LobbyUIChild(in_menus, in_name);
            GameObject scrollView = LobbyUIChild(menu, "ScrollView");
            GameObject subMenu = LobbyUIChild(scrollView, "SubMenu");
            ScrollRect scrollRect = scrollView.AddComponent<ScrollRect>();
            scrollRect.viewport = scrollView.GetComponent<RectTransform>();
            scrollRect.content = subMenu.GetComponent<RectTransform>();
            LobbySetField(subMenu.AddComponent<UIScrollViewStartScroll>(), "m_scrollRect", scrollRect);
            subMenu.AddComponent<UINavigationManager>();

            GameObject tab = LobbyUIChild(in_navigation, in_name);
            LobbyButtonController(tab, in_message);
            tab.AddComponent<UINavigationElement>();
        }

        /// <summary>
        /// The hand rig CharacterHandAvatarService copies: the skeleton with the nail-tip and ring
        /// bones, and one blank material for the one page of the hand atlas
        /// ("Nails/HandAvatar/skeleton.atlas", HandTextureSet.cs:14).
        /// </summary>
        private static GameObject BuildHandAvatar(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            SkeletonAnimation skeletonAnimation = root.AddComponent<SkeletonAnimation>();
            SkeletonDataAsset asset = new SkeletonDataAsset();
            asset.name = root.name + "_SkeletonData";
            Spine.SkeletonData data = asset.GetSkeletonData(true);
            Spine.BoneData rootBone = new Spine.BoneData(0, "root", null);
            data.Bones.Add(rootBone);
            for (int i = 0; i < k_handNailBones.Length; ++i)
            {
                HandBone(data, rootBone, k_handNailBones[i], 0.5f + 0.5f * i, k_handNailBoneY);
                HandBone(data, rootBone, k_handRingBones[i], 0.5f + 0.5f * i, k_handRingBoneY);
            }
            skeletonAnimation.skeletonDataAsset = asset;

            Material material = new Material(Shader.Find(k_rigShader));
            material.name = "hand_00";
            root.GetComponent<MeshRenderer>().sharedMaterials = new[] { material };
            return root;
        }

        private static void HandBone(Spine.SkeletonData in_data, Spine.BoneData in_parent, string in_name, float in_x, float in_y)
        {
            Spine.BoneData bone = new Spine.BoneData(in_data.Bones.Count, in_name, in_parent);
            bone.X = in_x;
            bone.Y = in_y;
            in_data.Bones.Add(bone);
        }

        /// <summary>
        /// A nail's touch area: FSHand's ray on the "InvisibleTouch" layer hits the child's card,
        /// whose parent holds the NailTouchArea (FSHand.cs:111-114); the child's sprite shows it.
        /// </summary>
        private static GameObject BuildNailTouchArea(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<NailTouchArea>();
            root.AddComponent<MakeUpSticker>();
            NailsCard(root, "TouchArea", LayerMask.NameToLayer("InvisibleTouch"), 0.4f);
            return root;
        }

        /// <summary>
        /// A sticker, ring or accessory: the MakeUpSticker, and as its first child the sprite that
        /// shows it and the card a drag on the "Sticker" layer hits (NailsActivityStickers.cs:103).
        /// </summary>
        private static GameObject BuildMakeUpSticker(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<MakeUpSticker>();
            NailsCard(root, "Sprite", LayerMask.NameToLayer("Sticker"), 0.2f);
            return root;
        }

        /// <summary>
        /// The hint showing where a dragged ring will go: a sprite on the root, which the code looks
        /// up while the hint is hidden (HandActivityRings.cs:80).
        /// </summary>
        private static GameObject BuildHandRingHint(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<SpriteRenderer>();
            root.AddComponent<UISpriteSetter>();
            root.AddComponent<RingHintReporter>();
            return root;
        }

        /// <summary>
        /// A sprite on a square card of in_size units on in_layer, which rays hit.
        /// </summary>
        private static void NailsCard(GameObject in_root, string in_name, int in_layer, float in_size)
        {
            GameObject card = Child(in_root, in_name);
            card.layer = in_layer;
            card.AddComponent<SpriteRenderer>();
            card.AddComponent<UISpriteSetter>();
            Mesh mesh = new Mesh();
            float half = in_size * 0.5f;
            mesh.vertices = new[] { new Vector3(-half, -half, 0f), new Vector3(-half, half, 0f), new Vector3(half, half, 0f), new Vector3(half, -half, 0f) };
            mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
            card.AddComponent<MeshCollider>().sharedMesh = mesh;
        }

        /// <summary>
        /// The sparkle that carries a score to the validate button (ActivityValidationService.cs:58).
        /// </summary>
        private static GameObject BuildProgressSparkle(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<SpriteRenderer>();
            root.AddComponent<ParticleSystem>();
            root.AddComponent<ProgressSparkleMono>();
            return root;
        }

        /// <summary>
        /// An item button of the hand and nail menus, as UIHand.cs:136-171 and UINails.cs:213-257
        /// set it up: the lock check first, then the item's action (T) and the tutorial tracker
        /// that names it; its status, lock look, sort type, tab, the graphic the coin dialog
        /// shows, and the "Icon" and "Colour" images.
        /// </summary>
        private static GameObject BuildNailsItemButton<T>(string in_path) where T : Component
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<RectTransform>();
            foreach (string image in new[] { "ButtonStatus", "Icon", "Colour" })
            {
                GameObject child = LobbyUIChild(root, image);
                child.AddComponent<Image>();
                child.AddComponent<UISpriteSetter>();
            }
            root.AddComponent<UIButtonInteractionController>();
            root.AddComponent<FALockedButtonController>();
            root.AddComponent<T>();
            root.AddComponent<TutorialTrackerMono>();
            root.AddComponent<UIButtonStatus>();
            root.AddComponent<UILockedButtonStatusController>();
            root.AddComponent<InterleaverSortType>();
            root.AddComponent<UINavigationElement>();
            root.AddComponent<ImageGraphicProvider>();
            LobbyFillSerializedDefaults(root);
            return root;
        }

        /// <summary>
        /// The coin dialog a COST-locked item opens (FSPurchaseDialog.cs:12): the item's graphic,
        /// its cost, "confirm" and a close button.
        /// </summary>
        private static GameObject BuildPurchaseDialog(string in_path)
        {
            GameObject root = DialogRoot(in_path);
            UIPurchaseDialog dialog = root.AddComponent<UIPurchaseDialog>();
            GameObject container = root.transform.Find("Container").gameObject;
            LobbySetField(dialog, "m_itemContainer", LobbyUIChild(container, "Item").GetComponent<RectTransform>());
            TextLocalisationMono cost = LobbyLocalisedText(LobbyUIChild(container, "Cost"));
            cost.m_key = LocalisationKeys.k_costKey;
            LobbySetField(dialog, "m_costText", cost);
            LobbyButton(container, "Confirm_Button", "confirm");
            CloseButton(container, "Close_Button");
            root.AddComponent<PurchaseDialogReporter>();
            LobbyFillSerializedDefaults(root);
            return root;
        }

        /// <summary>
        /// The eraser of a colour menu: a tab-like button that appears with its menu
        /// (UINails.cs:446-472).
        /// </summary>
        private static GameObject BuildNailsEraseButton(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<RectTransform>();
            root.AddComponent<UIButtonInteractionController>();
            root.AddComponent<FANailsApply>();
            root.AddComponent<UINavigationElement>();
            root.AddComponent<UIAppear>();
            LobbyFillSerializedDefaults(root);
            return root;
        }
    }

    /// <summary>
    /// Stands in for the screen: prints the ring hint each time it shows.
    /// </summary>
    public class RingHintReporter : MonoBehaviour
    {
        private void OnEnable()
        {
            string ring = GetComponent<UISpriteSetter>().m_key;
            if (!string.IsNullOrEmpty(ring))
            {
                Debug.Log("Ring hint: " + ring);
            }
        }
    }

    /// <summary>
    /// Stands in for the nail and hand screens: prints what they show once it changes and no
    /// finger is down: the nail being edited (or every nail, on the hand) with its shape, tip and
    /// stickers, the rings, the activity's progress and whether it is validated.
    /// </summary>
    public class NailsReporter : MonoBehaviour
    {
        private string m_shown = string.Empty;

        private void LateUpdate()
        {
            NailsSceneController scene = FindObjectOfType<NailsSceneController>();
            if (Input.touchCount > 0 || scene == null || scene.CustomerHandAvatar == null)
            {
                return;
            }

            CharacterHandAvatar hand = scene.CustomerHandAvatar;
            CharacterNails.Regions editing = hand.Nails.GetActiveEditingRegion();
            string shown = string.Empty;
            for (int i = 0; i < CharacterNails.k_nailCount; ++i)
            {
                CharacterNails.Regions region = (CharacterNails.Regions)i;
                if (editing == CharacterNails.Regions.COUNT || editing == region)
                {
                    CharacterNails.Data.Nail nail = hand.Nails.GetDataForRegion(region);
                    int stickers = editing == region ? scene.CustomerNailView.Attachments.Stickers.Count : nail.Attachments.stickers.Count;
                    shown += region + " " + nail.Shape + " " + nail.Tip + " " + stickers + " sticker(s); ";
                }
            }
            foreach (KeyValuePair<string, string> ring in hand.Hand.Rings)
            {
                shown += ring.Value + " on " + ring.Key + "; ";
            }
            Game.Activity activity = GlobalDirector.Service<GameService>().GetGame().GetActiveCustomer().GetActivity(Game.ActivityType.NAILS);
            shown += "progress " + Mathf.RoundToInt(100f * RewardBank.GetInstance().GetRewardOverallProgress("ValidateActivity_Nails")) + "%" + (activity.IsValidated() ? ", validated" : string.Empty);

            if (shown != m_shown)
            {
                m_shown = shown;
                Debug.Log((editing == CharacterNails.Regions.COUNT ? "Hand: " : "Nail: ") + shown);
            }
        }
    }

    /// <summary>
    /// Stands in for the coin purchase dialog: while it is active, prints the cost its label shows
    /// and the player's coins, and again when they change.
    /// </summary>
    public class PurchaseDialogReporter : MonoBehaviour
    {
        private string m_shown = string.Empty;

        private void LateUpdate()
        {
            if (GetComponent<UIPurchaseDialog>().GetFSMState() != FlowStateFSM.State.ACTIVE)
            {
                return;
            }

            string shown = transform.Find("Container/Cost").GetComponent<TMP_Text>().text + "; coins "
                + GlobalDirector.Service<PlayerInventory>().GetAmount(InventoryItemType.CURRENCY);
            if (shown != m_shown)
            {
                m_shown = shown;
                Debug.Log("Purchase: " + shown);
            }
        }
    }
}
