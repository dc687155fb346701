/*
 * Makes one transform follow another. It stores its pose in the target's local space and applies
 * it again every update.
 */
using UnityEngine;

public class TransformAttachment : Attachment
{
  private Transform m_other;

  public TransformAttachment( Transform in_transform ) : base( in_transform ) { }
  public TransformAttachment( Transform in_transform, Transform in_other ) : this( in_transform ) { AttachToTransform( in_other ); }

  public void AttachToTransform( Transform in_transform )
  { 
    SetState( AttachmentState.ATTACHED );
    
    m_other = in_transform;
    // The offset is in the target's local space, so it moves, turns and scales with the target.
    PositionOffset = m_other.InverseTransformPoint( Transform.position );
    RotationOffset = Quaternion.Inverse( m_other.rotation ) * Transform.rotation;
    ScaleOffset = Vector3.Scale( Transform.localScale, InverseVector( m_other.lossyScale ) );
  }

  protected override void UpdateAttachment()
  {
    // Unity's null check is also true for a destroyed target, which sends the object into FREE
    // fall.
    if ( m_other != null )
    {
      Transform.position = m_other.TransformPoint( PositionOffset );
      Transform.rotation = m_other.rotation * RotationOffset;
      Transform.localScale = Vector3.Scale( m_other.lossyScale, ScaleOffset );
    }
    else { SetState( AttachmentState.FREE ); }
  }
}
