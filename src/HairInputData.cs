using UnityEngine;

/// <summary>
/// Defines the results of a touch on the hair shader.
/// </summary>
public struct HairInputData
{
	/// <summary>
	/// The hair element hit by a touch, from root down to segment, with a length and a distance
	/// along it.
	/// </summary>
	public HairRoot root;
	public HairStrand strand;
	public HairSegment segment;
	public float length;
	public float distance;
}
