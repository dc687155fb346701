using UnityEngine;

/// <summary>
/// Flow Action Lobby Show Unlock Instruction Command: pushes the dialog that tells how to unlock
/// the event.
/// </summary>
public class FALobbyShowUnlockInstructionCommand : IFlowActionCommand
{
    public FlowActionResult Execute(FlowState in_state)
    {
        FlowService service = LordeRix.LocalDirector.GetInstance().GetService<FlowService>();
        FlowState instruction = new FSUnlockEventInstruction();

        if (service.IsReadyForStatePush(instruction) == false)
        {
            return FlowActionResult.NOT_EXECUTED;
        }

        service.PushState(instruction);
        return FlowActionResult.EXECUTED;
    }
}
