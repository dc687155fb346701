/*
 * Hair salon sub-scene that adds only its name to the base behaviour.
 */
using UnityEngine;

public class UIHairSalonWash : UIHairSalonSubScene
{
    private const string k_name = "UIHairSalon-Wash";
}
