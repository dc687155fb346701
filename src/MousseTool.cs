/*
 * Shapes hair with mousse by dragging the strands under the input and then fixing their shape. A
 * strand under the input is stiffened, given the flex angles and moved to the active draw sorting.
 * Each update, each held strand's segments follow the input movement, less the farther they are
 * along the strand from the touched length. A strand no longer under the input is released: it is
 * locked from its root and its styled angle is recorded. Score grows by the distance the input
 * moves while strands are held.
 */
using UnityEngine;
using System.Collections.Generic;

public class MousseTool : HairTool
{
	private const float k_effectMultiplierRoot = 1.0f;
	private const float k_effectMultiplierTip = 1.0f;

	private const float k_effectSizeRoot = 14.0f;
	private const float k_effectSizeTip = 8.0f;

	private List<HairStrand> m_strands = new List<HairStrand> ();
	private bool m_firstUpdate;
	private Vector2 m_previousPosition;
	private Vector3 m_rewardSource;

	/// <summary>
	/// One shared array is passed to every strand that is picked up.
	/// </summary>
	private static readonly float[] m_mousseFlexAngles = new[]
	{
		180.0f,
		120.0f,
		60.0f,
		45.0f,
		30.0f,
		20.0f
	};

	private void OnStrandPickedByTool (HairStrand in_strand)
	{
		in_strand.SetAngularConstraintDamping (k_effectMultiplierRoot);

		in_strand.SetHairState (HairSegment.HairState.Stiff);
		in_strand.SetStructureChanged ();
		in_strand.SetMousseFlexAngles (m_mousseFlexAngles);
		// Force strand to render on top
		in_strand.Root.Head.MoveStrandToActiveSorting (in_strand.Root);
	}

	private void OnStrandUpdatedByTool (Vector2 in_inputPosition, Vector2 in_deltaPosition, HairInputData in_data)
	{
		// Fraction of the way from root to tip at the touch point, so the effect size shrinks from
		// 14 at the root to 8 at the tip; a zero-length strand is treated as touched at the root.
		float rootLengthRatio = in_data.strand.Length > 0.0f ? in_data.length / in_data.strand.Length : 0.0f;
		float adjustedEffectSize = Mathf.Lerp (k_effectSizeRoot, k_effectSizeTip, rootLengthRatio);
		float effectWeight = Mathf.Lerp (k_effectMultiplierRoot, k_effectMultiplierTip, rootLengthRatio);

		List<HairSegment> in_segments = in_data.strand.Segments;

		for (int i = 1; i < in_segments.Count; i++)
		{
			// A segment at the touched length gets ratio 0 and moves the full delta, and one at
			// least the effect size away does not move. With size 14, a segment 7 units away moves
			// half the delta; with both multipliers at 1.0 the weight stays 1.
			float moveRatio = Mathf.Clamp (Mathf.Abs (in_data.length - in_segments [i].StrandLength) / adjustedEffectSize, 0.0f, 1.0f) * effectWeight;
			Vector2 newPos = in_segments [i].Pos + Vector2.Lerp (in_deltaPosition, Vector2.zero, moveRatio);
			Vector2 prevPos = in_segments [i - 1].Pos;
			Vector2 dist = newPos - prevPos;
			// Caps each segment's distance from the already-updated segment before it at that
			// segment's Length, so working from the root outward keeps the chain connected.
			newPos = prevPos + Vector2.ClampMagnitude (dist, in_segments [i - 1].Length);
			in_segments [i].SetPosition (newPos);
		}
		AddScore (0f);
	}

	/// <summary>
	/// Clears leftover velocity before locking, so the drag motion does not carry over into the
	/// fixed shape.
	/// </summary>
	private void OnStrandReleasedByTool (HairStrand in_strand)
	{
		in_strand.ResetVelocity ();
		in_strand.SetAngularConstraintDamping (0.0f);
		in_strand.SetHairState (HairSegment.HairState.LockedFromRoot);
		in_strand.RecordStyledAngle ();
		in_strand.SetStructureChanged ();
	}

	private void HandleParticleEffect (Vector3 position, int touchCount)
	{
		if (touchCount > 0) 
		{
			ParticleService.PlayAt (SalonParticleService.ParticleType.MOUSSE, position);
		} else 
		{
			ParticleService.Stop (SalonParticleService.ParticleType.MOUSSE);
		}
	}

	public override Tool HairToolType
	{
		get { return Tool.MOUSSE; }
	}

	public override float InputEndRadius
	{
		get { return 1.0f; }
	}

	public override float InputWidthRadius
	{
		get { return 0.5f; }
	}

	public override void BeginInput ()
	{
		m_firstUpdate = true;
		PlayAudio ();
		base.BeginInput ();
	}

	public override void EndInput ()
	{
		m_strands.ForEach (OnStrandReleasedByTool);
		m_strands.Clear ();

		HairHead head = Object.FindObjectOfType<HairHead> ();
		if (head) 
		{
			// Move active TIP strands back to inactive Tip drawing array
			head.SignalMergeActiveSorting ();
		}

		HandleParticleEffect (Vector3.zero, 0);
		EndAudio ();
	}

	public override void UpdateInput (Vector2 in_inputPosition, List<HairInputData> in_inputData)
	{
		m_rewardSource = in_inputPosition;

		// The first update after BeginInput uses zero movement, so the previous position from an
		// earlier press causes no jump.
		Vector2 deltaPosition = (m_firstUpdate) ? Vector2.zero : in_inputPosition - m_previousPosition;
		if (m_strands.Count > 0)
		{
			AddScore (deltaPosition.magnitude);
		}

		int strandCount = m_strands.Count;
		// Walks backward so that removing a released strand does not skip the next one.
		while (strandCount-- > 0)
		{
			HairStrand strand = m_strands [strandCount];
			int index = in_inputData.FindIndex (data => data.strand == strand);

			if (index >= 0)
			{
				OnStrandUpdatedByTool (in_inputPosition, deltaPosition, in_inputData [index]);
			} else
			{
				OnStrandReleasedByTool (strand);
				m_strands.Remove (strand);
			}
		}

		// New strands are picked up and moved in the same frame, and they skip the loop above, so
		// none is updated twice.
		for (int i = 0; i < in_inputData.Count; ++i)
		{
			var input_data = in_inputData [i];
			HairStrand strand = input_data.strand;

			if (strand == null)
			{
				continue;
			}

			// Strand already added.
			if (m_strands.Exists (_strand => _strand == strand))
			{
				continue;
			}

			OnStrandPickedByTool (strand);
			OnStrandUpdatedByTool (in_inputPosition, deltaPosition, input_data);
			m_strands.Add (strand);
		}

		HandleParticleEffect (in_inputPosition, in_inputData.Count);

		// Stored for the next frame's movement; m_firstUpdate is only reset at the next
		// BeginInput.
		m_previousPosition = in_inputPosition;
		m_firstUpdate = false;
	}

	public override string GetRewardName ()
	{
		return "HairTool_Mousse";
	}

	public override Vector3 GetRewardSource ()
	{
		return m_rewardSource;
	}
}
