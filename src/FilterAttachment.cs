/*
 * Pins a child transform to a face anchor plus a face-scaled offset.
 */
using UnityEngine;

public class FilterAttachment : MonoBehaviour
{
	public enum Location
	{
		POINT,
		CENTRE,
		TOP,
		LEFTEYE,
		RIGHTEYE
	}
	
	public Location location;
	public int point;
	public Vector2 offset;
}
