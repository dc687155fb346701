using System.Collections.Generic;
using System.Linq;
using LordeRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The hair salon scene "Salon": the camera the tools' strokes map through, the customer's
    /// place, the canvas with the salon screen (its section table and shower head) and one tool
    /// table per section, and the salon director, which brings the customer's avatar. Blank: no
    /// art.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Each section's tools, in the order of their buttons; the first is the table's default.
        /// </summary>
        private static readonly Dictionary<System.Type, HairTool.Tool[]> s_salonTools = new Dictionary<System.Type, HairTool.Tool[]>
        {
            { typeof(UIHairSalonWash), new[] { HairTool.Tool.SHOWER, HairTool.Tool.SHAMPOO, HairTool.Tool.MASK, HairTool.Tool.DRYER } },
            { typeof(UIHairSalonCut), new[] { HairTool.Tool.SCISSORS_FLAT, HairTool.Tool.SCISSORS_ANGLED, HairTool.Tool.SHAVER_BUZZ, HairTool.Tool.SHAVER_BALD, HairTool.Tool.GROW, HairTool.Tool.BRUSH } },
            { typeof(UIHairSalonColor), new[] { HairTool.Tool.COLOR_LARGE, HairTool.Tool.COLOR_SMALL } },
            { typeof(UIHairSalonStyle), new[] { HairTool.Tool.STRAIGHTENER, HairTool.Tool.CURLER, HairTool.Tool.TOASTER, HairTool.Tool.WAVY } },
            { typeof(UIHairSalonDesign), new[] { HairTool.Tool.MOUSSE, HairTool.Tool.BRAID, HairTool.Tool.PONYTAIL, HairTool.Tool.ELECTRIFY } },
            { typeof(UIHairSalonAccessorize), new[] { HairTool.Tool.ACCESSORY, HairTool.Tool.BACKGROUND } },
        };

        /// <summary>
        /// The photo booth's backdrops.
        /// </summary>
        private static readonly string[] k_photoboothBackgrounds = { "photobooth_bg_01", "photobooth_bg_02", "photobooth_bg_03" };

        /// <summary>
        /// Built as LobbyScene builds the lobby: every root inactive until filled in, then switched
        /// on; the director last.
        /// </summary>
        private static void BuildSalon()
        {
            BuildCurtain();

            List<GameObject> roots = new List<GameObject>();

            // Camera.main: the tools map the finger through it onto the hair, at the world's
            // origin, where the customer stands.
            GameObject mainCamera = LobbyRoot(roots, "Main Camera");
            mainCamera.transform.position = new Vector3(0f, 0f, -10f);
            mainCamera.AddComponent<Camera>().orthographicSize = 10f;

            GameObject uiCamera = LobbyRoot(roots, "ForegroundUICamera");
            Camera foregroundCamera = uiCamera.AddComponent<Camera>();

            LobbyRoot(roots, "CustomerNode");
            LobbyRoot(roots, "CharacterAnimationSettings").AddComponent<CharacterAnimationSettingsMono>().Settings = SalonAnimationSettings();
            LobbyRoot(roots, "EventSystem").AddComponent<EventSystem>();

            // The salon room, one parallax layer that scrolls a section's width per section.
            LobbyRoot(roots, "SalonRoom").AddComponent<ParallaxLayer>().ScrollMultiplier = 1f;

            GameObject canvas = LobbyRoot(roots, "UICanvas");
            LobbyCameraCanvas(canvas, foregroundCamera);
            canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(Screen.width, Screen.height);
            BuildPhotoboothBackground(canvas);
            BuildHairSalonScreen(canvas);
            foreach (KeyValuePair<System.Type, HairTool.Tool[]> section in s_salonTools)
            {
                BuildHairSalonSection(canvas, section.Key, section.Value);
            }
            BuildSalonCameraTool(roots, canvas);

            LobbyOpenRoots(roots);

            new GameObject("SalonDirector").AddComponent<SalonDirector>();
        }

        /// <summary>
        /// UIHairSalon: its "UI" container with a navigation button per section (named after it)
        /// and the reset and debug buttons, the "TableUI" the parallax scroll changes sections
        /// through and the accessories are dragged over, and the shower head (its head and pipe)
        /// the shower moves.
        /// </summary>
        private static void BuildHairSalonScreen(GameObject in_canvas)
        {
            GameObject screen = LobbyUIChild(in_canvas, "UIHairSalon");
            GameObject container = LobbyUIChild(screen, "UI");
            List<GameObject> navigation = new List<GameObject>();
            for (FSHairSalon.Section section = FSHairSalon.Section.ACCESSORIZE; section < FSHairSalon.Section.COUNT; ++section)
            {
                navigation.Add(LobbyUIChild(container, section.ToString()));
            }
            GameObject reset = LobbyUIChild(container, "Reset_Button");
            DebugButton(container);
            GameObject table = LobbyUIChild(screen, "TableUI");
            GameObject shower = LobbyUIChild(screen, "ShowerHead");
            GameObject head = LobbyUIChild(shower, "Head");
            GameObject pipe = LobbyUIChild(shower, "Pipe");

            screen.AddComponent<UIHairSalon>();
            screen.AddComponent<SalonReporter>();
            foreach (GameObject button in navigation)
            {
                button.AddComponent<UIButtonInteractionController>();
                LobbySetField(button.AddComponent<FAHairSalonNavigate>(), "tableIndex", System.Enum.Parse(typeof(FSHairSalon.Section), button.name));
            }
            table.AddComponent<UIExternalInteractionController>();
            table.AddComponent<FAHairSalonChangeSection>();
            table.AddComponent<DraggableTable>();
            reset.AddComponent<Image>();
            reset.AddComponent<UISpriteSetter>();
            reset.AddComponent<UIButtonAnimation>();
            reset.AddComponent<UIButtonInteractionController>();
            reset.AddComponent<UIHairTool>();
            reset.AddComponent<FAHairReset>();
            reset.AddComponent<HairResetButton>();
            ShowerHead showerHead = shower.AddComponent<ShowerHead>();
            LobbySetField(showerHead, "m_showerHead", head.GetComponent<RectTransform>());
            LobbySetField(showerHead, "m_showerPipe", pipe.GetComponent<RectTransform>());
        }

        /// <summary>
        /// A section's tool table (a UIHairSalonSubScene) with the "SubMenu" its pickers go in and
        /// a button per tool, the first its default.
        /// </summary>
        private static void BuildHairSalonSection(GameObject in_canvas, System.Type in_type, HairTool.Tool[] in_tools)
        {
            GameObject screen = LobbyUIChild(in_canvas, in_type.Name);
            // The colour and accessory pickers are built into it.
            LobbyUIChild(screen, "SubMenu");
            UIHairSalonSubScene section = (UIHairSalonSubScene)screen.AddComponent(in_type);
            for (int i = 0; i < in_tools.Length; ++i)
            {
                UIHairTool tool = BuildHairToolButton(screen, in_tools[i]);
                if (i == 0)
                {
                    LobbySetField(section, "DefaultHairTool", tool);
                }
            }
        }

        /// <summary>
        /// A tool button, named after its tool: the animated icon, the lock badge, and the actions
        /// it runs in order: the lock check (TOOL_&lt;TOOL&gt;), then the tool choice.
        /// </summary>
        private static UIHairTool BuildHairToolButton(GameObject in_section, HairTool.Tool in_tool)
        {
            GameObject button = LobbyUIChild(in_section, in_tool.ToString());
            LobbyUIChild(button, "Icon").AddComponent<Animator>();
            GameObject status = LobbyUIChild(button, "ButtonStatus");
            status.AddComponent<Image>();
            status.AddComponent<UISpriteSetter>();

            UIHairTool tool = button.AddComponent<UIHairTool>();
            LobbySetField(tool, "hairTool", in_tool);
            string lockName = HairTool.GetLockNameForTool(in_tool);
            button.AddComponent<UIButtonInteractionController>();
            FALockedButtonController lockCheck = button.AddComponent<FALockedButtonController>();
            lockCheck.m_lockName = lockName;
            lockCheck.m_itemCategory = lockName;
            button.AddComponent<FAHairSalonToolSelect>();
            if (in_tool == HairTool.Tool.BACKGROUND)
            {
                // Pressed again while chosen, the background tool changes the backdrop.
                button.AddComponent<FAHairSalonPhotoboothBackground>();
            }
            button.AddComponent<UIButtonStatus>();
            LobbySetField(button.AddComponent<UILockedButtonStatusController>(), "m_lockName", lockName);
            return tool;
        }

        /// <summary>
        /// The photo booth's backdrop: the image it slides in, with its bottom overlay (white under
        /// each backdrop).
        /// </summary>
        private static void BuildPhotoboothBackground(GameObject in_canvas)
        {
            GameObject booth = LobbyUIChild(in_canvas, "PhotoboothBackground");
            GameObject background = LobbyUIChild(booth, "Background");
            Image image = background.AddComponent<Image>();
            background.AddComponent<UISpriteSetter>();
            LobbyUIChild(background, "OverlayBottom").AddComponent<Image>();
            PhotoboothBackground photobooth = booth.AddComponent<PhotoboothBackground>();
            LobbySetField(photobooth, "m_background", image);
            LobbySetField(photobooth, "m_backgroundSprites", k_photoboothBackgrounds);
            LobbySetField(photobooth, "m_overlayColours", k_photoboothBackgrounds.Select(sprite => Color.white).ToArray());
        }

        /// <summary>
        /// A colour swatch: the animated holder the menu sorts, and in it the button with its lock
        /// check, then the colour choice, and its lock look.
        /// </summary>
        private static GameObject BuildColorPicker(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<RectTransform>();
            root.AddComponent<Animator>();
            GameObject picker = LobbyUIChild(root, "Picker");
            GameObject status = LobbyUIChild(picker, "ButtonStatus");
            status.AddComponent<Image>();
            status.AddComponent<UISpriteSetter>();
            picker.AddComponent<UIButtonInteractionController>();
            picker.AddComponent<FALockedButtonController>();
            LobbySetField(picker.AddComponent<ColorPicker>(), "m_colorBottle", picker.AddComponent<UIColorBottle>());
            picker.AddComponent<UIButtonStatus>();
            picker.AddComponent<UILockedButtonStatusController>();
            root.AddComponent<InterleaverSortType>();
            LobbyFillSerializedDefaults(root);
            return root;
        }

        /// <summary>
        /// An accessory's button: its picture, lock check, then the accessory it adds, its lock
        /// look and its sort type.
        /// </summary>
        private static GameObject BuildAccessoryPicker(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<RectTransform>();
            GameObject status = LobbyUIChild(root, "ButtonStatus");
            status.AddComponent<Image>();
            status.AddComponent<UISpriteSetter>();
            root.AddComponent<Image>();
            UISpriteSetter picture = root.AddComponent<UISpriteSetter>();
            root.AddComponent<UIButtonInteractionController>();
            root.AddComponent<FALockedButtonController>();
            FAHairSalonAddAccessory add = root.AddComponent<FAHairSalonAddAccessory>();
            root.AddComponent<UIButtonStatus>();
            root.AddComponent<UILockedButtonStatusController>();
            root.AddComponent<InterleaverSortType>();
            UIHairSalonAccessoryPicker accessoryPicker = root.AddComponent<UIHairSalonAccessoryPicker>();
            LobbySetField(accessoryPicker, "m_flowAction", add);
            LobbySetField(accessoryPicker, "m_spriteSetter", picture);
            LobbyFillSerializedDefaults(root);
            return root;
        }

        /// <summary>
        /// An accessory on the customer: its sprite, which the accessory names.
        /// </summary>
        private static GameObject BuildAccessory(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<SpriteRenderer>();
            root.AddComponent<UISpriteSetter>();
            root.AddComponent<Accessory>();
            return root;
        }

        /// <summary>
        /// The glow under the accessory being dragged.
        /// </summary>
        private static GameObject BuildAccessoryGlow(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<SpriteRenderer>();
            return root;
        }

        /// <summary>
        /// A salon effect that is one particle system: the chosen tool's sparkle, the mask's
        /// sparkle, the shower's drips.
        /// </summary>
        private static GameObject BuildSalonParticles(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<ParticleSystem>();
            return root;
        }

        /// <summary>
        /// The shampoo on a strand: foam, then bubbles.
        /// </summary>
        private static GameObject BuildShampooContainer(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            Child(root, "Foam").AddComponent<ParticleSystem>();
            Child(root, "Bubbles").AddComponent<ParticleSystem>();
            return root;
        }

        /// <summary>
        /// The scissors' trail and its sparkles.
        /// </summary>
        private static GameObject BuildCuttingTrail(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<ParticleSystem>();
            root.AddComponent<TrailRenderer>().sharedMaterial = new Material(Shader.Find("Particles/Additive"));
            return root;
        }

        /// <summary>
        /// A hair root: the mesh its strand is drawn with (HairRoot.cs:119-120).
        /// </summary>
        private static GameObject BuildHairRoot(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<MeshFilter>();
            root.AddComponent<MeshRenderer>();
            root.AddComponent<HairRoot>();
            LobbyFillSerializedDefaults(root);
            return root;
        }

        /// <summary>
        /// The lobby's settings, with the salon's entrance as the intro: CharacterAnimationService
        /// walks the customer in while it plays (CharacterAnimationService.cs:115).
        /// </summary>
        private static CharacterAnimationSettings SalonAnimationSettings()
        {
            CharacterAnimationSettings settings = LobbyAnimationSettings();
            settings.IntroAnimations = RigAnimations("hairscene_entrance01");
            return settings;
        }
    }

    /// <summary>
    /// Stands in for the salon's screen: prints the section and the tool when they change; each
    /// strand's state, length, shape and wetness and the attachments on the hair when a stroke
    /// (or a reset) has changed them; the photo booth's backdrop; the customer's reaction to a
    /// stroke and the tool's score after each stroke; the salon's validation progress, and the
    /// activity once it is validated.
    /// </summary>
    public class SalonReporter : MonoBehaviour
    {
        private FSHairSalon.Section m_section = FSHairSalon.Section.NONE;
        private HairTool m_tool;
        private string m_strands = string.Empty;
        private string m_shapes = string.Empty;
        private string m_background;
        private bool m_touching;
        private string m_animation;
        private float m_progress;
        private bool m_validated;

        private void LateUpdate()
        {
            LordeRix.LocalDirector director = LordeRix.LocalDirector.GetInstance();
            ActivityDirector salonDirector = director as ActivityDirector;
            FSHairSalon salon = salonDirector != null ? salonDirector.GetActivityFlowState() as FSHairSalon : null;
            if (salon == null || !director.IsReady())
            {
                return;
            }

            if (salon.CurrentSection != m_section)
            {
                m_section = salon.CurrentSection;
                Debug.Log("Section " + m_section);
            }

            ToolService tools = director.GetService<ToolService>();
            if (tools.CurrentTool != m_tool)
            {
                m_tool = tools.CurrentTool;
                Debug.Log("Tool " + (m_tool != null ? m_tool.HairToolType.ToString() : "none"));
            }

            // Each strand's state, length, shape (its end's style, its wave and how many segments
            // hold their styled angle, as the mousse leaves them) and wetness, and the foam, drips
            // and accessories on the hair.
            string shapes = string.Empty;
            string strands = string.Empty;
            foreach (HairRoot root in director.GetService<HairService>().HairRoots)
            {
                HairStrand strand = root.Strand;
                float wet = strand != null && strand.Segments.Count > 0 ? strand.Segments.Max(segment => segment.Wet) : 0f;
                string shape = string.Format(System.Globalization.CultureInfo.InvariantCulture, " {0}:{1} length {2:0.0}",
                    root.name, root.State, strand != null ? strand.Length : 0f);
                if (strand != null)
                {
                    shape += string.Format(System.Globalization.CultureInfo.InvariantCulture, " {0} wave {1:0.0} held {2}",
                        strand.StrandTex.EndStyle, root.ShapeCurve.frequency, strand.Segments.Count(segment => segment.State != HairSegment.HairState.Free));
                }
                shapes += shape;
                strands += shape + string.Format(System.Globalization.CultureInfo.InvariantCulture, " wet {0:0.00}", wet);
            }
            string attachments = " attachments " + SalonActivityAvatar().Attachments.Attachments.Count;
            foreach (Accessory accessory in SalonActivityAvatar().Attachments.Accessories)
            {
                attachments += string.Format(System.Globalization.CultureInfo.InvariantCulture, " {0} at ({1:0.0}, {2:0.0})",
                    accessory.Name, accessory.transform.position.x, accessory.transform.position.y);
            }
            shapes += attachments;
            strands += attachments;

            // Once a stroke ends, or when the hair's shape changes otherwise (a reset).
            bool touching = Input.touchCount > 0;
            if (!touching && ((m_touching && strands != m_strands) || shapes != m_shapes))
            {
                m_strands = strands;
                m_shapes = shapes;
                Debug.Log("Strands" + strands);
            }

            // The score the tool in hand has earned, once each stroke ends.
            if (m_touching && !touching && m_tool != null)
            {
                string reward = m_tool.GetRewardName();
                Debug.Log(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Score {0} {1:0.00}", reward, RewardBank.GetInstance().GetRewardCumulativeScore(reward)));
            }
            m_touching = touching;

            PhotoboothBackground background = Object.FindObjectOfType<PhotoboothBackground>();
            if (background != null && background.GetCurrentBackgroundSpriteName() != m_background)
            {
                m_background = background.GetCurrentBackgroundSpriteName();
                Debug.Log("Background " + m_background);
            }

            // The customer's reaction to a stroke's first frame: success or fail.
            string animation = SalonActivityAvatar().SkeletonAnim.AnimationName;
            if (animation != m_animation && (animation == "success" || animation == "fail"))
            {
                Debug.Log("Customer reacts: " + animation);
            }
            m_animation = animation;

            float progress = RewardBank.GetInstance().GetRewardOverallProgress("ValidateActivity_Salon");
            if (progress != m_progress && !touching)
            {
                m_progress = progress;
                Debug.Log(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Validation progress {0:0.00}", progress));
            }

            Game.Activity activity = SalonActivity();
            if (activity != null && activity.IsValidated() && !m_validated)
            {
                m_validated = true;
                Debug.Log("Activity SALON validated");
            }
        }

        private static CharacterAvatar SalonActivityAvatar()
        {
            return LordeRix.GlobalDirector.Service<GameService>().GetGame().GetActiveCustomer().GetCharacter().GetAvatar();
        }

        private static Game.Activity SalonActivity()
        {
            Game game = LordeRix.GlobalDirector.Service<GameService>().GetGame();
            return game.GetActiveCustomer() != null ? game.GetActiveCustomer().GetActivity(Game.ActivityType.SALON) : null;
        }
    }
}
