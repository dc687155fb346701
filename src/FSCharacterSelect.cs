/*
 * Flow state for the character-select carousel found in the scene. When presenting, it plays the
 * main theme, picks the character to set the carousel up on and spins it fully. Presenting
 * completes only once the UI has presented and the carousel has stopped spinning. While active, it
 * subscribes to game-control input and passes presses, drags and releases to the carousel UI, then
 * unsubscribes on deactivation. A "charSelected" message either commits an unlocked character or
 * opens the mini store for a locked one's IAP, and back returns to MainMenu.
 */
using UnityEngine;

public class FSCharacterSelect : FlowState
{
	private const string k_name = "CharacterSelect";
	private const string k_characterSelectFirstTutorialName = "FrankieSelect";

	private UICharacterSelect m_selectUI;

	public FSCharacterSelect()
    {
    	m_name = k_name;
        m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;

        CommonSetup( false );

		m_fsm.Start();
    }

	public override void StartPresentingState()
	{
		base.StartPresentingState();

		LordeRix.GlobalDirector.Service<MusicService>().PlayMusic("Music_MainTheme");

		// Default pick for when no carousel character is locked. It is a random index from 0 to 7,
		// because the int overload of Random.Range excludes its upper bound.
		Characters charToSetUpSpin = (Characters)Random.Range( 0, 8 );

		if( IsCharacterSelectionAllowed() == true )
		{
			//look at locks for each character and find char with most locks. figure out how far around carousel we want to spin
			const int k_carouselCharCount = 8;

			// Starts below any real score, so the first locked character always wins its
			// comparison. Each locked candidate scores at least bit 16, because at j = 0 the
			// forward check looks at the candidate itself.
			int maxLocksBehindCount = -1;
			for( int i = 0; i < k_carouselCharCount; ++i )
			{
				Characters charToConsider = (Characters)i;

				LockBank.LockInfo lockInfo = LockBank.GetInstance().GetLockInfo( CharacterUtils.CharacterToName( charToConsider ) );
				if( lockInfo != null && lockInfo.Locked == true )
				{
					//calculate number of locks behind this character
					int locksBehindCount = 0;
					// Scores four offsets. Offset j sets bit 16 - 2j for a locked character at
					// index (i + j) mod 8 and bit 15 - 2j for one at (j - i) mod 8, so locks at
					// small offsets outweigh every lock further out. For example, i = 2 and j = 1
					// check index 3 for bit 14 and index 7 for bit 13, because -1 becomes 7 after
					// adding 8.
					for( int j = 0; j < (k_carouselCharCount / 2); ++j )
					{
						int offsetFoward = (j + i) % k_carouselCharCount;
						Characters charToCheckForUnlock = (Characters)((offsetFoward + k_carouselCharCount) % k_carouselCharCount); //double modulo gets around C# negative number problem
						lockInfo = LockBank.GetInstance().GetLockInfo( CharacterUtils.CharacterToName( charToCheckForUnlock ) );
						if( lockInfo != null && lockInfo.Locked == true )
						{
							locksBehindCount |= 1 << ((16 - (j * 2)));
						}

						int offsetBackward = (j - i) % k_carouselCharCount;
						charToCheckForUnlock = (Characters)((offsetBackward + k_carouselCharCount) % k_carouselCharCount); //double modulo gets around C# negative number problem
						lockInfo = LockBank.GetInstance().GetLockInfo( CharacterUtils.CharacterToName( charToCheckForUnlock ) );
						if( lockInfo != null && lockInfo.Locked == true )
						{
							locksBehindCount |= 1 << ((15 - (j * 2)));
						}
					}

					// The strict comparison keeps the lowest-index character when two scores tie.
					if( locksBehindCount > maxLocksBehindCount )
					{
						maxLocksBehindCount = locksBehindCount;
						charToSetUpSpin = charToConsider;
					}
				}
			}
		}
		else
		{
			// While selection is not allowed, the carousel is always set up on FRANKIE.
			charToSetUpSpin = Characters.FRANKIE;
		}

		m_selectUI.Setup( charToSetUpSpin );
		m_selectUI.SpinCarouselFull();


	}

