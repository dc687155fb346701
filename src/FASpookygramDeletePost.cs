/*
 * Deletes a Spookygram post. It either removes the post directly from the scene's UISpookygramFeed
 * or, when AskForConfirmation is set, pushes a confirm-delete state for it. Awake fills Post from
 * the nearest parent UISpookygramPost when none was assigned. Both paths return EXECUTED.
 */
using UnityEngine;

public class FASpookygramDeletePost : MonoBehaviour, IFlowActionMono
{
	public bool AskForConfirmation;
	public UISpookygramPost Post;

	public FlowActionResult Execute( FlowState in_state )
	{
		return Execute( in_state, Post, AskForConfirmation );
	}

	void Awake()
	{
		if( Post == null )
		{
			Post = GetComponentInParent< UISpookygramPost >();
		}
	}

	public static FlowActionResult Execute( FlowState in_state, UISpookygramPost in_post, bool in_askForConfirmation )
	{
		if( in_askForConfirmation )
		{
			in_state.GetFlowService().PushState( new FSSpookygramConfirmDelete( in_post ) );
		}
		else
		{
			UISpookygramFeed feed = Object.FindObjectOfType< UISpookygramFeed >();
			feed.DeletePost( in_post );
		}

		return FlowActionResult.EXECUTED;
	}
}
