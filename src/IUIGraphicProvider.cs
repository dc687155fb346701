/*
 * Builds a graphic inside the given container and returns its RectTransform.
 */
using UnityEngine;

public interface IUIGraphicProvider
{
    RectTransform CreateGraphic( RectTransform in_container );
}
