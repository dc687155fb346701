/*
 * Marks a scene object as a named tutorial anchor. Once the local director is ready, it registers
 * with the tutorial service so messages and pointers can follow its position. Run as a flow
 * action, it can send its name as a tutorial message. NextLink chains further trackers into one
 * pointer path.
 */
using LordeRix;
using UnityEngine;

public class TutorialTrackerMono : MonoBehaviour, IFlowActionMono
{

	public string TrackerName;
	public TutorialTrackerMono NextLink;
	public bool TrackPosition = false;
	public bool SendTutorialMessage = false;

	private bool m_initialized = false;

	// Use this for initialization
	public void Start()
	{
		if (!m_initialized && LocalDirector.GetInstance().IsReady())
		{
			Init();
		}
	}

	// Update is called once per frame
	public void Update()
	{
		// Start runs only once, so Update keeps retrying until the director is ready.
		if (!m_initialized && LocalDirector.GetInstance().IsReady())
		{
			Init();
		}
	}

	public void Init()
	{
		// The flag makes Init and Uninit idempotent.
		if (!m_initialized)
		{
			if (TrackPosition && !string.IsNullOrEmpty(TrackerName))
			{
				TutorialService service = LocalDirector.GetInstance().GetService<TutorialService>();
				if (service != null)
				{
					service.AddPositionTracker(this, TrackerName);
				}
			}

			m_initialized = true;
		}
	}

	public void Uninit()
	{
		if (m_initialized)
		{
			//this still works when monobehavour is destroyed, even via panel close
			if (TrackPosition && !string.IsNullOrEmpty(TrackerName))
			{
				TutorialService service = LocalDirector.GetInstance().GetService<TutorialService>();
				if (service != null)
				{
					service.RemovePositionTracker(TrackerName);
				}
			}

			m_initialized = false;
		}

	}

	public void RenameTracker(string in_newName)
	{
		// Unregisters under the old name before registering under the new one.
		Uninit();

		TrackerName = in_newName;

		Init();
	}

	public Vector2 GetPosition()
	{
		return transform.position;
	}

	public FlowActionResult Execute(FlowState in_state)
	{
		if (SendTutorialMessage)
		{
			return FATutorialTrackerStatic.Execute(in_state, TrackerName);
		}
		return FlowActionResult.NO_ACTION;
	}
}
