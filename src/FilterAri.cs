/*
 * Animates a microphone and a set of floating notes on a character filter, and drives a theme
 * song's volume from how far the microphone moved this frame. Awake shifts the microphone by the
 * offset and hides every note at zero scale. Each UpdateFilter, called by the base Render,
 * branches on whether the mouth is open. While it is open, the notes cycle upward in a staggered
 * loop. While it is closed, the notes shrink away and the microphone eases by the offset again.
 */
using DlibFaceLandmarkDetector;
using LordeRix;
using UnityEngine;

public class FilterAri : FilterCharacter
{
    [Header("Ari")]
    [SerializeField] private Vector3 m_microphoneOffset;
    [SerializeField] private Transform m_microphone;
    [SerializeField] private Transform[] m_notes;
    
    /// <summary>
    /// Seconds of open-mouth animation at triple speed; it resets to 0 each frame the mouth is
    /// closed, so the note cycle restarts from the beginning.
    /// </summary>
    private float m_time = 0;
    private Vector3 m_previousMicrophonePosition;
    
    private void Awake()
    {
        m_microphone.position += m_microphoneOffset;

        for (int i = 0; i < m_notes.Length; ++i)
        {
            m_notes[i].localScale = Vector3.zero;
        }
    }

    protected override void UpdateFilter(FaceInfo in_info)
    {
        float dt = LordeRix.Time.getDeltaTime(TimeChannel.GAME);
        // Lerp factor per frame; Vector3.Lerp clamps it to 1, so above 0.1 s per frame the step
        // becomes an instant snap.
        float lerpRate = dt * 10;
        Vector3 tempMicrophonePosition = m_microphone.position;
        Vector3 microphonePosition = tempMicrophonePosition;

        if (in_info.isMouthOpen)
        {
            m_time += dt * 3;
            tempMicrophonePosition = Vector3.Lerp(m_previousMicrophonePosition, tempMicrophonePosition, lerpRate);

            float duration = m_notes.Length * 0.5f;
            for (int i = 0; i < m_notes.Length; ++i)
            {
                // C# % keeps the sign of the dividend, so a note whose stagger i*0.5 is still
                // ahead of m_time gets a negative t. Example with 4 notes, duration 2: note 1 at
                // m_time 1.2 gives t 0.7, x = sin(0.7)*4 ≈ 2.58, y = 0.784*6 ≈ 4.70.
                float t = (m_time - i * 0.5f) % duration;
                Vector3 localPosition = m_notes[i].localPosition;
                localPosition.x = Mathf.Sin(t) * 4f;
                // Rises one step of 6 units per whole t, eased by SmoothStep; a negative t floors
                // below zero and Max pins it to 0.
                localPosition.y = Mathf.Max(0f, Mathf.Floor(t) + Mathf.SmoothStep(0f, 1f, t % 1f)) * 6f;
                m_notes[i].localPosition = localPosition;
                m_notes[i].localScale = Vector3.Lerp(m_notes[i].localScale, (t < 0.2f || t > duration - 0.2f) ? Vector3.zero : Vector3.one, lerpRate);
            }
        }
        else
        {
            m_time = 0;
            tempMicrophonePosition = Vector3.Lerp(m_previousMicrophonePosition, tempMicrophonePosition + m_microphoneOffset, lerpRate);

            for (int i = 0; i < m_notes.Length; ++i)
            {
                m_notes[i].localScale = Vector3.Lerp(m_notes[i].localScale, Vector3.zero, lerpRate);
            }
        }

        float delta = (tempMicrophonePosition - microphonePosition).magnitude;
        // Example: no movement gives clampDelta 1 and volume clamp01(1.5) = 1; moving half the
        // offset gives 0.5 and volume 0.5; moving 0.75 of the offset or more gives volume 0.
        float clampDelta = 1f - Mathf.Clamp01(delta / m_microphoneOffset.magnitude);
        float soundVolume = Mathf.Clamp01((clampDelta - 0.25f) / 0.5f);

        // The base class may already hold an ambient instance from Activate; in that case that
        // instance's volume is driven below instead of starting the theme.
        if (m_audioInstanceIDAmbient == int.MinValue && in_info.isMouthOpen && soundVolume > 0f)
        {
            m_audioInstanceIDAmbient = GlobalDirector.Service<AudioService>().Play2DSound("Music_Selfie_AriTheme", 0);
        }

        if (m_audioInstanceIDAmbient != int.MinValue)
        {
            GlobalDirector.Service<AudioService>().SetSoundVolume(m_audioInstanceIDAmbient, soundVolume);
        }

        m_microphone.position = tempMicrophonePosition;
        m_previousMicrophonePosition = tempMicrophonePosition;
    }
}
