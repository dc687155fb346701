using System.Collections.Generic;
using LordeRix;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The make-up scene "Makeup": the stage, the towel FSMakeUp ties to her head, the canvas
    /// with UIMakeUp (its menus, the tabs that switch the painting activity and the validate
    /// button) and the scene's director; and the prefabs of its buttons (the stickers' is
    /// NailsScene.cs's). Blank: no art.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// The menus UIMakeUp fills (UIMakeUp.k_sortableMenus), in tab order, the tabs named as
        /// their menus (UIMakeUp.SetupEraseButtons finds a tab by its menu's name), and the
        /// activity each tab sends (FSMakeUp.k_activityMessages). The first is the activity the
        /// screen opens on.
        /// </summary>
        private static readonly string[] k_makeUpMenus =
        {
            "EyeShadow", "Eyeliner", "Lipstick", "Eyebrows", "Eyelashes", "Contacts", "Stickers",
        };

        private static readonly string[] k_makeUpTabMessages =
        {
            "eyeshadow", "eyeliner", "lipstick", "eyebrows", "eyelashes", "contacts", "stickers",
        };

        private static void BuildMakeUp()
        {
            GameObject canvas;
            List<GameObject> roots = DressingRoomRoots(out canvas);
            LobbyRoot(roots, "Towel");

            GameObject container;
            GameObject screen = DressingRoomScreen(canvas, "UIMakeUp", out container);
            DressingRoomMenus(screen, container, "MakeUpMenus", "MakeUpNavigation", k_makeUpMenus, k_makeUpMenus, k_makeUpTabMessages);
            UIValidateButton validate = DressingRoomValidateButton(container);
            LobbySetField(screen.AddComponent<UIMakeUp>(), "m_validateButton", validate);
            DebugButton(container);

            DressingRoomOpen(roots);
            new GameObject("MakeUpDirector").AddComponent<MakeUpDirector>();
        }

        /// <summary>
        /// The animations the make-up painters play by section (FSMakeUp.k_eyes*SectionAnims),
        /// one second long on the rig as the lobby's are, so none completes every frame.
        /// </summary>
        private static void MakeUpRigAnimations(Spine.SkeletonData in_data)
        {
            foreach (string[][] sections in new[] { FSMakeUp.k_eyesClosedSectionAnims, FSMakeUp.k_eyesOpenSectionAnims })
            {
                foreach (string[] names in sections)
                {
                    foreach (string name in names)
                    {
                        if (in_data.FindAnimation(name) == null)
                        {
                            in_data.Animations.Add(new Spine.Animation(name, k_rigAnimationSeconds));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The make-up, colour and sticker buttons: a menu button whose action (FAMakeUpApply)
        /// goes on after the lock answer; the colour button also has its "Colour" swatch.
        /// </summary>
        private static GameObject BuildMakeUpSelectButton(string in_path)
        {
            GameObject root = DressingRoomButton(in_path);
            root.AddComponent<FAMakeUpApply>();
            if (in_path.EndsWith("ColourButton"))
            {
                GameObject colour = LobbyUIChild(root, "Colour");
                colour.AddComponent<UnityEngine.UI.Image>();
                colour.AddComponent<UISpriteSetter>();
            }
            return root;
        }

        /// <summary>
        /// The eraser: a button with FAMakeUpApply, its navigation element and the appear
        /// animation its tab shows and hides.
        /// </summary>
        private static GameObject BuildMakeUpEraseButton(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<RectTransform>();
            root.AddComponent<UIButtonInteractionController>();
            root.AddComponent<FAMakeUpApply>();
            root.AddComponent<UINavigationElement>();
            root.AddComponent<UIAppear>();
            LobbyFillSerializedDefaults(root);
            return root;
        }

    }
}
