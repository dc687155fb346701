/*
 * Shampoo hair tool. While input is over hair strands, it attaches a shampoo container with foam
 * and bubble particle systems to each touched hair segment. Once the input has moved more than
 * half a unit since the last emission, it emits one foam and one bubble particle and scores one
 * point. Containers are tracked per segment, and they are rebuilt if their objects have been
 * destroyed. A timer that BeginInput resets runs on both active and inactive updates. After 40
 * seconds, all tracked attachments are set to NONE and the list is cleared.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShampooTool : HairTool
{
	/// <summary>
	/// Seconds of game time after BeginInput before CleanUp detaches the containers.
	/// </summary>
	const float k_totalDuration = 40f;
	/// <summary>
	/// Minimum input travel between emissions, in the same units as the input positions.
	/// </summary>
	const float k_minDistanceBetweenParticles = 0.5f;

	GameObject m_shampooPrefab;

	CharacterAttachments m_characterAttachments;
	float m_totalTimer;

	class AttachmentData
	{
		public HairAttachment m_attachment;
		public ParticleSystem m_particlesFoam;
		public ParticleSystem m_particlesBubbles;
		public HairSegment m_segment;
	};

	/// <summary>
	/// One entry per hair segment that has a container, matched by segment reference.
	/// </summary>
	List<AttachmentData> m_activeAttachments = new List<AttachmentData>();

	Vector2 m_lastParticleEmissionPos = Vector2.zero;

	public ShampooTool()
	{
		m_shampooPrefab = Resources.Load("Prefabs/Particles/ShampooContainer") as GameObject;
	}

	public override HairTool.Tool HairToolType{ get{ return HairTool.Tool.SHAMPOO; }}

	public override void Activate()
	{
		CharacterAvatarService avatarService = LordeRix.LocalDirector.GetInstance().GetService<CharacterAvatarService>();
		CharacterAvatar characterAvatar = avatarService.TryGetAvatar( LordeRix.GlobalDirector.Service<GameService>().GetGame().GetActiveCustomer().GetCharacter() );

		m_characterAttachments = characterAvatar.Attachments;

		base.Activate();
	}

	public override void Deactivate()
	{
		m_characterAttachments = null;

		base.Deactivate();
	}

	public override void BeginInput()
	{
		m_totalTimer = 0f;
		PlayAudio();

		base.BeginInput();
	}

	public override void UpdateInput( Vector2 in_inputPosition, List<HairInputData> in_inputData )
	{
		// Distance is measured once against the last emission point, and the loop breaks after the
		// first emission, so each call emits at most one pair of particles.
		float particleEmissionDistance = Vector2.Distance(in_inputPosition, m_lastParticleEmissionPos);

		for ( int i = 0; i < in_inputData.Count; i++ )
		{
			HairInputData input = in_inputData[ i ];

			// Inputs with no strand are ignored entirely and never get a container.
			if ( input.strand == null )
			{
				continue;
			}

			AttachmentData attachmentData = null;
			// Lookup is by segment, so several inputs on the same segment share one container.
			int attachmentIndex = m_activeAttachments.FindIndex(x => x.m_segment == input.segment);
			// Attach a new shampoo container
			if (attachmentIndex < 0)
			{	
				attachmentData = new AttachmentData();
				attachmentData.m_segment = input.segment;

				// The container is hidden from the hierarchy and registered with the character's
				// attachments at the input strand and length.
				GameObject shampooParent = Object.Instantiate<GameObject>(m_shampooPrefab);
				shampooParent.hideFlags = HideFlags.HideInHierarchy;

				ParticleSystem[] particleSystems = shampooParent.GetComponentsInChildren<ParticleSystem>();
				// The first particle system found is used as foam and the second as bubbles, so
				// the prefab must yield at least two.
				attachmentData.m_particlesFoam = particleSystems[0];
				attachmentData.m_particlesBubbles = particleSystems[1];

				attachmentData.m_attachment = new HairAttachment( shampooParent.transform, input.strand, input.length );
				m_characterAttachments.Attachments.Add( attachmentData.m_attachment );

				m_activeAttachments.Add(attachmentData);
			}
			// Re-Attach a shampoo container, where the gameobject has been destroyed off-screen
			else if (m_activeAttachments[attachmentIndex].m_particlesFoam == null)
			{	
				attachmentData = m_activeAttachments[attachmentIndex];

				GameObject shampooParent = Object.Instantiate<GameObject>(m_shampooPrefab);
				shampooParent.hideFlags = HideFlags.HideInHierarchy;

				ParticleSystem[] particleSystems = shampooParent.GetComponentsInChildren<ParticleSystem>();
				attachmentData.m_particlesFoam = particleSystems[0];
				attachmentData.m_particlesBubbles = particleSystems[1];


				attachmentData.m_attachment = new HairAttachment(attachmentData.m_particlesFoam.transform.parent, input.strand, input.length);
				m_characterAttachments.Attachments.Add(attachmentData.m_attachment);
			}
			// Use the exisitng container
			else
			{
				attachmentData = m_activeAttachments[attachmentIndex];
			}

			// Emit particles in gaps
			if ( particleEmissionDistance > k_minDistanceBetweenParticles)
			{	
				attachmentData.m_particlesFoam.Emit( 1 );

				attachmentData.m_particlesBubbles.Emit( 1 );

				m_lastParticleEmissionPos = in_inputPosition;
				AddScore( 1f );

				// Ends the loop, so only the first input that reaches this point gets particles in
				// this call.
				break;
			}
		}
	}

	public override void ActiveUpdate()
	{
		Update();
	}

	public override void InactiveUpdate()
	{
		Update();
	}

	void Update()
	{
		// The timer also advances with no input held, and only BeginInput resets it. After 40
		// seconds CleanUp runs on every update, but the list is then already empty.
		m_totalTimer += LordeRix.Time.getDeltaTime( TimeChannel.GAME );

		// Destroy all the particles if the timer is up
		if ( m_totalTimer >= k_totalDuration)
		{
			CleanUp();
		}
	}

	void CleanUp()
	{
		// Detach all of the particle containers
		for ( int i = 0; i < m_activeAttachments.Count; i++ )
		{
			// Containers are detached by state, not destroyed here.
			m_activeAttachments[ i ].m_attachment.SetState( Attachment.AttachmentState.NONE);
		}
		m_activeAttachments.Clear();
	}

	public override string GetRewardName(){ return "HairTool_Shampoo"; }

	public override Vector3 GetRewardSource()
	{
		// Converted to a Vector3 with z = 0. Before any emission this is the origin.
		return m_lastParticleEmissionPos;
	}
}
