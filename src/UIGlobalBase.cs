/*
 * Inherits all of UIBase unchanged and only adds a distinct type.
 */
using UnityEngine;

public class UIGlobalBase : UIBase
{
    public UIGlobalBase() { }
}
