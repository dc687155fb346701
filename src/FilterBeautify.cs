/*
 * A face filter that applies shader effects and places two eye markers. Initialize builds a
 * FilterShaderController from the beautify and deform switches and the optional tint, then hides
 * the filter. Render rotates and scales this object to the face, positions the eye markers, then
 * passes the mesh to the controller. Activate, Deactivate, Render and Kill all use the controller,
 * so Initialize must run first.
 */
using LordeRix;
using UnityEngine;

public class FilterBeautify : IFilter
{
	[SerializeField] private FilterAttachment m_eyeLeft;
	[SerializeField] private FilterAttachment m_eyeRight;

	[Header("Beautify")]
	public bool m_beautify;
	[Header("Deform")]
	public bool m_deform;
	public Vector2 m_deformRadius;
	public Vector2 m_deformAmount;
	[Header("Tint")]
	public bool m_tint;
	public Color m_tintColor;
	public Vector2 m_tintRadius;

	private FilterShaderController m_shaderController;

	[HideInInspector]
	public float m_faceWidthReference = 11.3f;
	[HideInInspector]
	public float m_faceHeightReference = 13f;

	public override void Initialize()
	{
		// The tint colour is passed only when m_tint is set; otherwise the controller gets null.
		m_shaderController = new FilterShaderController(m_beautify, m_deform, m_tint ? m_tintColor : (Color?) null);
		Deactivate();
	}

	public override void Activate()
	{
		gameObject.SetActive(true);
		m_shaderController.Activate();
	}

	public override void Deactivate()
	{
		m_shaderController.Deactivate();
		gameObject.SetActive(false);
	}

	public override void Render(FaceMesh in_faceMesh, Matrix4x4 in_matrix)
	{
		FaceInfo info = new FaceInfo(in_faceMesh);

		Quaternion rotation = Quaternion.Euler(0f, -info.yawAngle, info.rollAngle);
		Quaternion toCameraRotation = Quaternion.LookRotation(in_matrix * Vector3.forward) * rotation;
		// Vector2 widens to a Vector4 with w = 0, so the face size is transformed as a direction,
		// without translation.
		Vector2 vectorScale = in_matrix * new Vector2(info.width, info.height);
		// Example: a transformed face width of 22.6 over the 11.3 reference gives an x scale of 2.
		Vector3 uniformScale = new Vector3(vectorScale.x / m_faceWidthReference, vectorScale.y / m_faceHeightReference, 1f);

		transform.rotation = toCameraRotation;
		transform.localScale = uniformScale;

		m_eyeLeft.transform.position = in_matrix.MultiplyPoint3x4(info.leftEye + new Vector2(m_eyeLeft.offset.x * info.width, m_eyeLeft.offset.y * info.height));
		m_eyeRight.transform.position = in_matrix.MultiplyPoint3x4(info.rightEye + new Vector2(m_eyeRight.offset.x * info.width, m_eyeRight.offset.y * info.height));

		m_shaderController.Render(in_faceMesh);
	}

	public override void Kill()
	{
		m_shaderController.Kill();
	}
}
