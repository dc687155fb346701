/*
 * Resets the active customer's hair behind a confirmation dialog and a curtain. Execute opens a
 * yes/no dialog whose answer commands call OnConfirmReset. Approval marks the main flow state busy
 * and starts a per-frame state machine in Update: it presents the curtain, resets the hair and
 * textures, dismisses the curtain and marks the state ready again. The button is highlighted only
 * while confirming.
 */
using LordeRix;
using UnityEngine;

[RequireComponent(typeof(UISpriteSetter))]
[RequireComponent(typeof(UIButtonAnimation))]
public class FAHairReset : MonoBehaviour, IFlowActionMono
{
	public enum ResetState
	{
		NONE,
		CONFIRMING,
		HIDE,
		RESET,
		SHOW
	}

	/// <summary>
	/// Carries the dialog's answer back to the component that opened it.
	/// </summary>
	public class FAResetHairConfirmCommand : IFlowActionCommand
	{
		private bool m_confirm;

		private FAHairReset m_flowAction;

		public FAResetHairConfirmCommand(FAHairReset in_flowAction, bool in_confirm)
		{
			m_flowAction = in_flowAction;
			m_confirm = in_confirm;
		}

		public FlowActionResult Execute(FlowState in_state)
		{
			m_flowAction.OnConfirmReset(m_confirm);
			return FlowActionResult.EXECUTED;
		}
	}

	private ResetState m_state;

	private UICurtain m_curtain;

	private FlowState m_flowState;

	private UISpriteSetter m_uiSpriteSetter;

	private UIButtonAnimation m_uiButtonAnimation;

	private Game m_game;

	/// <summary>
	/// Every assignment refreshes the button image from m_game and the sprite setter, so State must
	/// not be written before Start has fetched them.
	/// </summary>
	public ResetState State
	{
		get
		{
			return m_state;
		}
		set
		{
			m_state = value;
			SetResetImage(m_state == ResetState.CONFIRMING);
		}
	}

	private void Start()
	{
		m_curtain = Object.FindObjectOfType<UICurtain>();
		m_uiSpriteSetter = GetComponent<UISpriteSetter>();
		m_uiButtonAnimation = GetComponent<UIButtonAnimation>();
		m_game = GlobalDirector.Service<GameService>().GetGame();
		// Runs after m_game and the components are fetched, because SetResetImage reads both.
		SetResetImage(in_active: false);
	}

	public FlowActionResult Execute(FlowState in_state)
	{
		// Only an idle component opens a dialog. A press during confirmation or during the reset
		// returns NOT_EXECUTED.
		if (State == ResetState.NONE)
		{
			// Keeps the main-layer state so that the transaction, Busy and Ready all target that
			// state and not the dialog pushed above it.
			m_flowState = LocalDirector.GetInstance().GetService<FlowService>().GetStateInStack(FlowStateLayer.MAIN);
			State = ResetState.CONFIRMING;
			FSYesNoDialog resetConfirmDialog = new FSYesNoDialog("TITLE_RESET_HAIR", "BODY_RESET_HAIR", null, null);
			FlowTransaction flowTransaction = new FlowTransaction();
			flowTransaction.AddStateCommand(FlowTransaction.State.APPROVED, new FAResetHairConfirmCommand(this, in_confirm: true));
			flowTransaction.AddStateCommand(FlowTransaction.State.DENIED, new FAResetHairConfirmCommand(this, in_confirm: false));
			resetConfirmDialog.SetInvocationTransaction(flowTransaction);
			// The transaction is set on the dialog and also registered on the main state. Its
			// approved and denied commands report the outcome through OnConfirmReset.
			m_flowState.AddTransaction(flowTransaction);
			m_flowState.GetFlowService().PushState(resetConfirmDialog);
			return FlowActionResult.EXECUTED;
		}
		return FlowActionResult.NOT_EXECUTED;
	}

	public void OnConfirmReset(bool in_confirm)
	{
		// Answers that arrive in any other state are ignored, so a late or repeated answer cannot
		// restart the sequence.
		if (State == ResetState.CONFIRMING)
		{
			if (in_confirm)
			{
				State = ResetState.HIDE;
				if (m_flowState != null)
				{
					m_flowState.Busy();
				}
			}
			else
			{
				State = ResetState.NONE;
			}
		}
	}

