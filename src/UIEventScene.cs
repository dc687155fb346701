using UnityEngine;
using LordeRix;


/// <summary>
/// Initialisation is left empty on purpose, because setup depends on the scene load finishing
/// first.
/// </summary>
public class UIEventScene : UIBase
{
    private const string k_name = "UIEventScene";

    public override void StartInitializationState()
    {
		// Finish initializing after scene load has completed
    }
}
