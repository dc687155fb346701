using System.Collections.Generic;
using LordeRix;
using UnityEngine;
using Spine.Unity;

//The only public interface to adding nails to a character. This is intended to replace CharacterNailPanel in the regular character manager. It's stand along,
//and contains all of the logic for creating, combining and painting nails onto a character. It doesn't know anything about UI. You just initialise it with the 
//character, and it does all the work. This is so that it can be utilised by the app and the designer. 
public class CharacterNails
{
    ///
    // Public enums.
    ///

    public enum Regions
    {
        /// <summary>
        /// Values double as indices into every per-finger array (Nails, Attachments, colour and
        /// display regions, bones, adjustments), so their order must match those arrays.
        /// </summary>
        THUMB = 0,
        INDEX_FINGER = 1,
        MIDDLE_FINGER = 2,
        RING_FINGER = 3,
        LITTLE_FINGER = 4,
        /// <summary>
        /// COUNT means no finger is being edited; every method that indexes by region must check
        /// for it first.
        /// </summary>
        COUNT = 5
    }

    ///
    // Public classes.
    ///
    public class Data
    {
        public class Nail
        {
            public string Shape;
            public string Tip;
            public CharacterAttachments.Data Attachments;

            public Nail()
            {
            }

            /// <summary>
            /// Copies one nail; the Attachments are duplicated, so editing a copy's bones leaves
            /// the source untouched. Assumes in_nail.Attachments is set.
            /// </summary>
            public Nail( Nail in_nail )
            {
                Shape = in_nail.Shape;
                Tip = in_nail.Tip;
                Attachments = new CharacterAttachments.Data( in_nail.Attachments );
            }


            /// <summary>
            /// Points every accessory and sticker at one bone, so a design copied from another
            /// finger sits on this finger. Null lists are skipped.
            /// </summary>
            public void RenameAttachmentBones( string in_bone )
            {
                if( Attachments != null )
                {
                    if( Attachments.accessories != null )
                    {
                        for( int i = 0; i < Attachments.accessories.Count; i++ )
                        {
                            Attachments.accessories[ i ].boneName = in_bone;
                        }
                    }

                    if( Attachments.stickers != null )
                    {
                        for( int i = 0; i < Attachments.stickers.Count; i++ )
                        {
                            Attachments.stickers[ i ].boneName = in_bone;
                        }
                    }
                }
            }
        }

        // Public members.
        public Nail[] Nails;

        public Data()
        {
        }

        /// <summary>
        /// Copies each nail, so Data handed out or taken in never shares Nail objects with m_data.
        /// in_data.Nails must not be null.
        /// </summary>
        public Data( Data in_data )
        {
            Nails = new Nail[ in_data.Nails.Length ];
            for( int i = 0; i < Nails.Length; i++ )
            {
                Nails[ i ] = new Nail( in_data.Nails[ i ] );
            }
        }
    }

    // Publics.
    public bool FullCompositeRequired { get; private set; }
    public CharacterAttachments[] Attachments { get; private set; } // Stickers and accessories on the nails.

    /// <summary>
    /// The texture set must hold the five regions named in k_regionNames before this runs, because
    /// CreateWorkingTexture reads them straight away.
    /// </summary>
    public CharacterNails( CharacterHandAvatar in_avatar, HandTextureSet textureSet )
    {
        // The serial makes each instance's texture reference label unique, so one instance
        // releasing its references leaves another's alone.
        m_serial = m_nextSerial++;
        m_avatar = in_avatar;
        m_characterName = m_avatar.Char.Name;
        m_textureSet = textureSet;

        CreateWorkingTexture();
        CreateNailAttachmentArray();
    }

    // publics.
    public void AddReferenceToTextures( string in_label )
    {
        CustomisableTextureService ctService = GlobalDirector.Service<CustomisableTextureService>();
        if( m_persistentTexture != null )
        {
            ctService.AddTextureReference( m_persistentTexture, in_label );
        }
    }

    public void ReduceTextures()
    {
        if( m_persistentTexture != null )
        {
            m_persistentTexture.ConvertToHalfSizeReadOnly();
        }
    }

