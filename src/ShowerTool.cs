/*
 * Shower hair tool that wets the active customer's hair. While input is held, a rectangle below
 * the input point grows downward on each update. Attachments inside it are freed, bald roots
 * inside it tint the stubble, and hair segments inside it gain wetness and are set free. Once
 * every segment of a strand is fully wet, the strand is marked wet, gets a drip particle
 * attachment on its last segment, and starts a per-frame colour wipe that paints the wash gradient
 * along it. While the tool is inactive, strands not flagged DisablePassiveDry dry slowly, and
 * their drips stop once total wetness is low. Activate builds the caches that UpdateInput uses,
 * and Deactivate clears them.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShowerTool : HairTool
{

	/// <summary>
	/// Wipe speed along a strand, in strand length units per second of game time.
	/// </summary>
	float k_washRate = 16f;
	float k_yOffset = 0.5f;
	/// <summary>
	/// wetStep = k_wetRate * dt * k_dropRate, so a segment inside the area gains 4 wetness per
	/// second and goes from 0 to the cap of 1 in a quarter second.
	/// </summary>
	float k_wetRate = 2;
	/// <summary>
	/// Scales score and rectangle growth. Height grows by k_dropRate * dt * k_dropRate, which is 4
	/// units per second of held input.
	/// </summary>
	float k_dropRate = 2f;
	/// <summary>
	/// Each segment loses 0.05 wetness per second, so a fully wet segment dries in 20 seconds.
	/// </summary>
	float k_passiveDryRate = 1f/20f;
	/// <summary>
	/// Compared with the summed wetness of a strand's segments. For example, 10 segments at 0.35
	/// each sum to 3.5, which is below 4, so that strand's drip stops.
	/// </summary>
	float k_wetnessThreshold = 4f;

	Rect m_area;

	List<HairRoot> m_rootRefs;

	bool m_hairIsDry;

	ShowerHead m_showerUI;
	HairStubble m_hairStubble;

	GameObject m_dripPrefab;
	GameObject m_dripBouncePrefab;
	GameObject m_dripBounce;
	CharacterAttachments m_characterAttachments;

    //===========================

    List<Data> m_data = new List<Data>();
	List<HairStrand> m_strands = new List<HairStrand>();
	List<Attachment> m_attachments = new List<Attachment>();

	/// <summary>
	/// A strand becomes true once it is fully wet, and then UpdateInput skips it, so the drip and
	/// the colour wipe start only once per activation.
	/// </summary>
	Dictionary<HairStrand, bool> m_strandIsWet = new Dictionary<HairStrand, bool>();
	/// <summary>
	/// Drip particle systems keyed by each wet strand's last segment.
	/// </summary>
	Dictionary<HairSegment, ParticleSystem> ActiveDripSystems = new Dictionary<HairSegment, ParticleSystem>();

	Color[] m_washColour;
	Vector3 m_rewardSource;
	public ShowerTool()
	{

		m_dripPrefab = Resources.Load("Prefabs/Particles/Drip") as GameObject;
		m_dripBouncePrefab = Resources.Load("Prefabs/Particles/Drip_Bounce") as GameObject;
		
		GameObject uihairsalon = GameObject.Find("UIHairSalon");
		m_showerUI = uihairsalon.GetComponentInChildren<ShowerHead>(true);

		m_hairIsDry = false;
	}


	public override Vector3 GetRewardSource(){
		return m_rewardSource;
	}

	/// <summary>
	/// Progress of one strand's colour wipe. position runs from 0 up to the strand length.
	/// </summary>
	class Data
	{
		public HairStrand strand;
		public float position;
	}


	/// <summary>
	/// Runs from the strand's OnUpdate event and paints the span between the old and new position,
	/// normalised by MaxLength. offsetBlend is 0.5 while unclamped and shrinks at the end. For
	/// example, with position 9.5, length 10 and vel 1, targetPos is 10 and offsetBlend is 0.25.
	/// Position then becomes lerp(9.5, 10.5, 0.75) = 10.25, which triggers the cleanup.
	/// </summary>
	void OnUpdateRemoveColor( HairStrand in_strand )
	{
		// The entry is added in UpdateInput together with this subscription.
		Data data = m_data.Find( _data => _data.strand == in_strand );
		float vel = LordeRix.Time.getDeltaTime( TimeChannel.GAME ) * k_washRate;
		float length = in_strand.Length;
		float newPos = data.position + vel;
		float targetPos = Mathf.Clamp( newPos, 0f, length );
		float offsetBlend = ( ( targetPos - data.position ) / vel ) * k_yOffset;

		float maxLength = 1f / in_strand.MaxLength;

		in_strand.StrandTex.Colour( m_washColour, ( length - targetPos ) * maxLength, ( length - data.position ) * maxLength, 0f, offsetBlend, true );
		// Unclamped, the position moves only half of vel per call. For example, with vel 0.32 it
		// advances by 0.16 while the painted span is 0.32.
		data.position = Mathf.Lerp( data.position, newPos, 1f - offsetBlend );

		//Cleanup
		if ( data.position >= in_strand.Length )
		{
			// The final paint covers everything from targetPos to the full length. Removing the
			// entry and the handler then stops the wipe.
			in_strand.StrandTex.Colour( m_washColour, ( length - targetPos ) * maxLength, length * maxLength, 0f, 0, true );
			m_data.Remove( data );
			in_strand.OnUpdate -= OnUpdateRemoveColor;
		}

		Vector2 uv;
		// The stubble under the strand's root is tinted on each wipe step as well.
		if (m_hairStubble && m_hairStubble.CalculateInput( in_strand.Root.transform.position, out uv ) )
		{
			m_hairStubble.Color( m_washColour, uv );
		}
	}

	public override HairTool.Tool HairToolType{ get{ return HairTool.Tool.SHOWER; }}

	public override void Activate()
	{

		// The wash colours are the default gradient for the active customer.
		m_washColour = ColourGradientBank.GetInstance().GetGradient(CharacterUtils.CharacterToDefaultColourGradientName(LordeRix.GlobalDirector.Service<GameService>().GetGame().ActiveCustomer)).Colors;

        //Create cache
        HairService hairService = LordeRix.LocalDirector.GetInstance().GetService<HairService>();
        CharacterAvatarService avatarService = LordeRix.LocalDirector.GetInstance().GetService<CharacterAvatarService>();
		CharacterAvatar characterAvatar = avatarService.TryGetAvatar( LordeRix.GlobalDirector.Service<GameService>().GetGame().GetActiveCustomer().GetCharacter() );

        m_characterAttachments = characterAvatar.Attachments;
		m_rewardSource = characterAvatar.Hair.transform.position;

		m_rootRefs = hairService.HairRoots;

        // Capacity only ever grows, because the list is cleared and refilled on each activation.
        m_strands.Capacity = Mathf.Max( m_strands.Capacity, m_rootRefs.Count );
        for ( int i = 0; i < m_rootRefs.Count; i++ )
        {
            if ( m_rootRefs[ i ].Strand == null )
            {
                continue;
            }
            // Suspends passive drying in InactiveUpdate for these strands until Deactivate turns
            // it back on.
            m_rootRefs[ i ].Strand.DisablePassiveDry = true;
            m_strands.Add( m_rootRefs[ i ].Strand );
            // Dictionary.Add throws on a duplicate key, so this relies on Deactivate clearing the
            // map and on no strand belonging to two roots.
            m_strandIsWet.Add( m_rootRefs[ i ].Strand, false );
        }


		// hair roots have now ended - attachments
		List<Attachment> attachments = m_characterAttachments.Attachments;
		m_attachments.Capacity = Mathf.Max( m_attachments.Capacity, attachments.Count);
		for (int i = 0; i < attachments.Count; i++)
		{
			// Only attached hair attachments that are not drips go into the cache that the shower
			// can knock loose.
			if (attachments[i] is HairAttachment && attachments[i].State == Attachment.AttachmentState.ATTACHED && !m_characterAttachments.Drips.Contains(attachments[i]))
			{
				m_attachments.Add(attachments[i]);
			}
		}






		ParticleService.Transform.rotation = Quaternion.identity;
		// The bounce object is reused when it still exists, and Deactivate destroys it.
		if ( !m_dripBounce )
		{
			m_dripBounce = Object.Instantiate<GameObject>(m_dripBouncePrefab);
		}

		//Turn off the bounce area
		ParticleSystem.EmissionModule e = m_dripBounce.GetComponent<ParticleSystem>().emission;
		e.enabled = false;

		List<HairSegment> _activeDripIndices = new List<HairSegment>(ActiveDripSystems.Keys);
		// Keys are copied first because removing entries while enumerating Keys would throw.
		// Entries whose particle system was destroyed compare equal to null and are dropped.
		for(int i =0;i<_activeDripIndices.Count;i++) { if(ActiveDripSystems[_activeDripIndices[i]] == null) { ActiveDripSystems.Remove(_activeDripIndices[i]); } }

        if (m_showerUI != null)
            m_showerUI.MoveToDefaultPosition();

        // Can be null when no HairStubble exists, and every use checks it first.
        m_hairStubble = Object.FindObjectOfType<HairStubble>();

		base.Activate();
	}


	public override void Deactivate()
	{
		m_characterAttachments = null;

        m_strands.Clear();
        m_strandIsWet.Clear();
        m_attachments.Clear();

        HairService hairService = LordeRix.LocalDirector.GetInstance().GetService<HairService>();

        List<HairRoot> roots = hairService.HairRoots;
        for ( int i = 0; i < roots.Count; i++ )
        {
            if ( roots[ i ].Strand != null )
            {
                // Restores passive drying for every current root's strand.
                roots[ i ].Strand.DisablePassiveDry = false;
            }
        }

		Object.Destroy(m_dripBounce);
		m_dripBounce = null;
		m_hairStubble = null;

        if (m_showerUI != null)
            m_showerUI.MoveToDisabledPosition();

        base.Deactivate();
	}

	public override void BeginInput()
	{
		// The rectangle restarts on each press with width 2 and zero height, and UpdateInput
		// positions it.
		m_area = new Rect(0f,0f,2f,0f);

		// m_dripBounce is created in Activate, so Activate must run before BeginInput.
		ParticleSystem.EmissionModule e = m_dripBounce.GetComponent<ParticleSystem>().emission;
		e.enabled = true;
		PlayAudio();


		base.BeginInput();
	}

	public void RemoveDrips(HairSegment segment)
	{
		// Stops emission rather than destroying the system. The key is removed even when the
		// system was already destroyed.
		if(ActiveDripSystems.ContainsKey(segment))
		{
			ParticleSystem ps = ActiveDripSystems[segment];
			if(ps != null)
			{
				ParticleSystem.EmissionModule em = ps.emission;
				em.enabled = false;
			}
			ActiveDripSystems.Remove(segment);
		}
	}

	public override void EndInput()
	{

		ParticleService.Stop(SalonParticleService.ParticleType.SHOWER);

        HairService hairService = LordeRix.LocalDirector.GetInstance().GetService<HairService>();

        List<HairRoot> roots = hairService.HairRoots;
        for ( int i = 0; i < roots.Count; i++ )
        {
            if ( roots[ i ].Strand != null )
            {
                // Angular constraints were disabled when strands became wet, and releasing input
                // re-enables them on every strand.
                roots[ i ].Strand.DisableAngularConstraints = false;
            }
        }

		ParticleSystem.EmissionModule e = m_dripBounce.GetComponent<ParticleSystem>().emission;
		e.enabled = false;

        if (m_showerUI != null)
            m_showerUI.MoveToDefaultPosition();
        EndAudio();
    }

    public override void UpdateInput( Vector2 in_inputPosition, List<HairInputData> in_inputData )
    {

        // Game time already multiplied by k_dropRate, so score, wetStep and growth all scale with
        // it.
        float deltaTime = LordeRix.Time.getDeltaTime( TimeChannel.GAME ) * k_dropRate;
        
        AddScore( deltaTime );

        float wetStep = k_wetRate * deltaTime;
        // The bounce point starts at y = -20 and is raised below to the highest segment inside the
        // area.
        m_dripBounce.transform.position = new Vector3( in_inputPosition.x, -20, 0 );
        m_area.height += k_dropRate * deltaTime;
        m_area.x = in_inputPosition.x - ( m_area.width * 0.5f );
        // Rect y is the bottom edge, so the area spans from input y + 0.5 down by its height.
        m_area.y = in_inputPosition.y + k_yOffset - m_area.height;
        

        // manage attachments - drips excluded - NOTE: has to be before dry_force (includes wet drips to manager)
        int attachmentsRemaining = m_attachments.Count;
        // Iterates backwards so RemoveAt skips nothing. Freed attachments leave the cache and are
        // not freed again.
        while( attachmentsRemaining-- > 0 )
        {
            Attachment att = m_attachments[ attachmentsRemaining ];
            if ( m_area.Contains( att.Transform.position ) )
            {
                att.SetState( Attachment.AttachmentState.FREE );
                m_attachments.RemoveAt( attachmentsRemaining );
            }
        }


        int rootsRemaining = m_rootRefs.Count;
        while( rootsRemaining-- > 0 )
        {
            HairRoot root = m_rootRefs[ rootsRemaining ];
            // Roots without a strand only tint the stubble texture when under the shower.
            if ( root.Strand == null && m_area.Contains( root.transform.position ) )
            {
                Vector2 uv;
                if ( m_hairStubble && m_hairStubble.CalculateInput( root.transform.position, out uv ) )
                {
                    m_hairStubble.Color( m_washColour, uv );
                }
            }
        }


        
		
		// manage hair
		int hairRemaining = m_strands.Count;
		while ( hairRemaining-- > 0 )
		{
			HairStrand strand = m_strands[ hairRemaining ];
			// Stays true only if every segment of the strand, inside the area or not, has Wet at 1
			// after this step.
			bool check = true;

			// make wet
			strand.IsDry = false;
			// Any input step marks the hair as not dry, so InactiveUpdate resumes drying.
			m_hairIsDry = false;

			List<HairSegment> segments = strand.Segments;
			for ( int i = 0; i < segments.Count; i++ )
			{
				HairSegment hairSeg = segments[ i ];
				if ( m_area.Contains( hairSeg.Pos ) )
				{
					if( hairSeg.Pos.y > m_dripBounce.transform.position.y )
					{
						m_dripBounce.transform.position = new Vector3(in_inputPosition.x, hairSeg.Pos.y,0);
					}

					// Strands already marked wet still raise the bounce point but skip wetting and
					// freeing.
					if ( m_strandIsWet[ m_strands[ hairRemaining ] ] )
					{
						continue;
					}
					hairSeg.Wet = Mathf.Min( 1f, hairSeg.Wet + wetStep );

					// Frees this segment and every later one in the list, while earlier segments
					// keep their state.
					for( int j = i; j < segments.Count; j++ )
					{
						segments[ j ].SetHairState( HairSegment.HairState.Free );
					}
				}
				
				if ( hairSeg.Wet < 1f )
				{
					check = false;
				}
			}
			

            // Wet strands were fully handled earlier, so their check result is discarded.
            if ( m_strandIsWet[ m_strands[ hairRemaining ] ] )
            {
                continue;
            }
			if ( check ) //Its wet!!!
			{
				// The drip attaches at the last segment's StrandLength along the strand.
				HairSegment seg = segments[segments.Count - 1];
				m_strandIsWet[ m_strands[ hairRemaining ] ] = true;

				// No drip is created when one is already registered for this segment or the strand
				// has zero length.
				if(!ActiveDripSystems.ContainsKey(seg) && strand.Length > 0)
				{
					GameObject drip = Object.Instantiate<GameObject>(m_dripPrefab);
					drip.gameObject.hideFlags = HideFlags.HideInHierarchy;

					HairAttachment hairAttachment = new HairAttachment( drip.transform, strand, seg.StrandLength );

					// Listing it in Drips keeps it out of the shower's own attachment cache on
					// later activations.
					m_characterAttachments.Drips.Add( hairAttachment );
					m_characterAttachments.Attachments.Add( hairAttachment );

					ParticleSystem ps = drip.GetComponent<ParticleSystem>();
					ActiveDripSystems.Add(seg,ps);
				}

				//Start the the walking part
				strand.DisableAngularConstraints = true;
				// Data starts at position 0. OnUpdateRemoveColor removes both the entry and the
				// handler once the position reaches the strand length.
				m_data.Add( new Data() { strand = strand } );
				strand.OnUpdate += OnUpdateRemoveColor;
			}
		}
		
		
		ParticleService.PlayAt(SalonParticleService.ParticleType.SHOWER, in_inputPosition);

        // Each update starts a fresh 0.1-second move of the shower head UI toward the input.
        if ( m_showerUI != null )
            m_showerUI.MoveTo( in_inputPosition );
    }

	public override void InactiveUpdate()
	{
		// Once the hair is judged dry, later calls return at once until input wets it again.
		if ( m_hairIsDry )
		{
			return;
		}


        HairService hairService = LordeRix.LocalDirector.GetInstance().GetService<HairService>();
        List<HairRoot> roots = hairService.HairRoots;

        float totalWetness = 0;
        for ( int i = 0; i < roots.Count; i++ )
        {
            HairStrand strand = roots[ i ].Strand;

            if ( strand == null ) { continue; }

            if ( !strand.DisablePassiveDry && !strand.IsDry )
			{
                    
				float wetness = 0f;
                // For example, at 0.02 seconds per frame each segment loses 0.001 wetness.
                float deltaTime = LordeRix.Time.getDeltaTime( TimeChannel.GAME ) * k_passiveDryRate;
                for ( int j = 0; j < strand.SegmentCount; j++ )
                {
					strand.Segments[ j ].Wet = Mathf.Max(0f, strand.Segments[ j ].Wet - deltaTime);
					wetness += strand.Segments[ j ].Wet;
					
					//only the last strand
					if(j == strand.SegmentCount-1 && wetness < k_wetnessThreshold)
					{
						RemoveDrips(strand.Segments[ j ]);
					}

				}

				totalWetness += wetness;

				if ( wetness <= 0f )
				{
					strand.IsDry = true;
				}
            }
        }

        // The hair also counts as dry when no strand contributed wetness, such as when every
        // strand was skipped.
        if ( totalWetness <= 0f )
        {
            m_hairIsDry = true;
        }
    }

    public override string GetRewardName()
    {
        return "HairTool_Shower";
    }
}
