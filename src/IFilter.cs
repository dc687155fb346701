/*
 * Serves as the base for face filters, with empty virtual hooks for setup, activation, per-mesh
 * rendering, killing and refreshing, plus a serialized analytics type name. FaceInfo derives face
 * size, angles, directions and key points from indexed landmark positions. It can also blend a
 * previous and a current FaceInfo to smooth the values between frames.
 */
using LordeRix;
using UnityEngine;
using UnityEngine.Assertions;

public abstract class IFilter : MonoBehaviour
{
	public struct FaceInfo
	{
		public const float k_faceSizeGuess = 0.66f;

		public const float k_mouthSizeThreshold = 0.04f;

		public float width;

		public float height;

		public float rollAngle;

		public float yawAngle;

		public Vector2 eyeDirection;

		public Vector2 faceDirection;

		public Vector2 noseDirection;

		public Vector2 centre;

		public Vector2 headTop;

		public Vector2 leftEye;

		public Vector2 rightEye;

		public bool isMouthOpen;

		public FaceInfo(FaceMesh in_faceMesh)
		{
			Vector3[] vertices = in_faceMesh.Vertices;
			// Vector3 vertices convert implicitly to Vector2, dropping z. The indices and formulas
			// match the point-array constructor.
			Vector2 eyeLine = vertices[45] - vertices[36];
			Vector2 faceLine = vertices[27] - vertices[8];
			Vector2 noseLine = vertices[27] - vertices[30];
			float faceLength = faceLine.magnitude;
			float noseLength = noseLine.magnitude;
			eyeDirection = eyeLine.normalized;
			// These two divide by the length directly, while eyeDirection uses normalized, so
			// coincident points give non-finite directions only here.
			noseDirection = noseLine / noseLength;
			faceDirection = faceLine / faceLength;
			width = (vertices[16] - vertices[0]).magnitude;
			// Height is scaled up from the face line: a face line of 66 units gives a height of
			// 100.
			height = faceLength / k_faceSizeGuess;
			rollAngle = Mathf.Atan2(eyeLine.y, eyeLine.x) * 57.29578f;
			// Yaw is the nose line's angle measured from the perpendicular to the eye line. A roll
			// of 0 with the nose line at 90 degrees gives a yaw of 0; 57.29578 converts radians to
			// degrees.
			yawAngle = Mathf.Atan2(noseLine.y, noseLine.x) * 57.29578f - (rollAngle + 90f);
			centre = Vector2.LerpUnclamped(Vector2.LerpUnclamped(vertices[0], vertices[16], 0.5f), Vector2.LerpUnclamped(vertices[8], vertices[27], 0.75757575f), 0.5f);
			headTop = centre + faceDirection * (height * 0.5f);
			leftEye = Vector2.LerpUnclamped(vertices[36], vertices[39], 0.5f);
			rightEye = Vector2.LerpUnclamped(vertices[42], vertices[45], 0.5f);
			float mouthOpenGap = height * k_mouthSizeThreshold;
			// Squared lengths are compared to avoid a square root. With a height of 100 the
			// threshold is 4 units, so the mouth counts as open when points 62 and 66 are more
			// than 4 apart.
			isMouthOpen = (vertices[62] - vertices[66]).sqrMagnitude > mouthOpenGap * mouthOpenGap;
		}

		public FaceInfo(Vector2[] in_points)
		{
			Vector2 eyeLine = in_points[45] - in_points[36];
			Vector2 faceLine = in_points[27] - in_points[8];
			Vector2 noseLine = in_points[27] - in_points[30];
			float faceLength = faceLine.magnitude;
			float noseLength = noseLine.magnitude;
			width = (in_points[16] - in_points[0]).magnitude;
			height = faceLength / k_faceSizeGuess;
			rollAngle = Mathf.Atan2(eyeLine.y, eyeLine.x) * 57.29578f;
			yawAngle = Mathf.Atan2(noseLine.y, noseLine.x) * 57.29578f - (rollAngle + 90f);
			eyeDirection = eyeLine.normalized;
			noseDirection = noseLine / noseLength;
			faceDirection = faceLine / faceLength;
			centre = Vector2.LerpUnclamped(Vector2.LerpUnclamped(in_points[0], in_points[16], 0.5f), Vector2.LerpUnclamped(in_points[8], in_points[27], 0.75757575f), 0.5f);
			headTop = centre + faceDirection * (height * 0.5f);
			leftEye = Vector2.LerpUnclamped(in_points[36], in_points[39], 0.5f);
			rightEye = Vector2.LerpUnclamped(in_points[42], in_points[45], 0.5f);
			float mouthOpenGap = height * k_mouthSizeThreshold;
			isMouthOpen = (in_points[62] - in_points[66]).sqrMagnitude > mouthOpenGap * mouthOpenGap;
		}

		public FaceInfo(FaceInfo in_previous, FaceInfo in_current)
		{
			// Size moves a quarter of the way toward the current frame, and angles and positions
			// move half way: widths of 100 then 120 give 105. Directions take the current value
			// outright since t is 1, and the mouth flag is copied, not blended.
			width = Mathf.LerpUnclamped(in_previous.width, in_current.width, 0.25f);
			height = Mathf.LerpUnclamped(in_previous.height, in_current.height, 0.25f);
			rollAngle = Mathf.LerpUnclamped(in_previous.rollAngle, in_current.rollAngle, 0.5f);
			yawAngle = Mathf.LerpUnclamped(in_previous.yawAngle, in_current.yawAngle, 0.5f);
			eyeDirection = Vector2.LerpUnclamped(in_previous.eyeDirection, in_current.eyeDirection, 1f);
			noseDirection = Vector2.LerpUnclamped(in_previous.noseDirection, in_current.noseDirection, 1f);
			faceDirection = Vector2.LerpUnclamped(in_previous.faceDirection, in_current.faceDirection, 1f);
			centre = Vector2.LerpUnclamped(in_previous.centre, in_current.centre, 0.5f);
			headTop = Vector2.LerpUnclamped(in_previous.headTop, in_current.headTop, 0.5f);
			leftEye = Vector2.LerpUnclamped(in_previous.leftEye, in_current.leftEye, 0.5f);
			rightEye = Vector2.LerpUnclamped(in_previous.rightEye, in_current.rightEye, 0.5f);
			isMouthOpen = in_current.isMouthOpen;
		}
	}

	[SerializeField]
	private string m_analyticsTypeName;

	public virtual void Initialize()
	{
	}

	public virtual void Activate()
	{
	}

	public virtual void Deactivate()
	{
	}

	public virtual void Render(FaceMesh in_faceMesh, Matrix4x4 in_matrix)
	{
	}

	public virtual void Kill()
	{
	}

	public virtual void Refresh()
	{
	}

	public string GetAnalyticsTypeName()
	{
		return m_analyticsTypeName;
	}
}
