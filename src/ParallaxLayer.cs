/*
 * Per-object parallax settings. Refresh sets ScrollScale to the UI canvas width for objects on the
 * "UI" layer and to the world section size for everything else, so ParallaxService.UISize must be
 * set before it runs.
 */
using UnityEngine;

public class ParallaxLayer : MonoBehaviour 
{
	public float ScrollMultiplier = 0f;
	public bool scaleVertical = false;
	public bool CustomAnchors = false;
    public float ScrollScale { get; private set; }

	public void Refresh()
    {
        switch (LayerMask.LayerToName(gameObject.layer))
        {
            case "UI":
                ScrollScale = ParallaxService.UISize;
                break;

            default:
                ScrollScale = ParallaxService.SectionSize;
                break;
        }
    }
}
