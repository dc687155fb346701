/*
 * Base for objects that follow a target. Subclasses capture position, rotation and scale offsets
 * when they attach, and implement UpdateAttachment to place Transform from those offsets on each
 * Update while ATTACHED. The subclasses in this document switch to FREE when their target is gone.
 * In FREE, Update moves the object under 2D gravity until it leaves a 25-unit radius around the
 * origin. NONE and STATIC do nothing.
 */
using UnityEngine;

using LordeRix;

public abstract class Attachment
{
  public enum AttachmentState
  {
    NONE,
    ATTACHED,
    FREE,
    STATIC
  }

  public class Adjustment
  {
    public Vector3 PositionOffset { get; private set; }
    public Quaternion RotationOffset { get; private set; }
    public Vector3 ScaleOffset { get; private set; }

    public Adjustment(
      Vector3 in_pos, 
      Quaternion in_rot, 
      Vector3 in_scale )
    {
      PositionOffset = in_pos;
      RotationOffset = in_rot;
      ScaleOffset = in_scale;
    }

    public Adjustment GetInverse()
    {
      // The result undoes Adjust: offset (1,0,0) adjusted by position (1,0,0) and scale 2 becomes
      // (4,0,0), and the inverse, position (-2,0,0) and scale 0.5, brings it back to (1,0,0).
      return new Adjustment( -Vector3.Scale( PositionOffset, ScaleOffset ), Quaternion.Inverse( RotationOffset ), InverseVector( ScaleOffset ) ); 
    }
  }

  public AttachmentState State { get; private set; }
  public Transform Transform { get; private set; }
  public Vector2 Velocity { get; set; }
  
  public Vector3 PositionOffset { get; set; }
  public Quaternion RotationOffset { get; set; }
  public Vector3 ScaleOffset { get; set; }

  public Attachment( Transform in_transform )
  {
    State = AttachmentState.NONE;
    Transform = in_transform;
    
    Velocity = Vector2.zero;
    PositionOffset = Vector3.zero;
    RotationOffset = Quaternion.identity;
    ScaleOffset = Vector3.one;
  }

  public void SetState( AttachmentState in_state ) { State = in_state; }

  public void Update()
  {
    switch ( State )
    {
      case AttachmentState.ATTACHED:
        UpdateAttachment();
      break;

      case AttachmentState.FREE:
        // Game-channel delta time is used, so FREE motion follows that channel's clock.
        float dt = LordeRix.Time.getDeltaTime( TimeChannel.GAME );
        Transform.position += (Vector3)Velocity * dt;
        Velocity += Physics2D.gravity * dt;

        // 625 is 25 squared, so the object stops once it is more than 25 units from the world
        // origin.
        if ( Transform.position.sqrMagnitude > 625f )
        { 
          SetState( AttachmentState.NONE );
        }
      break;

      default:
      break;
    }
  }

  public void Adjust( Adjustment in_adjustment )
  {
    PositionOffset = PositionOffset + in_adjustment.PositionOffset;
    // The scale multiplies the sum, not only the added offset, so the order of these steps is what
    // lets GetInverse cancel them.
    PositionOffset = Vector3.Scale( PositionOffset, in_adjustment.ScaleOffset );
    RotationOffset = RotationOffset * in_adjustment.RotationOffset;
    ScaleOffset = Vector3.Scale( ScaleOffset, in_adjustment.ScaleOffset );
  }

  protected abstract void UpdateAttachment();

  public static Vector3 InverseVector( Vector3 in_vector 
    ) { return new Vector3( 1 / in_vector.x, 1 / in_vector.y, 1 / in_vector.z ); }
}
