//Shaver tool functionality


using System.Collections.Generic;
using UnityEngine;

//Controls the functionality related to the Shaver/Clipper tool
public class ShaverTool : HairTool
{
	//Constants
	private const float										k_rootDistance = 0.5f;
	/// <summary>
	/// Stubble shaving earns a small per-frame score, a root shave a full point, and a cut a tenth
	/// of the length removed.
	/// </summary>
	private const float										k_scorePerShave = 0.01f;
	private const float										k_scorePerRoot = 1f;
	private const float										k_scorePerCutDistance = 0.1f;

	//Properties
	override public Tool HairToolType
	{
		get
		{
			return m_buzz ? Tool.SHAVER_BUZZ : Tool.SHAVER_BALD;
		}
	}
	
    //Member Variables
    private bool											m_buzz;
    private HairStubble										m_hairStubble;
	private Vector3											m_rewardSource;
	
	//Constructor
	public ShaverTool(bool in_buzz)
	{
		m_buzz = in_buzz;
	}

	//Returns the source of the hint reward
	public override Vector3 GetRewardSource()
	{
		return m_rewardSource;
	}
	
	//Called when activating this tool
	public override void Activate()
	{
		m_hairStubble = UnityEngine.Object.FindObjectOfType<HairStubble>();
		base.Activate();
	}
	
	//Called when deactivating this tool
	public override void Deactivate()
	{
		m_hairStubble = null;
		base.Deactivate();
	}
	
	//Called by HairService when this tool is used
	public override void BeginInput()
	{
		PlayAudio();
		base.BeginInput();
	}
	
	//Called by HairService when this tool's input ends
	override public void EndInput()
	{
		ParticleService.Stop(SalonParticleService.ParticleType.HAIR);
		EndAudio();
	}
	
	//Called by HairService every update while this tool is being used
	override public void UpdateInput(Vector2 in_inputPosition, List<HairInputData> in_inputData)
	{
		m_rewardSource = in_inputPosition;
		for (int index = 0; index < in_inputData.Count; index++)
		{
			HairInputData data = in_inputData[index];
			if(data.strand == null)
			{
				// A razor over an empty root makes it bald; the clipper leaves root state as it
				// is.
				if (!m_buzz && data.root.State != HairRoot.RootState.BALD)
				{
					data.root.SetState(HairRoot.RootState.BALD);
				}
			}
			else if (data.length < k_rootDistance)
			{
				//cuts close to the root, shaves the entire thing basically
				Color particleColor = data.strand.GetAverageColorAtLength(Mathf.Clamp(data.length, 0f, data.strand.Length));
				ParticleService.SetColor(SalonParticleService.ParticleType.HAIR, particleColor);
				ParticleService.Emit(SalonParticleService.ParticleType.HAIR, in_inputPosition, 1);
				data.strand.Shave(m_buzz);
				AddScore(k_scorePerRoot);
			}
			else
			{
				float oldLength = data.strand.Length;
				if (data.strand.Cut(data.length, false))
				{
					Color particleColor = data.strand.GetAverageColorAtLength(Mathf.Clamp(data.length, 0f, data.strand.Length));
					ParticleService.SetColor(SalonParticleService.ParticleType.HAIR, particleColor);
					ParticleService.Emit(SalonParticleService.ParticleType.HAIR, in_inputPosition, 1);
					AddScore(Mathf.Abs(oldLength - data.strand.Length) * k_scorePerCutDistance);
				} 
				else
				{
					ParticleService.Stop(SalonParticleService.ParticleType.HAIR);
				}
			}
		}

		Vector2 inputPos;
		// Only the razor clears stubble, lowering alpha under the input and scoring each frame it
		// hits.
		if (!m_buzz && m_hairStubble && m_hairStubble.CalculateInput(in_inputPosition, out inputPos))
		{
			Color particleColor = m_hairStubble.GetAverageColorAtPosition(inputPos);
			ParticleService.SetColor(SalonParticleService.ParticleType.HAIR, particleColor);
			ParticleService.Emit(SalonParticleService.ParticleType.HAIR, in_inputPosition, 1);
			m_hairStubble.Alpha(-1f, inputPos);
			AddScore(k_scorePerShave);
		}

		if(in_inputData.Count <= 0)
		{
			ParticleService.Stop(SalonParticleService.ParticleType.HAIR);
		}
	}
	
	//Returns the name of the hint reward
	public override string GetRewardName()
	{
		return m_buzz ? "HairTool_Clipper" : "HairTool_Razor";
	}
}
