/*
 * Maps the quality levels to resource tag strings through parallel per-level arrays of memory and
 * resolution values. All arrays are indexed by Levels, and COUNT is only their length.
 */
using LordeRix;

public static class ExtendedTaggedResources
{
	public const string k_defaultLanguageTag = "English";

	public enum Levels
	{
		MEDIUM = 0,
		HIGH,

		COUNT
	}
	
	public static readonly int[]	k_taggedResourceLevelMemory		= new int[] { 1024, int.MaxValue };
	public static readonly int[]	k_taggedResourceLevelResolution	= new int[] { 1000500, int.MaxValue };
	public static readonly string[] k_taggedResourceLevelTag		= new string[] { "Med", "High" };

	public static string TagForLevel(Levels in_level)
	{
		return k_taggedResourceLevelTag[(int) in_level];
	}
}
