/*
 * A full-screen flash image that fades in, holds, then fades out and destroys its own object.
 * Instances come from CreateFlash (0.1 s fade-in, 0.3 s fade-out) or SlowFlash (caller-chosen
 * fade-in, no fade-out), and Update reads the fade-in tween without a null check, so a factory
 * must set it first. Timing uses the game time channel. KillFlash flags every live instance so its
 * fade-out starts before the two-second hold ends.
 */
using UnityEngine;
using UnityEngine.UI;

using LordeRix;

public class FlashEffect : MonoBehaviour
{
    //how long until the flash fades without user input
    const float k_flashMaxWait = 2.0f;
    /// <summary>
    /// Both durations are in seconds of game-channel time.
    /// </summary>
    const float k_fadeOutTime = 0.3f;
    const float k_fadeInTime = 0.1f;

    Image m_flashImage;

    FloatTween m_fadeInTween;
    FloatTween m_fadeOutTween;

    float m_currentWaitTime;

    /// <summary>
    /// Set only by KillFlash. It lets the fade-out start before m_currentWaitTime reaches
    /// k_flashMaxWait.
    /// </summary>
    bool m_killFlash;

	void Start ()
	{
        m_flashImage = GetComponent<Image>();

        if(UICanvasController.main != null)
        {
            // Passing false keeps the prefab's local rect rather than its world position, so it
            // lays out relative to the canvas.
            transform.SetParent(UICanvasController.main.transform, false);
        }

        SetImageAlpha(0.0f);
    }
	
	void Update ()
	{
        float deltaTime = LordeRix.Time.getDeltaTime(TimeChannel.GAME);
        // This counts from the first frame, fade-in included. With CreateFlash the image stays
        // fully visible for about 1.9 s (2.0 minus 0.1) unless it is killed.
        m_currentWaitTime += deltaTime;

		if(!m_fadeInTween.IsFinished())
        {
            m_fadeInTween.UpdateWithDeltaX(deltaTime);
            // On the frame the tween finishes, its end value is used so the alpha lands exactly on
            // 1.
            float alpha = m_fadeInTween.IsFinished() ? m_fadeInTween.GetEndValue() : m_fadeInTween.GetValue();

            SetImageAlpha(alpha);
            return;
        }

        if (m_killFlash || m_currentWaitTime >= k_flashMaxWait)
        {
            if(m_fadeOutTween!=null && !m_fadeOutTween.IsFinished())
            {
                m_fadeOutTween.UpdateWithDeltaX(deltaTime);
                float alpha = m_fadeOutTween.IsFinished() ? m_fadeOutTween.GetEndValue() : m_fadeOutTween.GetValue();

                SetImageAlpha(alpha);
                return;
            }
        }

        // A SlowFlash has a null fade-out, so it never gets here and stays visible.
        if (m_fadeOutTween != null && m_fadeOutTween.IsFinished())
        {
            Destroy(gameObject);
        }
    }

    void SetImageAlpha(float a)
    {
        Color col = m_flashImage.color;
        col.a = a;
        m_flashImage.color = col;
    }

    /// <summary>
    /// This only flags flashes that exist at the time of the call. A flash that is still fading in
    /// finishes that fade before it starts fading out.
    /// </summary>
    public static void KillFlash()
    {
        FlashEffect[] allFlash = GameObject.FindObjectsOfType<FlashEffect>();

        for(int i=0;i<allFlash.Length;++i)
        {
            allFlash[i].m_killFlash = true;
        }
    }

    public static FlashEffect CreateFlash()
    {
        var flashObject = Instantiate(Resources.Load("Prefabs/Photo/FlashEffect")) as GameObject;

        FlashEffect flash = flashObject.GetComponent<FlashEffect>();
        flash.m_fadeInTween = new FloatTween(0.0f, k_fadeInTime, 0.0f, 1.0f, EasingType.QUAD_EASE_OUT);

        flash.m_fadeOutTween = new FloatTween(0.0f, k_fadeOutTime, 1.0f, 0.0f, EasingType.QUAD_EASE_IN);

        return flash;
    }

    public static FlashEffect SlowFlash(float inTime)
    {
        var flashObject = Instantiate(Resources.Load("Prefabs/Photo/FlashEffect")) as GameObject;

        FlashEffect flash = flashObject.GetComponent<FlashEffect>();
        flash.m_fadeInTween = new FloatTween(0.0f, inTime, 0.0f, 1.0f, EasingType.QUAD_EASE_IN);

        flash.m_fadeOutTween = null;

        return flash;
    }
}
