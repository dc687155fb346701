/*
 * Sets the required LayoutElement's minimum and preferred width and height to the assigned
 * sprite's texture rect size, once at start when a sprite is set and again on each Refresh call.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class PreserveToolSize : MonoBehaviour
{
	public Sprite ToolImage;

	void Start()
	{
		if (ToolImage)
		{
			Refresh();
		}
	}

	public void Refresh()
	{
		LayoutElement ele = GetComponent<LayoutElement>();
		Rect rect = ToolImage.textureRect;
		ele.minWidth = rect.width;
		ele.minHeight = rect.height;
		ele.preferredWidth = rect.width;
		ele.preferredHeight = rect.height;
	}

}
