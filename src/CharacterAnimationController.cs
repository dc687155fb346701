/*
 * Wraps one Spine skeleton so a character can play animations by name, report finished animations
 * to a service, and move its irises toward a target. PlayAnimation prefers an animation prefixed
 * with the character's name and falls back to the plain name. Eye tracking hooks two skeleton
 * update events. UpdateWorld offsets both iris bones from their setup positions toward the target.
 * UpdateComplete puts them back, so each frame's offset is built fresh from the setup pose.
 * StopEyeTracking unhooks both events and restores the irises at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using LordeRix;

public class CharacterAnimationController
{
	public string CharacterName { get; private set; }

	public SkeletonAnimation Animation
	{
		get { return m_skeletonAnimation; }
	}

	public struct CharacterData
	{
		public string[] clothing;
	}
	private MeshRenderer				m_meshRenderer;
	private SkeletonAnimation			m_skeletonAnimation;
	private Transform					m_eyeTrackingTransform;

	/// <summary>
	/// Track 0 is the default for PlayAnimation, so calls that name no track replace or queue on
	/// this track.
	/// </summary>
	public const int					k_bodyTrack = 0;

	public CharacterAnimationController(SkeletonAnimation in_skeletonAnimation, MeshRenderer in_renderer, string characterName)
	{
		m_skeletonAnimation = in_skeletonAnimation;
		m_meshRenderer = in_renderer;
		CharacterName = characterName;
	}

	/// <summary>
	/// Casting to object tests the raw reference and bypasses Unity's overloaded null check, so a
	/// destroyed target Transform still counts as set here.
	/// </summary>
	~CharacterAnimationController()
	{
		if ((object)m_eyeTrackingTransform != null)
			StopEyeTracking();
	}

	public TrackEntry PlayAnimation(string in_animationName, int in_track = k_bodyTrack, bool in_loop = false, bool in_queue = false, float in_delay = 0.0f)
	{
		Spine.AnimationState animationState = m_skeletonAnimation.AnimationState;
		SkeletonData skeletonData = animationState.Data.SkeletonData;
		// For example, character "Hero" asking for "idle" first looks up "Hero-idle" and uses
		// "idle" only if no such animation exists.
		string namespacedAnimationName = $"{CharacterName}-{in_animationName}";
		Spine.Animation animation = skeletonData.FindAnimation(namespacedAnimationName) ?? skeletonData.FindAnimation(in_animationName);

		if (in_queue)	//Queue animation to play after everything in specified track is complete
		{
			return animationState.AddAnimation(in_track, animation, in_loop, in_delay);	
		}
		else
		{
			// Without queueing, SetAnimation replaces whatever is playing on the track at once,
			// and in_delay is ignored.
			return animationState.SetAnimation(in_track, animation, in_loop);
		}
	}

	/// <summary>
	/// Passes the finished entry and this controller to the CharacterAnimationService found through
	/// the LocalDirector.
	/// </summary>
	public void HandleAnimationComplete(TrackEntry entry)
	{
		LocalDirector director = LocalDirector.GetInstance();
		CharacterAnimationService service = director.GetService<CharacterAnimationService>();
		service.HandleAnimationComplete(entry, this);
	}

	public void StopAnimationTrack(int track)
	{
		Spine.AnimationState animationState = m_skeletonAnimation.AnimationState;
		animationState.ClearTrack(track);
	}

	#region Eye Tracking
	//Does not (cannot) ignore translation on the object it is attached to (so put eye tracking on bone after character is translated)

	public void StartEyeTracking(Transform in_transform)
	{
		// Clearing first keeps each handler from being subscribed twice and resets the irises left
		// by any previous target.
		StopEyeTracking();

		m_eyeTrackingTransform = in_transform;

		m_skeletonAnimation.UpdateWorld += EyeTrackingUpdateWorld;
		m_skeletonAnimation.UpdateComplete += EyeTrackingUpdateComplete;
	}

	public void StopEyeTracking()
	{
		m_skeletonAnimation.UpdateWorld -= EyeTrackingUpdateWorld;
		m_skeletonAnimation.UpdateComplete -= EyeTrackingUpdateComplete;

		m_eyeTrackingTransform = null;

		// Once unsubscribed, no further UpdateComplete will run, so the irises are put back to
		// their setup positions here.
		EyeTrackingUpdateComplete(m_skeletonAnimation);
	}

	private void EyeTrackingUpdateWorld(ISkeletonAnimation animated)
	{
		// Unity's null check is also true for a destroyed target, which ends tracking.
		if (m_eyeTrackingTransform == null)
		{
			StopEyeTracking();
			return;
		}

		ExposedList<Bone> bones = animated.Skeleton.Bones;
		int bonesCount = bones.Count;
		Bone[] boneItems = bones.Items;
		Bone irisBoneLeft = null;
		Bone irisBoneRight = null;
		Bone eyeBoneLeft = null;
		Bone eyeBoneRight = null;

		for (int boneIndex = 0; boneIndex < bonesCount; ++boneIndex)
		{
			Bone bone = boneItems[boneIndex];

			switch (bone.Data.Name)
			{
				case "eye_left":
					eyeBoneLeft = bone;
					break;
				case "eye_right":
					eyeBoneRight = bone;
					break;
				case "iris_left":
					irisBoneLeft = bone;
					break;
				case "iris_right":
					irisBoneRight = bone;
					break;
			}

			// Stops scanning once all four bones are found.
			if ((irisBoneLeft != null) && (eyeBoneLeft != null) && (irisBoneRight != null) && (eyeBoneRight != null))
			{
				break;
			}
		}

		if ((irisBoneLeft == null) || (eyeBoneLeft == null) || (irisBoneRight == null) || (eyeBoneRight == null))
		{
			StopEyeTracking();
			return;
		}

		Vector2 eyeTargetLocation = (Vector2)m_skeletonAnimation.transform.InverseTransformPoint(m_eyeTrackingTransform.position);
		// Midpoint between the two eye bones, e.g. eyes at x 2 and 4 give x 3.
		Vector2 eyePosition = new Vector2(eyeBoneLeft.WorldX + (0.5f * (eyeBoneRight.WorldX - eyeBoneLeft.WorldX)), eyeBoneLeft.WorldY + (0.5f * (eyeBoneRight.WorldY - eyeBoneLeft.WorldY)));
		// The iris shift is capped at length 0.1, e.g. a delta of (0.3, 0.4) becomes (0.06, 0.08).
		Vector2 targetDelta = Vector2.ClampMagnitude(eyeTargetLocation - eyePosition, 0.1f);

		//Cache bone posed translations (model space offsets w.r.t. their parent bones)
		//This avoids accumulating transformed translations during character spine updates (since we changed the actual local translation of the bone with the IK)
		BoneData irisDataLeft = irisBoneLeft.Data;
		BoneData irisDataRight = irisBoneRight.Data;

		irisBoneLeft.X = irisDataLeft.X + targetDelta.x;
		irisBoneLeft.Y = irisDataLeft.Y + targetDelta.y;

		irisBoneRight.X = irisDataRight.X + targetDelta.x;
		irisBoneRight.Y = irisDataRight.Y + targetDelta.y;
	}

	/// <summary>
	/// Resets the iris local positions after each skeleton update, so the next frame's offset
	/// starts again from the setup pose.
	/// </summary>
	private void EyeTrackingUpdateComplete(ISkeletonAnimation animated)
	{
		ExposedList<Bone> bones = animated.Skeleton.Bones;
		int bonesCount = bones.Count;
		Bone[] boneItems = bones.Items;
		Bone irisBoneLeft = null;
		Bone irisBoneRight = null;

		for (int boneIndex = 0; boneIndex < bonesCount; ++boneIndex)
		{
			Bone bone = boneItems[boneIndex];

			switch (bone.Data.Name)
			{
				case "iris_left":
					irisBoneLeft = bone;
					break;
				case "iris_right":
					irisBoneRight = bone;
					break;
			}

			if ((irisBoneLeft != null) && (irisBoneRight != null))
			{
				break;
			}
		}

		// A skeleton without both iris bones has nothing to reset.
		if ((irisBoneLeft == null) || (irisBoneRight == null))
		{
			return;
		}

		//Cache bone posed translations (model space offsets w.r.t. their parent bones)
		//This avoids accumulating transformed translations during character spine updates (since we changed the actual local translation of the bone with the IK)
		BoneData irisDataLeft = irisBoneLeft.Data;
		BoneData irisDataRight = irisBoneRight.Data;

		irisBoneLeft.X = irisDataLeft.X;
		irisBoneLeft.Y = irisDataLeft.Y;

		irisBoneRight.X = irisDataRight.X;
		irisBoneRight.Y = irisDataRight.Y;
	}
	#endregion Eye Tracking

	/// <summary>
	/// Higher values draw this character above lower ones in the same sorting layer.
	/// </summary>
	public void SetSortingOrder(int in_order)
	{
		m_meshRenderer.sortingOrder = in_order;
	}	
}
