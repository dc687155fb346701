/*
 * A sticker on a nail that keeps its attachment and image name and draws one sorting step above
 * the order it is given.
 */
using LordeRix;
using UnityEngine;

public class NailsSticker : MonoBehaviour
{
    public Attachment Attachment { get; set; }
    public string ImageName { get; set; }

    public void SetSortingOrder(int order)
    {
        GetComponentInChildren<Renderer>().sortingOrder = order + 1;
    }
}
