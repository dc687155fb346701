/*
 * Scores one point and plays audio each time the photobooth background changes while active, and
 * makes the avatar pose when input ends.
 */
using UnityEngine;
using LordeRix;

public class BackgroundTool : HairTool
{
	private PhotoboothBackground m_photoboothBackground;

	/// <summary>
	/// The background is found once here; each Activate adds another handler, so Activate and
	/// Deactivate must be paired.
	/// </summary>
	public BackgroundTool()
	{
		m_photoboothBackground = GameObject.FindObjectOfType<PhotoboothBackground>();
	}

	private void OnBackgroundChanged()
	{
		AddScore(1);
		PlayAudio();
	}

	public override Tool HairToolType { get { return Tool.BACKGROUND; } }

	public override void Activate() 
	{
		m_photoboothBackground.OnBackgroundChanged += OnBackgroundChanged;
	}

	public override void Deactivate() 
	{
		m_photoboothBackground.OnBackgroundChanged -= OnBackgroundChanged;
	}

	public override void EndInput()
	{
		CharacterAnimationService eventService = LocalDirector.GetInstance().GetService<CharacterAnimationService>();
		if (eventService != null)
		{
			eventService.HandleEvent(CharacterAnimationService.EventTrigger.POSE);
		}
	}
    
    public override string GetRewardName()
    {
        return "HairTool_Background";
    }

    public override bool ShouldTrackDefaultUsageForMetrics()
    {
        return false;
    }
}