    /// <summary>
    /// Editing is reset to COUNT afterwards, which also releases the shape and tip textures held
    /// for the active finger.
    /// </summary>
    public void UnloadTextures()
    {
        // We need to remove the node that defines how this whole thing will render.
        CustomisableTextureService ctService = GlobalDirector.Service<CustomisableTextureService>();

        // remove the references we made
        ctService.RemoveTextureReference( m_persistentTexture, GetLabelForReference() );
        m_persistentTexture = null;

        SetActiveEditingRegion( Regions.COUNT );
    }

    public void CreateNailAttachmentArray()
    {
        Attachments = new CharacterAttachments[ (int)Regions.COUNT ];
        for( int i = 0; i < (int)Regions.COUNT; i++ )
        {
            Attachments[ i ] = new CharacterAttachments( CharacterAttachments.AttachmentPolicy.ALLOW_ALL );
        }
    }

    /// <summary>
    /// Switching finger loads that finger's shape and tip and points the colour and display regions
    /// at its slice. COUNT releases them all. Setting the same region again does nothing. m_data
    /// must already hold five nails.
    /// </summary>
    public void SetActiveEditingRegion( Regions in_region )
    {
        if( m_editingRegion != in_region )
        {
            m_editingRegion = in_region;
            if( m_editingRegion == Regions.COUNT )
            {
                ClearEditingShape();
                ClearEditingTip();
                m_editingColourRegion = null;
                m_editingDisplayRegion = null;
            }
            else
            {
                SetEditingShape( m_data.Nails[ (int)m_editingRegion ].Shape );
                SetEditingTip( m_data.Nails[ (int)m_editingRegion ].Tip );
                m_editingColourRegion = m_nailColourRegions[ (int)m_editingRegion ];
                m_editingDisplayRegion = m_nailDisplayRegions[ (int)m_editingRegion ];
            }
        }
    }

    public Regions GetActiveEditingRegion()
    {
        return m_editingRegion;
    }

    public TextureRegion GetActiveEditingDisplayRegion()
    {
        return m_editingDisplayRegion;
    }

    public TextureRegion GetActiveEditingColourRegion()
    {
        return m_editingColourRegion;
    }

    public TextureRegion GetActiveEditingShapeRegion()
    {
        return m_editingShapeRegion;
    }

    public TextureRegion GetActiveEditingTipRegion()
    {
        return m_editingTipRegion;
    }

    /// <summary>
    /// Makes each finger active in turn so Composite can redraw it, then restores the finger that
    /// was active before. When that was COUNT, the shape and tip textures are released again.
    /// </summary>
    public void RefreshAllNailDisplayTextureRegions()
    {
        Regions activeEditingRegion = m_editingRegion;
        for( int i = 0; i < (int)Regions.COUNT; i++ )
        {
            SetActiveEditingRegion( (Regions)i );
            Composite();
        }
        SetActiveEditingRegion( activeEditingRegion );
    }

    // True if we updated to a new shape.
    public bool SetEditingShape( string in_shape )
    {
        // Throws if the bank has no entry for in_shape. The early return compares texture names to
        // image names, so two keys that share an image count as already selected.
        NailsData shapeData = NailsBank.GetInstance().Nails[ in_shape ];

        if( m_editingShape != null )
        {
            if( m_editingShape.Name == shapeData.Image )
            {
                // Already selected
                return true;
            }
        }
        CustomisableTextureService ctService = GlobalDirector.Service<CustomisableTextureService>();
        if( m_editingShape != null )
        {
            ctService.RemoveTextureReference( m_editingShape, GetLabelForReference() );
            m_editingShape = null;
            m_editingShapeRegion = null;
        }

        // The shape path is used for both load arguments, with the .bytes extension on each.
        string path = k_nailShapeImagePathPrefix + shapeData.Image;
        m_editingShape = ctService.CreateOrLoadCustomisableTexture( GetLabelForReference(), path + ".bytes", path + ".bytes", null, CustomisableTexture.AccessType.READ_WRITE );

        // Shapes are resampled to one finger's slice size so Composite can read shape, tip and
        // colour at the same coordinates.
        if( m_editingShape.w != m_regionWidth || m_editingShape.h != m_regionHeight )
        {
            m_editingShape.ResampleTextureWithSize( m_regionWidth, m_regionHeight, null );
        }

        m_editingShapeRegion = m_editingShape.CreateOrGetRegion( 0, 0, m_editingShape.w, m_editingShape.h, "Shape", false );

        FullCompositeRequired = true;

        // Writes to the active finger, so m_editingRegion must not be COUNT here.
        m_data.Nails[ (int)m_editingRegion ].Shape = in_shape;

        return true;
    }

