//Cutting tool functionality

using System.Collections.Generic;
using UnityEngine;

//Controls the functionality related to the cut tool
public class CutTool : HairTool
{
	//Properties
	override public Tool HairToolType
	{
		get
		{
			// Feathered cutting reports itself as the feather tool; otherwise the same class acts
			// as plain scissors.
			return m_feathered ? Tool.SCISSORS_ANGLED : Tool.SCISSORS_FLAT;
		}
	}

	//Member Variables
	private bool											m_feathered;
	private Vector3											m_rewardSource;
	private GameObject										m_cuttingTrailPrefab;
	private GameObject										m_cuttingTrail;
	private GameObject										m_cutParticlesContainer;
	private ParticleSystem									m_sparkleParticles;
	private readonly Color									pinkColor = new Color(255f / 255f, 30f / 255f, 253f / 255f, 255f / 255f);
	private readonly Color									blueColor = new Color(39f / 255f, 88f / 255f, 177f / 255f, 255f / 255f);
	
	//Constructor
	public CutTool(bool in_feathered)
	{
		m_feathered = in_feathered;

		// Loaded once per tool; if the prefab is missing, BeginInput creates no trail and
		// m_cuttingTrail stays null.
		m_cuttingTrailPrefab = Resources.Load("Prefabs/TrailRenderers/cutting_trail") as GameObject;
	}

	//Called when activating this tool
	public override void Activate()
	{
        // A fresh container each activation holds the trail instances so Deactivate can remove
        // them in one step.
        m_cutParticlesContainer = new GameObject("CutParticlesContainer");
		base.Activate();
	}

	//Called when deactivating this tool
	public override void Deactivate()
	{
        ParticleService.Stop(SalonParticleService.ParticleType.HAIR);

		if(m_cuttingTrail)
		{
			GameObject.Destroy(m_cuttingTrail);
		}
		if(m_cutParticlesContainer)
		{
			GameObject.Destroy(m_cutParticlesContainer);
		}

		base.Deactivate();
	}

	//Called by HairService when this tool is used
	public override void BeginInput()
	{
		if (m_cuttingTrail == null && m_cuttingTrailPrefab != null)
		{
			m_cuttingTrail = (GameObject)(GameObject.Instantiate(m_cuttingTrailPrefab));
			m_sparkleParticles = m_cuttingTrail.GetComponent<ParticleSystem>();
			m_cuttingTrail.SetActive(false);
		}

		// Each new trail is parented under the container, so later cleanup and Deactivate can find
		// it.
		m_cuttingTrail.transform.parent = m_cutParticlesContainer.transform;
		Material trailMaterial = m_cuttingTrail.GetComponent<TrailRenderer>().material;
		if (m_feathered)
		{
			trailMaterial.SetColor("_TintColor", blueColor);
			m_sparkleParticles.startColor = blueColor;
		}
		else
		{
			trailMaterial.SetColor("_TintColor", pinkColor);
			m_sparkleParticles.startColor = pinkColor;
		}

		PlayAudio ();
		base.BeginInput();
	}

	//Called by HairService when this tool's input ends
	public override void EndInput()
	{
		// The finished trail is left in the container rather than destroyed, so its sparkles and
		// trail can fade out; the next BeginInput creates a new one.
		m_cuttingTrail = null;
		m_sparkleParticles = null;
		// Runs after the reference is dropped, so a trail that still has live particles survives
		// until a later input ends.
		CleanupOldParticles();

		EndAudio();
	}

	//Called by HairService every update while this tool is being used
	public override void UpdateInput(Vector2 in_inputPosition, List<HairInputData> in_inputData)
	{
		for(int index = 0; index < in_inputData.Count; index++)
		{
			HairInputData data = in_inputData[index];
			if(data.strand != null)
			{
				float oldLength = data.strand.Length;
				//cuts the hair, if possible, then adds score based on how much was cut
				if(data.strand.Cut(data.length, m_feathered)) 
				{
					m_rewardSource = in_inputPosition;
					// Score grows with the length actually removed, e.g. cutting a strand from 3
					// to 1 adds 2.
					AddScore(Mathf.Abs(oldLength - data.strand.Length));
					// The clamp keeps the colour lookup inside the strand after the cut, since
					// data.length can exceed the new length.
					Color particleColor = data.strand.GetAverageColorAtLength(Mathf.Clamp(data.length, 0f, data.strand.Length));
					ParticleService.SetColor(SalonParticleService.ParticleType.HAIR, particleColor);
					ParticleService.Emit(SalonParticleService.ParticleType.HAIR, in_inputPosition, 1);
				}
			}
		}

		if(in_inputData.Count <= 0)
		{
			ParticleService.Stop(SalonParticleService.ParticleType.HAIR);
		}

		// Kept hidden until the first update so the trail does not streak from its spawn point to
		// the finger.
		m_cuttingTrail.transform.position = in_inputPosition;
		m_cuttingTrail.SetActive(true);
	}
	
	//Destroys any dead particle GameObjects
	private void CleanupOldParticles()
	{
		//get rid of any non-playing particle object
		foreach(Transform child in m_cutParticlesContainer.transform)
		{
			// Destroy is deferred to the end of the frame, so removing children while iterating
			// the transform is tolerated here.
			if(child.GetComponent<ParticleSystem>().particleCount <= 0)
			{
				GameObject.Destroy(child.gameObject);
			}
		}
	}
	
	//Returns the source of the hint reward
	public override Vector3 GetRewardSource()
	{
		return m_rewardSource;
	}
	
	//Returns the name of the hint reward
	public override string GetRewardName()
	{
		return "HairTool_Cut";
	}
}
