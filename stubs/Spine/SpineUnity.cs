// Stand-in for Spine.Unity (the spine-unity runtime, 3.6): SkeletonDataAsset, SkeletonRenderer,
// SkeletonAnimation, SkeletonGraphic and ISkeletonAnimation. No art is in the project: a renderer
// whose data asset is missing gets an empty skeleton, and an asset gives the SkeletonData that
// code or tests have filled. SkeletonAnimation and SkeletonGraphic advance their AnimationState in
// Update, as spine-unity does, and send UpdateWorld and UpdateComplete. Nothing is drawn.
using System;
using System.Collections.Generic;
using Spine.Unity.MeshGeneration;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    /// <summary>The handler of a skeleton component's update events.</summary>
    public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);

    /// <summary>A component that animates a skeleton.</summary>
    public interface ISkeletonAnimation
    {
        /// <summary>Sent after the bones' world transforms are computed each update.</summary>
        event UpdateBonesDelegate UpdateComplete;

        Skeleton Skeleton { get; }
    }

    /// <summary>
    /// The asset of an exported skeleton. The project has none of the exported files, so the
    /// skeleton data starts empty; code or tests may add bones, slots, skins and animations to
    /// what GetSkeletonData returns before a renderer is initialised with the asset.
    /// </summary>
    public class SkeletonDataAsset : ScriptableObject
    {
        /// <summary>The scale from skeleton units to Unity units.</summary>
        public float scale = 0.01f;

        private SkeletonData m_skeletonData;
        private AnimationStateData m_stateData;

        /// <summary>The skeleton data, made empty on first use.</summary>
        public SkeletonData GetSkeletonData(bool in_quiet)
        {
            if (m_skeletonData == null)
            {
                m_skeletonData = new SkeletonData();
            }
            return m_skeletonData;
        }

        public AnimationStateData GetAnimationStateData()
        {
            if (m_stateData == null)
            {
                m_stateData = new AnimationStateData(GetSkeletonData(false));
            }
            return m_stateData;
        }
    }

    /// <summary>Shows a skeleton with a mesh renderer.</summary>
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;

        internal Skeleton m_skeleton;
        [NonSerialized]
        private bool m_valid;
        private readonly Dictionary<Material, Material> m_customMaterialOverride = new Dictionary<Material, Material>();

        public SkeletonDataAsset SkeletonDataAsset
        {
            get { return skeletonDataAsset; }
        }

        /// <summary>The skeleton, built on first use.</summary>
        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return m_skeleton;
            }
        }

        /// <summary>Materials to draw instead of the atlas materials.</summary>
        public Dictionary<Material, Material> CustomMaterialOverride
        {
            get { return m_customMaterialOverride; }
        }

        /// <summary>
        /// Builds the skeleton from the data asset (an empty skeleton without one). With
        /// in_overwrite false an existing skeleton is kept.
        /// </summary>
        public virtual void Initialize(bool in_overwrite)
        {
            if (m_valid && !in_overwrite)
            {
                return;
            }
            m_skeleton = SpineStandIn.CreateSkeleton(skeletonDataAsset, initialSkinName);
            m_valid = true;
        }

        public virtual void Awake()
        {
            Initialize(false);
        }
    }

    /// <summary>A SkeletonRenderer that plays animations.</summary>
    public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation
    {
        /// <summary>Multiplies the time the animation advances each frame.</summary>
        public float timeScale = 1f;

        private AnimationState m_state;

        /// <summary>Sent after the animation is applied and the world transforms computed.</summary>
        public event UpdateBonesDelegate UpdateWorld;

        /// <summary>Sent at the end of each update.</summary>
        public event UpdateBonesDelegate UpdateComplete;

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return m_state;
            }
        }

        /// <summary>The name of the animation playing on track 0, or null.</summary>
        public string AnimationName
        {
            get
            {
                TrackEntry entry = AnimationState.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
        }

        public override void Initialize(bool in_overwrite)
        {
            if (m_state != null && !in_overwrite)
            {
                return;
            }
            base.Initialize(in_overwrite);
            m_state = new AnimationState(SpineStandIn.GetStateData(skeletonDataAsset, m_skeleton));
        }

        protected virtual void Update()
        {
            Initialize(false);
            float deltaTime = Time.deltaTime * timeScale;
            m_state.Update(deltaTime);
            m_state.Apply(m_skeleton);
            m_skeleton.UpdateWorldTransform();
            if (UpdateWorld != null)
            {
                UpdateWorld(this);
                m_skeleton.UpdateWorldTransform();
            }
            if (UpdateComplete != null)
            {
                UpdateComplete(this);
            }
        }
    }

    /// <summary>Shows and plays a skeleton on a UI canvas.</summary>
    public class SkeletonGraphic : MaskableGraphic, ISkeletonAnimation
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;

        private Skeleton m_skeleton;
        private AnimationState m_state;
        private readonly SimpleMeshGenerator m_meshGenerator = new SimpleMeshGenerator();

        /// <summary>Sent at the end of each update.</summary>
        public event UpdateBonesDelegate UpdateComplete;

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return m_skeleton;
            }
        }

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return m_state;
            }
        }

        /// <summary>The generator of the mesh drawn; UpdateMesh makes its mesh.</summary>
        public ISimpleMeshGenerator SpineMeshGenerator
        {
            get { return m_meshGenerator; }
        }

        /// <summary>Builds the skeleton and its AnimationState; see SkeletonRenderer.Initialize.</summary>
        public void Initialize(bool in_overwrite)
        {
            if (m_skeleton != null && !in_overwrite)
            {
                return;
            }
            m_skeleton = SpineStandIn.CreateSkeleton(skeletonDataAsset, initialSkinName);
            m_state = new AnimationState(SpineStandIn.GetStateData(skeletonDataAsset, m_skeleton));
        }

        /// <summary>Makes the mesh of the skeleton. The stand-in has no art, so the mesh is empty.</summary>
        public void UpdateMesh()
        {
            Initialize(false);
            m_meshGenerator.Generate();
        }

        protected override void Awake()
        {
            base.Awake();
            Initialize(false);
        }

        protected virtual void Update()
        {
            Initialize(false);
            m_state.Update(Time.deltaTime);
            m_state.Apply(m_skeleton);
            m_skeleton.UpdateWorldTransform();
            if (UpdateComplete != null)
            {
                UpdateComplete(this);
            }
        }

        private sealed class SimpleMeshGenerator : ISimpleMeshGenerator
        {
            private Mesh m_lastGeneratedMesh;

            public Mesh LastGeneratedMesh
            {
                get { return m_lastGeneratedMesh; }
            }

            public void Generate()
            {
                m_lastGeneratedMesh = new Mesh();
            }
        }
    }

    /// <summary>What SkeletonRenderer and SkeletonGraphic share in building a skeleton.</summary>
    internal static class SpineStandIn
    {
        /// <summary>
        /// A skeleton of the asset's data, or of empty data when the asset is missing, wearing the
        /// initial skin when the data has it (a skin the data lacks is passed over: no art).
        /// </summary>
        public static Skeleton CreateSkeleton(SkeletonDataAsset in_asset, string in_initialSkinName)
        {
            SkeletonData data = in_asset != null ? in_asset.GetSkeletonData(false) : new SkeletonData();
            Skeleton skeleton = new Skeleton(data);
            if (!string.IsNullOrEmpty(in_initialSkinName) && in_initialSkinName != "default"
                && data.FindSkin(in_initialSkinName) != null)
            {
                skeleton.SetSkin(in_initialSkinName);
            }
            return skeleton;
        }

        public static AnimationStateData GetStateData(SkeletonDataAsset in_asset, Skeleton in_skeleton)
        {
            return in_asset != null ? in_asset.GetAnimationStateData() : new AnimationStateData(in_skeleton.Data);
        }
    }
}

namespace Spine.Unity.MeshGeneration
{
    /// <summary>Makes the mesh of a skeleton.</summary>
    public interface ISimpleMeshGenerator
    {
        Mesh LastGeneratedMesh { get; }
    }
}

namespace Spine.Unity.Examples
{
    /// <summary>Placeholder: the namespace of spine-unity's examples, imported but unused by the game.</summary>
    public static class ExamplesNamespace
    {
    }
}