    public void ClearEditingShape()
    {
        CustomisableTextureService ctService = GlobalDirector.Service<CustomisableTextureService>();
        if( m_editingShape != null )
        {
            ctService.RemoveTextureReference( m_editingShape, GetLabelForReference() );

            m_editingShape = null;
            m_editingShapeRegion = null;
        }
    }

    // True if we updated to a new tip.
    public bool SetEditingTip( string in_tip )
    {
        // Follows the same rules as SetEditingShape: throws on an unknown key, and the early
        // return compares image names.
        NailsData tipData = NailsBank.GetInstance().Nails[ in_tip ];

        if( m_editingTip != null )
        {
            if( m_editingTip.Name == tipData.Image )
            {
                // Already selected
                return true;
            }
        }
        CustomisableTextureService ctService = GlobalDirector.Service<CustomisableTextureService>();
        if( m_editingTip != null )
        {
            ctService.RemoveTextureReference( m_editingTip, GetLabelForReference() );
            m_editingTip = null;
            m_editingTipRegion = null;
        }

        string path = k_nailTipImagePathPrefix + tipData.Image;
        m_editingTip = ctService.CreateOrLoadCustomisableTexture( GetLabelForReference(), path + ".bytes", path + ".bytes", null, CustomisableTexture.AccessType.READ_WRITE );

        if( m_editingTip.w != m_regionWidth || m_editingTip.h != m_regionHeight )
        {
            m_editingTip.ResampleTextureWithSize( m_regionWidth, m_regionHeight, null );
        }

        m_editingTipRegion = m_editingTip.CreateOrGetRegion( 0, 0, m_editingTip.w, m_editingTip.h, "Tip", false );

        // Only the base tip gets the skin gradient fill. If the character has no Skin entry, the
        // loaded image is left as it is.
        if( in_tip == k_baseNailTip )
        {
            Dictionary<string, string> avatarData = HandMetaData.GetInstance().GetCharacterData( m_characterName );
            // We start with a default tip colour, using the skin gradient, if valid.
            if( avatarData.ContainsKey( "Skin" ) == true )
            {
                m_editingTipRegion.PrepareDefaultWorkRegion();
                m_editingTipRegion.ColorGradientFill( m_editingTipRegion, ColourGradientBank.GetInstance().GetGradient( avatarData[ "Skin" ] ).Colors );
                m_editingTipRegion.PushWorkArray( true );
            }
        }

        FullCompositeRequired = true;
        m_data.Nails[ (int)m_editingRegion ].Tip = in_tip;

        return true;
    }

    public void ClearEditingTip()
    {
        CustomisableTextureService ctService = GlobalDirector.Service<CustomisableTextureService>();
        if( m_editingTip != null )
        {
            ctService.RemoveTextureReference( m_editingTip, GetLabelForReference() );
            m_editingTip = null;
            m_editingTipRegion = null;
        }
    }

    /// <summary>
    /// The work array is discarded first so the transparent fill covers the whole region rather
    /// than a pending work area.
    /// </summary>
    public void ClearFullEditingColourRegion()
    {
        m_editingColourRegion.DiscardWorkArray();
        m_editingColourRegion.BlitColourToFullRegion( new Color32( 0, 0, 0, 0 ) );
    }

