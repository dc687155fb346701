using System.Collections.Generic;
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
        };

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
            BuildHairSalonScreen(canvas);
            foreach (KeyValuePair<System.Type, HairTool.Tool[]> section in s_salonTools)
            {
                BuildHairSalonSection(canvas, section.Key, section.Value);
            }

            foreach (GameObject root in roots)
            {
                LobbyFillSerializedDefaults(root);
            }

            foreach (GameObject root in roots)
            {
                root.SetActive(true);
            }

            new GameObject("SalonDirector").AddComponent<SalonDirector>();
        }

        /// <summary>
        /// UIHairSalon: its "UI" container with a navigation button per section (named after it),
        /// the "TableUI" the parallax scroll changes sections through, and the shower head (its
        /// head and pipe) the shower moves.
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
            ShowerHead showerHead = shower.AddComponent<ShowerHead>();
            LobbySetField(showerHead, "m_showerHead", head.GetComponent<RectTransform>());
            LobbySetField(showerHead, "m_showerPipe", pipe.GetComponent<RectTransform>());
        }

        /// <summary>
        /// A section's tool table (a UIHairSalonSubScene) with a button per tool, the first its
        /// default.
        /// </summary>
        private static void BuildHairSalonSection(GameObject in_canvas, System.Type in_type, HairTool.Tool[] in_tools)
        {
            GameObject screen = LobbyUIChild(in_canvas, in_type.Name);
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
            button.AddComponent<UIButtonStatus>();
            LobbySetField(button.AddComponent<UILockedButtonStatusController>(), "m_lockName", lockName);
            return tool;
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
}

namespace Host
{
    /// <summary>
    /// Stands in for the salon's screen: prints the section and the tool when they change, each
    /// strand's state, wetness and length and the attachments on the hair when a stroke has
    /// changed them, the customer's reaction to a stroke, the salon's validation
    /// progress, and the activity once it is validated.
    /// </summary>
    public class SalonReporter : MonoBehaviour
    {
        private FSHairSalon.Section m_section = FSHairSalon.Section.NONE;
        private HairTool m_tool;
        private string m_strands = string.Empty;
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

            string strands = string.Empty;
            foreach (HairRoot root in director.GetService<HairService>().HairRoots)
            {
                float wet = 0f;
                if (root.Strand != null)
                {
                    foreach (HairSegment segment in root.Strand.Segments)
                    {
                        wet = Mathf.Max(wet, segment.Wet);
                    }
                }
                strands += string.Format(System.Globalization.CultureInfo.InvariantCulture, " {0}:{1} wet {2:0.00} length {3:0.0}",
                    root.name, root.State, wet, root.Strand != null ? root.Strand.Length : 0f);
            }
            // The foam and drips the wash tools hang on the strands.
            strands += " attachments " + SalonActivityAvatar().Attachments.Attachments.Count;

            // Once a stroke ends, or the salon opens.
            bool touching = Input.touchCount > 0;
            if (strands != m_strands && !touching && (m_touching || m_strands.Length == 0))
            {
                m_strands = strands;
                Debug.Log("Strands" + strands);
            }
            m_touching = touching;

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
