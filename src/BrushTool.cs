/*
 * Wraps a Brusher: audio runs while it holds any strand, and score grows with the distance the
 * input travels between frames while brushing.
 */
using System.Collections.Generic;
using UnityEngine;

public class BrushTool : HairTool
{
	private bool m_isAudioPlaying = false;
	private Vector3 m_rewardSource = Vector3.zero;
	Brusher m_brusher = new Brusher();

	public override Tool HairToolType { get { return Tool.BRUSH; } }

	public override void EndInput()
	{
		m_rewardSource = Vector3.zero;
		m_brusher.EndInput();
		EndAudio();
		m_isAudioPlaying = false;
	}

	public override void UpdateInput(Vector2 in_inputPosition, List<HairInputData> in_inputData)
	{
		m_brusher.UpdateInput(in_inputPosition, in_inputData);

		if (m_brusher.HasStrands())
		{
			if (!m_isAudioPlaying)
			{
				m_isAudioPlaying = true;
				PlayAudio();
			}

			// Zero marks no previous frame in this gesture, so the first frame scores nothing;
			// moving from (1,1) to (4,5) scores 5.
			if (m_rewardSource != Vector3.zero)
			{
				AddScore((in_inputPosition - (Vector2)m_rewardSource).magnitude);
			}
		}
		else if (m_isAudioPlaying)
		{
			m_isAudioPlaying = false;
			EndAudio();
		}
		m_rewardSource = in_inputPosition;
	}
	
	public override string GetRewardName()
	{
		return "HairTool_Brush";
	}
    
	public override Vector3 GetRewardSource()  {
		return m_rewardSource;
	}
}
