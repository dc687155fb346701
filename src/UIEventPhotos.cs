/*
 * Photographs the posed event characters and shows each photo in the next empty frame, with a
 * matching speech bubble animating in. The start of presenting clears the frames, arranges and
 * poses the characters, and gives the bubbles shuffled tutorial text keys. On each frame,
 * UpdatePresentingState triggers a new pose after every photo, captures a 720×720 render every 0.7
 * s of game time, and moves each bubble through entry, pulse and done; when every bubble is done
 * it fires FSM action 2. The presented state destroys the avatars and unloads unused assets. The
 * active state scrolls a rainbow upward and loops it back once it leaves the background.
 */
using System.Collections.Generic;
using UnityEngine;
using LordeRix;

public class UIEventPhotos : UIBase
{
	private EventSceneController m_eventSceneController;

	[SerializeField] private RectTransform m_background;
	[SerializeField] private RectTransform m_rainbow;

    [SerializeField]
    private GameObject[] m_speechBubbles;
    /// <summary>
    /// Each bubble stays NONE until its photo arrives, ENTRY while its position tween runs, and
    /// PULSING for a 0.2 s scale bump. Only DONE counts toward completion.
    /// </summary>
    private enum SpeechBubbleAnimState
    {
        NONE,
        ENTRY,
        PULSING,
        DONE
    }
    private struct SpeechBubbleAnimData
    {
        public SpeechBubbleAnimState m_state;
        public float m_timer;
        public UIAnimationPosition m_entryAnim;
        public Transform m_transform;
    }
    /// <summary>
    /// One entry per speech bubble, rebuilt at every presentation start and indexed the same way as
    /// the photo frames.
    /// </summary>
    private SpeechBubbleAnimData[] m_bubbleAnimData;
    private string[] m_bubbleTextKeys =
    {
        "LABEL_TUTORIAL_EVENT_PIC_1",
        "LABEL_TUTORIAL_EVENT_PIC_2",
        "LABEL_TUTORIAL_EVENT_PIC_3",
        "LABEL_TUTORIAL_EVENT_PIC_4",
        "LABEL_TUTORIAL_EVENT_PIC_5",
        "LABEL_TUTORIAL_EVENT_PIC_6",
        "LABEL_TUTORIAL_EVENT_PIC_7",
        "LABEL_TUTORIAL_EVENT_PIC_8",
        "LABEL_TUTORIAL_EVENT_PIC_9",
        "LABEL_TUTORIAL_EVENT_PIC_10",
        "LABEL_TUTORIAL_EVENT_PIC_11",
        "LABEL_TUTORIAL_EVENT_PIC_12",
        "LABEL_TUTORIAL_EVENT_PIC_13"
    };
    /// <summary>
    /// Cursor into the shuffled keys; it wraps with modulo, so more bubbles than keys would reuse
    /// keys.
    /// </summary>
    private int m_bubbleTextKeyIndex = 0;

    private const float k_bubblePulseDuration = 0.2f;
    private const float k_flashDuration = 0.2f;
    private const float k_captureDelay = 0.7f;
    private const int k_photos = 3;
    private const string k_name = "UIEventPhotos";

    public UIPhotoFrame[] PhotoFrames { get; private set; }

    /// <summary>
    /// Receives textures only when PhotoFrames has not yet been looked up.
    /// </summary>
    List<Texture> m_photoBuffer;
    RenderCamera m_camera;
    float m_currentCaptureTime = 0;
    int m_photosTaken = 0;
    int m_animationsPlayed = 0;
    CharacterAnimationService m_characterAnimation;

    public override void StartInitializationState()
    {
		// Requires a child named "UI".
		m_UIContainer = gameObject.transform.Find("UI").gameObject;
        m_characterAnimation = LocalDirector.GetInstance().GetService<CharacterAnimationService>();

        m_photoBuffer = new List<Texture>();
        m_camera = RenderCamera.Instance;
        
		m_eventSceneController = GameObject.FindObjectOfType<EventSceneController>();
    }

