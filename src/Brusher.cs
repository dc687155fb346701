/*
 * Drags hair strands by splitting the segment under the pointer into that segment plus a temporary
 * sub-segment whose boundary follows the pointer. UpdateInput first grabs newly touched strands,
 * then updates every held strand and releases any the pointer has left. EndInput releases all
 * remaining strands. Releasing merges the sub-segment back, resets damping and relocks segments in
 * the hard zone.
 */
using System.Collections.Generic;
using UnityEngine;

public class Brusher
{
	public class Data
	{
		public HairStrand strand;
		public HairSegment segment;
		public HairSegment subSegment;
	}

	private List<Data> m_data = new List<Data>();

	/// <summary>
	/// Releases every held strand and merges active sorting back once per gesture.
	/// </summary>
	public void EndInput()
	{
		m_data.ForEach(OnStrandReleasedByTool);
		m_data.Clear();

		HairHead hairHead = GameObject.FindObjectOfType<HairHead>();
		if (hairHead != null)
		{
			hairHead.SignalMergeActiveSorting();
		}
	}

	public void UpdateInput(Vector2 in_inputPosition, List<HairInputData> in_inputData)
	{
		for (int i = 0; i < in_inputData.Count; ++i)
		{
			HairInputData inputData = in_inputData[i];
			HairStrand strand = inputData.strand;
			// Each strand is held at most once.
			if (strand == null || m_data.Exists(data => data.strand == strand))
			{
				continue;
			}

			// The grab point is the farther of the reported length and the straight distance from
			// the root; a grab point at or past the strand's length is skipped.
			float length = Mathf.Max(inputData.length, (in_inputPosition - strand.GetSegmentNearestRoot().Pos).magnitude);
			if (length >= strand.Length)
			{
				continue;
			}

			HairSegment segment = strand.GetSegmentAtLength(length);
			// Fraction into the segment; length 3 on a segment starting at 2 with length 4 gives
			// 0.25.
			HairSegment subSegment = HairFactory.CreateHairSubSegment(segment,
			                                                          (length - segment.StrandLength) / segment.Length,
			                                                          segment.State);
			Data data = new Data(){strand = strand, segment = segment, subSegment = subSegment};
			OnStrandPickedByTool(in_inputPosition, data);
			m_data.Add(data);
		}

		int count = m_data.Count;
		// Iterates backward so RemoveAt does not skip entries.
		while (count-- > 0)
		{
			Data data = m_data[count];
			if (OnStrandUpdatedByTool(in_inputPosition, data))
			{
				OnStrandReleasedByTool(data);
				m_data.RemoveAt(count);
			}
		}
	}

	private void OnStrandPickedByTool(Vector2 in_inputPosition, Data in_data)
	{
		in_data.strand.SetAngularConstraintDamping(1);
		in_data.strand.Root.Head.MoveStrandToActiveSorting(in_data.strand.Root);
	}

	/// <summary>
	/// Returns true when the strand should be released: the pointer is off the strand, on its tip
	/// segment, or beyond its length.
	/// </summary>
	private bool OnStrandUpdatedByTool(Vector2 in_inputPosition, Data in_data)
	{
		// Update the temporary segments
		in_data.strand.LineUpSegments(in_inputPosition, in_data.subSegment.IndexInStrand + 1);

		// The combined length is kept fixed while the split point moves.
		float mergedLength = in_data.segment.Length + in_data.subSegment.Length;

		// Ensure fly is not out of bounds
		Vector2 fly = (in_inputPosition - in_data.strand.GetSegmentNearestRoot().Pos);
		HairSegment segment = in_data.strand.GetSegmentAtLength(fly.magnitude);
		if (segment == null || segment == in_data.strand.GetSegmentNearestTip())
		{
			return true;
		}

		if ((segment != in_data.segment) && (segment != in_data.subSegment))
		{
			// Fly has moved outside of boundaries
			in_data.segment.SetLength(mergedLength);

			// Attaching subsegment to a new segment
			in_data.strand.RemoveSegment(in_data.subSegment);
			// The pointer has reached another segment, so the old split is undone and the new
			// segment is re-split at the pointer, reusing the sub-segment.
			float delta = (fly.magnitude - segment.StrandLength) / segment.Length;
			in_data.subSegment = HairFactory.CreateHairSubSegment(segment, delta, segment.State, in_data.subSegment);
			in_data.segment = segment;
			return false;
		}

		if (fly.magnitude < in_data.strand.Length)
		{
			// Fly is still within boundaries
			float delta = Mathf.Clamp01((fly.magnitude - in_data.segment.StrandLength) / mergedLength);
			// E.g. merged length 4, segment start 2, pointer at 3: delta 0.25, segment 1,
			// sub-segment 3 starting at 3.
			in_data.segment.SetLength(mergedLength * delta);
			in_data.subSegment.SetLength(mergedLength * (1 - delta));
			in_data.subSegment.SetStrandLength(in_data.segment.StrandLength + in_data.segment.Length);
			in_data.strand.SetStructureChanged();
			return false;
		}

		return true;
	}

	private void OnStrandReleasedByTool(Data in_data)
	{
		// Merge segments
		in_data.segment.SetLength(in_data.segment.Length + in_data.subSegment.Length);
		// The merged length must be set before the sub-segment is removed, or its length is lost
		// from the strand.
		in_data.strand.RemoveSegment(in_data.subSegment);

		in_data.strand.SetAngularConstraintDamping(0);

		in_data.strand.LockSegmentsInsideHardZone(in_data.strand.Length);
	}

	public bool HasStrands()
	{
		return m_data.Count > 0;
	}
}
