/*
 * Turns flow-service events into tutorial messages by prefixing the state or scene name; a ready
 * event for a state named Menu becomes "FlowServiceReady_Menu", which a tutorial can match exactly
 * or by prefix. Constructing it builds the TutorialBank singleton if needed.
 */
using UnityEngine;
using LordeRix;

public class TutorialFlowServiceListener : IFlowServiceListener
{
  private const string k_readyMessagePrefix = "FlowServiceReady_";
  private const string k_transitionMessagePrefix = "FlowServiceTransition_";
  private const string k_sceneChangeMessagePrefix = "FlowServiceSceneChange_";

  private TutorialBank m_tutorialBank;

  public TutorialFlowServiceListener()
  {
    m_tutorialBank = TutorialBank.GetInstance();
  }

  #region FlowServiceListener events

  public void OnReady(FlowState in_state)
  {
    m_tutorialBank.ProcessMessage(k_readyMessagePrefix + in_state.name);
  }

  public void OnTransition(FlowState in_oldState, FlowState in_newState)
  {
    // Only the new state's name is sent.
    m_tutorialBank.ProcessMessage(k_transitionMessagePrefix + in_newState.name);
  }

  public void OnSceneTransition(string in_newScene)
  {
    m_tutorialBank.ProcessMessage(k_sceneChangeMessagePrefix + in_newScene);
  }

  #endregion
}