    /// <summary>
    /// Clones the active finger's shape, tip, attachments and paint onto the other four fingers,
    /// then recomposites all five. Must not be called while the active region is COUNT.
    /// </summary>
    public void CopyEditingRegionToAllRegions()
    {
        Data.Nail editingNail = m_data.Nails[ (int)m_editingRegion ];
        m_editingColourRegion.PrepareDefaultWorkRegion();

        // The weird flattening of the region is so that we preserve the work region with corrects alphas. If we don't do this then non-work pixels
        // will bleed out with zero alpha.
        for( int i = 0; i < m_nailColourRegions.Length; i++ )
        {
            if( i != (int)m_editingRegion )
            {
                // A fresh copy per finger, so the fingers share no attachment data after the copy.
                m_data.Nails[ i ] = new Data.Nail( editingNail );
                m_data.Nails[ i ].RenameAttachmentBones( k_regionBones[ i ] );

                // You can't copy-form a textureregion with a custom work-array. Only discard on the active editing reigon.
                m_nailColourRegions[ i ].PushWorkArray( true );
                // We do a fill onto the full region. We could just override the work array, but could have 
                // undesired effect on undo actions. I'm not certain, and it's just a preference. It allows
                // us to leave everything else as-is, so we only adjust the fill texture, and pushing it backto 
                // its' work array. 
                m_nailColourRegions[ i ].CopyFrom( m_editingColourRegion );
            }
        }

        RefreshAllNailDisplayTextureRegions();
    }

    /// <summary>
    /// Recomposites the whole active finger and clears FullCompositeRequired. The display, colour,
    /// shape and tip regions must all be set.
    /// </summary>
    public void Composite()
    {
        Composite( 0, 0, m_editingDisplayRegion.w, m_editingDisplayRegion.h );
        FullCompositeRequired = false;
    }

    /// <summary>
    /// Only the given rectangle is recomposited, so one paint stroke updates just the area it
    /// touched. All four regions use the same rectangle because they are the same size.
    /// </summary>
    public void Composite( int in_x, int in_y, int in_w, int in_h )
    {
        m_editingColourRegion.PrepareWorkRegion( in_x, in_y, in_w, in_h, false );
        m_editingShapeRegion.PrepareWorkRegion( in_x, in_y, in_w, in_h, false );
        m_editingTipRegion.PrepareWorkRegion( in_x, in_y, in_w, in_h, false );
        m_editingDisplayRegion.PrepareWorkRegion( in_x, in_y, in_w, in_h, false );
        m_editingDisplayRegion.CompositeForegroundBackgroundShape( m_editingColourRegion, m_editingTipRegion, m_editingShapeRegion );
        m_editingDisplayRegion.PushWorkArray( false );
    }

