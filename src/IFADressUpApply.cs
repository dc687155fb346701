/*
 * Receives a dress-up id as a string; implementers decide how to apply it.
 */
using UnityEngine;

public interface IFADressUpApply
{
	void SetDressUpId( string dressUpId );
}
