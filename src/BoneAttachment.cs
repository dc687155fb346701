/*
 * Makes an object follow a bone of a Spine skeleton. On attach, the object's pose in the
 * animator's space is stored as offsets in the bone's frame. Each update rebuilds the pose from
 * the bone's current position, rotation and scale.
 */
using UnityEngine;

using Spine;
using Spine.Unity;

public class BoneAttachment : Attachment
{
  public SkeletonAnimation Animator { get; set; }
  public Bone Bone { get; set; }

  public BoneAttachment( Transform in_transform ) : base( in_transform ) { }
  public BoneAttachment( 
    Transform in_transform,
    SkeletonAnimation in_animator, 
    string in_boneName 
  ) : this( in_transform ) 
  { 
    AttachToBone( in_animator, in_boneName );
  }
  public BoneAttachment( 
    Transform in_transform,
    SkeletonAnimation in_animator, 
    Bone in_bone 
  ) : this( in_transform ) 
  { 
    AttachToBone( in_animator, in_bone );
  }

  public void AttachToBone( SkeletonAnimation in_animator, Bone in_bone )
  {
    SetState( AttachmentState.ATTACHED );

    Animator = in_animator;
    Bone = in_bone;

    // Spine bone world values are relative to the skeleton's own transform, so the object's pose
    // is first brought into the animator's local space.
    Vector3 posLocal = Animator.transform.InverseTransformPoint( Transform.position );
    Quaternion rotLocal = Quaternion.Inverse( Animator.transform.rotation ) * Transform.rotation;

    Vector3 posBone = new Vector3( Bone.worldX, Bone.worldY, 0 );
    Quaternion rotBone = Quaternion.Euler( 0, 0, Bone.WorldRotationX );
    // The bone scale is combined with the animator's lossy scale, so the scale offset holds only
    // what the object adds on top.
    Vector3 scaleBone = Vector3.Scale( Animator.transform.lossyScale, new Vector3( Bone.WorldScaleX, Bone.WorldScaleY, 1 ) );
  
    Quaternion rotBoneInverse = Quaternion.Inverse( rotBone );

    // Rotating the difference by the inverse bone rotation stores the offset in the bone's frame.
    // This keeps the object at the same spot when the bone turns.
    PositionOffset = rotBoneInverse * ( posLocal - posBone );
    RotationOffset = rotBoneInverse * rotLocal;
    ScaleOffset = Vector3.Scale( Transform.localScale, InverseVector( scaleBone ) );
  }

  public void AttachToBone( SkeletonAnimation in_animator, string in_boneName )
  {
    // The looked-up bone is passed on as is. UpdateAttachment reads Bone with no null check.
    AttachToBone( in_animator, in_animator.Skeleton.FindBone( in_boneName ) ); 
  }

  protected override void UpdateAttachment()
  {
    // A destroyed or cleared animator sends the object into FREE fall.
    if ( Animator == null ) { SetState( AttachmentState.FREE ); return; }

    Vector3 posBone = new Vector3( Bone.worldX, Bone.worldY, 0 );
    Quaternion rotBone = Quaternion.Euler( 0, 0, Bone.WorldRotationX );
    Vector3 scaleBone = Vector3.Scale( Animator.transform.lossyScale, new Vector3( Bone.WorldScaleX, Bone.WorldScaleY, 1 ) );
  
    // Reverses AttachToBone: the offset is rotated back by the bone rotation, added to the bone
    // position, and taken into world space.
    Transform.position = Animator.transform.TransformPoint( posBone + ( rotBone * PositionOffset ) );
    Transform.rotation = Animator.transform.rotation * ( rotBone * RotationOffset );
    Transform.localScale = Vector3.Scale( scaleBone, ScaleOffset );
  }
}
