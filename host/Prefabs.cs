/*
 * Builds the prefabs that resource paths ask for. BuildPrefab looks the path up in s_prefabs and
 * calls the matching builder with that same path. Each builder starts from PrefabRoot's inactive,
 * path-named object, then adds components and named children. Dialog builders layer on one
 * another: DialogRoot makes the root and its "Container", TitledDialog adds the title, body and
 * confirm button, and CloseButton adds buttons that only pop the state. Serialized fields are
 * wired by name with LobbySetField, and LobbyFillSerializedDefaults comes after them in the
 * builders that call it.
 */
using System;
using System.Collections.Generic;
using LordeRix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds the prefabs the code loads by resource path, as the project's assets would hold
    /// them: the components and named children the code looks up, and no art. Other paths load
    /// blank.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Several paths share one builder, which is why every builder takes the path: it names the
        /// root, and BuildMakeUpSelectButton branches on it. For example,
        /// "Prefabs/UI/UIMakeUpColourButton" ends with "ColourButton", so that prefab gets the
        /// "Colour" swatch. The generic entries fix the action component per path, such as
        /// FAHandApply for the ring button. The collection initializer calls Add, so a repeated key
        /// throws while the class is being initialised.
        /// </summary>
        private static readonly Dictionary<string, Func<string, GameObject>> s_prefabs = new Dictionary<string, Func<string, GameObject>>
        {
            { "Prefabs/Particles/particles", BuildParticles },
            { "Prefabs/Particles/ToolSparkle_Particle", BuildSalonParticles },
            { "Prefabs/Particles/Sparkle", BuildSalonParticles },
            { "Prefabs/Particles/Drip", BuildSalonParticles },
            { "Prefabs/Particles/Drip_Bounce", BuildSalonParticles },
            { "Prefabs/Particles/ShampooContainer", BuildShampooContainer },
            { "Prefabs/TrailRenderers/cutting_trail", BuildCuttingTrail },
            { "Prefabs/Hair/HairRoot", BuildHairRoot },
            { "Prefabs/Particles/ToolSparkleLight_Particle", BuildSalonParticles },
            { "Prefabs/UI/ColorPicker", BuildColorPicker },
            { "Prefabs/Accessories/UIAccessoryPicker", BuildAccessoryPicker },
            { "Prefabs/Accessories/Accessory", BuildAccessory },
            { "Prefabs/AccessoryGlow", BuildAccessoryGlow },
            { "Prefabs/Photo/FlashEffect", BuildFlash },
            { "Prefabs/Tutorial/TutorialMessage", BuildTutorialMessage },
            { "Prefabs/Tutorial/TutorialPointer", BuildTutorialPointer },
            { "Prefabs/UI/UIYesNoDialog", BuildYesNoDialog },
            { "Prefabs/UI/UIOkDialog", BuildOkDialog },
            { "Prefabs/UI/UIStoreLarge", BuildStore },
            { "Prefabs/UI/UIUnlockEventInstruction", BuildUnlockEventInstruction },
            { "Prefabs/UI/DebugCommands", BuildDebugCommands },
            { "CharacterMasterRig/Character", BuildCharacterRig },
            { "CharacterMasterRig/CharacterMed", BuildCharacterRig },
            { "Prefabs/Event/UIEventCreateImagePost", BuildEventCreateImagePost },
            { "Prefabs/Event/UIEventGiftBox", BuildEventGiftBox },
            { "Prefabs/Event/UIEventReward", BuildEventReward },
            { "Prefabs/UI/UIUnlockableItem", BuildUnlockableItem },
            { "Nails/HandAvatar/HandAvatar", BuildHandAvatar },
            { "Prefabs/Nails/NailTouchArea", BuildNailTouchArea },
            { "Prefabs/Nails/HandRingHint", BuildHandRingHint },
            { "Prefabs/MakeUp/MakeUpSticker", BuildMakeUpSticker },
            { "Prefabs/Particles/ProgressSparkle", BuildProgressSparkle },
            { "Prefabs/UI/UIHandRingButton", BuildNailsItemButton<FAHandApply> },
            { "Prefabs/UI/UINailsColourButton", BuildNailsItemButton<FANailsApply> },
            { "Prefabs/UI/UINailsSelectButton", BuildNailsItemButton<FANailsApply> },
            { "Prefabs/UI/UINailsStickerButton", BuildNailsItemButton<FANailsApply> },
            { "Prefabs/UI/UINailsEraseButton", BuildNailsEraseButton },
            { "Prefabs/UI/UIPurchaseDialog", BuildPurchaseDialog },
            { "Prefabs/Spookygram/UISpookygram", BuildSpookygram },
            { "Prefabs/Spookygram/UISpookygramPost", BuildSpookygramPost },
            { "Prefabs/Spookygram/UISpookygramConfirmDelete", BuildSpookygramConfirmDelete },
            { "Prefabs/Spookygram/UISpookygramCreateVideoPost", BuildSpookygramCreateVideoPost },
            { "Prefabs/UI/UIClothingSelectButton", BuildClothingSelectButton },
            { "Prefabs/Particles/clothing_shine_particles", BuildClothingParticles },
            { "Prefabs/UI/UIMakeUpSelectButton", BuildMakeUpSelectButton },
            { "Prefabs/UI/UIMakeUpColourButton", BuildMakeUpSelectButton },
            { "Prefabs/UI/UIMakeUpStickerButton", BuildMakeUpSelectButton },
            { "Prefabs/UI/UIMakeUpEraseButton", BuildMakeUpEraseButton },
            { "Prefabs/Spookygram/UISpookygramCreateImagePost", BuildSpookygramCreateImagePost },
            { "Prefabs/Spookygram/Sticker", BuildSpookygramSticker },
            { "Prefabs/Spookygram/UIStickerPicker", BuildSpookygramStickerPicker },
            { "Prefabs/Selfie/FilterCat", BuildFilterCat },
            { "Prefabs/Selfie/FilterRudolph", BuildFilterRudolph },
            { "Prefabs/Selfie/FilterDraculaura", BuildFilterDraculaura },
            { "Prefabs/Selfie/FilterIsi", BuildFilterIsi },
        };

        /// <summary>
        /// BuildParticles makes one ParticleSystem child per name, in this order. A repeated name
        /// would give two children with the same name.
        /// </summary>
        private static readonly string[] k_particleNames =
        {
            "cut hair", "bubbles (1)", "hair_dryer", "shiney", "steamer", "shower", "mouseBubbles", "lightning_02", "hairMask", "shiney_small",
        };

        /// <summary>
        /// Returns null for a path with no builder. Otherwise each call builds a new, inactive
        /// object rather than reusing an earlier one.
        /// </summary>
        public static GameObject BuildPrefab(string in_path)
        {
            Func<string, GameObject> builder;
            return s_prefabs.TryGetValue(in_path, out builder) ? builder(in_path) : null;
        }

        /// <summary>
        /// A prefab's root: inactive while it is built, so nothing on it wakes.
        /// </summary>
        private static GameObject PrefabRoot(string in_path)
        {
            // The name is the text after the last '/', so "Prefabs/UI/UIOkDialog" gives
            // "UIOkDialog". A path with no '/' gives LastIndexOf -1, so the substring starts at 0
            // and the whole path becomes the name.
            GameObject root = new GameObject(in_path.Substring(in_path.LastIndexOf('/') + 1));
            // Because the root is inactive, the fields set later by LobbySetField are already in
            // place before any component on it can run Awake or OnEnable.
            root.SetActive(false);
            return root;
        }

        private static GameObject BuildParticles(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            // Each child is created under the root through Child, so the particle systems sit one
            // level down, not on the root.
            foreach (string name in k_particleNames)
            {
                Child(root, name).AddComponent<ParticleSystem>();
            }
            return root;
        }

        private static GameObject BuildFlash(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<Image>();
            root.AddComponent<FlashEffect>();
            return root;
        }

        private static GameObject BuildTutorialMessage(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            root.AddComponent<RectTransform>();
            // The tail and text sit inside the container, which is the object the message's
            // m_container field points at.
            GameObject container = LobbyUIChild(root, "Container");
            GameObject tail = LobbyUIChild(container, "Tail");
            GameObject text = LobbyUIChild(container, "Text");
            UITutorialMessage message = root.AddComponent<UITutorialMessage>();
            // These field names are plain strings and must match the fields declared on
            // UITutorialMessage.
            LobbySetField(message, "m_text", LobbyLocalisedText(text));
            LobbySetField(message, "m_container", container.GetComponent<RectTransform>());
            LobbySetField(message, "m_tail", tail.GetComponent<RectTransform>());
            // TextReporter goes on the tutorial message root, as it does on the titled dialogs.
            root.AddComponent<TextReporter>();
            LobbyFillSerializedDefaults(root);
            return root;
        }

        private static GameObject BuildTutorialPointer(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            Child(root, "Pointer").AddComponent<SpriteRenderer>();
            return root;
        }

        /// <summary>
        /// The yes/no dialog: "confirm" approves; back (or closing) denies.
        /// </summary>
        private static GameObject BuildYesNoDialog(string in_path)
        {
            GameObject container;
            // TitledDialog already added the confirm button. The yes/no dialog adds only a cancel
            // button that closes it.
            GameObject root = TitledDialog<UIYesNoDialog>(in_path, out container);
            CloseButton(container, "Cancel_Button");
            LobbyFillSerializedDefaults(root);
            return root;
        }

        private static GameObject BuildOkDialog(string in_path)
        {
            GameObject container;
            // Apart from the title and body, the OK dialog has just TitledDialog's confirm button,
            // which also pops the state.
            GameObject root = TitledDialog<UIOkDialog>(in_path, out container);
            LobbyFillSerializedDefaults(root);
            return root;
        }

        private static GameObject BuildUnlockEventInstruction(string in_path)
        {
            GameObject root = DialogRoot(in_path);
            UIUnlockEventInstruction dialog = root.AddComponent<UIUnlockEventInstruction>();
            // Relies on DialogRoot having created the "Container" child. Find returns null for a
            // missing child, and the .gameObject access would then fail.
            GameObject container = root.transform.Find("Container").gameObject;
            LobbySetField(dialog, "m_bodyText", LobbyLocalisedText(LobbyUIChild(container, "Body")));
            GameObject icon = LobbyUIChild(container, "ActivityIcon");
            icon.AddComponent<Image>();
            // The field holds the UISpriteSetter, not the Image, so the dialog sets the icon
            // through the setter.
            LobbySetField(dialog, "m_activityIcon", icon.AddComponent<UISpriteSetter>());
            // Besides closing, this dialog has a button that sends "gotorequest".
            LobbyButton(container, "GoToRequest_Button", "gotorequest");
            CloseButton(container, "Close_Button");
            LobbyFillSerializedDefaults(root);
            return root;
        }

        /// <summary>
        /// A dialog with a title, a body and a "confirm" button that also closes it.
        /// </summary>
        private static GameObject TitledDialog<T>(string in_path, out GameObject out_container) where T : UIBase
        {
            GameObject root = DialogRoot(in_path);
            T dialog = root.AddComponent<T>();
            // The container is handed back through out_container so that callers such as
            // BuildYesNoDialog can add further buttons beside the confirm button.
            out_container = root.transform.Find("Container").gameObject;
            LobbySetField(dialog, "m_titleText", LobbyLocalisedText(LobbyUIChild(out_container, "Title")));
            LobbySetField(dialog, "m_bodyText", LobbyLocalisedText(LobbyUIChild(out_container, "Body")));
            // LobbyButton returns the button object, so FAPopState sits on the same object that
            // sends "confirm".
            LobbyButton(out_container, "Confirm_Button", "confirm").AddComponent<FAPopState>();
            root.AddComponent<TextReporter>();
            return root;
        }

        /// <summary>
        /// A button that only closes its dialog.
        /// </summary>
        private static void CloseButton(GameObject in_container, string in_name)
        {
            // Unlike LobbyButton, this sends no message. Its only action is FAPopState.
            GameObject button = LobbyUIChild(in_container, in_name);
            button.AddComponent<UIButtonInteractionController>();
            button.AddComponent<FAPopState>();
        }

        /// <summary>
        /// A dialog's root and the "Container" it shows and hides.
        /// </summary>
        private static GameObject DialogRoot(string in_path)
        {
            GameObject root = PrefabRoot(in_path);
            // The root is made a UI object before LobbyUIChild adds the "Container" under it, and
            // every dialog builder then looks that container up by name.
            root.AddComponent<RectTransform>();
            LobbyUIChild(root, "Container");
            return root;
        }
    }
}
