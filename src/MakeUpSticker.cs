/*
 * Sets the first Renderer in this sticker's hierarchy to the caller's base order plus the
 * sticker's own offset, e.g. 10 + 2 = 12.
 */
using UnityEngine;

public class MakeUpSticker : MonoBehaviour 
{
	public Attachment Attachment { get; set; }
	public string ImageName { get; set; }
	public string Atlas { get; set; }
	public int SortingOrder { get; set; }

	public void SetSortingOrder(int order)
	{
		GetComponentInChildren<Renderer>().sortingOrder = order + SortingOrder;
	}
}
