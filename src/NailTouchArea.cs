/*
 * Component that marks a scene object with a CharacterNails region, held in the public Region
 * field.
 */
using UnityEngine;

public class NailTouchArea : MonoBehaviour
{
    public CharacterNails.Regions Region;
}
