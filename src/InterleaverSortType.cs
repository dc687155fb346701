/*
 * Holds an inspector-set integer type and string identifier on a game object, with no behaviour of
 * its own.
 */
using UnityEngine;

public class InterleaverSortType : MonoBehaviour
{

	public int Type;
	public string Identifier;
}
