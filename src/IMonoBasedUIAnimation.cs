using UnityEngine;

/// <summary>
/// Panel animation. Callers poll IsTweening to wait until a tween has finished.
/// </summary>
public interface IMonoBasedUIAnimation
{
	/// <summary>
	/// Register this panel for presentation to the viewer.
	/// </summary>
	void ShowUI( bool in_show );

	/// <summary>
	/// Register this panel for instant presentation to the viewer.
	/// </summary>
	void ShowUIInstant( bool in_show );

	/// <summary>
	/// Return whether this UI element is currently tweening.
	/// This is required so that other content can wait until
	/// a tween effect is complete if necessary.
	/// </summary>
	bool IsTweening();
}
