/// <summary>
/// Generic flow state with a countdown that starts fresh each time the state becomes active. Each
/// active update subtracts the APP time channel's delta and calls OnTimerExpired, which does
/// nothing unless overridden, once the timer reaches zero. Base active handling runs only when the
/// state is skippable.
/// </summary>
public class FSGTimed:FSGeneric
{
	public FSGTimed(FlowStateType in_type, FlowStateLayer in_layer, string in_name, float in_duration, bool in_skippable):base(in_type, in_layer, in_name)
	{
		m_duration = in_duration;
		m_timer = m_duration;
		m_skippable = in_skippable;
	}
	
	public override void StartActiveState ()
	{
		m_timer = m_duration;
		base.StartActiveState();
	}
	
	public override void UpdateActiveState ()
	{
		m_timer -= LordeRix.Time.getDeltaTime(k_timeChannel);	

		// The timer is not reset here, so OnTimerExpired is called on every update while it stays
		// at or below zero, until an override leaves the state or calls AddExtraTime.
		if (m_timer <= 0)
		{
			OnTimerExpired();
		}

		if( m_skippable )
		{
			// Non-skippable states skip the base active update, so they run until the timer path
			// ends them.
			base.UpdateActiveState ();	
		}
	}

	public virtual void OnTimerExpired ()
	{
	}
	
	protected void AddExtraTime(float extraTime)
	{
		m_timer += extraTime;
	}
	
	protected const TimeChannel k_timeChannel = TimeChannel.APP;
	
	float m_duration;
	float m_timer;
	bool m_skippable;
}