	private void Update()
	{
		switch (State)
		{
		case ResetState.NONE:
		case ResetState.CONFIRMING:
			break;
		case ResetState.HIDE:
			// Present is polled each frame until it reports COMPLETE. Without a curtain, the
			// sequence advances one step per frame.
			if (m_curtain == null || m_curtain.Present() == FlowStateProgress.COMPLETE)
			{
				State = ResetState.RESET;
				if (m_curtain != null)
				{
					m_curtain.Activate();
				}
			}
			break;
		case ResetState.RESET:
			// The whole hair reset happens in a single frame while the curtain is active. SHOW
			// then dismisses the curtain.
			ResetHair();
			State = ResetState.SHOW;
			if (m_curtain != null)
			{
				m_curtain.Deactivate();
			}
			break;
		case ResetState.SHOW:
			if (m_curtain == null || m_curtain.Dismiss() == FlowStateProgress.COMPLETE)
			{
				State = ResetState.NONE;
				if (m_flowState != null)
				{
					m_flowState.Ready();
				}
			}
			break;
		}
	}

	private void ResetHair()
	{
		// Hair attachments are cleared first. Then the roots, the character and both textures are
		// reset before the hair texture is re-initialised from its persistence file name and
		// saved.
		HairHead hairHead = Object.FindObjectOfType<HairHead>();
		Character character = hairHead.Char;
		CharacterAvatar avatar = character.GetAvatar();
		if (avatar != null)
		{
			System.Collections.Generic.List<Attachment> attachments = avatar.Attachments.Attachments;
			foreach (Attachment attachment in attachments)
			{
				if (attachment is HairAttachment)
				{
					attachment.SetState(Attachment.AttachmentState.NONE);
				}
			}
			avatar.Attachments.UpdateAttachments();
		}
		hairHead.DeleteRoots();
		character.Reset(1);
		hairHead.Tex.Texture.ReloadSourceTexture();
		hairHead.StubbleTexture.Texture.ReloadSourceTexture();
		hairHead.Init(false, false, Character.GetHairTexturePersistenceFileName(character) + ".png");
		hairHead.SaveTexture();
		Color[] colors = ColourGradientBank.GetInstance().GetGradient(CharacterUtils.CharacterToDefaultColourGradientName(character.Char)).Colors;
		hairHead.StubbleTexture.Initialize(colors, true);
		ToolService toolService = LocalDirector.GetInstance().GetService<ToolService>();
		if (toolService.CurrentTool != null)
		{
			toolService.CurrentTool.Deactivate();
			toolService.CurrentTool.Activate();
		}
	}

	private void SetResetImage(bool in_active)
	{
		Characters activeCustomer = m_game.ActiveCustomer;
		string spriteName = string.Empty;
		// Each listed customer maps to its own normal or selected sprite; any other value falls
		// back to the Frankie sprites.
		switch (activeCustomer)
		{
		case Characters.ARI:
			spriteName = ((!in_active) ? "ui_reset_ari_non" : "ui_reset_ari_selected");
			break;
		case Characters.CLAWDEEN:
			spriteName = ((!in_active) ? "ui_reset_claw_non" : "ui_reset_claw_selected");
			break;
		case Characters.CLEO:
			spriteName = ((!in_active) ? "ui_reset_cleo_non" : "ui_reset_cleo_selected");
			break;
		case Characters.DRACULAURA:
			spriteName = ((!in_active) ? "ui_reset_drac_non" : "ui_reset_drac_selected");
			break;
		case Characters.FRANKIE:
			spriteName = ((!in_active) ? "ui_reset_frankie_non" : "ui_reset_frankie_selected");
			break;
		case Characters.LAGOONA:
			spriteName = ((!in_active) ? "ui_reset_lagoona_non" : "ui_reset_lagoona_selected");
			break;
		case Characters.SILVI:
			spriteName = ((!in_active) ? "ui_reset_silvi_non" : "ui_reset_silvi_selected");
			break;
		case Characters.TWYLA:
			spriteName = ((!in_active) ? "ui_reset_twyla_non" : "ui_reset_twyla_selected");
			break;
		default:
			spriteName = ((!in_active) ? "ui_reset_frankie_non" : "ui_reset_frankie_selected");
			break;
		}
		m_uiSpriteSetter.SetSprite(spriteName);
		m_uiButtonAnimation.Attract = in_active;
	}
}
