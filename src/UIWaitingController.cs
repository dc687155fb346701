using UnityEngine;

/// <summary>
/// The waiting screen: a spinner turning while the game waits for an answer from outside.
/// FSWaitingScreen ticks it each frame. The selfie camera keeps one in its scene, shown while a
/// video is finished and ticked each frame.
/// </summary>
public class UIWaitingController : UIBMonoAnimated
{
    private const float k_spinDegreesPerSecond = 360.0f;

    [SerializeField]
    private Transform m_spinner;

    public override void StartInitializationState()
    {
        m_UIContainer = transform.Find("Container").gameObject;

        base.StartInitializationState();
    }

    public void Show()
    {
        m_spinner.gameObject.SetActive(true);
    }

    public void Hide()
    {
        m_spinner.gameObject.SetActive(false);
    }

    public void OnUpdate()
    {
        m_spinner.Rotate(0.0f, 0.0f, -k_spinDegreesPerSecond * LordeRix.Time.getDeltaTime(TimeChannel.GAME_UNSCALED));
    }
}
