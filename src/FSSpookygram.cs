/*
 * Runs the Spookygram modal screen. It times the visit and logs where it was entered from, and it
 * queues flow-action commands that arrive before the screen is active. On quit it either pops
 * itself or switches to the character-select scene. Commands added through AddFAIntent wait in
 * m_FAIntents until StartActiveState runs them in arrival order. The back command sends the same
 * "quit" message, so a back press also ends the timed event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LordeRix;
using AppboyTagWrapper;

public class FSSpookygram : FlowState {

    public enum LaunchPath { FROM_EVENT, FROM_STANDARD }

	private const	string		k_name			= "Spookygram";
	private const	string		k_UIPrefab		= "Prefabs/Spookygram/UISpookygram";

	private Queue<IFlowActionCommand> m_FAIntents;		// buffer FA's before the UI exists

    /// <summary>
    /// When true, quitting changes to the CharacterSelect scene through FAChangeSceneWithAdCommand
    /// instead of popping this state.
    /// </summary>
    private bool m_goToCharSelectOnClose;
	private LaunchPath m_launchPath;

    public FSSpookygram(LaunchPath launchPath)
    {
        m_launchPath = launchPath;
		Init();
	}

	public FSSpookygram(bool goToCharSelectOnClose, LaunchPath launchPath)
	{
        m_goToCharSelectOnClose = goToCharSelectOnClose;
        m_launchPath = launchPath;
		Init();
	}

	private void Init()
	{
		m_name = k_name;
		m_uiAcquisitionMethod = UIAcquisitionMethod.INSTANTIATE;
		m_FAIntents = new Queue<IFlowActionCommand>();

		CommonSetup();
		m_fsm.Start();
	}


	public override bool AllowOtherStatesToPresentDuringDismissal()
	{
		return true;
	}

	public override FlowStateType GetFlowStateType() { return FlowStateType.SPOOKYGRAM; }
	public override FlowStateLayer GetFlowStateLayer() { return FlowStateLayer.MODAL; }

	public override string GetUIPrefabPath()
	{
		return k_UIPrefab;
	}

    public override void StartPresentingState()
    {
        base.StartPresentingState();

		AnalyticsService analyticsService = LordeRix.GlobalDirector.Service<AnalyticsService>();
		analyticsService.StartTimedEvent(m_name + "_scene_duration");
		// The entry source is "guided_loop_" or "manual_" followed by the active scene name; for
		// example, FROM_EVENT in a scene named Lobby gives "guided_loop_Lobby".
		analyticsService.LogEvent("Monstagram_Entry", "Entry_Source", (m_launchPath == LaunchPath.FROM_EVENT) ? "guided_loop_" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name : "manual_" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    // Spookygram is a rolling dynamic scroll window so we add/remove them on the fly.
    // Buffer FA's before UI is created..
    public override void StartActiveState()
    {
		base.StartActiveState();
		// Drains the queue first-in first-out, so earlier commands run first. Commands added after
		// this point stay queued until StartActiveState runs again.
		while (m_FAIntents.Count > 0)
			m_FAIntents.Dequeue().Execute(this);
    }

    public override FlowActionResult HandleGenericMessage(string message)
    {
        switch (message)
        {
            case "quit":
				AnalyticsService analyticsService = LordeRix.GlobalDirector.Service<AnalyticsService>();
				// Closes the timer opened in StartPresentingState under the same name, m_name plus
				// "_scene_duration".
				analyticsService.EndTimedEvent(m_name + "_scene_duration");
				
                IFlowAction quitCommand;
                if( m_goToCharSelectOnClose )
                {
                    m_goToCharSelectOnClose = false;    // just in case
                    quitCommand = new FAChangeSceneWithAdCommand("CharacterSelect");
                }
                else
                {
                    quitCommand = new FAPopStateCommand();
                }

                return quitCommand.Execute(this);
        }
        return FlowActionResult.NO_ACTION;
    }

	public void AddFAIntent( IFlowActionCommand fa )
	{
		m_FAIntents.Enqueue(fa);
	}

	public override FlowActionResult HandleBackCommand()
	{
		return FAGenericMessageStatic.Execute(this, "quit");
	}
}