    public override void StartPresentingState()
    {
        base.StartPresentingState();
        
        FlashEffect.KillFlash();

        // Frames are looked up once and cached; later presentations reuse the same array.
        if (PhotoFrames == null)
        {
            PhotoFrames = m_UIContainer.GetComponentsInChildren<UIPhotoFrame>();
        }
        for (int i = 0; i < PhotoFrames.Length; ++i)
        {
            // A null texture marks a frame as empty, which is how AddPhotoImage picks the next
            // frame to fill.
            PhotoFrames[i].Image.texture = null;
            PhotoFrames[i].Image.color = Color.white;
            PhotoFrames[i].gameObject.SetActive(true);
        }

		m_eventSceneController.SetCharacterArrangement("Arrangement");
        m_characterAnimation.FreezeAfterAnimation(true);
        m_characterAnimation.SetPoseMode(true);
        m_characterAnimation.HandleEvent(CharacterAnimationService.EventTrigger.POSENOMIX);

        m_bubbleTextKeyIndex = 0;
        // Shuffles the array in place, so each presentation reshuffles the previous order.
        ArrayUtils.Shuffle(m_bubbleTextKeys);
        for (int i = 0; i < m_speechBubbles.Length; ++i)
        {
            m_speechBubbles[i].gameObject.GetComponentInChildren<TextLocalisationMono>().SetText(m_bubbleTextKeys[m_bubbleTextKeyIndex]);
            m_bubbleTextKeyIndex = (m_bubbleTextKeyIndex + 1) % m_bubbleTextKeys.Length;
        }

        // All bubbles start as NONE, so completion can only happen after their photos have been
        // added.
        m_bubbleAnimData = new SpeechBubbleAnimData[m_speechBubbles.Length];
        for (int i = 0; i < m_bubbleAnimData.Length; ++i)
        {
            m_bubbleAnimData[i] = new SpeechBubbleAnimData()
            {
                m_state = SpeechBubbleAnimState.NONE,
                m_timer = 0,
                m_entryAnim = m_speechBubbles[i].GetComponent<UIAnimationPosition>(),
                m_transform = m_speechBubbles[i].transform
            };
        }
    }

    public override void UpdatePresentingState()
    {
        // After a capture, m_photosTaken runs one ahead, so the next update plays a fresh pose.
        // After the third photo, that update poses, resets both counters to 0, unfreezes animation
        // and skips the rest of the frame.
        if (m_animationsPlayed < m_photosTaken)
        {
            m_characterAnimation.HandleEvent(CharacterAnimationService.EventTrigger.POSENOMIX);
            ++m_animationsPlayed;

            if (m_photosTaken >= k_photos)
            {
                m_photosTaken = 0;
                m_animationsPlayed = 0;
                m_characterAnimation.FreezeAfterAnimation(false);
                return;
            }
        }

        // Capture timing uses the GAME time channel, while the bubble pulse below uses Unity's
        // deltaTime.
        m_currentCaptureTime += LordeRix.Time.getDeltaTime(TimeChannel.GAME);
    
        if (m_currentCaptureTime >= k_captureDelay)
        {
            var texture = m_camera.Render(720, 720);
            AddPhotoImage(texture);
            m_currentCaptureTime = 0.0f;
            ++m_photosTaken;
        }

        int animFinishedCount = 0;
        for (int i = 0; i < m_bubbleAnimData.Length; ++i)
        {
            switch (m_bubbleAnimData[i].m_state)
            {
                case SpeechBubbleAnimState.ENTRY:
                    {
                        // When the entry tween has finished, the bubble starts pulsing and plays
                        // its sound; the last bubble in the array also triggers cheering.
                        if (!m_bubbleAnimData[i].m_entryAnim.IsTweening())
                        {
                            m_bubbleAnimData[i].m_state = SpeechBubbleAnimState.PULSING;

                            GlobalDirector.Service<AudioService>().Play2DSound("UI_TutorialBubble");
                            if (i == m_bubbleAnimData.Length - 1) // it's the last one
                            {
                                GlobalDirector.Service<AudioService>().Play2DSound("UI_Cheering");
                            }
                        }
                        break;
                    }
                case SpeechBubbleAnimState.PULSING:
                    {
                        m_bubbleAnimData[i].m_timer += UnityEngine.Time.deltaTime;
                        // The clamp caps the progress at 1. sin(p·π) goes 0→1→0, so the scale goes
                        // 1→1.2→1, peaking at 1.2 when p is 0.5 (0.1 s).
                        m_bubbleAnimData[i].m_timer = Mathf.Min(m_bubbleAnimData[i].m_timer, k_bubblePulseDuration);
                        var percentage = m_bubbleAnimData[i].m_timer / k_bubblePulseDuration;
                        m_bubbleAnimData[i].m_transform.localScale = Vector3.one * Mathf.Lerp(1, 1.2f, Mathf.Sin(percentage * Mathf.PI));

                        if (m_bubbleAnimData[i].m_timer >= k_bubblePulseDuration)
                        {
                            m_bubbleAnimData[i].m_state = SpeechBubbleAnimState.DONE;
                        }
                        break;
                    }
                case SpeechBubbleAnimState.DONE:
                    {
                        ++animFinishedCount;
                        break;
                    }
                default:
                    break;
            }
        }

        // Requires every bubble to be DONE; with no bubbles the comparison 0 == 0 holds at once.
        if (animFinishedCount == m_bubbleAnimData.Length)
        {
            m_fsm.ExecuteAction(2);
        }
    }

