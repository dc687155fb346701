using System.Reflection;
using Spine.Unity;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The character rig prefab ("CharacterMasterRig/Character" and ".../CharacterMed") that
    /// CharacterAvatarService copies for each avatar, and the lobby's character animation
    /// settings. No art: the skeleton holds only the bones and slots the code finds by name, all
    /// at the origin, and the materials are blank.
    /// </summary>
    public static partial class Scenes
    {
        private const string k_rigShader = "Spine/Skeleton";
        private const string k_rigHairShader = "Sprites/Default";
        private const float k_rigAnimationSeconds = 1f;

        /// <summary>
        /// The slot, and its atlas region, of the stubble on the head (HairHead.cs:281).
        /// </summary>
        private const string k_rigStubble = "frankie/stubble";

        /// <summary>
        /// The atlas whose pages CharacterTextureSet lays over the renderer's materials, one
        /// material per page, by resource level (CharacterTextureSet.cs:14).
        /// </summary>
        private static readonly string[] k_rigAtlasForResourceLevels =
        {
            "CharacterMasterRig/Med/character_master_rig.atlas",
            "CharacterMasterRig/High/character_master_rig.atlas",
        };

        /// <summary>
        /// Bones by name and parent, parents first: the head, which saved accessories and
        /// stickers are put on by name (CharacterAttachments.cs:328/357, the names written by
        /// AccessoryTool.cs:166 and MakeUpActivityStickers.cs:54), and the eyes and irises that
        /// eye tracking moves (CharacterAnimationController.cs:125-134).
        /// </summary>
        private static readonly string[,] k_rigBones =
        {
            { "root", null },
            { "head", "root" },
            { "eye_left", "head" },
            { "eye_right", "head" },
            { "iris_left", "eye_left" },
            { "iris_right", "eye_right" },
        };

        /// <summary>
        /// Slots on the head: the make-up regions that CharacterMakeUp looks up by slot name
        /// (CharacterMakeUp.cs:49-57), through CharacterTextureSet.FindRegion
        /// (CharacterTextureSet.cs:97).
        /// </summary>
        private static readonly string[] k_rigHeadSlots =
        {
            "eyebrow_left", "eyebrow_right",
            "eyelash_left", "eyelash_right",
            "makeup/eyelid_left", "makeup/eyelid_right",
            "eyeliner_left_base", "eyeliner_right_base",
            "makeup/eyeliner_left", "makeup/eyeliner_right",
            "makeup/eyeshadow_left", "makeup/eyeshadow_right",
            "lip_top", "lip_bottom",
        };

        /// <summary>
        /// The rig: on the root the skeleton (SkeletonAnimation with its MeshFilter and
        /// MeshRenderer, CharacterAvatar.cs:92-93) and one blank material per atlas page
        /// (CharacterTextureSet.cs:164-175); under it the HairHead (CharacterAvatar.cs:105) with
        /// its stubble; the hair roots come from the character's data.
        /// The skeleton is not initialised here: the copy builds its own when it wakes.
        /// </summary>
        private static GameObject BuildCharacterRig(string in_path)
        {
            GameObject root = new GameObject(in_path.Substring(in_path.LastIndexOf('/') + 1));
            root.SetActive(false);

            // SkeletonAnimation brings its MeshFilter and MeshRenderer.
            SkeletonAnimation skeletonAnimation = root.AddComponent<SkeletonAnimation>();
            skeletonAnimation.skeletonDataAsset = RigSkeletonDataAsset(root.name);

            string atlas = in_path.EndsWith("Med") ? k_rigAtlasForResourceLevels[0] : k_rigAtlasForResourceLevels[1];
            int pages = RigAtlasPageCount(atlas);
            Material[] materials = new Material[pages];
            for (int i = 0; i < pages; ++i)
            {
                // Named so that sorting by name keeps page order (CharacterTextureSet.cs:169).
                materials[i] = new Material(Shader.Find(k_rigShader));
                materials[i].name = "character_master_rig_" + i.ToString("D2");
            }
            root.GetComponent<MeshRenderer>().sharedMaterials = materials;

            GameObject hair = Child(root, "HairHead");
            HairHead hairHead = hair.AddComponent<HairHead>();
            Material hairMaterial = new Material(Shader.Find(k_rigHairShader));
            hairMaterial.name = "Hair";
            LobbySetField(hairHead, "m_hairMaterialReference", hairMaterial);
            hairHead.StyleAtlas = "hair_patterns";
            Child(hair, "HairStubble").AddComponent<HairStubble>();
            LobbyFillSerializedDefaults(root);

            return root;
        }

        /// <summary>
        /// The skeleton's data: the bones and slots in k_rigBones and k_rigHeadSlots.
        /// </summary>
        private static SkeletonDataAsset RigSkeletonDataAsset(string in_name)
        {
            SkeletonDataAsset asset = new SkeletonDataAsset();
            asset.name = in_name + "_SkeletonData";
            Spine.SkeletonData data = asset.GetSkeletonData(true);

            Spine.BoneData head = null;
            for (int i = 0; i < k_rigBones.GetLength(0); ++i)
            {
                Spine.BoneData parent = RigFindBoneData(data, k_rigBones[i, 1]);
                Spine.BoneData bone = new Spine.BoneData(data.Bones.Count, k_rigBones[i, 0], parent);
                data.Bones.Add(bone);
                if (bone.Name == "head")
                {
                    head = bone;
                }
            }

            foreach (string slot in k_rigHeadSlots)
            {
                data.Slots.Add(new Spine.SlotData(data.Slots.Count, slot, head));
            }

            // The stubble's slot, showing the atlas region the stubble texture paints
            // (HairHead.cs:281, through CharacterTextureSet.FindRegion).
            Spine.SlotData stubble = new Spine.SlotData(data.Slots.Count, k_rigStubble, head);
            stubble.AttachmentName = k_rigStubble;
            data.Slots.Add(stubble);
            data.DefaultSkin = new Spine.Skin("default");
            data.DefaultSkin.AddAttachment(data.Slots.Count - 1, k_rigStubble, new Spine.RegionAttachment(k_rigStubble));

            // The animations the lobby's settings play, so the skeleton reports the name it plays
            // (SkeletonAnimation.AnimationName) and an idle completes once a second, not every
            // frame as an animation the skeleton lacks (zero-length) would.
            foreach (CharacterAnimationSettings settings in new[] { LobbyAnimationSettings(), SalonAnimationSettings() })
            foreach (FieldInfo field in typeof(CharacterAnimationSettings).GetFields())
            {
                if (field.FieldType != typeof(CharacterAnimationSettings.WeightedAnimation[]))
                {
                    continue;
                }

                CharacterAnimationSettings.WeightedAnimation[] animations = (CharacterAnimationSettings.WeightedAnimation[])field.GetValue(settings);
                foreach (CharacterAnimationSettings.WeightedAnimation animation in animations)
                {
                    if (data.FindAnimation(animation.AnimationName) == null)
                    {
                        data.Animations.Add(new Spine.Animation(animation.AnimationName, k_rigAnimationSeconds));
                    }
                }
            }

            // And those the make-up painters play (MakeUpScene.cs).
            MakeUpRigAnimations(data);
            return asset;
        }

        private static Spine.BoneData RigFindBoneData(Spine.SkeletonData in_data, string in_name)
        {
            if (in_name == null)
            {
                return null;
            }

            foreach (Spine.BoneData bone in in_data.Bones)
            {
                if (bone.Name == in_name)
                {
                    return bone;
                }
            }

            return null;
        }

        /// <summary>
        /// The pages of the atlas as CustomisableTextureService reads it (a page starts at the
        /// first line after a blank one); at least one, since the renderer always has a material.
        /// </summary>
        private static int RigAtlasPageCount(string in_atlasPath)
        {
            TextAsset atlas = Resources.Load<TextAsset>(in_atlasPath);
            string text = atlas != null ? atlas.text : string.Empty;
            int pages = 0;
            bool inPage = false;
            foreach (string line in text.Split('\n'))
            {
                if (line.Trim().Length == 0)
                {
                    inPage = false;
                }
                else if (!inPage)
                {
                    inPage = true;
                    ++pages;
                }
            }

            return Mathf.Max(1, pages);
        }

        /// <summary>
        /// The lobby's animation settings (the scene's CharacterAnimationSettingsMono): one plain
        /// animation name per list, since there is no art (the rig's skeleton has each, one
        /// second long), timers of ten seconds and tolerances of one event.
        /// CharacterAnimationService indexes Body_IdleAnimations when it adds a character
        /// (CharacterAnimationService.cs:422) and asks each list for a name when its event comes
        /// (an empty list gives a null name, which the skeleton lookup rejects).
        /// </summary>
        private static CharacterAnimationSettings LobbyAnimationSettings()
        {
            CharacterAnimationSettings settings = new CharacterAnimationSettings();
            settings.name = "CharacterAnimationSettings";

            CharacterAnimationSettings.AnimationTolerance tolerance = new CharacterAnimationSettings.AnimationTolerance
            {
                Tolerance = 1,
                Variance = 0,
                Predictability = 1,
            };
            settings.SelectionTolerance = tolerance;
            settings.ActivationTolerance = tolerance;
            settings.SuccessTolerance = tolerance;
            settings.FailTolerance = tolerance;
            settings.IntroTolerance = tolerance;
            settings.TransitionLeftTolerance = tolerance;
            settings.TransitionRightTolerance = tolerance;
            settings.PoseTolerance = tolerance;
            settings.WaitTolerance = tolerance;

            CharacterAnimationSettings.AnimationTimer timer = new CharacterAnimationSettings.AnimationTimer
            {
                Timer = 10f,
                Variance = 0f,
                Predictability = 1,
            };
            settings.IdleTimer = timer;
            settings.AttractTimer = timer;

            settings.SelectionAnimations = RigAnimations("selection");
            settings.SuccessAnimations = RigAnimations("success");
            settings.FailAnimations = RigAnimations("fail");
            settings.Head_IdleAnimations = RigAnimations("head_idle");
            settings.Body_IdleAnimations = RigAnimations("idle");
            settings.AttractAnimations = RigAnimations("attract");
            settings.IntroAnimations = RigAnimations("intro");
            settings.TransitionLeftAnimations = RigAnimations("transition_left");
            settings.TransitionRightAnimations = RigAnimations("transition_right");
            settings.PoseAnimations = RigAnimations("pose");
            settings.WaitAnimations = RigAnimations("wait");
            return settings;
        }

        private static CharacterAnimationSettings.WeightedAnimation[] RigAnimations(string in_name)
        {
            return new[]
            {
                new CharacterAnimationSettings.WeightedAnimation { AnimationName = in_name, Weight = 1f, LinkedAnimation = string.Empty },
            };
        }
    }
}
