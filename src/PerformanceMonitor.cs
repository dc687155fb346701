/*
 * Debug service that shows average FPS and frame time. The constructor instantiates a UI prefab
 * that survives scene loads. Every tenth ServiceUpdate it divides the elapsed real time by the
 * frame count, writes both figures to the text and starts a new window.
 */
using UnityEngine;

using LordeRix;

using TMPro;

public class PerformanceMonitor : Service
{
    /// <summary>
    /// Starting at the window size makes the first ServiceUpdate report right away, measured over
    /// 11 frames since construction.
    /// </summary>
    private int m_frameCounter = 10;
    private float m_lastFPSUpdateTime;
    private const int k_performanceFramesWindow = 10;
    private TMP_Text m_text;
    private GameObject m_ui;

    public PerformanceMonitor() : base()
    {
        m_lastFPSUpdateTime = LordeRix.Time.realtimeSinceStartup;
        m_ui = Object.Instantiate(Resources.Load<GameObject>("Debug/PerformanceMonitor"));
        Object.DontDestroyOnLoad(m_ui);
        m_text = m_ui.GetComponentInChildren<TMP_Text>();
    }

    public override bool IsServiceReady()
    {
        return m_ui != null;
    }

    public override void ServiceUpdate()
    {
        ++m_frameCounter;
        float currentTime = LordeRix.Time.realtimeSinceStartup;
        if (m_frameCounter >= k_performanceFramesWindow)
        {
            float cumulativeTime = currentTime - m_lastFPSUpdateTime;
            float timePerFrame = cumulativeTime / m_frameCounter;
            // For example, 10 frames in 0.2 s give 50 FPS and 0.02 s per frame.
            float averageFPS = m_frameCounter / cumulativeTime;
            UpdateGUI(averageFPS, timePerFrame);
            m_frameCounter = 0;
            m_lastFPSUpdateTime = currentTime;
        }
    }

    private void UpdateGUI(float fps, float frameTime)
    {
        m_text.text = string.Format("Av. FPS: {0:F2}\nAv. FrameTime: {1:F4}", fps, frameTime);
    }

    /// <summary>
    /// The UI is destroyed explicitly because DontDestroyOnLoad keeps it alive across scenes.
    /// </summary>
    public override void OnUnregister()
    {
        if (m_ui != null)
        {
            Object.Destroy(m_ui);
        }
    }
}
