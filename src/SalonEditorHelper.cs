using UnityEngine;

// This is a Helper Script for the Editor to disable enable toolUI objects based on the Current Section
public class SalonEditorHelper : MonoBehaviour 
{
    /// <summary>
    /// Only read in the editor to pick which section's tool UI to show.
    /// </summary>
    public FSHairSalon.Section Section = FSHairSalon.Section.CUT;

}
