/*
 * Confirms a recorded video post: Setup hands over a thumbnail texture and the video path, and
 * also gives the path to the play action for preview. ConfirmPost saves the thumbnail as a PNG,
 * puts the video in the album and creates a post from both paths. It then either fades in a share
 * panel or changes the flow state. Setup must run before ConfirmPost, which throws if either path
 * is empty. On dismissal the thumbnail texture is destroyed, and an unconfirmed recording is
 * deleted from disk.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using LordeRix;
using Application = UnityEngine.Application;

public class UISpookygramCreateVideoPost : UIBMonoAnimated
{
	// Unique context name
	private const string k_name = "UISpookygramCreateVideoPost";

	[SerializeField]
	private UISpookygramFrame m_frame;
	[SerializeField]
	private CanvasGroup m_confirmButton;
	[SerializeField]
	private CanvasGroup m_sharePanel;
	[SerializeField]
	private FASpookygramSharePost[] m_shareActions;

	[SerializeField]
	private FAMoviePlay m_playAction;

	[SerializeField]
	private UISpriteSetter m_shareIcon;

	/// <summary>
	/// Set by Setup; this file is deleted on dismissal unless the post was confirmed.
	/// </summary>
	private string m_videoFilePath;

    private bool m_confirmed;

	private FloatTween m_sharePanelTween = new FloatTween();

    /// <summary>
    /// True until the first dismissal, which runs before Setup and so skips freeing the texture and
    /// deleting the file.
    /// </summary>
    private bool m_initialDismiss = true;

	// Use this for initialization
	void Start()
	{
		m_shareIcon.SetSprite(Application.platform == RuntimePlatform.IPhonePlayer ? "Icon_SpookygramShare2" : "Icon_SpookygramShare");
	}

	public void Setup(Texture in_image, string videoFilePath)
	{
		Game game = GlobalDirector.Service<GameService>().GetGame();

		m_frame.Image.texture = in_image;
		m_frame.SetCharacter(game.ActiveCustomer);

		m_videoFilePath = videoFilePath;
		m_playAction.SetMoviePath(videoFilePath);
	}

	public void ConfirmPost()
	{
		string filePath = Spookygram.GenerateFilePath(".png");

		// Also throws when no video path was given, even though the message mentions only the file
		// name.
		if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(m_videoFilePath))
		{
			throw new IOException("Failed to create unique file name");
		}

		Game game = GlobalDirector.Service<GameService>().GetGame();

		// Save thumbnail PNG!
		Texture2D frameTexture = m_frame.Image.texture as Texture2D;
		RuntimeFileUtils.SaveToFile(frameTexture.EncodeToPNG(), filePath, RuntimeFileUtils.Location.ABSOLUTE);

		// Save to album
		NativeMediaAlbum.SaveVideoToAlbum(m_videoFilePath);

		Spookygram.PostData postData = Spookygram.GetInstance().CreatePost(game.ActiveCustomer, filePath, m_videoFilePath);

        GlobalDirector.Service<AnalyticsService>().LogEvent("Selfie_Uploading_Photo_Video", new object[] { "Selfie_Uploading_Photo_Video", "UploadingVideo" });

        // Set before the branch below, so a dismissal after the state change keeps the video file.
        m_confirmed = true;

		// Honor COPPA limits
		if (GlobalDirector.Service<PSDKService>().IsUserOverCoppaLimit())
		{
			ShowSharePanel(postData);
		}
		else
		{
			// Transition to new generated Spookygram
			LocalDirector.GetInstance().GetService<FlowService>().ChangeState(new FSSpookygram(FSSpookygram.LaunchPath.FROM_STANDARD));
		}
	}

	private void ShowSharePanel(Spookygram.PostData postData)
	{
		m_sharePanelTween.Initialise(0.0f, 0.6f, 0.0f, 1.0f, EasingType.LINEAR, EasingOption.NORMAL, 1);

		// Disable and hide the CONFIRM button
		m_confirmButton.interactable = false;
		m_confirmButton.blocksRaycasts = false;

		// Enable and show the SHARE panel
		m_sharePanel.interactable = true;
		m_sharePanel.blocksRaycasts = true;

		// Hand Spookygram Post Data to selections
		for (int i = 0; i < m_shareActions.Length; i++)
		{
			m_shareActions[i].SetPostData(postData);
		}
	}

	public override void StartInitializationState ()
	{
		m_UIContainer = transform.Find ("AspectRatioContainer").gameObject;

		// Make sure the share panel is disabled
		m_sharePanel.interactable = false;
		m_sharePanel.blocksRaycasts = false;
		m_sharePanel.alpha = 0.0f;

		base.StartInitializationState ();
	}

	public override void StartDismissedState()
	{
        m_UIContainer.SetActive (false);

		if (!m_initialDismiss)
		{
			Destroy(m_frame.Image.texture);

			if (!m_confirmed)
			{
				// Discards the recording and logs the upload event with an empty value.
				File.Delete(m_videoFilePath);
				GlobalDirector.Service<AnalyticsService>().LogEvent("Selfie_Uploading_Photo_Video", new object[] { "Selfie_Uploading_Photo_Video", "" });
			}
		}

		m_initialDismiss = false;

		base.StartDismissedState ();
	}

	public override void UpdateActiveState ()
	{
		float deltaTime = LordeRix.Time.getDeltaTime(TimeChannel.GAME);

		// Update the share panel!
		if (m_sharePanelTween.IsInitialised() && !m_sharePanelTween.IsFinished())
		{
			// Fade in the share panel
			float v = m_sharePanelTween.UpdateWithDeltaX(deltaTime);
			m_sharePanel.alpha = v;

			// Fade out the CONFIRM button
			m_confirmButton.alpha = 1.0f - v;
		}

		base.UpdateActiveState ();
	}
}
