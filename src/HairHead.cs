/*
 * Manages the HairRoot children of a head object. It builds or reuses roots from the character's
 * HairData, creates their strands, and saves head and root state back to JSON and textures. Init
 * must run after SetAvatar or SetCharacter, since it reads Char.HairData and Char.Char. Each
 * Update counts down the initial full-damping frames, recomputes the head angle, the scales
 * linking scene and avatar space and the inverse clipper scales, then re-sorts roots in the active
 * sorting window. Draw order is faked by writing each root's local z from per-strand-type passive
 * and active lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;
using LordeRix;

//Contains the lead in strands, which are then mirrored over to create the rest of the strands
public class HairHead : MonoBehaviour
{
    /// <summary>
    /// Chooses how Init gets its roots. DATA_ONLY deletes the found roots and rebuilds them from
    /// data, leaving Roots null when there is no data. DATA_THEN_EXISTING rebuilds only when data
    /// exists and otherwise keeps the found roots. EXISTING_ONLY keeps the found roots and applies
    /// any data to them.
    /// </summary>
    public enum RootInstantiationMode
    {
        EXISTING_ONLY,
        DATA_ONLY,
        DATA_THEN_EXISTING,
    }

    /// <summary>
    /// Snapshot written by CreateData and read by ApplyData. Roots is keyed by each root's
    /// HairIndex as a string, and the clipper fields are only read back when RootClippersStored is
    /// true.
    /// </summary>
    public class Data
	{
		public Dictionary< string , HairRoot.Data > Roots;
		public bool RootClippersStored = false;
		public Vector2 InnerRootClipperOrigin;
		public float InnerRootClipperRadius;
		public Vector2 InnerRootClipperScale;
		public float InnerRootClipperDivergence;
		public Vector2 OuterRootClipperOrigin;
		public float OuterRootClipperRadius;
		public Vector2 OuterRootClipperScale;
        public float LockedHairStiffnessAtRoot = 0.05f;
        public float LockedHairStiffnessAttenuation = 0.8f;
        public float LockedHairVelocityDamping = 0.9f;

        /// <summary>
        /// Copies an AnimationCurve's keys into plain fields and rebuilds one in AsAnimationCurve.
        /// Only time, value, both tangents and tangentMode survive the round trip, and keys must be
        /// set before AsAnimationCurve is called.
        /// </summary>
        public class Curve
        {
            public Keyframe[] keys;

            public Curve(){}

            public Curve( AnimationCurve in_ac )
            {
                keys = new Keyframe[ in_ac.keys.Length ];
                
                for( int i = 0; i < in_ac.keys.Length; i++ )
                {
                    keys[i] = new Keyframe( in_ac.keys[i] );
                }
            }

            public AnimationCurve AsAnimationCurve()
            {
                UnityEngine.Keyframe[] animationCurve = new UnityEngine.Keyframe[ keys.Length ];
                
                for( int i = 0; i < keys.Length; i++ )
                {
                    animationCurve[i].time = keys[i].time;
                    animationCurve[i].value = keys[i].value;
                    animationCurve[i].inTangent = keys[i].inTangent;
                    animationCurve[i].outTangent = keys[i].outTangent;
                    animationCurve[i].tangentMode = keys[i].tangentMode;
                }

                AnimationCurve ac = new AnimationCurve( animationCurve );

                return ac;
            }

            public class Keyframe
            {
                public float time;
                public float value;
                public float inTangent;
                public float outTangent;
                public int tangentMode;
                
                public Keyframe(){}

                public Keyframe( UnityEngine.Keyframe in_kf )
                {
                    time = in_kf.time;
                    value = in_kf.value;
                    inTangent = in_kf.inTangent;
                    outTangent = in_kf.outTangent;
                    tangentMode = in_kf.tangentMode;
                }
            }
        }
	}

    /// <summary>
    /// MotionDamping reports this while the full-damping frame counter is nonzero, and otherwise
    /// the value set by SetNormalMotionDamping.
    /// </summary>
    public const float k_fullMotionDamping = 1.0f;
    public const float k_partialMotionDamping = 0.8f;
    public const float k_noMotionDamping = 0.0f;
    /// <summary>
    /// Number of Update calls after creation during which MotionDamping stays at full damping.
    /// </summary>
    public const int k_initialFullDampingFrames = 10;
    /// <summary>
    /// For fixed hair, the length passed to each strand is max(k_fixedEffectMinimumLength, root
    /// length minus this). A root of length 15 gets 7, and one of length 9 gets 2.
    /// </summary>
    public const float k_fixedEffectTipAllowanceLength = 8.0f;
    public const float k_fixedEffectMinimumLength = 2.0f;

	//Properties
	public bool SelfInitialize = true;
	public bool UseExistingRoots = true;

	public string TemplateFile;
	public string Name;
    public string StyleAtlas;

    /// <summary>
    /// Null until FindRoots or CreateRootsFromData runs, and null again after DeleteRoots.
    /// CreateData, ApplyData with roots, MirrorRoots and the strand builders index it without a
    /// null check.
    /// </summary>
    private HairRoot[]      Roots       = null;

    private HairStubble     m_stubble       = null;

    [SerializeField]
    private Material        m_hairMaterialReference;

    public Vector3 AvatarRelativeScale { get; private set; }
    public Vector3 SceneRelativeScale { get; private set; }
    public float WorldToHairSpace { get; private set; }

	//Runtime properties
	public HairTextureSet	Tex			{ get; private set; }
	public bool				ReadOnly	{ get; private set; }
	public Material			HairMaterial { get; private set; }

	public ExtendedTaggedResources.Levels ResourceLevel { get; private set; }

	public CharacterAvatar Avatar { get; private set; }
    public Character Char { get; private set; }
    public float Angle { get; private set; }

    public bool UseRootClipping { get; private set; }

    /// <summary>
    /// Example: with the counter at 3 this gives 1.0. Once Update has brought it to 0, it gives the
    /// normal value, which is 0.8 unless changed.
    /// </summary>
    public float MotionDamping { get { return (m_fullMotionDampingFrames != 0) ? k_fullMotionDamping : m_normalMotionDamping; } }

    public bool Fixed { get; private set; }

	//Root clipper
	public Vector2 InnerRootClipperOrigin = Vector2.zero;
	public float InnerRootClipperRadius = 0.0f;
	public Vector2 InnerRootClipperScale = Vector2.one;
	public Vector2 InnerRootClipperScaleInv = Vector2.one;
	public float InnerRootClipperDivergence = 0.0f;
	
	public Vector2 OuterRootClipperOrigin = Vector2.zero;
	public float OuterRootClipperRadius = 0.0f;
	public Vector2 OuterRootClipperScale = Vector2.one;
	public Vector2 OuterRootClipperScaleInv = Vector2.one;
	
	//Global variables that are applied to the HairRoot's HairStrands
	private int m_fullMotionDampingFrames = k_initialFullDampingFrames;
	private float m_normalMotionDamping = k_partialMotionDamping;
	public float LockedHairStiffnessAtRoot = 0.05f;
	public float LockedHairStiffnessAttenuation = 0.8f;
	public float LockedHairVelocityDamping = 0.9f;
	
	//Sorting order
	//These values are used to hack the draw order of the hair so long hair doesn't always rise above short hair
	private List<HairRoot>[]				m_activeSorting				= new List<HairRoot>[3];
	private List<HairRoot>[]				m_passiveSorting			= new List<HairRoot>[3];
	private static readonly float[]			k_activeSortingZBase		= new float[]{ -1.5f, 1.5f, 1.5f };
	private static readonly float[]			k_passiveSortingZBase		= new float[]{ -1.0f, 1.0f, 1.0f };
	private static readonly float[]			k_activeSortingZRange		= new float[]{ 0.5f, 0.5f, 0.5f };
	private static readonly float[]			k_passiveSortingZRange		= new float[]{ 0.5f, 0.5f, 0.5f };
	private static readonly float[]			k_activeSortingZStep		= new float[]{ -1.0f, 1.0f, 1.0f };
	private static readonly float[]			k_passiveSortingZStep		= new float[]{ -1.0f, 1.0f, 1.0f };
	/// <summary>
	/// Per-type z spacing: the type's range divided by its root count, times the sign taken from
	/// the step table.
	/// </summary>
	private float[]							m_activeSortingZStep		= new float[3];
	private float[]							m_passiveSortingZStep		= new float[3];
	private int								m_sortingOrder				= 0;
	/// <summary>
	/// Zero means no active sorting. A value of -1, set by MoveStrandToActiveSorting, keeps active
	/// sorting running every frame. A positive count, set by SignalMergeActiveSorting, runs it
	/// until the count reaches zero and the lists are merged.
	/// </summary>
	private int								m_activeSortingFrames		= 0;

    public HairRoot[] HairRoots
    {
        get
        {
            return Roots;
        }
    }

	/// <summary>
	/// A null avatar leaves the current character in place but turns root clipping off.
	/// </summary>
	public void SetAvatar( CharacterAvatar in_avatar )
	{
		Avatar = in_avatar;

		if( Avatar != null )
		{
			SetCharacter( Avatar.Char );
		}

		UseRootClipping = Avatar != null;
	}

	public void SetCharacter( Character in_char )
	{
		Char = in_char;
	}

	public void SetNormalMotionDamping( float in_damping )
	{
		m_normalMotionDamping = in_damping;
	}

	public void SetFullMotionDampingFrames( int in_frames )
	{
		m_fullMotionDampingFrames = in_frames;
	}

	public HairStubbleTexture StubbleTexture { get; private set; }

    /// <summary>
    /// Angle is the head's roll in degrees, wrapped to [0, 360): a right vector of (0, 1) gives
    /// atan2(-1, 0) = -90, plus 90, so 0. Scale is refreshed before clipper values and sorting so
    /// they use this frame's values.
    /// </summary>
    public void Update()
    {
        if (m_fullMotionDampingFrames > 0)
            m_fullMotionDampingFrames--;

        Angle = Mathf.Repeat(Mathf.Atan2(-transform.right.y, -transform.right.x) * Mathf.Rad2Deg + 90.0f, 360.0f);

		RecalculateHeadScale();

		RecalculateClipperValues();

		UpdateSorting();
    }

	/// <summary>
	/// Both short overloads refresh the scales and then build with DATA_THEN_EXISTING; this one
	/// keeps the current ResourceLevel.
	/// </summary>
	public bool Init( bool in_readOnly, bool in_fixedHair, string hairTextureFilename )
	{
		RecalculateHeadScale();

		return Init( RootInstantiationMode.DATA_THEN_EXISTING, ResourceLevel, in_readOnly, in_fixedHair, hairTextureFilename );
	}

	public bool Init( ExtendedTaggedResources.Levels in_level, bool in_readOnly, bool in_fixedHair, string hairTextureFilename )
	{
		RecalculateHeadScale();

		return Init( RootInstantiationMode.DATA_THEN_EXISTING, in_level, in_readOnly, in_fixedHair, hairTextureFilename );
	}

	//Initialise the hairHead
	public bool Init( RootInstantiationMode in_mode, ExtendedTaggedResources.Levels in_level, bool in_readOnly, bool in_fixedHair, string hairTextureFilename )
	{
		Fixed = in_fixedHair;
		ResourceLevel = in_level;
		ReadOnly = in_readOnly;
		
		//Get the hair data and texture
		Data data = Char.HairData;
		
		//Initialize textures if they don't already exist
		if( Tex == null )
		{
			Tex = new HairTextureSet( Character.GetHairSourceFileName(Char.Char, ResourceLevel) + ".bytes", hairTextureFilename, 
				string.Format( "CustomisableTexture/{0}.atlas", StyleAtlas ), 
				ResourceLevel, ReadOnly );
			
			HairMaterial = new Material( m_hairMaterialReference );
			HairMaterial.name = CharacterUtils.CharacterToName(Char.Char);
			HairMaterial.mainTexture = Tex.Texture.texture;
		}

		// Stubble is set up once, and only when there is an avatar and a HairStubble child, which
		// may be inactive. In read-only mode the stubble texture is switched to display only after
		// it has been initialized.
		if( StubbleTexture == null && Avatar != null )
		{
			m_stubble = GetComponentInChildren<HairStubble>(true);

			if( m_stubble )
			{
				TextureRegion sourceTexture = Avatar.Body.TextureSet.FindRegion( "frankie/stubble" );

				StubbleTexture = new HairStubbleTexture(
					Character.GetStubbleSourceFileName(Char.Char, ResourceLevel) + ".bytes",
					Character.GetStubbleTexturePersistenceFileName(Char) + ".png",
					sourceTexture,
					false );
				
				Color[] colors = ColourGradientBank.GetInstance().GetGradient( CharacterUtils.CharacterToDefaultColourGradientName(Char.Char) ).Colors;
				
				StubbleTexture.Initialize( colors, false );

				m_stubble.Initialize( StubbleTexture );

				if( ReadOnly )
				{
					StubbleTexture.ConvertToDisplayOnly();
				}
			}
		}

		//Find the exisiting hairroots in the hairhead
		FindRoots();

		if( in_mode == RootInstantiationMode.DATA_ONLY || ( in_mode == RootInstantiationMode.DATA_THEN_EXISTING && data != null ) )
		{
			DeleteRoots();

			if( data != null )
			{
				//Create the hairroots on the hairhead from the json data
				CreateRootsFromData( data );

				//Apply the json data to the hairhead
				ApplyData( data, false );
			}
		}
		else if( data != null )
		{
			ApplyData( data, true );
		}

		// Create the hair strands
		if( Roots != null && Roots.Length > 0 )
		{
			if( data != null )
			{
				CreateStrandsFromData( data );
			}
			else //No data file to get head clippers from - so data driven root clipping is out of scope
			{
				CreateStrandsFromRoots();
			}
			SetSortingOrder( m_sortingOrder );
		}

		if( Roots != null )
		{
			// Sorting is set up after strands exist, because z positions are only written for
			// roots that have a strand.
			InitializeSorting();

			//Update once to get the bezier in the correct position
			for( int i = 0; i < Roots.Length; i++ )
			{
				Roots[ i ].UpdateStrand();
			}
		}

		// Always reports success.
		return true;
	}
	
	/// <summary>
	/// Roots are deleted before their texture set and material are released. The material is only
	/// destroyed when a texture set exists.
	/// </summary>
	public void UnloadTextures()
	{
		DeleteRoots();

		if( Tex != null )
		{
			Tex.UnloadTextures();
			Destroy( HairMaterial );
		}

		if( StubbleTexture != null )
		{
			StubbleTexture.UnloadTextures();
		}
	}

	/// <summary>
	/// Multiplies local scales from this transform up to the scene root, and takes
	/// AvatarRelativeScale when the walk reaches the avatar's transform, including its own scale.
	/// Example: head 1, parent 2, avatar 0.5 and the avatar's parent 3 give avatar-relative 1,
	/// scene 3 and WorldToHairSpace 1/3. If the avatar is not an ancestor, both scales are equal.
	/// </summary>
	private void RecalculateHeadScale()
	{
		Vector3 scale = transform.localScale;
		bool scaleRecorded = false;
		
		Transform parent = transform.parent;

		if( Avatar != null )
		{			
			while( parent != null )
			{
				scale.Scale( parent.localScale );
				
				//Record the scale when we hit the avatar - this scale would not change usually
				if( parent == Avatar.Trans )
				{
					AvatarRelativeScale = scale;
					scaleRecorded = true;
				}
				
				parent = parent.parent;
			}
			
			SceneRelativeScale = scale;
			
			//We didn't hit the avatar - so the relative scale is the same as the scene scale
			if( !scaleRecorded )
			{
				AvatarRelativeScale = SceneRelativeScale;
			}

            WorldToHairSpace = AvatarRelativeScale.y / SceneRelativeScale.y;
        }
        else
        {
            AvatarRelativeScale = Vector3.one;
            SceneRelativeScale = Vector3.one;
            WorldToHairSpace = 1.0f;
        }
    }

	/// <summary>
	/// A zero scale component leaves its previous inverse unchanged rather than dividing by zero.
	/// For example, scale (2, 0) sets the x inverse to 0.5 and keeps y as it was.
	/// </summary>
	public void RecalculateClipperValues()
	{
		if( InnerRootClipperScale.x != 0.0f )
		{
			InnerRootClipperScaleInv.x = 1.0f / InnerRootClipperScale.x;
		}
		if( InnerRootClipperScale.y != 0.0f )
		{
			InnerRootClipperScaleInv.y = 1.0f / InnerRootClipperScale.y;
		}
		if( OuterRootClipperScale.x != 0.0f )
		{
			OuterRootClipperScaleInv.x = 1.0f / OuterRootClipperScale.x;
		}
		if( OuterRootClipperScale.y != 0.0f )
		{
			OuterRootClipperScaleInv.y = 1.0f / OuterRootClipperScale.y;
		}
	}

	/// <summary>
	/// The order is stored so that Init can apply it again to roots created later.
	/// </summary>
	public void SetSortingOrder( int in_order )
	{
		m_sortingOrder = in_order;

		if( Roots != null )
		{
			for( int i = 0; i < Roots.Length; i++ )
			{
				Roots[i].UpdateSortingOrder( m_sortingOrder );
			}
		}
	}

    /// <summary>
    /// Includes inactive children and hands each root the current texture set and material, which
    /// are still null if this runs before Init has created them.
    /// </summary>
    public void FindRoots()
    {
        HairService hairService = LocalDirector.GetInstance().GetService<HairService>( );

        Roots = gameObject.transform.GetComponentsInChildren<HairRoot>( true );

        for( int i = 0; i < Roots.Length; i++ )
        {
			Roots[i].SetHead( this );
			Roots[i].SetHairTextureSet( Tex );
			Roots[i].SetHairMaterial( HairMaterial );

			Roots[i].InitComponents();
			hairService.AddRoot( Roots[ i ] );
        }
    }
    
    /// <summary>
    /// For each root, the strand is destroyed before the root is unregistered and its GameObject
    /// destroyed; Roots is then left null.
    /// </summary>
    public void DeleteRoots()
    {
		if( Roots == null ) return;

        HairService hairService = LocalDirector.GetInstance().GetService<HairService>();

        for( int i = 0; i < Roots.Length; i++ )
        {
            if( Roots[ i ].Strand != null )
            {
                HairStrand strand = Roots[ i ].Strand;

                strand.DestroyStrand();
            }

            hairService.RemoveRoot( Roots[ i ] );

            Destroy( Roots[ i ].gameObject );
        }

		Roots = null;
    }

	/// <summary>
	/// Roots are built in the dictionary's enumeration order, parented to this head, and given
	/// their data before InitComponents. in_data.Roots must not be null.
	/// </summary>
	public void CreateRootsFromData( Data in_data )
	{
		HairService hairService = LocalDirector.GetInstance().GetService<HairService>();

		Roots = new HairRoot[ in_data.Roots.Count ];
		
		int i = 0;

		foreach( KeyValuePair< string , HairRoot.Data > entry in in_data.Roots )
		{
			HairRoot root = hairService.CreateRoot( Vector3.zero );
			
			root.SetHead( this );
			root.SetHairTextureSet( Tex );
			root.SetHairMaterial( HairMaterial );
			
			root.transform.SetParent( transform );

			root.ApplyData( entry.Value, true );
			root.InitComponents();

			Roots[i] = root;

			i++;
		}
	}

	/// <summary>
	/// Roots are matched to entries by their HairIndex string. Roots with no entry, or with a null
	/// strand entry, get no strand.
	/// </summary>
	public void CreateStrandsFromData( Data in_data )
	{
		for( int i = 0; i < Roots.Length; i++ )
		{
			string hairIndex = Roots[i].HairIndex.ToString();

			if( in_data.Roots.ContainsKey( hairIndex ) ) //Protect against null Data
			{
				HairRoot.Data rootData = in_data.Roots[ hairIndex ];

				if( rootData.Strand != null )
				{
					Roots[i].CreateStrandFromData( rootData.Strand, Fixed ? Mathf.Max( k_fixedEffectMinimumLength, rootData.Length - k_fixedEffectTipAllowanceLength ) : 0.0f ) ;
				}
			}
		}
	}
	
	/// <summary>
	/// The strand length comes from a fresh snapshot of the root's own settings.
	/// </summary>
	public void CreateStrandsFromRoots()
	{
		for( int i = 0; i < Roots.Length; i++ )
		{
			if( Roots[i].CreateStrandOnStart )
			{
				HairRoot.Data dataCopy = Roots[ i ].CreateData();

				Roots[i].CreateStrand( dataCopy.Length, Roots[i].Colors, HairTextureSet.Patterns.PatternType.Straight );
			}
		}
	}

	/// <summary>
	/// Offset of the inner clipper centre along the head's rotated axes, with no position or scale
	/// applied; divergence moves it along up. Example: origin (1, 2), InnerRootClipperDivergence
	/// 0.5 and in_divergence 2 give up * 3 + right * 1.
	/// </summary>
	public Vector3 GetRotatedUnscaledLocalInnerRootClipperOrigin( float in_divergence ) {
		return transform.up * (InnerRootClipperOrigin.y + InnerRootClipperDivergence*in_divergence) + transform.right * InnerRootClipperOrigin.x;
	}
	
	/// <summary>
	/// Same offset as above, scaled per axis by lossyScale and added to the head's world position.
	/// </summary>
	public Vector3 GetInnerRootClipperOrigin( float in_divergence ) {
		return transform.position + transform.up * (InnerRootClipperOrigin.y + InnerRootClipperDivergence*in_divergence)
				* transform.lossyScale.y + transform.right * InnerRootClipperOrigin.x * transform.lossyScale.x;
	}
	
	public float GetInnerRootClipperRadius() {
		return InnerRootClipperRadius;
	}

	public Vector3 GetRotatedUnscaledLocalOuterRootClipperOrigin() {
		return transform.up * OuterRootClipperOrigin.y + transform.right * OuterRootClipperOrigin.x;
	}
	
	public Vector3 GetOuterRootClipperOrigin() {
		return transform.position + transform.up * OuterRootClipperOrigin.y
				* transform.lossyScale.y + transform.right * OuterRootClipperOrigin.x * transform.lossyScale.x;
	}
	
	public float GetOuterRootClipperRadius() {
		return OuterRootClipperRadius;
	}
	
	/// <summary>
	/// Maps x and y onto the head's right and up axes; z and scale are ignored.
	/// </summary>
	public Vector3 RotateVector( Vector3 in_vec ) {
		return transform.up * in_vec.y + transform.right * in_vec.x;
	}

	/// <summary>
	/// Active roots are merged first, which ends any active window and rewrites passive z
	/// positions, so the snapshot sees the settled order. When two roots share a HairIndex, only
	/// the first is stored. RootClippersStored is always set, so ApplyData restores the clippers.
	/// </summary>
	public Data CreateData()
	{
		MergeActiveSortingIntoPassiveSorting();
	
		Data data = new Data();
		
		data.Roots = new Dictionary< string , HairRoot.Data >();

		for( int i = 0; i < Roots.Length; i++ )
		{
			HairRoot.Data rootData = Roots[i].CreateData();

			string hairIndex = Roots[ i ].HairIndex.ToString();

			if( data.Roots.ContainsKey( hairIndex ) )
				continue;

			data.Roots.Add( hairIndex, rootData );
		}

		data.InnerRootClipperOrigin = InnerRootClipperOrigin;
		data.InnerRootClipperRadius = InnerRootClipperRadius;
		data.InnerRootClipperScale = InnerRootClipperScale;

		data.InnerRootClipperDivergence = InnerRootClipperDivergence;
		
		data.OuterRootClipperOrigin = OuterRootClipperOrigin;
		data.OuterRootClipperRadius = OuterRootClipperRadius;
		data.OuterRootClipperScale = OuterRootClipperScale;

		data.RootClippersStored = true;

		data.LockedHairStiffnessAtRoot = LockedHairStiffnessAtRoot;
		data.LockedHairStiffnessAttenuation = LockedHairStiffnessAttenuation;
		data.LockedHairVelocityDamping = LockedHairVelocityDamping;

		return data;
	}

	/// <summary>
	/// Clipper fields are taken only when stored, while the three locked-hair values are always
	/// overwritten. The inverse clipper scales are not recomputed here; the next Update does that.
	/// </summary>
	public void ApplyData( Data in_data, bool in_applyToRoots = true )
	{
		if( in_applyToRoots )
		{
			// Check for individual root data and apply that separately
			for( int i = 0; i < Roots.Length; i++ )
			{
				if( in_data.Roots.ContainsKey( Roots[i].GetHairIndex().ToString() ) )
				{
					HairRoot.Data rootData = in_data.Roots[ Roots[i].GetHairIndex().ToString() ];

					Roots[i].ApplyData( rootData, false );
				}
			}
		}
		
		if( in_data.RootClippersStored )
        {
			InnerRootClipperOrigin = in_data.InnerRootClipperOrigin;
			InnerRootClipperRadius = in_data.InnerRootClipperRadius;
			InnerRootClipperScale = in_data.InnerRootClipperScale;
			
			InnerRootClipperDivergence = in_data.InnerRootClipperDivergence;
			
			OuterRootClipperOrigin = in_data.OuterRootClipperOrigin;
			OuterRootClipperRadius = in_data.OuterRootClipperRadius;
			OuterRootClipperScale = in_data.OuterRootClipperScale;
		}

		LockedHairStiffnessAtRoot = in_data.LockedHairStiffnessAtRoot;
		LockedHairStiffnessAttenuation = in_data.LockedHairStiffnessAttenuation;
		LockedHairVelocityDamping = in_data.LockedHairVelocityDamping;
    }

	/// <summary>
	/// Each root with a MirrorIndex of 0 or more mirrors the first root whose HairIndex equals it.
	/// With no match, the root is left unchanged. Always returns true.
	/// </summary>
	public bool MirrorRoots()
	{
		//Match the contructed strands to hair roots in the hairhead and mirror the HairRoot from its original.
		for( int i = 0; i < Roots.Length; i++ )
		{
			if( Roots[ i ].MirrorIndex >= 0 )
			{
				for( int j = 0; j < Roots.Length; j++ )
				{
					if( ( int ) Roots[j].HairIndex == Roots[ i ].MirrorIndex )
					{
						Roots[i].Mirror( Roots[j] );

						break;
					}
				}
			}
		}

		return true;
	}
	
	/// <summary>
	/// Each root's strand colour region in the shared texture set is stretched ahead of a resize.
	/// </summary>
	public void ConvertColorRegionsForHalfSize()
	{
		for( int i = 0; i < Roots.Length; i ++ )
		{
			Roots[ i ].Tex.GetStrand( Roots[ i ].HairIndex ).ColourRegion.StretchColorBandsBeforeResize( 8 );
		}
	}
	
    /// <summary>
    /// Returns the parsed file when Name.json exists in persistent storage, and null otherwise.
    /// </summary>
    private Data LoadDataFromJson()
    {
        if (RuntimeFileUtils.DoesFileExist(Name + ".json", RuntimeFileUtils.Location.PERSISTENT))
        {
			Data data = JsonUtils.ParseJsonFileFromLocation<Data>( Name, RuntimeFileUtils.Location.PERSISTENT );

            return data;
        }
        else if (RuntimeFileUtils.DoesFileExist(Name + ".json", RuntimeFileUtils.Location.PERSISTENT))
        {
            return null;
        }
        else
        {
            return null;
        }
    }

	/// <summary>
	/// Snapshots the head through CreateData and writes it under Name to persistent storage; always
	/// returns true.
	/// </summary>
	public bool SaveDataToJson( bool in_rebuildData = true )
	{
		Data data = CreateData();

		RuntimeFileUtils.SaveDataToJsonFile( Name, RuntimeFileUtils.Location.PERSISTENT, data, false );

		return true;
	}

	/// <summary>
	/// In read-only mode nothing is saved and false is returned. The stubble texture is saved only
	/// when a stubble child was found.
	/// </summary>
	public bool SaveTexture()
	{
		if( !ReadOnly )
		{
			if( m_stubble )
			{
				m_stubble.SaveTexture();
			}
			Tex.Texture.SavePersistentTexture ();

			return true;
		}

		return false;
	}
    
    /// <summary>
    /// Since SaveDataToJson always returns true, the texture save always runs and decides the
    /// result.
    /// </summary>
    public bool Save()
	{
		return SaveDataToJson() && SaveTexture();
    }

	public void SetAngularContstraintsEnabled( bool in_enabled )
	{
		if( Roots != null )
		{
			for( int i = 0; i < Roots.Length; i ++ )
			{
				if( Roots[i].Strand != null )
				{
					Roots[i].Strand.DisableAngularConstraints = !in_enabled;
				}
			}
		}
	}

	/// <summary>
	/// Velocity is reset whenever it is re-enabled.
	/// </summary>
	public void SetVelocityEnabled( bool in_enabled )
	{
		if( Roots != null )
		{
			for( int i = 0; i < Roots.Length; i ++ )
			{
				if( Roots[i].Strand != null )
				{
					Roots[i].Strand.DisableVelocity = !in_enabled;
					
					if( in_enabled )
					{
						Roots[i].Strand.ResetVelocity();
					}
				}
			}
		}
	}

	/// <summary>
	/// The countdown merges only on the step that reaches zero. A count of -1 never merges here and
	/// keeps active roots re-sorted every frame.
	/// </summary>
	private void UpdateSorting()
	{
		if( m_activeSortingFrames > 0 )
		{
			m_activeSortingFrames--;			

			if( m_activeSortingFrames == 0 )
			{
				MergeActiveSortingIntoPassiveSorting();
			}
		}

		if( m_activeSortingFrames != 0 )
		{
			//Sort both active and passive sorting, but only active sorting allows modifications
			SortStrands( m_activeSorting );
			
			ApplySortingOrderToStrandZ( m_activeSorting, k_activeSortingZBase, m_activeSortingZStep );
		}
	}

	/// <summary>
	/// Every root starts in the passive list for its strand type, and each list is ordered by
	/// descending world z before z values are written. Example: four type-1 roots with strands get
	/// a step of 0.5 / 4 = 0.125 and z values 1.0, 1.125, 1.25 and 1.375.
	/// </summary>
	private void InitializeSorting()
	{
		for( int i = 0; i < 3; i++ )
		{
			if( m_activeSorting[i] == null ) m_activeSorting[ i ] = new List< HairRoot >();
			else m_activeSorting[ i ].Clear();

			if( m_passiveSorting[i] == null ) m_passiveSorting[ i ] = new List< HairRoot >();
			else m_passiveSorting[ i ].Clear();
		}
		
		for( int i = 0; i < Roots.Length; i ++ )
		{
			m_passiveSorting[ (int) Roots[ i ].StrandType ].Add( Roots[i] );
		}

		for( int i = 0; i < m_passiveSorting.Length; i++ )
		{
			m_passiveSortingZStep[i] = ( m_passiveSorting[ i ].Count > 0 ?
			                            k_passiveSortingZRange[i] / m_passiveSorting[i].Count :
			                            0.0f ) * k_passiveSortingZStep[i];
		}
		
		for( int i = 0; i < 3; i ++ )
		{
			m_passiveSorting[i].Sort( ( HairRoot a, HairRoot b ) =>
			{
				Vector3 bPos = b.transform.position;
				return bPos.z.CompareTo( a.transform.position.z ); } );
		}

		ApplySortingOrderToStrandZ( m_passiveSorting, k_passiveSortingZBase, m_passiveSortingZStep );
	}

	/// <summary>
	/// After 30 more Update calls, the active roots are merged back into the passive lists.
	/// </summary>
	public void SignalMergeActiveSorting()
	{
		m_activeSortingFrames = 30; //Half a second
	}

	/// <summary>
	/// Active roots are appended to the end of their passive lists, so they take the last z slots,
	/// and each passive step is recomputed from the new count.
	/// </summary>
	private void MergeActiveSortingIntoPassiveSorting()
	{
		m_activeSortingFrames = 0;

		for( int i = 0; i < m_activeSorting.Length; i++ )
		{
			for( int j = 0; j < m_activeSorting[i].Count; j++ )
			{
				m_passiveSorting[i].Add( m_activeSorting[i][j] );
			}

			m_activeSorting[i].Clear();

			m_passiveSortingZStep[i] = ( m_passiveSorting[ i ].Count > 0 ?
										k_passiveSortingZRange[i] / m_passiveSorting[i].Count :
										0.0f ) * k_passiveSortingZStep[i];
		}

		ApplySortingOrderToStrandZ( m_passiveSorting, k_passiveSortingZBase, m_passiveSortingZStep );
	}

	/// <summary>
	/// Sets the active count to -1 even when the root is not found. A root that is already active,
	/// or was never added, returns false. Example: two active type-1 roots get a step of 0.5 / 2 =
	/// 0.25, giving z 1.5 and 1.75 once UpdateSorting applies them.
	/// </summary>
	public bool MoveStrandToActiveSorting( HairRoot in_root )
	{
		m_activeSortingFrames = -1;

		int strandType = (int) in_root.StrandType;

		if( m_passiveSorting[ strandType ].Remove( in_root ) )
		{
			m_activeSorting[ strandType ].Add( in_root );

			m_activeSortingZStep[ strandType ] = k_activeSortingZRange[ strandType ] / m_activeSorting[ strandType ].Count * k_activeSortingZStep[ strandType ];
			m_passiveSortingZStep[ strandType ] = ( m_passiveSorting[ strandType ].Count > 0 ?
											k_passiveSortingZRange[ strandType ] / m_passiveSorting[ strandType ].Count :
											0.0f ) * k_passiveSortingZStep[ strandType ];

			return true;
		}

		return false;
	}

	/// <summary>
	/// SortingDot comes from the root's x offset from the head and the heading from segment 0 to
	/// segment 1, in degrees. Headings in (-60, 80] use -dx, (80, 100) use |dx|, 100 or more or
	/// below -150 use dx, and [-150, -60] use -|dx|. Example: a root 2 units right of the head with
	/// heading 0 scores -2. Roots with fewer than two segments score 0, and lists are sorted
	/// ascending.
	/// </summary>
	private void SortStrands( List< HairRoot >[] in_sorting )
	{
		for( int i = 0; i < in_sorting.Length; i ++ )
		{
			if( in_sorting[ i ].Count == 0 )
			{
				continue;
			}

			// Vector towards hair direction
			for( int v = 0; v < in_sorting[i].Count; v ++ )
			{
				HairRoot root = in_sorting[ i ][v];

				if( root.Strand != null && root.Strand.SegmentCount > 1 )
				{
					Vector2 rootPos = root.Strand.GetSegment( 0 ).Pos;
					Vector2 middleDirection = root.Strand.GetSegment( 1 ).Pos - rootPos;

					float dirX = rootPos.x - transform.position.x;
					float heading = Mathf.Atan2( middleDirection.y, middleDirection.x ) * Mathf.Rad2Deg;

					if( heading > -60 && heading <= 80 )
					{
						root.SortingDot = -dirX;
					}
					else if( heading > 80 && heading < 100 )
					{
						root.SortingDot = Mathf.Abs( dirX );
					}
					else if( heading >= 100 || heading < -150 )
					{
						root.SortingDot = dirX;
					}
					else
					{
						root.SortingDot = -Mathf.Abs( dirX );
					}
				}
				else
				{
					root.SortingDot = 0.0f;
				}
			}

			// Dot product sort
			in_sorting[i].Sort( ( HairRoot a, HairRoot b ) => a.SortingDot.CompareTo( b.SortingDot ) );
		}
	}

	/// <summary>
	/// z starts at the type's base and advances one step for each root with a strand. Roots without
	/// a strand keep their z and use no slot.
	/// </summary>
	private void ApplySortingOrderToStrandZ( List< HairRoot >[] in_sorting, float[] in_bases, float[] in_steps )
	{
		// Apply
		
		for( int j = 0; j < in_sorting.Length; j ++ )
		{
			float mult = in_bases[ j ];
			
			for( int i = 0; i < in_sorting[j].Count; i ++ )
			{
				HairRoot root = in_sorting[j][i];
				
				if( root.Strand != null )
				{
					Vector3 localPos = root.transform.localPosition;
					
					localPos.z = mult;
					
					root.transform.localPosition = localPos;
					
					mult += in_steps[ j ];
				}
			}
		}
	}
}
