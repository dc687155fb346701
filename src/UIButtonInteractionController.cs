/*
 * Connects a UI Button to the shared interaction controller. It listens for the button's clicks,
 * keeps the button's interactable flag in step with ShouldInteract, and plays an optional sound
 * before passing the press on.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LordeRix;

[ RequireComponent( typeof( Button ) ) ]
public class UIButtonInteractionController : UIInteractionController
{
	private Button m_button;
	
	public string m_onClickSfxId = string.Empty;

	public override void FindComponents()
	{
		m_button = GetComponent< Button >();
		m_button.onClick.AddListener( OnPress );
		
		UpdateUIInteractability();
	}
	
	public override void UpdateUIInteractability()
	{
		if( m_button != null )
		{
			m_button.interactable = ShouldInteract();
		}
	}
	
	public void OnPress()
	{
        // Presses made while more than one finger is touching are ignored.
        if( Input.touchCount > 1 )
            return;

		if( !string.IsNullOrEmpty( m_onClickSfxId ) )
		{
			GlobalDirector.Service< AudioService >().Play2DSound( m_onClickSfxId, 0 );
		}
		
		RelayInteractionToBase();
	}
}
