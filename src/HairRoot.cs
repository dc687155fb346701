/*
 * Anchors one hair strand to a head and manages the strand over its lifetime. The root holds
 * per-root settings: lengths, peg and flex angles, sorting offset and texture mode. It builds a
 * HairStrand through HairFactory, either fresh or from saved strand data, and forwards per-frame
 * Update and FixedUpdate work to that strand. SetHairMaterial and SetHairTextureSet should come
 * before InitComponents and strand creation, because InitComponents assigns Mat to the renderer
 * and both creation paths hand Tex to the factory. Data snapshots the root and its strand for
 * saving, copying and mirroring across the head.
 */
using System;
using System.Collections.Generic;
using LordeRix;
using UnityEngine;

public class HairRoot : MonoBehaviour
{
    /// <summary>
    /// Pick-up radii used by CalculateHairInputData only while the strand is missing or has fewer
    /// than two segments; SetInputRadiusForStrandType picks one per strand type.
    /// </summary>
    private const float k_frontInputRadius = 0.5f;
    private const float k_backInputRadius = 0.8f;
    private const float k_ponytailInputRadius = 2f;
    [Header("Hair Settings")]
    [SerializeField] private string m_styleAtlas;
    public int HairIndex;
    public float HairSide;
    public int MirrorIndex = -1;
    [SerializeField] private float m_segmentResolutionModifier = 1f;
    /// <summary>
    /// Stays at its default 0 for strand types the switch does not handle, so for those the
    /// short-strand check passes only an input exactly on the root.
    /// </summary>
    public float InputRadius
    {
        get;
        private set;
    }
    [SerializeField] private float m_length = 8f;
    [SerializeField] private float m_maxLength = 14f;
    [SerializeField] private float m_minCutLength = 2f;
    [SerializeField] private float m_widthMultiplier = 1f;
    public float WidthMultiplier
    {
        get
        {
            return m_widthMultiplier;
        }
    }
    public bool CreateStrandOnStart = true;
    public float CreationAngle = 180f;
    [SerializeField] private int m_sortingOrder = 10;
    public HairStrand.StrandType StrandType;
    /// <summary>
    /// Toggle angles handed to the strand at creation; they are pushed again on every UpdateStrand
    /// call while LiveUpdatePegAndFlex is set, so edits show up live.
    /// </summary>
    public float[] m_pegAngles;
    public float[] m_flexAngles;
    public float Angle
    {
        get;
        private set;
    }
    public HairHead Head
    {
        get;
        private set;
    }
    private Color[] m_rootColors;
    public HairStrand Strand
    {
        get;
        private set;
    }
    public MeshFilter Filter
    {
        get;
        private set;
    }
    public Renderer Render
    {
        get;
        private set;
    }
    public Material Mat
    {
        get;
        private set;
    }
    public HairTextureSet Tex
    {
        get;
        private set;
    }
    public HairRoot.RootState State
    {
        get;
        private set;
    }
    public Color[] Colors
    {
        get
        {
            return m_rootColors;
        }
    }
    public HairTextureSet.TextureMode m_textureMode;
    public static readonly Dictionary<string, HairTextureSet> HairTextureSets = new Dictionary<string, HairTextureSet>();
    public float SortingDot;
    private bool m_initialized;
    public bool LiveUpdatePegAndFlex;
    private MaterialPropertyBlock m_materialPropertyBlock;
    /// <summary>
    /// Drives the _GlowFactor value written into m_materialPropertyBlock; SetGlowing starts it and
    /// UpdateStrand advances it.
    /// </summary>
    private FloatTween m_glowTween = new FloatTween();
    private bool m_glowing;
    public HairShapeCurve ShapeCurve;
    /// <summary>
    /// Runs its setup once; later calls return true straight away. Default colours come from the
    /// active customer's gradient and can be replaced later by SetColor. The sorting order starts
    /// from base 0, and the state is reset to NORMAL.
    /// </summary>
    public bool InitComponents()
    {
        if (m_initialized)
            return m_initialized;

        m_materialPropertyBlock = new MaterialPropertyBlock();
        m_rootColors = ColourGradientBank.GetInstance().GetGradient(CharacterUtils.CharacterToDefaultColourGradientName(GlobalDirector.Service<GameService>().GetGame().ActiveCustomer)).Colors;
        SetInputRadiusForStrandType();

        transform.rotation = Quaternion.identity;
        Filter = GetComponent<MeshFilter>();
        Render = GetComponent<Renderer>();
        // Mat is whatever SetHairMaterial stored beforehand, so the material must be set before
        // this call.
        Render.material = Mat;
        UpdateSortingOrder(0);

        SetState(HairRoot.RootState.NORMAL);
        m_initialized = true;

        return m_initialized;
    }
    public void SetHead(HairHead in_head)
    {
        Head = in_head;
    }
    /// <summary>
    /// The final order is the caller's base plus this root's own offset; for example, base 100 with
    /// the default offset 10 gives 110.
    /// </summary>
    public void UpdateSortingOrder(int in_base)
    {
        Render.sortingOrder = in_base + m_sortingOrder;
    }
    public void SetHairTextureSet(HairTextureSet in_tex)
    {
        Tex = in_tex;
    }
    public void SetHairMaterial(Material in_material)
    {
        Mat = in_material;
    }
    private void SetInputRadiusForStrandType()
    {
        switch (StrandType)
        {
            case HairStrand.StrandType.FRONT:
                InputRadius = k_frontInputRadius;
                break;
            case HairStrand.StrandType.BACK:
                InputRadius = k_backInputRadius;
                break;
            case HairStrand.StrandType.PONYTAIL:
                InputRadius = k_ponytailInputRadius;
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Only clears the mesh on the filter and drops the reference. Nothing is called on the strand
    /// itself, and a root with no strand is left untouched.
    /// </summary>
    public void RemoveStrand()
    {
        if (Strand == null)
            return;

        Filter.mesh = null;
        Strand = null;
    }
    /// <summary>
    /// Links the strand back to this root before anything positions it, because segment 0 reads
    /// Strand.Root for its position.
    /// </summary>
    public void SetStrand(HairStrand in_strand)
    {
        Strand = in_strand;
        Strand.SetRoot(this);
        SetState(HairRoot.RootState.NORMAL);
    }
    public void SetState(HairRoot.RootState in_state)
    {
        State = in_state;
    }
    public void SetColor(Color[] in_colors)
    {
        m_rootColors = in_colors;
    }
    /// <summary>
    /// The tween is restarted only when the flag actually changes. Turning on eases the glow from 0
    /// to 0.95, turning off eases it from 0.95 back to 0, and repeated calls with the same value
    /// leave a running fade alone.
    /// </summary>
    public void SetGlowing(bool glowing)
    {
        if (m_glowing != glowing)
        {
            m_glowTween.Initialise(0, 0.2f, glowing ? 0f : 0.95f, glowing ? 0.95f : 0f, EasingType.QUAD_EASE_INOUT);
            m_glowing = glowing;
        }
    }
    /// <summary>
    /// Called every frame by HairService after FixScale. While the glow tween runs, each frame
    /// writes its value into the property block. Once the tween has finished with glow off, the
    /// block is cleared so the renderer falls back to the material's own values. With glow on, the
    /// last value stays in place.
    /// </summary>
    public void UpdateStrand()
    {
        if (Strand != null)
        {
            if (LiveUpdatePegAndFlex)
            {
                Strand.SetPegAngles(m_pegAngles);
                Strand.SetFlexAngles(m_flexAngles);
            }

            Strand.Update();

            if (m_glowTween.IsInitialised())
            {
                if (!m_glowTween.IsFinished())
                {
                    m_materialPropertyBlock.SetFloat("_GlowFactor", m_glowTween.UpdateWithDeltaX(LordeRix.Time.getDeltaTime(TimeChannel.GAME)));
                    Render.SetPropertyBlock(m_materialPropertyBlock);
                }
                else if (!m_glowing)
                {
                    m_materialPropertyBlock.Clear();
                    Render.SetPropertyBlock(m_materialPropertyBlock);
                }
            }
        }
    }
    public void FixedUpdateStrand()
    {
        if (Strand != null)
            Strand.FixedUpdate();
    }
    /// <summary>
    /// The length is clamped to m_maxLength; for example, 20 with a maximum of 14 builds a 14-long
    /// strand. The texture is started with the length ratio, so 7 of 14 gives 0.5. SetStrand must
    /// run before InitializeStrandPosition because segment positions start from the root transform.
    /// </summary>
    public void CreateStrand(float in_length, Color[] in_colours, HairTextureSet.Patterns.PatternType in_pattern = HairTextureSet.Patterns.PatternType.Straight)
    {
        FixScale();

        float length = Mathf.Min(in_length, m_maxLength);
        HairStrand strand = HairFactory.CreateHairStrand(gameObject.layer, length, m_maxLength, m_minCutLength, 0f, m_segmentResolutionModifier, Tex, HairIndex);
        strand.SetPegAngles(m_pegAngles);
        strand.SetFlexAngles(m_flexAngles);
        strand.StrandTex.InitTextureMode(m_textureMode);
        strand.StrandTex.Init(strand.Length / strand.MaxLength, in_colours, in_pattern);
        SetStrand(strand);
        strand.InitializeStrandPosition(CreationAngle);
    }
    /// <summary>
    /// The root is always written into the result, even when the call returns false. A strand that
    /// is not interactable rejects every input. Without a usable strand the hit area is a circle of
    /// InputRadius, reported with length 0 and the true distance. Otherwise a coarse circle check
    /// runs before the strand does the precise test.
    /// </summary>
    public bool CalculateHairInputData(Vector2 in_inputPosition, ref HairInputData ref_hairInputData, float in_widthRadius = 0f, float in_endRadius = 0f)
    {
        ref_hairInputData.root = this;
        if (Strand != null && !Strand.Interactable)
            return false;

        Vector2 dir = in_inputPosition - (Vector2)transform.position;
        float distSqr = dir.sqrMagnitude;
        if (Strand == null || Strand.SegmentCount < 2)
        {
            if (distSqr > InputRadius * InputRadius)
                return false;

            if (Strand != null)
            {
                ref_hairInputData.strand = Strand;
                ref_hairInputData.segment = Strand.GetSegmentNearestRoot();
            }
            ref_hairInputData.length = 0;
            ref_hairInputData.distance = Mathf.Sqrt(distSqr);
            return true;
        }
        else
        {
            // Coarse bound of strand length plus two end radii. With length 8 and end radius 0.5
            // the bound is 9, so an input 10 away is rejected without asking the strand.
            float maxLength = Strand.Length + in_endRadius * 2f;
            if (distSqr > maxLength * maxLength)
                return false;
        }

        return Strand.CalculateHairInputData(in_inputPosition, ref ref_hairInputData, in_widthRadius, in_endRadius);
    }
    public int GetHairIndex()
    {
        return HairIndex;
    }
    /// <summary>
    /// Cancels the head's relative scale so the hair is not stretched with the avatar; for example,
    /// avatar scale (2, 2, 1) gives local scale (0.5, 0.5, 1). Rotation is also forced back to
    /// identity, and HairService repeats this every frame.
    /// </summary>
    public void FixScale()
    {
        if (Head == null)
            return;

        transform.rotation = Quaternion.identity;
        Vector3 avatarScale = Head.AvatarRelativeScale;
        transform.localScale = new Vector3(1.0f / avatarScale.x, 1.0f / avatarScale.y, 1.0f / avatarScale.z);
    }
    /// <summary>
    /// Position and rotation are applied only when in_position is true. Copying does not rebuild
    /// the strand, and the strand data in in_data is not used here.
    /// </summary>
    public void ApplyData(Data in_data, bool in_position = false)
    {
        if (in_position)
        {
            transform.localPosition = new Vector3(in_data.PosX, in_data.PosY, in_data.PosZ);
            transform.localRotation = new Quaternion(in_data.RotX, in_data.RotY, in_data.RotZ, in_data.RotW);
        }
        name = in_data.Name;
        StrandType = (HairStrand.StrandType)in_data.StrandType;
        HairIndex = in_data.HairIndex;
        MirrorIndex = in_data.MirrorIndex;
        HairSide = in_data.HairSide;
        gameObject.layer = in_data.LayerIndex;
        m_length = in_data.Length;
        m_maxLength = in_data.MaxLength;
        m_segmentResolutionModifier = in_data.SegmentResolutionModifier;
        m_widthMultiplier = in_data.WidthMultiplier;
        m_sortingOrder = in_data.SortingOrder;
        m_textureMode = in_data.TextureMode;
        // The arrays are cloned so that later edits to in_data do not reach into this root, and
        // the other way round.
        m_pegAngles = in_data.PegAngles != null ? (float[])in_data.PegAngles.Clone() : null;
        m_flexAngles = in_data.FlexAngles != null ? (float[])in_data.FlexAngles.Clone() : null;
        CreationAngle = in_data.CreationAngle;
        ShapeCurve = in_data.ShapeCurve;
    }
    public Data CreateData()
    {
        Data data = new Data();
        data.Name = name;
        Vector3 pos = transform.localPosition;
        data.PosX = pos.x;
        data.PosY = pos.y;
        data.PosZ = pos.z;
        Quaternion rotation = transform.localRotation;
        data.RotX = rotation.x;
        data.RotY = rotation.y;
        data.RotZ = rotation.z;
        data.RotW = rotation.w;
        data.StrandType = (int)StrandType;
        data.HairIndex = HairIndex;
        data.HairSide = HairSide;
        data.MirrorIndex = MirrorIndex;
        data.LayerIndex = gameObject.layer;
        data.Length = m_length;
        data.MaxLength = m_maxLength;
        data.MinCutLength = m_minCutLength;
        data.SegmentResolutionModifier = m_segmentResolutionModifier;
        data.WidthMultiplier = m_widthMultiplier;
        data.SortingOrder = m_sortingOrder;
        data.PegAngles = m_pegAngles != null ? (float[])m_pegAngles.Clone() : null;
        data.FlexAngles = m_flexAngles != null ? (float[])m_flexAngles.Clone() : null;
        data.CreationAngle = CreationAngle;
        // The strand's own segment data is included only when a strand exists; otherwise it stays
        // null.
        data.Strand = Strand != null ? Strand.CreateData() : null;
        data.TextureMode = m_textureMode;
        data.ShapeCurve = ShapeCurve;
        return data;
    }
    /// <summary>
    /// A positive in_fixedLength locks the strand's segments to that length. The texture is
    /// re-initialised with the root colours only when the texture set creates a NEW instance;
    /// otherwise the strand keeps the texture the factory gave it.
    /// </summary>
    public void CreateStrandFromData(HairStrand.Data in_data, float in_fixedLength)
    {
        FixScale();

        HairStrand strand = HairFactory.CreateHairStrand(gameObject.layer, m_maxLength, m_minCutLength, Tex, HairIndex, in_data);
        SetStrand(strand);
        // Segments are placed from their saved angles, which needs the root link made by SetStrand
        // just above.
        strand.InitializeStrandPositionFromAngles();

        if (in_fixedLength > 0f)
            strand.LockSegments(in_fixedLength);

        strand.StrandTex.InitTextureMode(m_textureMode);
        if (Tex.Texture.Instantiation == CustomisableTexture.InstantiationType.NEW)
        {
            strand.StrandTex.Init(strand.Length / strand.MaxLength, m_rootColors, HairTextureSet.Patterns.PatternType.Straight);
        }
    }
    /// <summary>
    /// Copies the other root's layout but keeps this root's own HairIndex and MirrorIndex, flips it
    /// with Data.Mirror, and applies it with position. Only the peg angles are pushed to an
    /// existing strand. The method always returns true.
    /// </summary>
    public bool Mirror(HairRoot in_mirror)
    {
        Data data = in_mirror.CreateData();
        data.HairIndex = HairIndex;
        data.MirrorIndex = MirrorIndex;
        data.Mirror();
        ApplyData(data, true);

        if (Strand != null)
            Strand.SetPegAngles(m_pegAngles);

        return true;
    }
    public class Data
    {
        public string Name;
        public float PosX;
        public float PosY;
        public float PosZ;
        public float RotX;
        public float RotY;
        public float RotZ;
        public float RotW;
        public string HairTexture;
        public int HairIndex;
        public int MirrorIndex = -1;
        public string StyleAtlas;
        public float HairSide;
        public int StrandType;
        public string HairLayer;
        public int LayerIndex;
        public float Length;
        public float MaxLength;
        public float MinCutLength = 2f;
        public float SegmentResolutionModifier;
        public float WidthMultiplier;
        public int SortingOrder;
        public float[] PegAngles;
        public float[] FlexAngles;
        public float CreationAngle;
        public HairStrand.Data Strand;
        public HairTextureSet.TextureMode TextureMode;
        public HairShapeCurve ShapeCurve;

        public Data() { }
        /// <summary>
        /// Flips the position across Y = 0 and reflects the creation angle; for example, 90 becomes
        /// 270 and 0 becomes 360, which wraps to 0. Peg angles go through FreedomRange.Mirror so
        /// their zones are reflected as well. The rotation fields are left unchanged.
        /// </summary>
        public void Mirror()
        {
            PosY *= -1;
            CreationAngle = Mathf.Repeat(360f - CreationAngle, 360f);
            PegAngles = HairSegment.FreedomRange.Mirror(PegAngles);
        }
    }
    public enum RootState
    {
        NORMAL,
        STUBBLE,
        BALD,
    }
}
