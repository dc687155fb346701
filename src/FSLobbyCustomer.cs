/*
 * Lobby state for the current customer. When presented, it fetches the game, rebuilds the
 * message-to-action dictionary from each activity's availability, places the customer's character
 * at the door and refreshes the store button. When it becomes active, it sends tutorial messages
 * and pushes at most one popup, a promo or a rate-us prompt, per presentation. Skip, character
 * select, information, selfie and nails get handling here before falling to the base handler.
 */
using UnityEngine;
using System.Collections.Generic;
using A2Store;
using TabTale;
using LordeRix;

public class FSLobbyCustomer : FSGMAD
{
	private const string k_name = "Lobby Customer";
	private const string k_UIPrefab = "Prefabs/UI/UILobbyCustomer";
	
	private UILobbyCustomer m_uiLobbyCustomer;
	private LobbySceneController m_sceneController;
	private PSDKService m_psdkService;
	private Game m_game;
	/// <summary>
	/// Reset on each presentation, so a popup shown once is not pushed again when the state returns
	/// to active without being presented anew.
	/// </summary>
	private bool m_popupShown;

	public FSLobbyCustomer() : base(FlowStateType.LOBBY_CUSTOMER,FlowStateLayer.MAIN, k_name, null) 
	{
		m_uiAcquisitionMethod = UIAcquisitionMethod.IN_SCENE;
	}

	public override bool AcquireUIFromScene()
	{
		m_uiLobbyCustomer = GameObject.FindObjectOfType<UILobbyCustomer>();
		m_uiLobbyCustomer.Initialize(this);
		m_ui = m_uiLobbyCustomer;
		return m_uiLobbyCustomer != null;
	}

	public override string GetUIPrefabPath()
	{
		return k_UIPrefab;
	}

	public override bool AllowOtherStatesToPresentDuringDismissal()
	{
		return false;
	}

	public override void StartPresentingState()
	{
		base.StartPresentingState ();

		m_popupShown = false;
		m_game = GlobalDirector.Service<GameService>().GetGame();

		// The dictionary is cleared before availability is applied, so entries from a previous
		// customer do not linger.
		InitMAD();
		UpdateActivityAvailability();

		m_uiLobbyCustomer.SetCharacterSelectAvailable(m_game.CharacterSelectAllowed);

		m_sceneController = GameObject.FindObjectOfType<LobbySceneController>();
		m_sceneController.SetCustomer(m_game.GetActiveCustomer().GetCharacter ());
		m_sceneController.MoveCharacterInFrontOfDoor();
		
		m_psdkService = GlobalDirector.Service<PSDKService>();

		// update store button visibility
		LobbyDirector lobbyDirector = LobbyDirector.GetLobbyDirectorInstance();
		FSLobbyPersistent lobbyPersistentState = lobbyDirector.GetLobbyPersistentState();
		lobbyPersistentState.UpdateStoreButtonVisibility();
	}

	public override void StartForegroundingState()
	{
		base.StartForegroundingState ();
		
		// update store button visibility
		LobbyDirector lobbyDirector = LobbyDirector.GetLobbyDirectorInstance();
		FSLobbyPersistent lobbyPersistentState = lobbyDirector.GetLobbyPersistentState();
		lobbyPersistentState.UpdateStoreButtonVisibility();
	}

	public override void StartActiveState()
	{
		base.StartActiveState();

		// Tutorial: Customer selection
		TutorialBank.GetInstance().ProcessMessage("FSLobbyCustomer_Request_" + m_game.GetActiveCustomer().RequestedActivity.ToString());
		if (m_game.GetActiveCustomer().GetActivity(Game.ActivityType.EVENT).IsAvailable())
		{
			TutorialBank.GetInstance().ProcessMessage("FSLobbyCustomer_EventAvailable");
		}

		if (!m_popupShown)
		{
			if (m_psdkService.ShouldShowPromo()) 
			{ 
				IAPService iapService = GlobalDirector.Service<IAPService>();
				IAPService.IAPProduct highestPriorityProduct = IAPUtils.TryFindPrioritySale(iapService.GetAvailableItems());

				if (highestPriorityProduct != null)
				{
					Dictionary<string, int> lockedlockProducts = IAPUtils.FindPacksWithLockedLocks(false);
					bool hasLockedLocksProduct = lockedlockProducts.ContainsKey(highestPriorityProduct.ProductId);

					// The promo is pushed only when the top-priority sale is also among the packs
					// returned by FindPacksWithLockedLocks; the theme id comes from the current
					// priority promotion.
					if (hasLockedLocksProduct)
					{	
						string idTheme;
						ThemeBank.GetInstance().TryGetPriorityActivePromotion(out idTheme);

						m_flowService.PushState(new FSLobbyPromo(idTheme, highestPriorityProduct.ProductId));
						m_popupShown = true;
					}
				}
			}
			
			// The rate prompt is considered only if no promo was pushed this time. The flag is set
			// before either the RATE state or the native rate screen is used.
			if (!m_popupShown && m_psdkService.ShouldAskToRateUs()) 
			{ 
				m_popupShown = true;  
				if (!m_psdkService.UseNativeRateScreen()) 
				{
					m_flowService.PushState(FlowStateSet.GetStaticState(FlowStateType.RATE)); 
				}
				else
				{
					m_psdkService.Rate();
				}
			}
		}
	}

