/*
 * A serializable offset, frequency and scale. LerpUnclamped blends frequency and scale without
 * clamping t, so t = 2 extrapolates past b, and it keeps a's offset as it is.
 */
using System;
using UnityEngine;

[Serializable]
public struct HairShapeCurve
{
    public float offset;
    public float frequency;
    public float scale;

    public HairShapeCurve(float in_offset, float in_frequency, float in_scale)
    {
        this.offset = in_offset;
        this.frequency = in_frequency;
        this.scale = in_scale;
    }

    public static HairShapeCurve LerpUnclamped(HairShapeCurve a, HairShapeCurve b, float t)
    {
        return new HairShapeCurve(a.offset, Mathf.LerpUnclamped(a.frequency, b.frequency, t), Mathf.LerpUnclamped(a.scale, b.scale, t));
    }
}
