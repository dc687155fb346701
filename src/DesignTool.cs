///Description: Design Tool functionality

using System.Collections.Generic;
using UnityEngine;
using LordeRix;

//Controls the functionality related to Design Tools
public class DesignTool : HairTool
{
	//Constants
	public static readonly HairShapeCurve				k_straightShapeCurve = new HairShapeCurve(0.0f, 0.6f, 0.1f);
	public static readonly HairShapeCurve				k_braidShapeCurve = new HairShapeCurve(0.0f, 0.0f, 0.0f);
	public static readonly HairShapeCurve				k_curlyShapeCurve = new HairShapeCurve(0.0f, 0.0f, 0.0f);
	public static readonly HairShapeCurve				k_toastedShapeCurve = new HairShapeCurve(0.0f, 0.0f, 0.0f);
	public static readonly HairShapeCurve				k_eletricShapeCurve = new HairShapeCurve(0.0f, 0.0f, 0.0f);
	public static readonly HairShapeCurve				k_wavyShapeCurve = new HairShapeCurve(0.0f, 1.4f, 0.6f);

	/// <summary>
	/// Style advances along the strand at this many length units per second of game time.
	/// </summary>
	private const float									k_applyStyleRate = 20f;
	//Structs
	private class StyleData
	{
		public HairStrand strand;
		public float position;
		public HairShapeCurve shapeCurve;
		public StyleData(HairStrand in_strand)
		{
			strand = in_strand;
			position = 0f;
			// The root's curve at styling start, used to fade from it and to keep its offset at
			// the end.
			shapeCurve = in_strand.Root.ShapeCurve;
		}
	}

	//Member Variables
	private Tool									m_toolEnum;
	private HairTextureSet.Patterns.PatternType		m_pattern;
	private CharacterAnimationService				m_animationService;
	private Brusher									m_brusher;
	private List<HairStrand> 						m_strands = new List<HairStrand>();
	private List<StyleData>							m_styleData = new List<StyleData>();
	private HairShapeCurve							m_shapeCurve;
	private Vector3									m_rewardSource;
	
	//Constructor
	public DesignTool(Tool in_toolEnum)
	{
		m_animationService = LocalDirector.GetInstance().GetService<CharacterAnimationService>();
		m_toolEnum = in_toolEnum;
		switch (m_toolEnum)
		{
		case Tool.STRAIGHTENER:
			m_pattern = HairTextureSet.Patterns.PatternType.Straight;
			m_brusher = new Brusher();
			m_shapeCurve = k_straightShapeCurve;
			break;
		case Tool.BRAID:
			m_pattern = HairTextureSet.Patterns.PatternType.Braid;
			m_brusher = new Brusher();
			m_shapeCurve = k_braidShapeCurve;
			break;
		case Tool.CURLER:
			m_pattern = HairTextureSet.Patterns.PatternType.Curly;
			m_brusher = new Brusher();
			m_shapeCurve = k_curlyShapeCurve;
			break;
		case Tool.TOASTER:
			m_pattern = HairTextureSet.Patterns.PatternType.Toasted;
			m_brusher = new Brusher();
			m_shapeCurve = k_toastedShapeCurve;
			break;
		case Tool.ELECTRIFY:
			m_pattern = HairTextureSet.Patterns.PatternType.Electrified;
			// Electrify has no brusher, so it opts out of default usage tracking and skips
			// brushing.
			m_shapeCurve = k_eletricShapeCurve;
			break;
		case Tool.WAVY:
			m_pattern = HairTextureSet.Patterns.PatternType.Wavy;
			m_brusher = new Brusher();
			m_shapeCurve = k_wavyShapeCurve;
			break;
		}
	}

	//Returns the source of the hint reward
	public override Vector3 GetRewardSource()
	{
		return m_rewardSource;
	}

