/*
 * Shared constants: a screen assembly animation duration in seconds and a static array of item
 * identifier strings, exposed as NewImtes.
 */
using UnityEngine;

public static class GlobalConstants
{
    public const float k_screenAssemblyAnimDuration = 0.6f;
    public static string[] NewImtes = { "xmas_hair_ access1", "xmas_hair_ access2", "xmas_hair_ access3", "pattern_xmas_01",
                                         "pattern_xmas_02", "pattern_xmas_03", "xmas_ring_1", "xmas_ring_2", "xmas_ring_3"  };

}