    // Paints onto the current editingColourRegion. 
    public void Paint( Color[] in_colors, TextureRegion.Brush in_brush, Vector2 in_pos, Vector2 in_end, float in_brushStep )
    {
        // in_pos and in_end arrive normalised to 0..1 and are scaled to pixels. For example, 0.5
        // on a 128-wide region gives x = 64.
        in_pos.x *= m_editingColourRegion.w;
        in_pos.y *= m_editingColourRegion.h;
        in_end.x *= m_editingColourRegion.w;
        in_end.y *= m_editingColourRegion.h;

        int startX = Mathf.FloorToInt( in_pos.x );
        int startY = Mathf.FloorToInt( in_pos.y );
        int endX = Mathf.FloorToInt( in_end.x );
        int endY = Mathf.FloorToInt( in_end.y );

        // The bounding box is padded by half the brush on each side. For example, a 16-wide brush
        // from x 10 to 30 spans 2..38 before clamping.
        int minX = Mathf.Min( startX, endX ) - ( in_brush.w >> 1 );
        int minY = Mathf.Min( startY, endY ) - ( in_brush.h >> 1 );
        int maxX = Mathf.Max( startX, endX ) + ( in_brush.w >> 1 );
        int maxY = Mathf.Max( startY, endY ) + ( in_brush.h >> 1 );
        int clampedMinX = Mathf.Clamp( minX, 0, m_editingColourRegion.w );
        int clampedMaxX = Mathf.Clamp( maxX, 0, m_editingColourRegion.w );
        int clampedMinY = Mathf.Clamp( minY, 0, m_editingColourRegion.h );
        int clampedMaxY = Mathf.Clamp( maxY, 0, m_editingColourRegion.h );

        m_editingColourRegion.PrepareWorkRegion( clampedMinX, clampedMinY, ( clampedMaxX - clampedMinX ), ( clampedMaxY - clampedMinY ), false );
        m_editingShapeRegion.PrepareWorkRegion( clampedMinX, clampedMinY, ( clampedMaxX - clampedMinX ), ( clampedMaxY - clampedMinY ), false );

        float distance = Vector2.Distance( in_pos, in_end );
        // I'd rather take longer to complete the stroke than apply the colour too roughly.
        float brushSteps = distance / Mathf.Max( in_brushStep, 1.0f );
        // A zero-length stroke gives 0 dabs, so nothing is painted, although Composite still runs.
        int numDabs = Mathf.CeilToInt( brushSteps );

        if( in_colors != null )
        {
            float dabLerp = 0.0f;
            // With n dabs the lerp goes 0, 1/(n-1) … 1, so both ends of the stroke get a dab.
            float stepSize = numDabs == 1 ? 0.0f : 1.0f / ( numDabs - 1 );
            Vector2 dabPosition;

            for( int i = 0; i < numDabs; i++ )
            {
                dabPosition = Vector2.Lerp( in_pos, in_end, dabLerp );
                // Only in_colors[4] is used, so the array needs at least five entries. Dab
                // positions are offset by the clamped origin because they are relative to the work
                // region.
                m_editingColourRegion.ColorBrush( in_colors[ 4 ], in_brush, Mathf.FloorToInt( dabPosition.x ) - ( in_brush.w >> 1 ) - clampedMinX, Mathf.FloorToInt( dabPosition.y ) - ( in_brush.h >> 1 ) - clampedMinY );
                dabLerp += stepSize;
            }
        }
        else
        {
            // A null colour array means erase instead of paint.
            float dabLerp = 0.0f;
            float stepSize = numDabs == 1 ? 0.0f : 1.0f / ( numDabs - 1 );
            Vector2 dabPosition;

            for( int i = 0; i < numDabs; i++ )
            {
                dabPosition = Vector2.Lerp( in_pos, in_end, dabLerp );
                m_editingColourRegion.EraserBrush( in_brush, Mathf.FloorToInt( dabPosition.x ) - ( in_brush.w >> 1 ) - clampedMinX, Mathf.FloorToInt( dabPosition.y ) - ( in_brush.h >> 1 ) - clampedMinY );
                dabLerp += stepSize;
            }
        }

        Composite( clampedMinX, clampedMinY, ( clampedMaxX - clampedMinX ), ( clampedMaxY - clampedMinY ) );
    }

    // Sets the attachment data for an individual region. The attachment data is stored in the data, so returned in CreateData.
    public void SetAttachmentDataForActiveEditingRegion( CharacterAttachments.Data in_data )
    {
        if( m_editingRegion == Regions.COUNT )
        {
            return;
        }
        // Stores the reference without copying it, so later changes to in_data show up in m_data.
        // Nothing is rebuilt until RebuildAttachments runs.
        m_data.Nails[ (int)m_editingRegion ].Attachments = in_data;
    }

    // This gathers all the attachment data, and passes it into the attachment sets for each region.
    public void RebuildAttachmentsForAllRegions()
    {
        for( int i = 0; i < (int)Regions.COUNT; i++ )
        {
            RebuildAttachments( (Regions)i );
        }
    }

    public void RebuildAttachments( Regions in_region )
    {
        Attachments[ (int)in_region ].ApplyData( m_data.Nails[ (int)in_region ].Attachments, m_avatar );
        // Each finger's per-region offset and scale is applied after the data, which fits the
        // attachments to that nail.
        Attachments[ (int)in_region ].AdjustAll( k_regionAdjustments[ (int)in_region ] ); 
    }

    // Updates all the child attachments in all the regions.
    public void UpdateAttachments()
    {
        for( int i = 0; i < (int)Regions.COUNT; i++ )
        {
            Attachments[ i ].UpdateAttachments();
        }
    }