	public override void StartPresentedState()
	{
		base.StartPresentedState();

		EventSceneController eventSceneController = GameObject.FindObjectOfType<EventSceneController>();
		eventSceneController.DestroyAvatars();

		// Runs after DestroyAvatars so the avatars' now unreferenced assets can be freed.
		Resources.UnloadUnusedAssets();
	}

	public override void StartActiveState()
	{
		base.StartActiveState();

		for (int i = 0; i < PhotoFrames.Length; ++i)
		{
			PhotoFrames[i].gameObject.SetActive(true);
		}
	}

	public override void UpdateActiveState()
	{
		// Both rects are built from localPosition plus size and ignore the pivot. selfRect is
		// taken before the move below, so the overlap test uses the rainbow's position from before
		// this frame.
		Rect myRect = new Rect(
			m_background.localPosition.x,
			m_background.localPosition.y,
			m_background.rect.width,
			m_background.rect.height
		);

		Rect selfRect = new Rect(
			m_rainbow.localPosition.x,
			m_rainbow.localPosition.y,
			m_rainbow.rect.width,
			m_rainbow.rect.height
		);

		// Rises 70 units per second; once it no longer overlaps the background, it snaps back to
		// anchored zero, which makes it loop.
		m_rainbow.anchoredPosition += (Vector2.up * 70.0f) * UnityEngine.Time.deltaTime;
		if (!selfRect.Overlaps(myRect))
			m_rainbow.anchoredPosition = Vector2.zero;
	}

	public override void StartDismissingState()
	{
		for (int i = 0; i < PhotoFrames.Length; ++i)
		{
			UIAnimationPosition animPosition = PhotoFrames[i].GetComponent<UIAnimationPosition>();
			// These animation components are optional here; when present they are hidden
			// instantly.
			if (animPosition)
				animPosition.ShowUIInstant(false);

			UIAnimationRotation animRot = PhotoFrames[i].GetComponent<UIAnimationRotation>();
			if (animRot)
				animRot.ShowUIInstant(false);
		}
	}

    /// <summary>
    /// Fills the first empty frame. Frame index i also selects speech bubble i, so there must be at
    /// least as many bubbles as frames that get filled. When every frame is full, the texture is
    /// neither registered nor shown, but the shutter sound still plays.
    /// </summary>
    void AddPhotoImage(Texture t)
    {
        if (PhotoFrames != null)
        {
            for (int i = 0; i < PhotoFrames.Length; ++i)
            {
                if (PhotoFrames[i].Image.texture == null)
                {
                    // Only textures that are actually placed in a frame are registered with
                    // EventPhotoService.
                    LocalDirector.GetInstance().GetService<EventPhotoService>().RegisterTexture(t);
                    PhotoFrames[i].Image.texture = t;
                    PhotoFrames[i].Image.color = Color.white;

                    PhotoFrames[i].GetComponent<UIAnimationPosition>().ShowUI(true);
                    PhotoFrames[i].GetComponent<UIAnimationRotation>().ShowUI(true);

                    m_speechBubbles[i].GetComponent<UIAnimationPosition>().ShowUI(true);
                    m_bubbleAnimData[i].m_state = SpeechBubbleAnimState.ENTRY;

                    break;
                }
            }
        }
        else
        {
            m_photoBuffer.Add(t);
        }

        GlobalDirector.Service<AudioService>().Play2DSound("UI_PhotoShutter");
    }
}
