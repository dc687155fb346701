/*
 * Plain data holder whose only member is a public Name string.
 */
using UnityEngine;

public class HairDefinition {

	public string Name;

}
