/*
 * Converts world positions into normalised coordinates over a rectangle centred on this object,
 * and forwards colouring, alpha, sampling and saving to a HairStubbleTexture. Initialize must run
 * first: it stores the texture and sets the rectangle's size, which CalculateInput relies on.
 */
using UnityEngine;
using Spine.Unity;

public class HairStubble : MonoBehaviour
{
    private float	      	m_width;
    private float	      	m_height;
    private float	      	m_halfWidth;
    private float	      	m_halfHeight;
    private HairStubbleTexture	m_texture;

    public HairStubble()
    {
    }

    public void Initialize(HairStubbleTexture in_texture) 
    {
        m_texture = in_texture;
        // GetComponentInParent searches this object and then its ancestors, so a SkeletonAnimation
        // must be on one of them.
        float width_scale = this.GetComponentInParent<SkeletonAnimation>().SkeletonDataAsset.scale;
        // Texture pixels become local units through the skeleton's scale, e.g. 200 pixels at scale
        // 0.01 give a width of 2.
        m_width = in_texture.Width * width_scale;
        m_height = in_texture.Height * width_scale;
        m_halfWidth = m_width * 0.5f;
        m_halfHeight = m_height * 0.5f;
    }

    /// <summary>
    /// Maps a world point into the stubble's uvs, the stubble being centred on this object; false
    /// when the point falls outside it.
    /// </summary>
    public bool CalculateInput(Vector2 in_position, out Vector2 out_uvs)
    {
        // The local point includes this transform's rotation and scale; the Vector2 is widened
        // with z set to 0.
        Vector3 local = transform.InverseTransformPoint(in_position);
        // With width 2 (half 1), local x of -1 gives 0, 0 gives 0.5 and 1 gives 1; out_uvs is
        // written even when the result is false.
        out_uvs = new Vector2((local.x + m_halfWidth) / m_width, (local.y + m_halfHeight) / m_height);
        return out_uvs.x >= 0f && out_uvs.x <= 1f && out_uvs.y >= 0f && out_uvs.y <= 1f;
    }

    public void Color(Color[] in_palette, Vector2 in_uvs)
    {
        m_texture.Colour(in_palette, in_uvs);
    }

    public void Alpha(float in_alpha, Vector2 in_uvs)
    {
        m_texture.Alpha(in_alpha, in_uvs);
    }

    public Color GetAverageColorAtPosition(Vector2 in_uvs)
    {
        Color average = m_texture.GetAverageColour(in_uvs);
        return average;
    }

    public void SaveTexture()
    {
        m_texture.Save();
    }
}
