/*
 * Makes an object follow a point a given length along a hair strand's Bezier curve. It keeps its
 * rotation relative to the curve's tangent and its scale relative to the strand root. If the
 * length is off the strand or falls on its last segment, it goes FREE.
 */
using UnityEngine;

public class HairAttachment : Attachment
{
  public HairStrand Strand { get; set; }
  public float Length { get; set; }

  public HairAttachment( Transform in_transform ) : base( in_transform ) { }
  public HairAttachment( 
    Transform in_transform, 
    HairStrand in_strand, 
    float in_length 
  ) : this( in_transform )
  { 
    AttachToStrand( in_strand, in_length );
  }

  public void AttachToStrand( HairStrand in_strand, float in_length )
  { 
    // A null segment means the length can't be found on the strand, so the object falls free at
    // once.
    HairSegment s = in_strand.GetSegmentAtLength( in_length, 0 );

    if ( s == null ) 
    { 
      SetState( AttachmentState.FREE );
      return;
    }
    
    SetState( AttachmentState.ATTACHED );

    Strand = in_strand;
    Length = in_length;

    // t is the fraction along the segment. For example, Length 5, StrandLength 4 and segment
    // length 2 give 0.5. A zero-length segment uses 0.
    float t = s.Length <= 0 ? 0 : ( Length - s.StrandLength ) / s.Length;

    Vector2 tangent = in_strand.CalculateBezierTangent( s.IndexInStrand, t );
    // The tangent angle comes from Atan2 in degrees, so tangent (0,1) gives 90°. Its inverse makes
    // the stored rotation relative to the curve.
    Quaternion rot = Quaternion.Inverse( Quaternion.Euler( 0, 0, Mathf.Rad2Deg * Mathf.Atan2( tangent.y, tangent.x ) ) );
    Vector3 scale = Strand.Root.transform.lossyScale;

    RotationOffset = rot * Transform.rotation;
    ScaleOffset = Vector3.Scale( Transform.localScale, InverseVector( scale ) );
  }

  protected override void UpdateAttachment()
  {
    HairSegment s = Strand == null || Strand.Root == null ? null : Strand.GetSegmentAtLength( Length, 0 );

    // The last segment also counts as off the strand, so the object falls free there.
    if ( s != null && s.IndexInStrand < Strand.SegmentCount - 1 )
    {
      float t = s.Length <= 0 ? 0 : ( Length - s.StrandLength ) / s.Length;
      Vector3 p = (Vector3)Strand.CalculateBezierPoint( s.IndexInStrand, t );
      Vector2 tangent = Strand.CalculateBezierTangent( s.IndexInStrand, t );
      Quaternion rot = Quaternion.Euler( 0, 0, Mathf.Rad2Deg * Mathf.Atan2( tangent.y, tangent.x ) );

      Transform t_root = Strand.Root.transform;
      Vector3 scale = t_root.lossyScale;
      Vector3 scaledRootPos = Vector3.Scale( scale, t_root.position );
      // adjust plus scale times p equals root position plus scale times (p minus root position).
      // This scales the curve point about the root's position.
      Vector3 adjust = t_root.position - scaledRootPos;

      Transform.position = adjust + Vector3.Scale( scale, p );
      Transform.rotation = rot * RotationOffset;
      Transform.localScale = Vector3.Scale( scale, ScaleOffset );
    }
    else 
    {
      SetState( AttachmentState.FREE ); 
    }
  }
}