	public override void UpdatePresentingState()
	{
		// Both conditions are needed, because the UI can finish presenting while the spin started
		// in StartPresentingState is still running.
		if( m_ui.Present() == FlowStateProgress.COMPLETE && m_selectUI.GetState() != UICharacterSelect.State.SPINNING )
		{
			m_fsm.ExecuteAction( (int)FlowStateFSM.Action.PRESENT_COMPLETE );
		}
	}

	public override void StartActiveState()
	{
		base.StartActiveState();

		LordeRix.InputService inputService = LordeRix.GlobalDirector.Service< LordeRix.InputService > ();
		// StartDeactivatedState removes this subscription under the same subscriber key, so input
		// reaches the carousel only while this state is active.
		inputService.Subscribe( InputSubscribers.k_gameControl, OnInputDown, OnInputDragged, OnInputUp, null );
	}

	public override void UniversalUpdate()
	{
		m_selectUI.UpdateUniversal();
	}

	private void OnInputDown( Vector2 screenPos )
	{
		m_selectUI.OnInputDown( screenPos );
	}

	private void OnInputDragged( Vector2 screenPos )
	{
		m_selectUI.OnInputDragged( screenPos );
	}

	private void OnInputUp( Vector2 screenPos )
	{
		m_selectUI.OnInputUp( screenPos );
	}

	public override void StartDeactivatedState()
	{
		LordeRix.InputService inputService = LordeRix.GlobalDirector.Service< LordeRix.InputService > ();
		inputService.Unsubscribe( InputSubscribers.k_gameControl );

		base.StartDeactivatedState();
	}

	public override bool AcquireUIFromScene()
	{
		// m_selectUI and the base m_ui refer to the same object, which is initialised with this
		// state. The method returns false when the scene has no UICharacterSelect.
		m_selectUI = GameObject.FindObjectOfType<UICharacterSelect>();
		m_ui = m_selectUI;

		if( m_ui != null )
		{
			m_ui.Initialize( this );
		}

		return ( m_ui != null );
	}

	public override FlowStateType GetFlowStateType()
	{
		return FlowStateType.CHARACTERSELECT_MAIN;
	}

	public override FlowStateLayer GetFlowStateLayer()
	{
		return FlowStateLayer.MAIN;
	}

    public override FlowActionResult HandleGenericMessage( string message )
    {
		if( message == "charSelected" )
		{
			Characters character = m_selectUI.GetSelectableCharacter ();

			// A character with no lock info counts as unlocked.
			LockBank.LockInfo lockInfo = LockBank.GetInstance ().GetLockInfo (CharacterUtils.CharacterToName(character));
			if( lockInfo == null || lockInfo.Locked == false )
			{
				FASelectCharacterStatic.Execute( this, character );
			}
			else
			{
				AnalyticsService analytics = LordeRix.GlobalDirector.Service<AnalyticsService>();
				analytics.LogEvent("Character_Selection", new object[]{"Locked_Click", CharacterUtils.CharacterToName( character )});

				// A locked character opens the mini store for its lock's IAP instead of being
				// selected. Either way, the message is reported as handled.
				GetFlowService().PushState( new FSStore( "Mini", lockInfo.IAP ) );
			}
			return FlowActionResult.EXECUTED;
		}

        return base.HandleGenericMessage( message );
    }

    public override FlowActionResult HandleBackCommand()
    {
		return FAChangeSceneStatic.Execute( this, "MainMenu" );
    }

	/// <summary>
	/// When this returns false, StartPresentingState sets the carousel up on FRANKIE instead of
	/// searching for locked characters.
	/// </summary>
	public bool IsCharacterSelectionAllowed()
	{
		return LordeRix.GlobalDirector.Service< GameService >().GetGame().CharacterSelectAllowed &&
			TutorialBank.GetInstance().GetTutorialState( k_characterSelectFirstTutorialName ) != Tutorial.TutorialState.ACTIVE;
	}
}
