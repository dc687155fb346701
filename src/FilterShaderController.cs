/*
 * Drives shader keywords and parameters on the material of the scene's FaceRecognitionImage to
 * beautify, deform around the eyes or tint the face. The constructor picks the effects; Activate
 * enables their keywords, Deactivate disables all of them, and Render feeds per-frame values from
 * the face mesh UVs. Kill drops the material, so no other method may be called afterwards.
 */
using UnityEngine;

public class FilterShaderController
{
    private const string k_keywordBeautify = "BEAUTIFY";
    private const string k_keywordDeform = "DEFORM";
    private const string k_keywordTint = "TINT";

    private static readonly Vector2 k_deformRadius = new Vector2(1.5f, 1.5f);
    private static readonly Vector2 k_deformAmount = new Vector2(0.3f, 0.3f);

    private static readonly Vector2 k_tintRadius = new Vector2(1.2f, 1.4f);

    private bool m_beautify;
    private bool m_deform;
    private Color? m_tintColor;

    private Material m_material;

    public FilterShaderController(bool in_beautify, bool in_deform, Color? in_tintColor)
    {
        m_beautify = in_beautify;
        m_deform = in_deform;
        m_tintColor = in_tintColor;

        // Renderer.material gives this renderer its own material instance, so the keyword changes
        // stay on that image.
        m_material = Object.FindObjectOfType<FaceRecognitionImage>().GetComponent<Renderer>().material;
    }

    public void Activate()
    {
        if (m_beautify)
        {
            m_material.EnableKeyword(k_keywordBeautify);
        }

        if (m_deform)
        {
            m_material.EnableKeyword(k_keywordDeform);
        }

        if (m_tintColor.HasValue)
        {
            m_material.EnableKeyword(k_keywordTint);
        }
    }

    public void Deactivate()
    {
        // All three keywords are cleared whatever was enabled, so a controller cannot leave
        // another effect on.
        m_material.DisableKeyword(k_keywordBeautify);
        m_material.DisableKeyword(k_keywordDeform);
        m_material.DisableKeyword(k_keywordTint);
    }

    public void Kill()
    {
        m_material = null;
    }

    public void Render(FaceMesh in_faceMesh)
    {
        // Beautify needs no per-frame data, so a beautify-only setup returns here.
        if (!m_deform && !m_tintColor.HasValue)
        {
            return;
        }

        Vector2[] uvs = in_faceMesh.UVS;
        // FaceInfo is built from UVs, so every point and size below is in texture UV space rather
        // than world space.
        IFilter.FaceInfo info = new IFilter.FaceInfo(uvs);

        if (m_deform)
        {
            // Each radius is the distance between two fixed UV landmarks times 1.5; a distance of
            // 0.04 gives 0.06.
            float leftEyeRadius = Vector2.Distance(uvs[36], uvs[39]) * k_deformRadius.x;
            float rightEyeRadius = Vector2.Distance(uvs[42], uvs[45]) * k_deformRadius.y;

            m_material.SetVector("_Deform_Points", new Vector4(info.leftEye.x, info.leftEye.y, info.rightEye.x, info.rightEye.y));
            m_material.SetVector("_Deform_Radius_Amount", new Vector4(leftEyeRadius, rightEyeRadius, k_deformAmount.x, k_deformAmount.y));
        }

        if (m_tintColor.HasValue)
        {
            m_material.SetColor("_Tint_Color", m_tintColor.Value);

            m_material.SetFloat("_Tint_Luminance_Average", in_faceMesh.averageLuminace);
            m_material.SetFloat("_Tint_Luminance_Max", in_faceMesh.maxLuminance);
            m_material.SetFloat("_Tint_Luminance_Min", in_faceMesh.minLuminance);

            // The tint ellipse is centred on the face, with half-axes of 1.2 times half the width
            // and 1.4 times half the height; width 0.4 gives 0.24.
            m_material.SetVector("_Tint_Position_Radius", new Vector4(info.centre.x, info.centre.y, info.width * k_tintRadius.x * 0.5f, info.height * k_tintRadius.y * 0.5f));
            // The shader takes the roll in radians, so 30 degrees becomes about 0.524.
            m_material.SetFloat("_Tint_Rotation", info.rollAngle * Mathf.Deg2Rad);
        }
    }
}
