/*
 * Builds hair strands and their segments. A strand is either cut from a target length into
 * unit-sized segments or rebuilt from saved segment data, and a segment can be split in two inside
 * its own strand. Both strand builders insert segments in index order, then set linear damping to
 * 8 and recompute weights.
 */
using UnityEngine;

public static class HairFactory {
	
    private static readonly float k_standardSegmentLength = 1f;

    /// <summary>
    /// Segment length is the standard length times in_resMod. For example, length 3.5 with
    /// in_resMod 1 gives three segments of 1, an extra one of 0.5 and a zero-length end segment,
    /// five in all. A length of zero or less inserts no segments. Only this overload sets the
    /// strand to Free.
    /// </summary>
    public static HairStrand CreateHairStrand( int in_layer, float in_length, float in_maxLength, float in_minCutLength, float in_fixableLength, float in_resMod, HairTextureSet in_strandTex, int in_index )
    {
		HairStrand strand = new HairStrand( in_maxLength, in_minCutLength, in_strandTex, in_index );

		strand.Layer = in_layer;

	    float resLength = k_standardSegmentLength * in_resMod;

	    if ( in_length > 0.0f )
		{
		    int numSegs = Mathf.FloorToInt( in_length / resLength );

		    float fixableLength = 0.0f;
	
		    // Make segments
		    for( int i = 0; i < numSegs; i++ )
		    {
		        HairSegment segment = CreateHairSegment( resLength, fixableLength <= in_fixableLength );

		        strand.InsertSegment( segment, i );

		        fixableLength += resLength;
		    }
	
		    // Extra segment
		    float extraLength = in_length - (resLength * numSegs);
		    if( extraLength > 0.0f )
		    {
		        HairSegment segment = CreateHairSegment( extraLength, fixableLength <= in_fixableLength );

		        strand.InsertSegment( segment, numSegs++ );

		        fixableLength += extraLength;
		    }

		    // Zero segment to act as end point for constraint direction	
		    HairSegment noLengthSegment = CreateHairSegment( 0.0f, fixableLength <= in_fixableLength );

		    strand.InsertSegment( noLengthSegment, numSegs++ );
		}

		strand.SetLinearDamping( 8.0f );
		strand.RecalculateWeights();

		strand.SetHairState( HairSegment.HairState.Free );
		
		return strand;
	}
	
	public static HairStrand CreateHairStrand( int in_layer, float in_maxLength, float in_minCutLength, HairTextureSet in_strandTex, int in_index, HairStrand.Data in_data )
	{
		HairStrand strand = new HairStrand( in_maxLength, in_minCutLength, in_strandTex, in_index );
		
		strand.Layer = in_layer;

		// Make segments
		for( int i = 0; i < in_data.Segments.Count; i ++ )
		{
			HairSegment segment = CreateHairSegment( in_data.Segments[i] );
			
			strand.InsertSegment( segment, i );
		}
		// Strand data is applied only after every saved segment has been inserted.
		strand.ApplyData( in_data );

		strand.SetLinearDamping( 8.0f );
		strand.RecalculateWeights();

		return strand;
	}

    /// <summary>
    /// The length is the only value this sets on the new segment.
    /// </summary>
    public static HairSegment CreateHairSegment( float in_segLength, bool in_fixable )
    {
		HairSegment segment = new HairSegment();
		
		segment.SetLength( in_segLength );

		return segment;
    }
	
	public static HairSegment CreateHairSegment( HairSegment.Data in_data )
	{
		HairSegment segment = new HairSegment();
		
		segment.ApplyData( in_data );
		
		return segment;
	}

    /// <summary>
    /// Splits in_segment at fraction in_t. The original keeps in_t of its length, and the new or
    /// reused segment, copied from it first, takes the rest. For example, length 4 with in_t 0.25
    /// leaves 1 and 3.
    /// </summary>
    public static HairSegment CreateHairSubSegment( HairSegment in_segment, float in_t, HairSegment.HairState initialState, HairSegment in_reuse = null )
    {
		HairSegment segment = ( in_reuse == null ) ? new HairSegment() : in_reuse;
		
		// Copy original to new
		segment.Copy( in_segment, in_t, initialState );

		// Read before shortening, since both new lengths are derived from it.
		float origLength = in_segment.Length;
		
		// Shorten original
		in_segment.SetLength( origLength * in_t );

		// Control new
		segment.SetLength( origLength * ( 1.0f - in_t ) );
		
		// Propagate position/angle
		segment.SetPosition( in_segment.Pos + new Vector2( Mathf.Sin(in_segment.Angle * Mathf.Deg2Rad), -Mathf.Cos(in_segment.Angle * Mathf.Deg2Rad) ) * in_segment.Length );
		
		// The new segment starts at the tip of the shortened original, where angle 0 points
		// straight down. It is inserted right after the original, and the strand is then flagged
		// as structurally changed.
		in_segment.Strand.InsertSegment( segment, in_segment.IndexInStrand+1 );

		in_segment.Strand.SetStructureChanged();

		return segment;
    }
}
