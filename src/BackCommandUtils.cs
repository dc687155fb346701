using UnityEngine;

/// <summary>
/// The shared answers to the back button: quit the game, or return to the lobby, each after a
/// yes/no dialog.
/// </summary>
public static class BackCommandUtils
{
    /// <summary>
    /// Asks to exit; approved, the game quits.
    /// </summary>
    public static FlowActionResult BackCommandQuitStyle(FlowService in_flowService, FlowState in_state)
    {
        return PushConfirmation(in_flowService, in_state, MasterTextKeys.k_titleExit, MasterTextKeys.k_bodyExit, new FAQuitGameCommand());
    }

    /// <summary>
    /// Asks to return to the lobby; approved, the state gets the "finish" message and leaves.
    /// </summary>
    public static FlowActionResult BackCommandReturnToLobbyStyle(FlowService in_flowService, FlowState in_state)
    {
        return PushConfirmation(in_flowService, in_state, MasterTextKeys.k_titleReturnToLobby, MasterTextKeys.k_bodyReturnToLobby, new FAReturnToLobbyMessageCommand());
    }

    private static FlowActionResult PushConfirmation(FlowService in_flowService, FlowState in_state, string in_titleKey, string in_bodyKey, IFlowActionCommand in_onApproved)
    {
        FSYesNoDialog dialog = new FSYesNoDialog(in_titleKey, in_bodyKey);

        if (in_flowService.IsReadyForStatePush(dialog) == false)
        {
            return FlowActionResult.NOT_EXECUTED;
        }

        // The command runs on the invoking state once the dialog approves the transaction.
        FlowTransaction transaction = new FlowTransaction();
        transaction.AddStateCommand(FlowTransaction.State.APPROVED, in_onApproved);
        dialog.SetInvocationTransaction(transaction);
        in_state.AddTransaction(transaction);

        in_flowService.PushState(dialog);
        return FlowActionResult.EXECUTED_EXCLUSIVE;
    }
}