	#region UpdateApplyStyle
	//applies styling to the hair strands
	private void OnUpdateApplyStyle(HairStrand in_strand)
	{
		// Every strand subscribed to this handler also has an entry here; both are added together
		// and removed together.
		StyleData data = m_styleData.Find((StyleData _data) => { return _data.strand == in_strand; });
		
		//add to position accumulator
		float delta = LordeRix.Time.getDeltaTime(TimeChannel.GAME) * k_applyStyleRate;
		if (delta <= 0f)
		{
			return;
		}
		float oldLength = in_strand.Length;
		float newPosition = data.position + delta;
		float clampedNewPosition = Mathf.Clamp(newPosition, 0f, oldLength);
		//clamp deltaLength
		float startClampedDelta = (clampedNewPosition - data.position);
		// Below 0.5 while the clamp has not reached the strand end, falling toward 0 as it does;
		// e.g. a delta of 2 with only 1 left gives 0.25.
		float clampedDeltaLength = startClampedDelta / delta * 0.5f;
		
		//get ready to do style stuffs
		float normalizingFactor = 1f / in_strand.MaxLength;
		HairTextureSet.Patterns.PatternType pattern = m_pattern;
		if(in_strand.Type == HairStrand.StrandType.PONYTAIL)
		{
			// Ponytail pattern types sit six entries after their base pattern in the enum.
			pattern += 6;
		}
		
		//style
		in_strand.StrandTex.Style( 
			(oldLength - clampedNewPosition) * normalizingFactor, //n1
			(oldLength - data.position) * normalizingFactor, //n2
			0f,
			clampedDeltaLength,
			pattern
			);
		
		//update shape
		HairShapeCurve shapeCurve = in_strand.Root.ShapeCurve;
		float relStyleLength = clampedNewPosition / oldLength;
		// The first quarter flattens the original curve; the remaining three quarters build the
		// tool's curve, e.g. at 0.625 scale is half the target.
		if (relStyleLength < 0.25f)
		{
			//lerp from current to flat
			shapeCurve.scale = Mathf.LerpUnclamped(data.shapeCurve.scale, 0f, relStyleLength / 0.25f);
		}
		else
		{
			//lerp from flat to target
			shapeCurve.frequency = m_shapeCurve.frequency;
			shapeCurve.scale = Mathf.LerpUnclamped(0f, m_shapeCurve.scale, (relStyleLength - 0.25f) / 0.75f);
		}
		in_strand.Root.ShapeCurve = shapeCurve;
		
		//steam or electrify the strand if applicable
		if (m_toolEnum == Tool.ELECTRIFY)
		{
			if (in_strand.GetSegmentAtLength(data.position, 0).IndexInStrand % 1 == 0)
			{
				ParticleService.Emit(SalonParticleService.ParticleType.ELECTRIFY,
				                     in_strand.GetSegmentAtLength(data.position, 0).Pos, 1);
			}
		}
		else if (m_toolEnum == Tool.STRAIGHTENER || m_toolEnum == Tool.CURLER || m_toolEnum == Tool.TOASTER)
		{
			ParticleService.Emit(SalonParticleService.ParticleType.STEAM, in_strand.GetSegmentAtLength(data.position, 0).Pos, 1);
		}
		// Moves about halfway toward the unclamped position, so it can pass the strand length and
		// end styling.
		data.position = Mathf.Lerp(data.position, newPosition, 1f - clampedDeltaLength);
		
		//if done styling this strand, stop applying style
		if (data.position >= in_strand.Length)
		{
			// The final curve is the tool's own but keeps the root's original offset.
			shapeCurve = m_shapeCurve;
			shapeCurve.offset = data.shapeCurve.offset;
			in_strand.Root.ShapeCurve = shapeCurve;
			
			m_styleData.Remove(data);
			// Unsubscribing here ends per-frame styling for this strand.
			in_strand.OnUpdate -= OnUpdateApplyStyle;
		}
	}
	#endregion

	//Properties
	public override Tool HairToolType
	{
		get { return m_toolEnum; }
	}

	//determines whether or not this Hair Tool can interact with the given strand type (used by HairService)
	override public bool CanInteractWithStrandType(HairStrand.StrandType in_type)
	{
		// The wavy tool cannot style ponytails; every other tool takes every type.
		return (m_toolEnum != Tool.WAVY || in_type != HairStrand.StrandType.PONYTAIL);
	}
	
