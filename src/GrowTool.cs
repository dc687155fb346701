//Grow tool functionality

using System.Collections.Generic;
using UnityEngine;

//Controls the functionality related to the Grow tool
public class GrowTool : HairTool
{
	//Properties
	override public Tool HairToolType
	{
		get
		{
			return m_toolType;
		}
	}

	//Structs
	private struct GrowData
	{
		public HairRoot root;
		public bool grow;
		public bool created;
	};

	//Member Variables
	private Tool								m_toolType;
	/// <summary>
	/// Bit masks indexed by StrandType; the default -1 sets every bit, so such a tool can create or
	/// grow any type.
	/// </summary>
	private int									m_initTypeMask;
	private int									m_growTypeMask;
	private int									m_interactTypeMask;
	private float								m_initialLength;
	private float								m_growthRate;
	private HairStubble							m_hairStubble;
	private bool								m_isAudioPlaying;
	private List<GrowData>						m_growData = new List<GrowData>();
	private Vector3								m_rewardSource;

	//Constructor
	public GrowTool(Tool in_toolType, int in_initTypeMask = -1, int in_growTypeMask = -1, float in_initialLength = 1f, float in_growRate = 10f)
	{
		m_toolType = in_toolType;
		m_initTypeMask = in_initTypeMask;
		m_growTypeMask = in_growTypeMask;
		// A strand type is handled when it is in either mask, which is what
		// CanInteractWithStrandType checks.
		m_interactTypeMask = m_initTypeMask | m_growTypeMask;
		m_initialLength = in_initialLength;
		m_growthRate = in_growRate;
	}

	//Returns the source of the hint reward
	public override Vector3 GetRewardSource()
	{
		return m_rewardSource;
	}

	//determines whether or not this Hair Tool can interact with the given strand (used by HairService)
	override public bool CanInteractWithStrandType(HairStrand.StrandType in_type)
	{
		return (m_interactTypeMask & (1 << (int)in_type)) != 0;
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
	
	//Called by HairService when this tool's input ends
	override public void EndInput()
	{
		//if a strand was grown or created this input, tell its head to resort
		if(m_growData.Count > 0)
		{
			// Only the first entry's head is signalled, which relies on all tracked roots sharing
			// one head.
			m_growData[0].root.Head.SignalMergeActiveSorting();
		}
		
		//turn off any highlighted strands
		for(int index = 0; index < m_growData.Count; index++)
		{
			m_growData[index].root.SetGlowing(false);
		}
		
		m_growData.Clear();
		
		m_isAudioPlaying = false;
		EndAudio();
	}
	
	//Called by HairService every update while this tool is being used
	override public void UpdateInput(Vector2 in_inputPosition, List<HairInputData> in_inputData)
	{
		m_rewardSource = in_inputPosition;
		// accumulate grow data for each input
		float deltaTime = LordeRix.Time.getDeltaTime(TimeChannel.GAME);
		float deltaGrowth = m_growthRate * deltaTime;
		for(int index = 0; index < m_growData.Count; index++)
		{
			GrowData data = m_growData[index];
			
			// Every tracked entry is reset first; only roots under the input this frame, or
			// entries whose root is near the input (for created ones), grow again.
			data.grow = false;
			
			m_growData[index] = data;
		}
		for(int index = 0; index < in_inputData.Count; index++)
		{
			HairInputData input = in_inputData[index];
			HairRoot root = input.root;
			if(root.Strand == null)
			{
				//Create strand
				if ((m_initTypeMask & 1 << (int)root.StrandType) != 0)
				{
					root.ShapeCurve = DesignTool.k_straightShapeCurve;
					if(root.StrandType == HairStrand.StrandType.PONYTAIL)
					{
						// Ponytails need their own straight pattern; other types use the plain
						// one.
						root.CreateStrand(m_initialLength, root.Colors, HairTextureSet.Patterns.PatternType.Ponytail_Straight);
					}
					else
					{
						root.CreateStrand(m_initialLength, root.Colors, HairTextureSet.Patterns.PatternType.Straight);
					}
					// A new strand goes into active sorting until EndInput signals the head to
					// merge it back.
					root.Head.MoveStrandToActiveSorting(root);
					m_growData.Add(new GrowData {root = root, created = true, grow = true});
				}
			}
			else 
			{
				//Grow strand
				if ((m_growTypeMask & 1 << (int)root.StrandType) != 0)
				{
					int growIndex = m_growData.FindIndex((GrowData data) => { return data.root == root; });
					if (growIndex < 0)
					{
						// Untracked existing strands are added as created so they keep growing
						// while the input stays near their root.
						m_growData.Add(new GrowData {root = root, created = true, grow = true});
					}
					else
					{
						GrowData data = m_growData[growIndex];
						data.grow = true;
						m_growData[growIndex] = data;
					}
				}
			}
		}

		//grow hair from each input
		bool growing = false;
		for(int index = 0; index < m_growData.Count; index++)
		{
			GrowData data = m_growData[index];
			HairStrand strand = data.root.Strand;
			
			//keep growing a tracked strand while the input stays within its root's radius
			if (data.created && !data.grow)
			{
				Vector2 inputToRoot = in_inputPosition - (Vector2)data.root.transform.position;
				float sqDistance = inputToRoot.sqrMagnitude;
				float radius = data.root.InputRadius;
				// Comparing squared distances avoids a square root; radius 2 compares against 4.
				radius *= radius;
				data.grow = (sqDistance <= radius);
			}
			
			// Strands at MaxLength stop glowing and add no score.
			if (data.grow && strand.Length < strand.MaxLength)
			{
				float preGrowthLength = strand.Length;
				// Growth is capped at MaxLength; at rate 10 and 0.016 s a frame a strand gains
				// 0.16 per frame.
				strand.Grow(Mathf.Min(strand.Length + deltaGrowth, strand.MaxLength));
				AddScore(Mathf.Abs(strand.Length - preGrowthLength));
				data.root.SetGlowing(true);
				growing = true;
			}
			else
			{
				data.root.SetGlowing(false);
			}
		}
		//play or end audio as it is needed
		if (!m_isAudioPlaying && growing)
		{
			// The flag keeps PlayAudio and EndAudio from restarting every frame while growth holds
			// or stops.
			m_isAudioPlaying = true;
			PlayAudio();
		}
		else if (m_isAudioPlaying && !growing)
		{
			m_isAudioPlaying = false;
			EndAudio();
		}

		//handle the stubble
		Vector2 inputPos;
		// Tools that can create ponytails leave the stubble alone; others restore stubble alpha
		// under the input.
		if ((m_initTypeMask & 1 << (int)HairStrand.StrandType.PONYTAIL) == 0 && m_hairStubble && m_hairStubble.CalculateInput(in_inputPosition, out inputPos))
		{
			m_hairStubble.Alpha(1f, inputPos);
		}
	}
	
	//Returns the name of the hint reward
	public override string GetRewardName()
	{
		return "HairTool_Grow";
	}
	
	//Returns whether or not this tool should use normal usage tracking
	override public bool ShouldTrackDefaultUsageForMetrics()
	{
		// Ponytail-creating grow tools opt out of the default usage tracking.
		return (m_initTypeMask & 1 << (int)HairStrand.StrandType.PONYTAIL) == 0;
	}
}
