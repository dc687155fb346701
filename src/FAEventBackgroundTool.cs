/*
 * Drives the event photobooth background. Start shows the serialized canvas, or the first one
 * found in the scene if none is set. Each Execute advances to the next background and logs its
 * sprite name to analytics.
 */
using LordeRix;
using UnityEngine;

public class FAEventBackgroundTool : MonoBehaviour, IFlowActionMono
{
	[SerializeField]
	private PhotoboothBackground m_backgroundCanvas;

	private void Start()
	{
		if (!m_backgroundCanvas)
		{
			m_backgroundCanvas = Object.FindObjectOfType<PhotoboothBackground>();
		}
		m_backgroundCanvas.Show();
	}

	public FlowActionResult Execute(FlowState in_flowstate)
	{
		m_backgroundCanvas.Next();
		GlobalDirector.Service<AnalyticsService>().LogEvent("MainEvent_Backgrounds", "Background_Used", m_backgroundCanvas.GetCurrentBackgroundSpriteName());
		return FlowActionResult.EXECUTED;
	}
}