    public void EnableAttachments( bool in_show )
    {
        for( int i = 0; i < (int)Regions.COUNT; i++ )
        {
            Attachments[ i ].EnableAttachments( in_show );
        }
    }

    public void SetSortingOrder( int in_order )
    {
        for( int i = 0; i < (int)Regions.COUNT; i++ )
        {
            Attachments[ i ].SetSortingOrder( in_order );
        }
    }

    // This returns all the data that is driving what's displayed on the character and the editor.
    public Data CreateData()
    {
        return new Data( m_data );
    }

    // Get a Data structure with default data.
    public static Data CreateDefaultData()
    {
        List<string> shapes;
        // TryGetValue leaves the list null when the category is missing, so shapes[0] or tips[0]
        // would throw. Each category needs at least one entry.
        NailsBank.GetInstance().NailsByCategory.TryGetValue( NailsCategory.NAIL_SHAPE, out shapes );
        List<string> tips;
        NailsBank.GetInstance().NailsByCategory.TryGetValue( NailsCategory.NAIL_TIPS, out tips );

        Data defaultData = new Data();
        defaultData.Nails = new Data.Nail[ 5 ];
        for( int i = 0; i < 5; i++ ) 
        {
            defaultData.Nails[ i ] = new Data.Nail();
            defaultData.Nails[ i ].Shape = shapes[ 0 ];
            defaultData.Nails[ i ].Tip = tips[ 0 ];
            defaultData.Nails[ i ].Attachments = new CharacterAttachments.Data();
        }

        return defaultData;
    }

    // Returns true if the structure is valid, and we have applied all changes.
    public bool ApplyData( Data data )
    {
        // The data is copied in, so the caller can keep changing its own Data without affecting
        // this one. The active finger's textures are not reloaded here.
        m_data = new Data( data );
        return true;
    }

    // This returns the nail info for a specific region.
    public Data.Nail GetDataForRegion( Regions in_region )
    {
        if( in_region == Regions.COUNT )
        {
            return null;
        }
        return m_data.Nails[ (int)in_region ];
    }

    // This tells the texture system to serialise the current textures to persistent assets.
    public void SaveTexture()
    {
        m_persistentTexture.SavePersistentTexture();
    }

    public void ApplyLoadedTexture()
    {
    }

    public TextureRegion GetDisplayRegion( Regions in_region )
    {
        if( in_region == Regions.COUNT )
        {
            return null;
        }
        return m_nailDisplayRegions[ (int)in_region ];
    }

    public static string GetBoneForRegion( Regions in_region )
    {
        if( in_region == Regions.COUNT )
        {
            return string.Empty;
        }
        return k_regionBones[ (int)in_region ];
    }

    /// <summary>
    /// Wraps from THUMB round to LITTLE_FINGER. GetRegionToRight wraps the other way.
    /// </summary>
    public static Regions GetRegionToLeft( Regions in_region )
    {
        int regionIndex = (int)in_region;
        regionIndex--;
        if( regionIndex < 0 )
        {
            regionIndex = (int)Regions.LITTLE_FINGER;
        }
        return (Regions)regionIndex;
    }

    public static Regions GetRegionToRight( Regions in_region )
    {
        int regionIndex = (int)in_region;
        regionIndex++;
        if( regionIndex >= (int)Regions.COUNT )
        {
            regionIndex = (int)Regions.THUMB;
        }
        return (Regions)regionIndex;
    }

    ///
    // Privates.
    ///

    // Privates.
    private string GetLabelForReference()
    {
        return "CharacterNails" + m_serial;
    }