	//Called when activating this tool
	public override void Activate()
	{
		HairService hairService = LocalDirector.GetInstance().GetService<HairService>();
		List<HairRoot> roots = hairService.HairRoots;

		// Capacity only grows, avoiding repeated reallocation while adding strands.
		m_strands.Capacity = Mathf.Max(m_strands.Capacity, roots.Count);
		
		//store all strands for identification
		for(int index = 0; index < roots.Count; index++)
		{
			if(roots[index].Strand != null)
			{
				m_strands.Add(roots[index].Strand);
			}
		}
		base.Activate();
	}
	
	//Called when deactivating this tool
	public override void Deactivate()
	{
		m_strands.Clear();
		base.Deactivate();
	}
	
	//Called by HairService when this tool is used
	override public void BeginInput()
	{
		// Electrify styles every allowed strand at once on touch, then clears the list so a later
		// touch in the same activation styles nothing more.
		if (m_toolEnum == Tool.ELECTRIFY)
		{
			m_animationService.HandleEvent(CharacterAnimationService.EventTrigger.ACTIVATION);
			
			for (int index = 0; index < m_strands.Count; index++)
			{
				if(CanInteractWithStrandType(m_strands[index].Type))
				{
					m_styleData.Add(new StyleData(m_strands[index]));
					m_strands[index].OnUpdate += OnUpdateApplyStyle;
					AddScore(1f);
				}
			}

			m_strands.Clear();
		}
		PlayAudio();
		base.BeginInput();
	}
	
	//Called by HairService when this tool's input ends
	override public void EndInput()
	{
		ParticleService.Stop(SalonParticleService.ParticleType.STEAM);
		ParticleService.Stop(SalonParticleService.ParticleType.ELECTRIFY);
		if (m_brusher != null)
		{
			m_brusher.EndInput();
		}
		EndAudio();
	}
	
	//Called by HairService every update while this tool is being used
	override public void UpdateInput(Vector2 in_inputPosition, List<HairInputData> in_inputData)
	{
		m_rewardSource = in_inputPosition;
		if (m_brusher != null)
		{
			m_brusher.UpdateInput(in_inputPosition, in_inputData);
		}
		
		//play steam particles
		if (m_toolEnum == Tool.STRAIGHTENER || m_toolEnum == Tool.CURLER || m_toolEnum == Tool.TOASTER)
		{
			if (in_inputData.Count > 0)
			{
				ParticleService.PlayAt(SalonParticleService.ParticleType.STEAM, in_inputPosition);
			}
			else
			{
				ParticleService.Stop(SalonParticleService.ParticleType.STEAM);
			}
		}
		
		//apply style to strands
		if (m_toolEnum != Tool.ELECTRIFY)
		{
			for (int index = 0; index < in_inputData.Count; index++)
			{
				HairInputData data = in_inputData[index];
				HairStrand strand = data.strand;
				
				//if this hair strand is one of our allowed strands, apply style animations
				if (strand != null && m_strands.Contains(strand))
				{
					m_styleData.Add(new StyleData(strand));
					strand.OnUpdate += OnUpdateApplyStyle;
					strand.SetHairState(HairSegment.HairState.Free);
					m_strands.Remove(strand);
					AddScore(1f);
				}
			}
		}
	}
	
	//Returns the name of the hint reward
	public override string GetRewardName()
	{
		switch (m_toolEnum)
		{
		case Tool.STRAIGHTENER:
			return "HairTool_Straightener";
		case Tool.BRAID:
			return "HairTool_Braid";
		case Tool.CURLER:
			return "HairTool_Curler";
		case Tool.TOASTER:
			return "HairTool_Toaster";
		case Tool.ELECTRIFY:
			return "HairTool_Electrify";
		case Tool.WAVY:
			return "HairTool_Wavy";
		}
		// Tools outside these cases have no hint reward name.
		return string.Empty;
	}
	
	//Returns whether or not this tool should use normal usage tracking
	override public bool ShouldTrackDefaultUsageForMetrics()
	{
		return m_brusher != null;
	}
}