	private void InitMAD()
	{
		// Reset the MAD so we have a known invariant, and we can add/remove commands as we go
		m_MAD.Clear();
	}

	public override FlowActionResult HandleGenericMessage(string in_message)
	{
		if (in_message == "skip")
		{
			m_game.CompleteCustomer();
			m_flowService.ChangeScene("MainMenu");
			return FlowActionResult.EXECUTED_EXCLUSIVE;
		}
		else if (in_message == "characterSelect")
		{
			// With no customers served yet, character select falls through to the base handler
			// without a confirmation dialog.
			if (m_game.CustomersServed > 0)
			{
				// Ask first
				FSYesNoDialog fsm = new FSYesNoDialog("TITLE_ABANDON_CHAR", "BODY_ABANDON_CHAR", null, null);
				
				// Add a transaction
				FlowTransaction transaction = new FlowTransaction();
				transaction.AddStateCommand(FlowTransaction.State.APPROVED, new FAGoToCharacterSelectEarlyCommand());
				
				// Give it to the state so that it can run it (or put a NOT_USED value) at the correct moment
				fsm.SetInvocationTransaction(transaction);
				
				// Add it to the list of transactions so that it is resolved properly
				AddTransaction(transaction);
				
				// Push the modal so that it operates correctly
				GetFlowService().PushState(fsm);
				
				return FlowActionResult.EXECUTED_EXCLUSIVE;
			}
		}
		else if (in_message == "information")
		{
			GetFlowService().PushState(FlowStateSet.GetStaticState(FlowStateType.INFORMATION));
			return FlowActionResult.EXECUTED_EXCLUSIVE;
		}
		else if ((in_message == "selfie") || (in_message == "nails"))
		{
			// Texture references are dropped for selfie or nails, and the message still falls
			// through so the base handler can act on it.
			m_sceneController.RemoveAllTextureReferences();
		}
		
		return base.HandleGenericMessage(in_message);
	}

	private void UpdateActivityAvailability()
	{
		// Walks activity types 0 to 5 by casting the loop index, so the enum's first six values
		// must be the activities shown. For an available EVENT, both "event" and "Bubble_event"
		// start it. When it is unavailable, "Bubble_event" is removed and "event" shows unlock
		// instructions. Other unavailable types lose both keys.
		for (int i = 0; i < 6; i++)
		{
			Game.ActivityType activityType = (Game.ActivityType)i;
			bool activityIsAvailable = m_game.GetActiveCustomer().Activities[activityType].IsAvailable();
			bool activityIsValidated = m_game.GetActiveCustomer().Activities[activityType].IsValidated();
            string lowerCaseActivityName = activityType.ToString().ToLowerInvariant();
			
			if (activityIsAvailable)
			{
				// Make
				LordeRix.DictionaryUtils.AddOrUpdate(m_MAD, lowerCaseActivityName, new FALobbyStartActivityCommand(activityType));

                // Make + Next Customer
                LordeRix.DictionaryUtils.AddOrUpdate(m_MAD, "Bubble_" + lowerCaseActivityName, new FALobbyStartActivityCommand(activityType, true));
			}
			else
			{
				// Next Customer
                m_MAD.Remove("Bubble_" + lowerCaseActivityName);
				
				if (activityType == Game.ActivityType.EVENT)
				{
					LordeRix.DictionaryUtils.AddOrUpdate(m_MAD, lowerCaseActivityName, new FALobbyShowUnlockInstructionCommand());  
				}
				else
				{
					// Must remove it
					m_MAD.Remove(lowerCaseActivityName);
				}
			}
			
            // Every button is shown; its lock is GENERIC when unavailable, and the validated flag
            // is passed separately.
            m_uiLobbyCustomer.SetButtonStatus(
				activityType, 
				true, 
				activityIsAvailable == true ? UIButtonStatus.LockType.NONE : UIButtonStatus.LockType.GENERIC, 
				activityIsValidated
			);
        }

        m_uiLobbyCustomer.SetNextRequest(m_game.GetActiveCustomer().RequestedActivity);
	}

	public override FlowActionResult HandleBackCommand ()
	{
		return BackCommandUtils.BackCommandQuitStyle (GetFlowService(), this);
	}
}