    // This creates the CustomisableTexture that we'll use to render all the 5 nail images into.
    private void CreateWorkingTexture()
    {
        CustomisableTextureService ctService = GlobalDirector.Service<CustomisableTextureService>();
        // We need to work with textures the size of the largest images. Each of the individual tips and shapes will be scaled to this size.
        int largestWidth = 0;
        // largestWidth is worked out, but the slice size is taken from the first region only.
        for( int i = 0; i < k_regionNames.Length; i++ )
        {
            TextureRegion region = m_textureSet.GetRegionWithName( k_regionNames[ i ] );
            m_nailDisplayRegions[ i ] = region;
            largestWidth = Mathf.Max( largestWidth, region.w );
        }
        TextureRegion tempRegion = m_nailDisplayRegions[ 0 ];
        m_regionWidth = tempRegion.w;
        m_regionHeight = tempRegion.h;

        string persistentTextureName = Character.GetNailsTexturePersistenceFileName( m_avatar.Char ) + m_characterName + ".png";
        // One strip holds all five fingers side by side. For example, 100x80 regions give a 500x80
        // texture that starts transparent.
        m_persistentTexture = ctService.CreateOrLoadCustomisableTexture( GetLabelForReference(), m_regionWidth * (int)Regions.COUNT, m_regionHeight, persistentTextureName, persistentTextureName, new Color32( 0, 0, 0, 0 ) );

        for( int i = 0; i < (int)Regions.COUNT; i++ )
        {
            // Finger i takes the slice starting at x = i * width, in the same order as Regions.
            m_nailColourRegions[ i ] = m_persistentTexture.CreateOrGetRegion( i * m_regionWidth, 0, m_regionWidth, m_regionHeight, "NailColour" + i, false );
        }
    }

    ///
    // Privates.
    ///
    private int m_serial;
    private static int m_nextSerial = 0; // Debugging aid. Serial numbers generated objects in a single creation thread.
    private CharacterNails.Data m_data = new CharacterNails.Data();
    private HandTextureSet m_textureSet;

    // TImes when we're making reference or changes to textures in this class.
    private CustomisableTexture m_persistentTexture; // Consumes lots of memory, should be released when unused.
    private CharacterHandAvatar m_avatar;
    private string m_characterName;
    private CustomisableTexture m_editingShape;
    private CustomisableTexture m_editingTip;
    private TextureRegion m_editingShapeRegion;
    private TextureRegion m_editingTipRegion;
    private TextureRegion m_editingColourRegion;
    private TextureRegion m_editingDisplayRegion;
    private int m_regionWidth;
    private int m_regionHeight;
    private TextureRegion[] m_nailDisplayRegions = new TextureRegion[ 5 ];
    // The ratio at scale below fits these multi-area regions to the nail art. Adjust scale here if needed.
    private Attachment.Adjustment[] k_regionAdjustments = new Attachment.Adjustment[ 5 ]
    {
        new Attachment.Adjustment(new Vector3( -0.13f, 0.17f, 0f ), Quaternion.identity, new Vector3( 0.808f, 1.000f, 1.0f ) ),
        new Attachment.Adjustment(new Vector3( -0.02f, 0.07f, 0f ), Quaternion.identity, new Vector3( 0.936f, 1.000f, 1.0f ) ),
        new Attachment.Adjustment(new Vector3( 0.000381f, 0.08652f, 0f ), Quaternion.identity, new Vector3( 1.012f, 1.081f, 1.0f ) ),
        new Attachment.Adjustment(new Vector3( 0.000889f, 0.106365f, 0f ), Quaternion.identity, new Vector3( 0.893f, 0.955f, 1.0f ) ),
        new Attachment.Adjustment(new Vector3( 0.0f, 0.0f, 0f ), Quaternion.identity, new Vector3( 0.700f, 0.750f, 1.0f ) ),
    };
    private TextureRegion[] m_nailColourRegions = new TextureRegion[ 5 ];
    private Regions m_editingRegion = Regions.COUNT;

    private static readonly string[] k_regionNames = new string[ 5 ] { "nail_round_large_outline_Duplicate", "nail_oval_large_outline", "nail_round_large_outline", "nail_almond_large_outline", "nail_square_large_outline" };
    private static readonly string[] k_regionBones = new string[ 5 ] { "thumb_bone_tip", "index_bone_tip", "middle_bone_tip", "ring_bone_tip", "little_bone_tip" };

	// Paths for Nails images
	private const string k_nailShapeImagePathPrefix = "CharacterTextures/nails/shape/";
	private const string k_nailTipImagePathPrefix = "CharacterTextures/nails/tips/";

    private const string k_baseNailTip = "pattern_base";
    public const int k_nailCount = 5;
}
