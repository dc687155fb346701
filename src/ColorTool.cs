/*
 * Paints the active gradient onto hair strands under the input, as a small or a large brush; the
 * large brush also colours roots near the base and the stubble texture. Colour and layer count are
 * static and are set by ColorPicker. Each update advances the base class input ranges and
 * recolours a root only after its touched range has moved by at least the brush's minimum step.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColorTool : HairTool
{
	private const float k_rootDistance = 0.5f;
	private const float k_smallBrushStep = 0.01f;
	private const float k_largeBrushStep = 0.05f;

	private bool m_largeBrush;
	private float m_minimumStep;
	private HairStubble m_hairStubble;
	private Vector3 m_rewardSource;

	public ColorTool(bool in_largeBrush)
	{
		m_largeBrush = in_largeBrush;
		m_minimumStep = m_largeBrush ? k_largeBrushStep : k_smallBrushStep;
	}

	public static Color[] Color
	{
		get; set;
	}

	public static int Layers
	{
		get; set;
	}

	public override Tool HairToolType { get { return (m_largeBrush ? Tool.COLOR_LARGE : Tool.COLOR_SMALL); } }

	public override float InputEndRadius { get { return 1; } }

	public override void Activate() 
	{ 
		ColorPicker.Activate();
		m_hairStubble = GameObject.FindObjectOfType<HairStubble>();
		base.Activate();
	}

	public override void Deactivate()
	{ 
		ColorPicker.DisableSelection();
		m_hairStubble = null;
		base.Deactivate(); 
	}

	public override void UpdateInput(Vector2 in_inputPosition, List<HairInputData> in_inputData)
	{
		NextInputRanges();
		AddInputRanges(in_inputData);
		foreach(KeyValuePair<HairRoot, InputRange> pair in m_inputRanges)
		{
			if(pair.Value.touched)
			{
				if(pair.Value.HasChanged(m_minimumStep))
				{
					// The large brush also colours the root itself when the touched range starts
					// within 0.5 of the root.
					if (m_largeBrush && (pair.Value.ContinuousMin < k_rootDistance))
					{
						pair.Key.SetColor(Color);
					}

					if (pair.Key.Strand != null)
					{
						// The last argument is true only for the small brush.
						pair.Key.Strand.Color(pair.Value.ContinuousMin, pair.Value.ContinuousMax, Color, !m_largeBrush);
					}
					m_rewardSource = in_inputPosition;

					// Scores the span coloured; a range from 0.2 to 0.7 scores 0.5.
					AddScore(Mathf.Abs(pair.Value.ContinuousMax - pair.Value.ContinuousMin));
					pair.Value.Validate();
				}
			}
			else
			{
				// Roots not touched this frame lose their range, so a later touch starts fresh.
				pair.Value.Reset();
			}
		}

		Vector2 uv;
		if (m_largeBrush && (m_hairStubble != null) && m_hairStubble.CalculateInput(in_inputPosition, out uv))
		{
			m_hairStubble.Color(Color, uv);
		}
	}
    
    public override void BeginInput()
    {
        PlayAudio();
        base.BeginInput();
    }
	/// <summary>
	/// Ranges are cleared here and base.EndInput is not called.
	/// </summary>
	public override void EndInput()
	{
        ClearInputRanges();
        EndAudio();
	}
	
	public override string GetRewardName()
	{
        return "HairTool_Colour";
	}

	public override Vector3 GetRewardSource()  {
		return m_rewardSource;
	}
}
