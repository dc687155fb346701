/*
 * Builds an editable hair texture split into 32 vertical strand columns, each stacked as a
 * composite region, a colour region and a pattern region, and wraps each column in a Strand. The
 * constructor reuses a texture already registered under a label derived from the persistence or
 * source path, or else creates one and lays out its regions, then loads the pattern atlas, builds
 * the shared brushes and makes one Strand per consecutive "Comp" region it finds. A Strand paints
 * pattern and colour into row ranges and then recomposites just those rows into its composite
 * region. Row 0 is the tip and row Length the root. Composite passes m_textureIndexer, which only
 * InitTextureMode assigns, so InitTextureMode should run before Init. Patterns caches the root,
 * repeat and end regions and per-row width samples for each style, shared by every Strand.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

/// <summary>
/// Owns the hair texture and pattern atlas through a reference label unique to this instance, and
/// hands out Strand objects that draw into regions of that texture.
/// </summary>
public class HairTextureSet
{
    // Normalized Resource Heights indexed by Level
    private static readonly float[] k_assetRelativeTextureScaleForResourceLevel =
    {
        1f,     // ExtendedTaggedResources.Levels.High Res
        1f,     // ExtendedTaggedResources.Levels.Med Res
    };

    /// <summary>
    /// Also indexed by (int)level; scales brush sizes, the pattern atlas load and any source
    /// resample, e.g. 0.5 turns the 128 colour brush into 64 and the 64 pattern brush into 32.
    /// </summary>
    private static readonly float[] k_standardRelativeTextureScaleForResourceLevel =
    {
        0.5f,     // ExtendedTaggedResources.Levels.High Res
        1f,     // ExtendedTaggedResources.Levels.Med Res
    };


    private const int k_standardHairTextureWidth = 2048;
    private const int k_standardHairTextureHeight = 2048;
    /// <summary>
    /// Number of strand columns across the texture width; a 2048-wide texture gives 64-pixel
    /// columns.
    /// </summary>
    public const int k_strandRegionCount = 32;
    /// <summary>
    /// Region labels are prefix plus column index ("Comp0" to "Comp31"); the constructor's
    /// discovery loop depends on this naming.
    /// </summary>
    private const string k_compositePrefix = "Comp";
    private const string k_colourPrefix = "Col";
    private const string k_patternPrefix = "Patt";
    private const int k_standardColourBrushSize = 128;
    private const int k_standardPatternBrushSize = 64;
    /// <summary>
    /// Passed to Patterns as the reference strand width.
    /// </summary>
    private const int k_standardHairstyleWidth = 64;
    private int m_hairTextureWidth;
    private int m_hairTextureHeight;
    private int m_strandRegionWidth;
    private int m_strandRegionHeight;
    /// <summary>
    /// Gradient length handed to every composite call.
    /// </summary>
    public const int k_colorGradientLength = 8;
    public const int k_rootColourIndexInGradient = 2;
    /// <summary>
    /// Starts at the standard size and is rescaled in CalculateSizeVariables once the texture is
    /// known.
    /// </summary>
    private int m_colourBrushSize = k_standardColourBrushSize;
    private int m_patternBrushSize = k_standardPatternBrushSize;
    /// <summary>
    /// Makes GetLabelForReference unique per instance, so each set adds and removes its own texture
    /// references.
    /// </summary>
    private int m_serial;
    /// <summary>
    /// Static counter shared by all instances; incremented once per construction.
    /// </summary>
    static private int m_nextSerial = 0;

    /// <summary>
    /// Resolves the texture in a fixed order: persistence label, then source label, then create or
    /// load. Region layout is built only for a texture made here, because a texture found by label
    /// already carries its regions.
    /// </summary>
    public HairTextureSet(string in_sourcePath, string in_persistencePath, string in_patternPath, ExtendedTaggedResources.Levels in_level, bool in_readOnly)
    {
        m_serial = m_nextSerial++;

        // Texture service fetched from the global service locator; it keys textures by label.
        CustomisableTextureService textures = LordeRix.GlobalDirector.Service<CustomisableTextureService>();

        AssetRelativeTextureScale = k_assetRelativeTextureScaleForResourceLevel[(int)in_level];
        ReferenceRelativeTextureScale = k_standardRelativeTextureScaleForResourceLevel[(int)in_level];
        ReadOnly = in_readOnly;

        string currentLabelToCheck = null;

        // A null persistence path skips straight to the source-path lookup.
        if (in_persistencePath != null)
        {
            currentLabelToCheck = Path.GetFileNameWithoutExtension(in_persistencePath);
            Texture = textures.TryGetTexture(currentLabelToCheck);
        }

        // Runs when the persistence lookup was skipped or missed; currentLabelToCheck then holds
        // the source file name.
        if (Texture == null)
        {
            currentLabelToCheck = Path.GetFileNameWithoutExtension(in_sourcePath);
            Texture = textures.TryGetTexture(currentLabelToCheck);
        }

        // Neither label matched, so the texture is created or loaded under this instance's
        // reference label, with the last checked label as its name.
        if (Texture == null)
        {
            // A texture that is going to be resampled is opened read-write even when ReadOnly is
            // set, because resampling writes to it.
            bool resampleSource = AssetRelativeTextureScale != 1f;
            Texture = textures.CreateOrLoadCustomisableTexture(GetLabelForReference(), currentLabelToCheck, in_sourcePath, in_persistencePath, ReadOnly && !resampleSource ? CustomisableTexture.AccessType.READ_ONLY : CustomisableTexture.AccessType.READ_WRITE);
            if (resampleSource)
            {
                // Resample directly after loading so additional instancing isn't created
                if (Texture.Instantiation == CustomisableTexture.InstantiationType.SOURCE)
                {
                    // Only a texture instantiated from its source is resampled, scaled equally on
                    // both axes.
                    Texture.ResampleTextureWithScale(ReferenceRelativeTextureScale, ReferenceRelativeTextureScale);
                }
                if (ReadOnly)
                {
                    // Read-only sets that were opened read-write for resampling are converted to
                    // display-only afterwards.
                    Texture.ConvertToDisplayOnly();
                }
            }

            // Sizes must be computed before CreateRegions because the layout uses the strand width
            // and height.
            CalculateSizeVariables();
            CreateRegions(Texture);
        }
        else
        {
            // A reused texture still needs sizes, since brushes and Patterns below depend on them.
            CalculateSizeVariables();
        }

        // Only the first texture of the loaded atlas list is used; an empty list would throw here.
        List<CustomisableTexture> spineAtlasBasedTextures = textures.CreateOrLoadSpineAtlasBasedCustomisableTextures(GetLabelForReference(), in_patternPath, true, ReferenceRelativeTextureScale, string.Empty, null, CustomisableTexture.AccessType.READ_WRITE, null);
        PatternTexture = spineAtlasBasedTextures[0];

        // Patterns samples width curves over the strand region height, so every Strand's width
        // array has a matching length.
        StylePatterns = new Patterns(PatternTexture, m_strandRegionWidth, m_strandRegionHeight, k_standardHairstyleWidth);

        // Brushes are built once and shared by every Strand. With a 64-pixel strand width the
        // round brush gets arguments 64, 16 and 64, and the stripe brush gets 64, 24 (32 - 8) and
        // 16.
        TextureRegion.Brush colourBrush = TextureRegion.GenerateRoundBrush(m_strandRegionWidth, m_colourBrushSize, (float)(m_strandRegionWidth >> 2), (float)m_strandRegionWidth, 1f, 1f, false);
        TextureRegion.Brush colourStripeBrush = TextureRegion.GenerateSingleStripeBrush(m_strandRegionWidth, m_colourBrushSize, (m_strandRegionWidth >> 1) - (m_strandRegionWidth >> 3), m_strandRegionWidth >> 2);
        // Double-width variants for the wide columns; with a 64-pixel strand width they receive
        // 128, 32 and 64 for the round brush and 128, 48 and 32 for the stripe brush.
        TextureRegion.Brush invertDColourBrush = TextureRegion.GenerateRoundBrush(m_strandRegionWidth << 1, m_colourBrushSize, (float)(m_strandRegionWidth >> 1), (float)m_strandRegionWidth, 1f, 1f, false);
        TextureRegion.Brush invertDColourStripeBrush = TextureRegion.GenerateSingleStripeBrush(m_strandRegionWidth << 1, m_colourBrushSize, m_strandRegionWidth - (m_strandRegionWidth >> 2), m_strandRegionWidth >> 1);
        // One pixel wide and m_patternBrushSize tall; the point Style overload centres it on the
        // target row.
        TextureRegion.Brush patternBrush = TextureRegion.GenerateYFeatherBrush(1, m_patternBrushSize, 0.5f, 0.5f);
        TextureRegion.Brush rootMaskBrush = TextureRegion.GenerateRoundBrush(m_strandRegionWidth, m_strandRegionWidth, 0.5f, 0f, (float)(m_strandRegionWidth >> 1), (float)((m_strandRegionWidth >> 1) + 2), 1f, 0.5f, true);
        TextureRegion.Brush invertDRootMaskBrush = TextureRegion.GenerateRoundBrush(m_strandRegionWidth << 1, m_strandRegionWidth >> 1, 0.5f, 0f, (float)((m_strandRegionWidth >> 1) - 1), (float)(m_strandRegionWidth >> 1), 2f, 1f, true);

        // Strands are discovered from the texture rather than from k_strandRegionCount, so a
        // reused texture with fewer regions yields fewer strands.
        m_strands = new List<Strand>();

        int ri = 0;        
        
        // The loop stops at the first missing "Comp" index; the matching colour and pattern
        // regions are dereferenced without a null check.
        TextureRegion rcomposite = Texture.GetRegion(k_compositePrefix + ri);
        while (rcomposite != null)
        {
            TextureRegion rcolour = Texture.GetRegion(k_colourPrefix + ri);
            TextureRegion rpattern = Texture.GetRegion(k_patternPrefix + ri);
            // A colour region as wide as one strand column gets the normal brushes; any other
            // width, such as the doubled columns, gets the wide variants.
            m_strands.Add(new Strand(
                rcomposite, 
                rcolour, 
                rpattern,
                rcolour.w == m_strandRegionWidth ? colourBrush : invertDColourBrush,
                rcolour.w == m_strandRegionWidth ? colourStripeBrush : invertDColourStripeBrush,
                patternBrush,
                rcolour.w == m_strandRegionWidth ? rootMaskBrush : invertDRootMaskBrush,
                StylePatterns));
            ++ri;
            rcomposite = Texture.GetRegion(k_compositePrefix + ri);
        }

        // debug
        GameObject o = GameObject.Find("DebugDisplay-Hair");
        // Only when a scene object named "DebugDisplay-Hair" exists does its RawImage show the
        // hair texture; the component lookup is used without a null check.
        if (null != o)
        {
            o.GetComponent<UnityEngine.UI.RawImage>().texture = Texture.texture;
        }
    }

    /// <summary>
    /// Example: a 2048×2048 texture gives 64-pixel columns and 682-row regions (2048 / 3,
    /// truncated), and a reference scale of 0.5 gives colour and pattern brush sizes of 64 and 32.
    /// </summary>
    private void CalculateSizeVariables()
    {
        m_hairTextureWidth = Texture.w;
        m_hairTextureHeight = Texture.h;
        m_strandRegionWidth = m_hairTextureWidth / k_strandRegionCount;
        m_strandRegionHeight = m_hairTextureHeight / 3;

        m_colourBrushSize = Mathf.FloorToInt(k_standardColourBrushSize * ReferenceRelativeTextureScale);
        m_patternBrushSize = Mathf.FloorToInt(k_standardPatternBrushSize * ReferenceRelativeTextureScale);
    }

    /// <summary>
    /// Lays columns left to right, with composite rows at y 0, colour at y h and pattern at y 2h.
    /// Columns 15 and 31 start one column earlier and are twice as wide: with a 64-pixel width,
    /// column 15 starts at 896 (the same x as column 14) and spans 128, and column 31 starts at
    /// 1920 and ends at 2048.
    /// </summary>
    private CustomisableTexture CreateRegions(CustomisableTexture in_texture)
    {
        // Invert D strands are smaller than the other strands - we can fit two in the same width as a regular strand
        // So we lay out the texture linearly, adding an extra length to any strands that need the extra width
        int invertD1Index = 15;
        int invertD2Index = (k_strandRegionCount - 1);
        for (int i = 0; i < k_strandRegionCount; ++i)
        {
            int x = i * m_strandRegionWidth;
            int w = m_strandRegionWidth;
            int h = m_strandRegionHeight;
            if (i == invertD1Index || i == invertD2Index)
            {
                x -= m_strandRegionWidth;
                w <<= 1;
            }
            in_texture.CreateRegion(x, 0 * h, w, h, k_compositePrefix + i);
            in_texture.CreateRegion(x, 1 * h, w, h, k_colourPrefix + i);
            in_texture.CreateRegion(x, 2 * h, w, h, k_patternPrefix + i);
        }

        return in_texture;
    }

    /// <summary>
    /// Index must be below the number of strands found in the constructor; otherwise the list
    /// indexer throws.
    /// </summary>
    public Strand GetStrand(int in_index)
    {
        return m_strands[in_index];
    }

    public CustomisableTexture Texture { get; private set; }
    public CustomisableTexture PatternTexture { get; private set; }
    public Patterns StylePatterns { get; private set; }

    public bool ReadOnly { get; private set; }
    public float AssetRelativeTextureScale { get; private set; }
    public float ReferenceRelativeTextureScale { get; private set; }

    // Texture layout: k_strandRegionCount strands across; 3 TextureRegions for each: composite color, colour playback, pattern mask
    private List<Strand> m_strands;

    /// <summary>
    /// Label unique to this instance through the serial, e.g. "HairTextureSet0"; used when textures
    /// are created and when UnloadTextures releases them.
    /// </summary>
    private string GetLabelForReference()
    {
        return "HairTextureSet" + m_serial;
    }

    /// <summary>
    /// Fixed label shared by every instance.
    /// </summary>
    private string GetLabelForKeepLoadedReference()
    {
        return "HairTextureSet_KeepLoaded";
    }

    /// <summary>
    /// Adds an extra reference under the caller's label. UnloadTextures removes only the
    /// serial-based label, so references added here are not released by it.
    /// </summary>
    public void AddReferenceToTextures(string in_label)
    {
        CustomisableTextureService textures = LordeRix.GlobalDirector.Service<CustomisableTextureService>();

        if (null != Texture)
        {
            textures.AddTextureReference(Texture, in_label);
        }

        if (null != PatternTexture)
        {
            textures.AddTextureReference(PatternTexture, in_label);
        }
    }

    /// <summary>
    /// Dereferences Texture without a check, so it has to run before UnloadTextures sets it to
    /// null.
    /// </summary>
    public void ReduceTextures()
    {
        Texture.ConvertToHalfSizeReadOnly();
    }

    /// <summary>
    /// Releases this instance's reference on both textures and nulls them; a second call does
    /// nothing because of the null checks. Existing Strands still hold regions of the released
    /// texture.
    /// </summary>
    public void UnloadTextures()
    {
        CustomisableTextureService textures = LordeRix.GlobalDirector.Service<CustomisableTextureService>();

        if (null != Texture)
        {
            textures.RemoveTextureReference(Texture, GetLabelForReference());
            Texture = null;
        }

        if (null != PatternTexture)
        {
            textures.RemoveTextureReference(PatternTexture, GetLabelForReference());
            PatternTexture = null;
        }
    }

    /*
     * Strand
     *  
     * Given a height and a colour gradient we generate a patterned colour set ready for rendering
     * Optionally we can cut from the bottom and push more onto the top after initialisation
     * 
     */
    public class Strand
    {
        /// <summary>
        /// Style of the root end; Grow and Root() redraw with it.
        /// </summary>
        public Patterns.PatternType RootStyle { get; private set; }
        /// <summary>
        /// Style of the tip end; Feather() and ApplyData's width refill use it.
        /// </summary>
        public Patterns.PatternType EndStyle { get; private set; }
        public TextureRegion CompositeRegion { get; private set; }
        public TextureRegion ColourRegion { get; private set; }
        public TextureRegion PatternRegion { get; private set; }
        public TextureRegion.Brush ColourBrush { get; private set; }
        public TextureRegion.Brush ColourStripeBrush { get; private set; }
        public TextureRegion.Brush PatternBrush { get; private set; }
        public TextureRegion.Brush RootMaskBrush { get; private set; }
        public Patterns StylePatterns { get; private set; }

        /// <summary>
        /// Number of rows in use, counted up from row 0 (the tip); the root pattern occupies the
        /// rows just below Length.
        /// </summary>
        public int Length { get; private set; }
        /// <summary>
        /// Rows removed by Cut; added to the repeat phase so the repeating pattern stays in place
        /// after the tip is cut away.
        /// </summary>
        public int PatternOffset { get; private set; }

        /// <summary>
        /// One width per composite row. Style writes index Length - row for each row, so index 0
        /// sits at the root.
        /// </summary>
        private float[] m_widths;

        public Strand(TextureRegion in_comp, TextureRegion in_col, TextureRegion in_patt, TextureRegion.Brush in_colBrush, TextureRegion.Brush in_colStripeBrush, TextureRegion.Brush in_pattBrush, TextureRegion.Brush in_rootMaskBrush, Patterns in_patterns)
        {
            CompositeRegion = in_comp;
            ColourRegion = in_col;
            PatternRegion = in_patt;
            ColourBrush = in_colBrush;
            ColourStripeBrush = in_colStripeBrush;
            PatternBrush = in_pattBrush;
            RootMaskBrush = in_rootMaskBrush;
            StylePatterns = in_patterns;

            // Sized from the composite height; Init's CopyTo throws if a pattern's width array is
            // longer.
            m_widths = new float[in_comp.h];
        }

        /// <summary>
        /// Fraction of region height to rows: 0.5 on a 682-row region gives Length 341. Pattern and
        /// colour are painted without compositing, then composited once over [0, Length) so the
        /// composite reads the finished inputs.
        /// </summary>
        public void Init(float in_length, Color[] in_colours, Patterns.PatternType in_pattern = Patterns.PatternType.Straight)
        {
            Length = Mathf.FloorToInt(in_length * PatternRegion.h);
            PatternOffset = 0;

            // Ensure we're reset and ready to receive instructions
            ColourRegion.PrepareDefaultWorkRegion();
            // Clears each region fully so leftovers from an earlier strand do not show through.
            ColourRegion.Clear();
            PatternRegion.PrepareDefaultWorkRegion();
            PatternRegion.Clear();
            CompositeRegion.PrepareDefaultWorkRegion();
            CompositeRegion.Clear();

            RootStyle = in_pattern;
            EndStyle = in_pattern;
            StylePatterns[in_pattern].widths.CopyTo(m_widths, 0);

            // Painting the range [0, Length) also triggers the root and feather redraws inside
            // Style, because it reaches both ends.
            Style(0, Length, 0f, 0f, StylePatterns[in_pattern], false);
            // Colours the whole colour region (0 to 1) with no feather, not just the used rows.
            Colour(in_colours, 0f, 1f, 0f, 0f, false);
            Composite(0, Length);
        }

        /// <summary>
        /// Must be called before anything composites, since m_textureIndexer is unset until then.
        /// </summary>
        public void InitTextureMode(TextureMode in_texMode)
        {
            m_textureIndexer = GetArrayIndexerForTextureMode(in_texMode);
        }

        /// <summary>
        /// Keeps the root end and drops rows from the tip. Example: Length 341 cut to 0.3 of 682
        /// rows gives min 204, so rows 137 to 340 move down to 0 to 203, PatternOffset grows by 137
        /// and Length becomes 204.
        /// </summary>
        public void Cut(float in_newLength, bool in_feather)
        {
            int min = Mathf.FloorToInt(in_newLength * PatternRegion.h);
            // A new length that is not shorter leaves the strand untouched.
            if (min >= Length)
            {
                return;
            }

            int srcMin = Length - min;
            int cpyLength = min;

            int dstMin = 0;
            
            // Copies the same row window in all three regions so pattern, colour and composite
            // stay aligned.
            ColourRegion.BlitInternal(0, srcMin, 0, dstMin, ColourRegion.w, cpyLength);
            PatternRegion.BlitInternal(0, srcMin, 0, dstMin, PatternRegion.w, cpyLength);
            CompositeRegion.BlitInternal(0, srcMin, 0, dstMin, CompositeRegion.w, cpyLength);
            
            // Keeps the repeat phase in Style, (PatternOffset + min) % repeat height, matched to
            // the rows that were shifted down.
            PatternOffset += Length - min;

            int oldLength = Length;
            Length = min;

            if (in_feather)
            {
                // Redraws the end pattern on the new tip and composites those rows.
                Feather();
            }

            // Wipe anything above the cut
            ColourRegion.PrepareWorkRegion(0, Length, ColourRegion.w, oldLength - Length);
            ColourRegion.Clear();
            PatternRegion.PrepareWorkRegion(0, Length, PatternRegion.w, oldLength - Length);
            PatternRegion.Clear();
            CompositeRegion.PrepareWorkRegion(0, Length, CompositeRegion.w, oldLength - Length);
            CompositeRegion.Clear();

            ColourRegion.PushWorkArray();
            PatternRegion.PushWorkArray();
            CompositeRegion.PushWorkArray();
        }

        /// <summary>
        /// Extends the root end upward. Example: Length 204, root height 40, new length 0.5 of 682
        /// gives max 341, and restyling starts at row 164 so the old root rows are repainted with
        /// the repeat pattern and a new root is drawn at row 341.
        /// </summary>
        public void Grow(float in_newLength)
        {
            int max = Mathf.FloorToInt(in_newLength * PatternRegion.h);
            // A new length that is not longer is ignored.
            if (max <= Length)
            {
                return;
            }

            Patterns.Pattern usePattern = StylePatterns[RootStyle];

            // Floored at 0 so a strand shorter than its root pattern restarts from row 0.
            int prevMin = Mathf.Max(0, Length - usePattern.root.h);
            int newMax = max;

            int scaledPrevMin = Mathf.Clamp(prevMin, 0, PatternRegion.h);
            int scaledNewMax = Mathf.Clamp(newMax, 0, PatternRegion.h);

            ColourRegion.PrepareWorkRegion(0, scaledPrevMin, ColourRegion.w, ColourRegion.h - scaledPrevMin);
            // Acts on every colour row from prevMin to the top of the region, not just up to the
            // new length.
            ColourRegion.SpreadRow();

            // Default to the root width while we extend
            for (int i = Length; i < scaledNewMax; ++i)
            {
                m_widths[i] = usePattern.widths[i];
            }

            // Clamped, so Length never exceeds the region height even for a new length above 1.
            Length = scaledNewMax;

            // The range reaches Length minus the root height, so Style also draws the root and
            // composites.
            Style(scaledPrevMin, scaledNewMax, 0f, 0f, usePattern);
        }

        /// <summary>
        /// Redraws the root using the current RootStyle.
        /// </summary>
        public void Root()
        {
            Root(StylePatterns[RootStyle]);
        }

        /// <summary>
        /// Paints the root pattern over the top root-height rows. When Length is below the root
        /// height, min is negative (Length 30, root 40 gives -10) and min - scaledMin passes that
        /// -10 shift to the brush.
        /// </summary>
        private void Root(Patterns.Pattern in_pattern, bool in_composite = true)
        {
            RootStyle = in_pattern.type;

            int min = Length - in_pattern.root.h;
            int max = Length;

            int scaledMin = Mathf.Clamp(min, 0, PatternRegion.h);
            int scaledMax = Mathf.Clamp(max, 0, PatternRegion.h);

            // Set the work on the array
            PatternRegion.PrepareWorkRegion(0, scaledMin, PatternRegion.w, scaledMax - scaledMin);

            // Ensure we apply from the top of the root texture
            in_pattern.root.PrepareDefaultWorkRegion();
            // Vertical feather over the painted span, with feather arguments 0 and 0.15.
            TextureRegion.Brush split = TextureRegion.GenerateYFeatherBrush(1, scaledMax - scaledMin, 0f, 0.15f);
            PatternRegion.ArrayBrush(in_pattern.root, split, 0, min - scaledMin, 0, true);

            PatternRegion.PushWorkArray();

            if (in_composite)
            {
                Composite(scaledMin, scaledMax);
            }
        }

        /// <summary>
        /// Redraws the tip using the current EndStyle.
        /// </summary>
        public void Feather(bool in_composite = true)
        {
            Feather(StylePatterns[EndStyle], in_composite);
        }

        /// <summary>
        /// Paints the end pattern over rows [0, min(end height, Length)).
        /// </summary>
        private void Feather(Patterns.Pattern in_pattern, bool in_composite = true)
        {
            EndStyle = in_pattern.type;

            int max = in_pattern.end.h;

            int scaledMax = Mathf.Clamp(max, 0, Length);

            // Set the work on the array
            PatternRegion.PrepareWorkRegion(0, 0, PatternRegion.w, scaledMax);

            // Ensure we apply from the bottom of the feather texture
            in_pattern.end.PrepareDefaultWorkRegion();
            TextureRegion.Brush split = TextureRegion.GenerateYFeatherBrush(1, scaledMax, 0.2f, 0f);
            PatternRegion.ArrayBrush(in_pattern.end, split, 0, 0, 0, true);

            // On a strand short enough for the end to reach the root zone, the root mask is
            // reapplied so the end pattern does not overwrite it; compositing is left to this
            // method.
            if (scaledMax > Length - in_pattern.root.h)
            {
                RootMask(false);
            }

            PatternRegion.PushWorkArray();

            if (in_composite)
            {
                Composite(0, scaledMax);
            }
        }

        /// <summary>
        /// Erases the top RootMaskBrush-height rows below Length with the root mask brush; a
        /// negative min shifts the brush when Length is shorter than the brush.
        /// </summary>
        public void RootMask(bool in_composite = true)
        {
            int min = Length - RootMaskBrush.h;
            int max = Length;

            int scaledMin = Mathf.Clamp(min, 0, PatternRegion.h);
            int scaledMax = Mathf.Clamp(max, 0, PatternRegion.h);

            // Set the work on the array
            PatternRegion.PrepareWorkRegion(0, scaledMin, PatternRegion.w, scaledMax - scaledMin);

            // Ensure we apply from the top of the root texture
            PatternRegion.EraserBrush(RootMaskBrush, 0, min - scaledMin);

            PatternRegion.PushWorkArray();

            if (in_composite)
            {
                Composite(scaledMin, scaledMax);
            }
        }

        /// <summary>
        /// Fractions of region height to rows: 0.25 to 0.5 on 682 rows gives 170 to 341.
        /// </summary>
        public void Style(float in_min, float in_max, float in_topFeather, float in_bottomFeather, Patterns.PatternType in_pattern)
        {
            int min = Mathf.FloorToInt(in_min * PatternRegion.h);
            int max = Mathf.FloorToInt(in_max * PatternRegion.h);

            Style(min, max, in_topFeather, in_bottomFeather, StylePatterns[in_pattern]);
        }

        /// <summary>
        /// Paints the repeat pattern over [in_min, in_max) using the repeat texture with the brush
        /// feathered at each end. If the range reaches the root or end zone, those are redrawn too
        /// and the composite range is widened to cover them.
        /// </summary>
        private void Style(int in_min, int in_max, float in_topFeather, float in_bottomFeather, Patterns.Pattern in_pattern, bool in_composite = true)
        {
            TextureRegion repeater = in_pattern.repeat;

            int min = in_min;
            int max = in_max;

            int scaledMin = Mathf.Clamp(min, 0, PatternRegion.h);
            int scaledMax = Mathf.Clamp(max, 0, PatternRegion.h);

            // Set the work on the array
            PatternRegion.PrepareWorkRegion(0, scaledMin, PatternRegion.w, scaledMax - scaledMin);

            repeater.PrepareDefaultWorkRegion();
            // Example: PatternOffset 137, min 0 and repeat height 64 give phase 9, continuing the
            // pattern from before a cut.
            int repeatOffset = (PatternOffset + min) % repeater.h;
            if (repeatOffset < 0)
            {
                repeatOffset = repeater.h - 1 - repeatOffset;
            }

            // Uses the unclamped span, so a range partly outside the region keeps its feather
            // shape.
            TextureRegion.Brush feather = TextureRegion.GenerateYFeatherBrush(1, max - min, in_topFeather, in_bottomFeather);
            PatternRegion.ArrayBrush(repeater, feather, 0, min - scaledMin, repeatOffset, true);

            // Possibly
            if (scaledMax >= Length - in_pattern.root.h)
            {
                Root(in_pattern, false);
                scaledMax = Length;
            }

            // Possibly
            if (scaledMin < in_pattern.end.h)
            {
                Feather(in_pattern, false);
                scaledMin = 0;
            }

            if (in_composite)
            {
                Composite(scaledMin, scaledMax);
            }

            // Row r maps to width index Length - r, so the range [scaledMin, scaledMax) fills
            // indices Length - scaledMax to Length - scaledMin - 1.
            for (int i = Length - scaledMax, l = Length - scaledMin; i < l; ++i)
            {
                m_widths[i] = in_pattern.widths[i];
            }
        }

        /// <summary>
        /// Applies the pattern in a PatternBrush-tall band centred on the fractional position.
        /// </summary>
        public void Style(float in_pos, Patterns.PatternType in_pattern)
        {
            int min = Mathf.FloorToInt(in_pos * PatternRegion.h);

            Style(min, StylePatterns[in_pattern]);
        }

        /// <summary>
        /// Example: position 100 with a 32-row pattern brush paints rows 84 to 115. Unlike the
        /// range overload, the repeat phase here uses the clamped start row.
        /// </summary>
        private void Style(int in_pos, Patterns.Pattern in_pattern, bool in_composite = true)
        {
            TextureRegion repeater = in_pattern.repeat;

            int min = in_pos - (PatternBrush.h >> 1);
            int max = min + PatternBrush.h;

            int scaledMin = Mathf.Clamp(min, 0, PatternRegion.h);
            int scaledMax = Mathf.Clamp(max, 0, PatternRegion.h);

            int repeatOffset = (PatternOffset + scaledMin) % repeater.h;
            if (repeatOffset < 0)
            {
                repeatOffset = repeater.h - 1 + repeatOffset;
            }

            // Set the work on the array
            PatternRegion.PrepareWorkRegion(0, scaledMin, PatternRegion.w, scaledMax - scaledMin);

            repeater.PrepareDefaultWorkRegion();
            PatternRegion.ArrayBrush(repeater, PatternBrush, 0, min - scaledMin, repeatOffset, true);

            // Possibly
            if (scaledMax >= Length - in_pattern.root.h)
            {
                Root(in_pattern, false);
                scaledMax = Length;
            }

            // Possibly
            if (scaledMin < in_pattern.end.h)
            {
                Feather(in_pattern, false);
                scaledMin = 0;
            }

            if (in_composite)
            {
                Composite(scaledMin, scaledMax);
            }

            for (int i = Length - scaledMax, l = Length - scaledMin; i < l; ++i)
            {
                m_widths[i] = in_pattern.widths[i];
            }
        }

        /// <summary>
        /// Paints a gradient band centred on in_pos and extended upward by in_extend. Example: 682
        /// rows, pos 0.5, 64-row brush and extend 0.1 give min 309 (341 - 32), extend 68 and max
        /// 441.
        /// </summary>
        public void Colour(Color[] in_colors, bool in_stripe, float in_pos, float in_extend = 0f, bool in_composite = true)
        {
            TextureRegion.Brush brush = in_stripe ? ColourStripeBrush : ColourBrush;

            int min = Mathf.FloorToInt(in_pos * ColourRegion.h) - (brush.h >> 1);
            int extend = Mathf.FloorToInt(in_extend * ColourRegion.h);
            int max = min + extend + brush.h;

            int scaledMin = Mathf.Clamp(min, 0, ColourRegion.h);
            int scaledMax = Mathf.Clamp(max, 0, ColourRegion.h);

            ColourRegion.PrepareWorkRegion(0, scaledMin, ColourRegion.w, scaledMax - scaledMin);
            ColourRegion.ColorGradientBandBrush(in_colors, brush, 0, min - scaledMin, extend);

            ColourRegion.PushWorkArray();

            if (in_composite)
            {
                Composite(scaledMin, scaledMax);
            }
        }

        /// <summary>
        /// Fills whole rows between two fractions with a full-width feather brush, sized from the
        /// unclamped span so its feather stays in place when clamped.
        /// </summary>
        public void Colour(Color[] in_colors, float in_min, float in_max, float in_topFeather, float in_bottomFeather, bool in_composite = true)
        {
            int min = Mathf.FloorToInt(in_min * ColourRegion.h);
            int max = Mathf.FloorToInt(in_max * ColourRegion.h);

            int scaledMin = Mathf.Clamp(min, 0, ColourRegion.h);
            int scaledMax = Mathf.Clamp(max, 0, ColourRegion.h);;

            TextureRegion.Brush feather = TextureRegion.GenerateYFeatherBrush(ColourRegion.w, max - min, in_topFeather, in_bottomFeather);

            ColourRegion.PrepareWorkRegion(0, scaledMin, ColourRegion.w, scaledMax - scaledMin);
            ColourRegion.ColorGradientBandBrush(in_colors, feather, 0, min - scaledMin, 0);

            ColourRegion.PushWorkArray();

            if (in_composite)
            {
                Composite(scaledMin, scaledMax);
            }
        }

        /// <summary>
        /// Averages a single colour row. An in_pos of 1 gives min equal to the height, so both
        /// bounds clamp to it and the work region has zero rows.
        /// </summary>
        public Color GetAverageColour(float in_pos)
        {
            int min = Mathf.FloorToInt(in_pos * ColourRegion.h);
            int max = min + 1;

            int scaledMin = Mathf.Clamp(min, 0, ColourRegion.h);
            int scaledMax = Mathf.Clamp(max, 0, ColourRegion.h);

            ColourRegion.PrepareWorkRegion(0, scaledMin, ColourRegion.w, scaledMax - scaledMin);

            Color avg = ColourRegion.GetAverageColour();
            // Alpha is forced to 1, whatever the averaged alpha was.
            avg.a = 1f;

            return avg;
        }

        /// <summary>
        /// Recomposites every row: pattern is mixed with colour through an 8-entry gradient using
        /// the current texture indexer.
        /// </summary>
        public void Composite()
        {
            CompositeRegion.PrepareDefaultWorkRegion();
            ColourRegion.PrepareDefaultWorkRegion();
            PatternRegion.PrepareDefaultWorkRegion();

            CompositeRegion.CompositeWithColourLuminanceGradientPoint(PatternRegion, ColourRegion, k_colorGradientLength, m_textureIndexer, null, 0);
            CompositeRegion.PushWorkArray();
        }

        /// <summary>
        /// Rows are used as given; every caller inside Strand clamps them first.
        /// </summary>
        public void Composite(int in_min, int in_max)
        {
            CompositeRegion.PrepareWorkRegion(0, in_min, CompositeRegion.w, in_max - in_min);
            ColourRegion.PrepareWorkRegion(0, in_min, ColourRegion.w, in_max - in_min);
            PatternRegion.PrepareWorkRegion(0, in_min, PatternRegion.w, in_max - in_min);

            CompositeRegion.CompositeWithColourLuminanceGradientPoint(PatternRegion, ColourRegion, k_colorGradientLength, m_textureIndexer, null, 0);
            CompositeRegion.PushWorkArray();
        }

        /// <summary>
        /// Same as the row overload, but using fractions of each region's height.
        /// </summary>
        public void Composite(float in_min, float in_max)
        {
            CompositeRegion.PrepareWorkRegionNormalized(0f, in_min, 1f, in_max - in_min);
            ColourRegion.PrepareWorkRegionNormalized(0f, in_min, 1f, in_max - in_min);
            PatternRegion.PrepareWorkRegionNormalized(0f, in_min, 1f, in_max - in_min);

            CompositeRegion.CompositeWithColourLuminanceGradientPoint(PatternRegion, ColourRegion, k_colorGradientLength, m_textureIndexer, null, 0);
            CompositeRegion.PushWorkArray();
        }

        /// <summary>
        /// Maps 0 to 1 onto the width array, e.g. 0.5 over 682 entries gives index 340; values
        /// outside 0 to 1 throw.
        /// </summary>
        public float GetWidth(float in_pos)
        {
            return m_widths[(int)(in_pos * (m_widths.Length - 1))];
        }

        /// <summary>
        /// Captures styles, length, offset and widths; pixels are not included.
        /// </summary>
        public Data CreateData()
        {
            Data data = new Data();

            data.RootStyle = (int)RootStyle;
            data.EndStyle = (int)EndStyle;
            data.Length = Length;
            data.PatternOffset = PatternOffset;

            // Widths is a float[], but serialise it as one binary string for speed
            byte[] m_widthsAsBytes = new byte[System.Buffer.ByteLength(m_widths)];
            Buffer.BlockCopy(m_widths, 0, m_widthsAsBytes, 0, m_widthsAsBytes.Length);
            data.WidthsBase64 = Convert.ToBase64String(m_widthsAsBytes);

            return data;
        }

        /// <summary>
        /// Restores state fields only and leaves region pixels untouched. When the saved width
        /// count differs from this strand's row count, widths are resampled and Length and
        /// PatternOffset are scaled by the same ratio. It returns true on every path.
        /// </summary>
        public bool ApplyData(Data in_data)
        {
            RootStyle = (Patterns.PatternType)in_data.RootStyle;
            EndStyle = (Patterns.PatternType)in_data.EndStyle;
            Length = in_data.Length;
            PatternOffset = in_data.PatternOffset;

            int startHeightApply = 0;

            // Widths are first reset from the EndStyle curve, so missing or empty saved widths
            // still leave valid values.
            if (this.StylePatterns != null)
            {
                for (int i = startHeightApply; i < m_widths.Length; ++i)
                {
                    m_widths[i] = StylePatterns[EndStyle].widths[i];
                }
            }

            if (!string.IsNullOrEmpty(in_data.WidthsBase64))
            {
                byte[] widthsAsBytes = Convert.FromBase64String(in_data.WidthsBase64);
                // Four bytes per float.
                int widthsLoaded = widthsAsBytes.Length >> 2;
                float[] widths = new float[widthsLoaded];
                // We're storing floats (4 bytes), but we work in bytes -> Buffer.BlockCopy works in bytes so need to shift out
                Buffer.BlockCopy(widthsAsBytes, 0, widths, 0, widthsAsBytes.Length);

                // What if our widths don't align with our texture resolution?
                if (widthsLoaded == m_widths.Length)
                {
                    // The decoded array replaces m_widths outright.
                    m_widths = widths;
                }
                else
                {
                    // Example: 341 saved widths into 682 rows gives a scale of 2, doubling Length
                    // and PatternOffset.
                    float resampleScale = (float)m_widths.Length / (float)widths.Length;

                    // The step is the saved count divided by the current count: 0.5 in that
                    // example, so entry 3 samples position 1.5 and blends saved entries 1 and 2
                    // equally.
                    float step = (1f / (m_widths.Length)) * widths.Length;
                    float sample = 0f;

                    for (int i = 0; i < m_widths.Length; ++i)
                    {
                        int index = (int)sample;
                        float t = sample - index;
                        // Clamps the upper neighbour to the last saved entry so the final samples
                        // do not index past the end.
                        m_widths[i] = Mathf.Lerp(widths[index], widths[Mathf.Min(index + 1, widths.Length - 1)], t);
                        sample += step;
                    }

                    Length = Mathf.FloorToInt(Length * resampleScale);
                    PatternOffset = Mathf.FloorToInt(PatternOffset * resampleScale);
                }

            }

            return true;
        }

        /// <summary>
        /// Row-major index into a region's pixel array; H_MIRRORED reads x from the right, e.g. x 0
        /// of width 64 maps to 63. Unknown modes fall back to NORMAL.
        /// </summary>
        private Func<int, int, int, int, int> GetArrayIndexerForTextureMode(TextureMode mode)
        {
            switch (mode)
            {
                case TextureMode.NORMAL:
                default:
                    return (x, y, w, h) => y * w + x;
                case TextureMode.H_MIRRORED:
                    return (x, y, w, h) => y * w + (w - x - 1);
            }
        }

        private Func<int, int, int, int, int> m_textureIndexer;

        /// <summary>
        /// Styles are stored as enum integers, so reordering PatternType changes what saved data
        /// means.
        /// </summary>
        [System.Serializable]
        public class Data
        {
            public int RootStyle;
            public int EndStyle;
            public int Length;
            public int PatternOffset;
            public string WidthsBase64;
        }
    }

    // 
    // Reads pattern data from the custom texture's regions and caches for use across the instances of Strand
    // 
    public class Patterns
    {
        /// <summary>
        /// Each name, via ToString, is also the label of that style's regions in the pattern atlas,
        /// and COUNT sizes the pattern array, so names and order matter.
        /// </summary>
        public enum PatternType
        {
            Straight = 0,
            Toasted,
            Curly,
            Electrified,
            Braid,
            Wavy,
            Ponytail_Straight,
            Ponytail_Toasted,
            Ponytail_Curly,
            Ponytail_Electrified,
            Ponytail_Braid,
            Ponytail_Wavy,
            COUNT
        }

        /// <summary>
        /// Width-over-length curves per style, filled once in the static constructor; the instance
        /// constructor throws KeyNotFoundException for any style without an entry.
        /// </summary>
        public static readonly Dictionary<PatternType, AnimationCurve> k_styleCurves;
        public const PatternType k_defaultPattern = PatternType.Straight;
        /// <summary>
        /// Labels are name plus suffix, e.g. "Straight-Root", "Straight" and "Straight-End".
        /// </summary>
        private const string k_rootSuffix = "-Root";
        private const string k_repeatSuffix = "";
        private const string k_endSuffix = "-End";
        private Pattern[] m_patterns;
        private int m_strandHeight;

        // load the pattern data from the texture atlas
        public Patterns(CustomisableTexture in_patternAtlas, int in_strandWidth, int in_strandHeight, int in_referenceStrandWidth)
        {
            m_strandHeight = in_strandHeight;
            float invHeight = 1f / (m_strandHeight - 1);
            
            m_patterns = new Pattern[(int)PatternType.COUNT];

            for (int i = 0; i < m_patterns.Length; ++i)
            {
                string patternName = ((PatternType)i).ToString();

                Pattern p = new Pattern();
                p.type = (PatternType)i;
                // GetRegion may return null for a label missing from the atlas; the result is
                // stored without a check.
                p.root = in_patternAtlas.GetRegion(patternName + k_rootSuffix);
                p.repeat = in_patternAtlas.GetRegion(patternName + k_repeatSuffix);
                p.end = in_patternAtlas.GetRegion(patternName + k_endSuffix);

                AnimationCurve curve = k_styleCurves[p.type];
                p.widths = new float[m_strandHeight];
                for (int j = 0; j < m_strandHeight; ++j)
                {
                    p.widths[j] = curve.Evaluate(j * invHeight);
                }

                m_patterns[i] = p;
            }
        }

        /// <summary>
        /// Indexing with COUNT or any value outside the enum throws.
        /// </summary>
        public Pattern this[PatternType pattern]
        {
            get { return m_patterns[(int)pattern]; }
        }

        /// <summary>
        /// Wavy reuses Straight's key times and tangents with each value 1.6 times larger, and all
        /// six Ponytail styles share identical keyframes.
        /// </summary>
        static Patterns()
        {
            // static initialisation
            Dictionary<PatternType, AnimationCurve> styleCurves = new Dictionary<PatternType, AnimationCurve>();
            styleCurves.Add(PatternType.Straight, new AnimationCurve(new Keyframe(0f, 0.9f, 1.5589257f, 1.5589257f), new Keyframe(0.212f, 1.2f, 0.4026134f, 0.4026134f), new Keyframe(0.83f, 0.77f, -0.66667795f, -0.66667795f), new Keyframe(1f, 0.6f, -0.7529008f, -0.7529008f)));
            styleCurves.Add(PatternType.Toasted, new AnimationCurve(new Keyframe(0f, 1.65f, 1.5589257f, 1.5589257f), new Keyframe(0.15135947f, 1.8804916f, -0.008286501f, -0.008286501f), new Keyframe(1f, 1.4496018f, 0f, 0f)));
            styleCurves.Add(PatternType.Curly, new AnimationCurve(new Keyframe(0f, 1.5497416f, 0.7113065f, 0.7113065f), new Keyframe(1f, 1.3493181f, -0.064609684f, -0.064609684f)));
            styleCurves.Add(PatternType.Electrified, new AnimationCurve(new Keyframe(0f, 1.6992395f, 2.6716917f, 2.6716917f), new Keyframe(0.09904212f, 2.254343f, 0.26375985f, 0.26375985f), new Keyframe(1f, 1.3986875f, 0f, 0f)));
            styleCurves.Add(PatternType.Braid, new AnimationCurve(new Keyframe(0f, 2f, -0.0047683716f, -0.0047683716f), new Keyframe(1f, 1.3f, 0f, 0f)));
            styleCurves.Add(PatternType.Wavy, new AnimationCurve(new Keyframe(0f, 1.44f, 1.5589257f, 1.5589257f), new Keyframe(0.212f, 1.92f, 0.4026134f, 0.4026134f), new Keyframe(0.83f, 1.232f, -0.66667795f, -0.66667795f), new Keyframe(1f, 0.96f, -0.7529008f, -0.7529008f)));
            styleCurves.Add(PatternType.Ponytail_Straight, new AnimationCurve(new Keyframe(0.004000187f, 0.30040294f, 8.25f, 8.25f), new Keyframe(0.1836974f, 1.0039428f, 1.829818f, 1.829818f), new Keyframe(0.5518065f, 0.59882796f, -0.010293044f, -0.010293044f), new Keyframe(1f, 0.74923146f, 0.45590392f, 0.45590392f)));
            styleCurves.Add(PatternType.Ponytail_Toasted, new AnimationCurve(new Keyframe(0.004000187f, 0.30040294f, 8.25f, 8.25f), new Keyframe(0.1836974f, 1.0039428f, 1.829818f, 1.829818f), new Keyframe(0.5518065f, 0.59882796f, -0.010293044f, -0.010293044f), new Keyframe(1f, 0.74923146f, 0.45590392f, 0.45590392f)));
            styleCurves.Add(PatternType.Ponytail_Curly, new AnimationCurve(new Keyframe(0.004000187f, 0.30040294f, 8.25f, 8.25f), new Keyframe(0.1836974f, 1.0039428f, 1.829818f, 1.829818f), new Keyframe(0.5518065f, 0.59882796f, -0.010293044f, -0.010293044f), new Keyframe(1f, 0.74923146f, 0.45590392f, 0.45590392f)));
            styleCurves.Add(PatternType.Ponytail_Electrified, new AnimationCurve(new Keyframe(0.004000187f, 0.30040294f, 8.25f, 8.25f), new Keyframe(0.1836974f, 1.0039428f, 1.829818f, 1.829818f), new Keyframe(0.5518065f, 0.59882796f, -0.010293044f, -0.010293044f), new Keyframe(1f, 0.74923146f, 0.45590392f, 0.45590392f)));
            styleCurves.Add(PatternType.Ponytail_Braid, new AnimationCurve(new Keyframe(0.004000187f, 0.30040294f, 8.25f, 8.25f), new Keyframe(0.1836974f, 1.0039428f, 1.829818f, 1.829818f), new Keyframe(0.5518065f, 0.59882796f, -0.010293044f, -0.010293044f), new Keyframe(1f, 0.74923146f, 0.45590392f, 0.45590392f)));
            styleCurves.Add(PatternType.Ponytail_Wavy, new AnimationCurve(new Keyframe(0.004000187f, 0.30040294f, 8.25f, 8.25f), new Keyframe(0.1836974f, 1.0039428f, 1.829818f, 1.829818f), new Keyframe(0.5518065f, 0.59882796f, -0.010293044f, -0.010293044f), new Keyframe(1f, 0.74923146f, 0.45590392f, 0.45590392f)));

            k_styleCurves = styleCurves;
        }

        /// <summary>
        /// Root, repeat and end come from the pattern atlas, and widths holds one curve sample per
        /// strand row.
        /// </summary>
        public class Pattern
        {
            public TextureRegion root;
            public TextureRegion repeat;
            public TextureRegion end;
            public PatternType type;
            public float[] widths;
        }
    }

    /// <summary>
    /// Chooses the pixel index function a Strand uses when compositing.
    /// </summary>
    public enum TextureMode
    {
        NORMAL,
        H_MIRRORED
    }
}
