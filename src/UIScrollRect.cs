/*
 * Extends ScrollRect to re-raise begin-drag, drag and end-drag as public events. Each event fires
 * after the base handling, so subscribers see the scroll state that handling left.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI; 
public class UIScrollRect : ScrollRect
{
	public delegate void DragDelegate( PointerEventData data );

	public event DragDelegate OnBeginDragEvent;
	public event DragDelegate onDragEvent;
	public event DragDelegate onEndDragEvent;

	public override void OnBeginDrag( PointerEventData data )
	{
		base.OnBeginDrag( data );
		if( OnBeginDragEvent != null )
			OnBeginDragEvent( data );
	}

	public override void OnDrag( PointerEventData data )
	{
		base.OnDrag( data );
		if( onDragEvent != null )
			onDragEvent( data );
	}

	public override void OnEndDrag( PointerEventData data )
	{
		base.OnEndDrag( data );
		if( onEndDragEvent != null )
			onEndDragEvent( data );
	}
}
