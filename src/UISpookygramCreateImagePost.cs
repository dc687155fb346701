/*
 * Builds an image post: it shows a captured image in a frame, lets the player add stickers and
 * drag, rotate and scale them, and saves the result as a PNG post. StartInitializationState fills
 * the sticker picker, SetImage supplies the texture, AddSticker places stickers on the image, and
 * UpdateActiveState handles touch editing each frame. On confirm, an image with no stickers is
 * saved as it is; otherwise a coroutine renders the image and its stickers offscreen into a new
 * texture first. Both paths then create the post and either reveal a share panel or change the
 * flow state. Dismissal frees the texture and stickers and resets the editing state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using LordeRix;
using Application = UnityEngine.Application;

public class UISpookygramCreateImagePost : UIBMonoAnimated
{
	// Unique context name
	private const string k_name = "UISpookygramCreateImagePost";

	// Distance threshold to detect accidental sticker dragging
	private const float k_sqrPositionThreshhold = 0.1f * 0.1f;

	[SerializeField]
	private UISpookygramFrame m_frame;
	[SerializeField]
	private RectTransform m_aspectRatioContainer;
	[SerializeField]
	private RectTransform m_stickersContent;
	[SerializeField]
	private RectTransform m_stickersPanel;
	[SerializeField]
	private CanvasGroup m_confirmButton;
	[SerializeField]
	private CanvasGroup m_sharePanel;
	[SerializeField]
	private FASpookygramSharePost[] m_shareActions;
	[SerializeField]
	private UISpriteSetter m_shareIcon;
	[SerializeField]
	private FAEventLaunchSpookygram m_eventLaunchSpookygram;

	/// <summary>
	/// Kept in the order the stickers were added; the hit test walks it backwards, so the most
	/// recently added sticker is picked first.
	/// </summary>
	private List<SpookygramSticker> m_stickers = new List<SpookygramSticker>();
	private SpookygramSticker m_stickerPrefab;
	private Canvas m_canvas;

	/// <summary>
	/// Sticker held by the current press; cleared on release.
	/// </summary>
	private SpookygramSticker m_selected;
	/// <summary>
	/// Input from the last frame that applied an edit; deltas for movement, rotation and scale are
	/// measured from it.
	/// </summary>
	private AccessoryTool.InputData m_previousInput;
	/// <summary>
	/// Becomes true once a held sticker moves past the threshold, so a simple tap does not nudge
	/// it.
	/// </summary>
	private bool m_editing;
	private bool m_confirmed;
	private FSSpookygramCreateImagePost.ImageType m_imageType;

	private FloatTween m_stickerPanelTween = new FloatTween();
	private FloatTween m_sharePanelTween = new FloatTween();

	/// <summary>
	/// The first dismissal happens before any image has been set, so that pass skips destroying the
	/// texture.
	/// </summary>
	private bool m_initialDismiss = true;

	// Use this for initialization
	void Start()
	{
		m_shareIcon.SetSprite(Application.platform == RuntimePlatform.IPhonePlayer ? "Icon_SpookygramShare2" : "Icon_SpookygramShare");

        if (Application.loadedLevelName == "Selfie") {
            TutorialBank.GetInstance().ProcessMessage("FlowServiceReady_EventCreateImagePostSelfie");
        }
	}

	public void SetImage(Texture in_image, FSSpookygramCreateImagePost.ImageType in_imageType)
	{
		Game game = GlobalDirector.Service<GameService>().GetGame();

		m_imageType = in_imageType;
		m_frame.Image.texture = in_image;
		m_frame.SetCharacter(game.ActiveCustomer);
	}

	public void AddSticker(SpookygramSticker.Data in_sticker)
	{
		// Multi-touch is turned on once stickers exist so they can be pinched; StartDismissedState
		// turns it off again.
		if (!Input.multiTouchEnabled)
		{
			Input.multiTouchEnabled = true;
		}

		SpookygramSticker sticker = Instantiate<SpookygramSticker>(m_stickerPrefab);
		// Stickers are children of the frame image, so they move with it and are copied along with
		// it when SaveStickersIntoImage clones the image.
		sticker.transform.SetParent(m_frame.Image.transform, false);
		sticker.SetSticker(in_sticker);
		sticker.gameObject.SetActive(true);
		// The Unity object's truth test picks the analytics event: event-launched posts log under
		// a different name from selfie posts.
		if (m_eventLaunchSpookygram)
		{
			GlobalDirector.Service<AnalyticsService>().LogEvent("MainEvent_Stickers", new object[] { "Stickers_Used", in_sticker.sprite });
		}
		else
		{
			GlobalDirector.Service<AnalyticsService>().LogEvent("Selfie_Stickers", new object[] { "Stickers_Used", in_sticker.sprite });
		}
		m_stickers.Add(sticker);
	}

	public void ConfirmPost()
	{
		// With no stickers the frame texture is saved directly; it must be a Texture2D for the
		// cast and the PNG encoding to succeed.
		if (m_stickers.Count == 0)
		{
			string filePath = Spookygram.GenerateFilePath(".png");

			if (string.IsNullOrEmpty(filePath))
			{
				throw new IOException("Failed to create unique file name");
			}

			Game game = GlobalDirector.Service<GameService>().GetGame();

			// Save PNG!
			Texture2D frameTexture = m_frame.Image.texture as Texture2D;
			RuntimeFileUtils.SaveToFile(frameTexture.EncodeToPNG(), filePath, RuntimeFileUtils.Location.ABSOLUTE);

			// Save to album
			NativeMediaAlbum.SavePhotoToAlbum(filePath);

			Spookygram.PostData postData = Spookygram.GetInstance().CreatePost(game.ActiveCustomer, filePath, null);

			// Honor COPPA limits
			if (GlobalDirector.Service<PSDKService>().IsUserOverCoppaLimit())
			{
				ShowSharePanel(postData);
			}
			else
			{
				// Transition to new generated Spookygram
				if (m_eventLaunchSpookygram)
				{
					m_eventLaunchSpookygram.Execute (m_flowState);
				}
				else
				{
					LocalDirector.GetInstance ().GetService<FlowService> ().ChangeState (new FSSpookygram (FSSpookygram.LaunchPath.FROM_STANDARD));
				}
			}
		}
		else
		{
			// Burn stickers onto output, adjusting for aspect ratio
			StartCoroutine(SaveStickersIntoImage());
		}

        if (m_imageType == FSSpookygramCreateImagePost.ImageType.Selfie)
        {
            GlobalDirector.Service<AnalyticsService>().LogEvent("Selfie_Uploading_Photo_Video", new object[] { "Selfie_Uploading_Photo_Video", "UploadingPhoto" });
        }

		m_confirmed = true;
	}

	private IEnumerator SaveStickersIntoImage()
	{
		// Blat the stickers into the final texture
		Vector3 offScreen = new Vector3(-10000.0f, 0.0f, 0.0f);
		// Cloning the frame image also clones its sticker children. The clone is parented like the
		// original, then detached while keeping its world pose, so it can become a root with its
		// own world-space canvas.
		RectTransform temporaryContainer = Instantiate<RawImage>(m_frame.Image).rectTransform;
		temporaryContainer.SetParent(m_frame.Image.rectTransform.parent, false);
		temporaryContainer.SetParent(null, true);
		Canvas temporaryCanvas = temporaryContainer.gameObject.AddComponent<Canvas>();
		temporaryCanvas.renderMode = RenderMode.WorldSpace;

		temporaryContainer.anchorMin = temporaryContainer.anchorMax = new Vector2(0.5f, 0.5f);
		temporaryContainer.pivot = new Vector2(0.5f, 0.5f);
		// The clone is reset to a centred pivot and unit scale, with no rotation, at a point far
		// along negative x, so its size in world units equals its sizeDelta.
		temporaryContainer.anchoredPosition3D = offScreen;
		temporaryContainer.rotation = Quaternion.identity;
		temporaryContainer.localScale = Vector3.one;

		// Make the temporary camera
		Camera temporaryCamera = new GameObject("TemporaryCamera").AddComponent<Camera>();
		// The camera stays disabled, so it renders only on the explicit Render call below. It sits
		// 10 units behind the container, which falls inside its 0 to 32 clip range.
		temporaryCamera.enabled = false;
		temporaryCamera.transform.position = offScreen + Vector3.back * 10.0f;
		temporaryCamera.clearFlags = CameraClearFlags.SolidColor;
		temporaryCamera.backgroundColor = Color.white;
		temporaryCamera.orthographic = true;
		// Half the container's height frames it exactly: for a 600 by 800 container the size is
		// 400 and the aspect is 0.75.
		temporaryCamera.orthographicSize = temporaryContainer.sizeDelta.y * 0.5f;
		temporaryCamera.aspect = temporaryContainer.sizeDelta.x / temporaryContainer.sizeDelta.y;
		temporaryCamera.nearClipPlane = 0.0f;
		temporaryCamera.farClipPlane = 32.0f;

		// Waits until the end of the frame so the new canvas and cloned stickers are built before
		// the manual render.
		yield return new WaitForEndOfFrame();

		RenderTexture originalRenderTarget = null;

		// Height is fixed at 1024 and width follows the aspect, so an aspect of 0.75 gives 768 by
		// 1024.
		int width = Mathf.CeilToInt(1024 * temporaryCamera.aspect);
		int height = 1024;

		Texture2D outputTexture = new Texture2D(width, height, TextureFormat.ARGB32, false, false);
		// Temporary target with no depth buffer and 8 antialiasing samples.
		RenderTexture temporaryRenderTarget = RenderTexture.GetTemporary(outputTexture.width, outputTexture.height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default, 8);

		// The camera's own target is swapped only for this render and then restored.
		originalRenderTarget = temporaryCamera.targetTexture;
		temporaryCamera.targetTexture = temporaryRenderTarget;
		temporaryCamera.Render();
		temporaryCamera.targetTexture = originalRenderTarget;

		// Read data from the render texture into the output texture
		originalRenderTarget = RenderTexture.active;
		RenderTexture.active = temporaryRenderTarget;
		outputTexture.ReadPixels(new UnityEngine.Rect(0.0f, 0.0f, outputTexture.width, outputTexture.height), 0, 0, false);
		outputTexture.Apply();
		RenderTexture.active = originalRenderTarget;

		// Clean up temporary resources
		RenderTexture.ReleaseTemporary(temporaryRenderTarget);
		Destroy(temporaryCamera.gameObject);
		Destroy(temporaryContainer.gameObject);

		// Swap for output only image
		Destroy(m_frame.Image.texture);
		ClearStickers();
		m_frame.Image.texture = outputTexture;

		// From here the steps match the no-sticker branch of ConfirmPost, but they save the
		// rendered texture.
		string filePath = Spookygram.GenerateFilePath (".png");

		if (string.IsNullOrEmpty (filePath))
		{
			throw new IOException ("Failed to create unique file name");
		}

		Game game = GlobalDirector.Service<GameService>().GetGame();

		// Save PNG!
		RuntimeFileUtils.SaveToFile (outputTexture.EncodeToPNG (), filePath, RuntimeFileUtils.Location.ABSOLUTE);

		// Save to album
		NativeMediaAlbum.SavePhotoToAlbum (filePath);

		Spookygram.PostData postData = Spookygram.GetInstance ().CreatePost (game.ActiveCustomer, filePath, null);

		// Honor COPPA limits
		if (GlobalDirector.Service<PSDKService>().IsUserOverCoppaLimit()) {
			ShowSharePanel (postData);
		} else {
			// Transition to new generated Spookygram
			if (m_eventLaunchSpookygram) {
				m_eventLaunchSpookygram.Execute (m_flowState);
			} else {
				LocalDirector.GetInstance ().GetService<FlowService> ().ChangeState (new FSSpookygram (FSSpookygram.LaunchPath.FROM_STANDARD));
			}
		}
	}

	private void ShowSharePanel(Spookygram.PostData postData)
	{
		// UpdateActiveState applies these tweens: the sticker panel's anchor y goes to -0.25, and
		// the share panel's alpha goes to 1.
		m_stickerPanelTween.Initialise(0.0f, 0.6f, 00.0f, -0.25f, EasingType.QUAD_EASE_INOUT, EasingOption.NORMAL, 1);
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

	public void ClearStickers()
	{
		for (int i = 0; i < m_stickers.Count; ++i)
		{
			Destroy(m_stickers[i].gameObject);
		}

		m_stickers.Clear();
	}

	public override void StartInitializationState ()
	{
		m_UIContainer = transform.Find ("AspectRatioContainer").gameObject;
		m_canvas = GetComponentInParent<Canvas>();

		m_stickerPrefab = Resources.Load<SpookygramSticker>("Prefabs/Spookygram/Sticker");
		UISpookygramSticker uiSticker = Resources.Load<UISpookygramSticker>("Prefabs/Spookygram/UIStickerPicker");

		SpookygramSticker.Data[] stickerData = JsonUtils.ParseJsonFileFromAsset<SpookygramSticker.Data[]>("Metadata/SpookygramStickersBank");
		// Both prefabs are deactivated so new instances start inactive until they are configured;
		// each picker entry is activated only after its setup.
		uiSticker.gameObject.SetActive(false);
		m_stickerPrefab.gameObject.SetActive(false);

		for (int i = 0; i < stickerData.Length; ++i)
		{
			// A sticker is listed unless it is locked with the GENERIC lock type; stickers under
			// other lock types still appear, with lock controllers attached.
			if (!LockBank.GetInstance().IsLocked(stickerData[i].sprite) || LockBank.GetInstance().GetLockType(stickerData[i].sprite) != LockBank.LockType.GENERIC)
			{
				UISpookygramSticker data = Instantiate<UISpookygramSticker>(uiSticker);
				data.transform.SetParent(m_stickersContent, false);
				data.SetSticker(stickerData[i]);

				UILockedButtonStatusController lockController = data.GetComponent<UILockedButtonStatusController> ();
				if (lockController) {
					lockController.SetLockName (stickerData [i].sprite, "SpookygramStickers");
				}

				FALockedButtonController lockCount = data.GetComponent<FALockedButtonController>();
				if (lockCount)
				{
					lockCount.m_lockName = stickerData[i].sprite;
					lockCount.m_itemCategory = "SpookygramStickers";
				}

				LockBank.LockType lockType = LockBank.GetInstance().GetLockType(stickerData[i].sprite);
				InterleaverSortType inter = data.GetComponent<InterleaverSortType>();
				// The lock type and sprite name tag each entry so the Interleaver call below can
				// order the picker by the icon sort pattern.
				inter.Type = (int)lockType;
				inter.Identifier = stickerData[i].sprite;

				// Reward-video stickers are registered under the sticker category.
				if (lockType == LockBank.LockType.REWARDVIDEO)
				{
					LockBank.GetInstance().SetTempCategory(stickerData[i].sprite, "SpookygramStickers");
				}

				data.gameObject.SetActive(true);
			}
		}

		Interleaver.SortElementsInContainer(m_stickersContent, IAPUtils.k_iconSortPattern, k_name);
			
		// Make sure the share panel is disabled
		m_sharePanel.interactable = false;
		m_sharePanel.blocksRaycasts = false;
		m_sharePanel.alpha = 0.0f;

		base.StartInitializationState ();
	}

	public override void StartDismissedState()
	{
		// Undoes the multi-touch that AddSticker switches on.
		Input.multiTouchEnabled = false;

		m_UIContainer.SetActive (false);

		if (!m_initialDismiss)
		{
			Destroy(m_frame.Image.texture);

			if (!m_confirmed)
			{
				// Leaving a selfie without confirming logs the upload event with an empty value.
				if (m_imageType == FSSpookygramCreateImagePost.ImageType.Selfie)
				{
					GlobalDirector.Service<AnalyticsService>().LogEvent("Selfie_Uploading_Photo_Video", new object[] { "Selfie_Uploading_Photo_Video", "" });
				}
			}
		}

		m_initialDismiss = false;
		m_selected = null;
		m_editing = false;
		ClearStickers();

		base.StartDismissedState ();
	}

	public override void UpdateActiveState ()
	{
		float deltaTime = LordeRix.Time.getDeltaTime(TimeChannel.GAME);

		// Update sticker panel tween
		if (m_stickerPanelTween.IsInitialised() && !m_stickerPanelTween.IsFinished())
		{
			// Drives both anchors' y together, so the sticker panel slides rather than stretches.
			Vector2 size = new Vector2(0.0f, m_stickerPanelTween.UpdateWithDeltaX(deltaTime));
			m_stickersPanel.anchorMax = m_stickersPanel.anchorMin = size;
		}

		// Update the share panel!
		if (m_sharePanelTween.IsInitialised() && !m_sharePanelTween.IsFinished())
		{
			// Fade in the share panel
			float v = m_sharePanelTween.UpdateWithDeltaX(deltaTime);
			m_sharePanel.alpha = v;

			// Fade out the CONFIRM button
			m_confirmButton.alpha = 1.0f - v;

			// Presented!
			if (m_sharePanelTween.IsFinished())
			{
				TutorialBank.GetInstance().ProcessMessage("SpookygramSharePanelPresented");
			}
		}

		// Early out, dragging only works while mouse is pressed
		if (!Input.GetMouseButton(0))
		{
			if (m_selected != null)
			{
				// Check to see if the sticker is mostly off screen, so we can remove it
				Matrix4x4 worldToLocalMatrix = m_frame.Image.rectTransform.worldToLocalMatrix;
				Rect rect = m_frame.Image.rectTransform.rect;

				Vector3[] corners = new Vector3[4];
				m_selected.RectTransform.GetWorldCorners(corners);

				string soundEntry = "SFX_Tool_Use_STICKERS";

				// A sticker is removed only when all four of its corners lie outside the frame
				// image's rect, in image-local space; any overlap keeps it.
				if (Array.TrueForAll(corners, (Vector3 corner) => { return !rect.Contains(worldToLocalMatrix.MultiplyPoint3x4(corner)); } ))
				{
					m_stickers.Remove(m_selected);
					Destroy(m_selected.gameObject);
					soundEntry = "SFX_Tool_Use_STICKERS_Remove";
				}

				GlobalDirector.Service<AudioService>().Play2DSound(soundEntry);

                // Sent on every release of a selected sticker, including one that was just
                // removed.
                TutorialBank.GetInstance().ProcessMessage("SpookygramStickerPlaced");
            }

			m_editing = false;
            m_selected = null;

			return;
		}

		Camera cam = null;
		Vector2 touchPosition = Input.mousePosition;
		Vector2 canvasTouchPosition = touchPosition;

		// Some forms of canvas need a camera to determine the touch point
		if (m_canvas.renderMode != RenderMode.ScreenSpaceOverlay)
		{
			cam = m_canvas.worldCamera;
			canvasTouchPosition = cam.ScreenToWorldPoint(canvasTouchPosition);
		}

		// No current selection, try to find one, reverse iterate to get "higher" stickers first
		if (m_selected == null)
		{
			// Starts at Count and decrements before the body, so it visits Count-1 down to 0 and
			// skips an empty list.
			for (int i = m_stickers.Count; i-- > 0; )
			{
				// Get the halved size of the sticker, we can use this for the min-max check
				Vector2 halfRectSize = m_stickers[i].RectTransform.rect.size * 0.5f;

				// Translate touch into current rect space to check bounds
				UnityEngine.Vector2 point;
				RectTransformUtility.ScreenPointToLocalPointInRectangle(m_stickers[i].RectTransform, touchPosition, cam, out point);

				// Check both axis to see if the touch point falls inside the sticker bounds
				if (point.x < -halfRectSize.x || point.x > halfRectSize.x ||
					point.y < -halfRectSize.y || point.y > halfRectSize.y)
				{
					continue;
				}

				// Point falls into sticker bounds, select it
				m_selected = m_stickers[i];
				// Priming the previous input here means the selecting frame makes no movement.
				m_previousInput = AccessoryTool.InputData.Create(canvasTouchPosition, cam);
				break;
			}
		}
		else
		{
			// Get the current input data
			AccessoryTool.InputData inputData = AccessoryTool.InputData.Create(canvasTouchPosition, cam);

			// Calculate the input deltas
			Vector2 deltaPosition = inputData.position - m_previousInput.position;

			// Activate the editing mask if the difference between our previous input
			// data has positional, or rotational difference, or any movement at all
			if (deltaPosition.sqrMagnitude >= k_sqrPositionThreshhold || inputData.scale != 0.0f)
			{
				m_editing = true;
			}

			// Do stickers
			if (m_editing)
			{
				Transform selectedTransform = m_selected.transform;

				Vector3 worldPosition = selectedTransform.position;
				// Eases toward the touch plus a 1.5-unit upward offset; t is deltaTime times 10,
				// so at 60 fps about a sixth of the gap closes per frame, and at 10 fps or less it
				// snaps.
				Vector2 updatedPosition = Vector2.Lerp(selectedTransform.position, inputData.position + k_positionOffset, deltaTime * 5.0f * 2.0f);
				selectedTransform.position = new Vector3(updatedPosition.x, updatedPosition.y, worldPosition.z);

				// Rotation and scale apply only when both frames report a scale, so a new pinch
				// does not jump from zero; with limits of 0.5 to 2, a scale of 1.0 plus a 0.3
				// pinch gives 1.3.
				if (inputData.scale > 0.0f && m_previousInput.scale > 0.0f)
				{
					// Calculate changes in rotation and scale
					selectedTransform.Rotate(0.0f, 0.0f, inputData.rotation - m_previousInput.rotation);
					float selectedScale = Mathf.Clamp(selectedTransform.localScale.x + (inputData.scale - m_previousInput.scale), m_selected.ScaleLimits.x, m_selected.ScaleLimits.y);
					selectedTransform.localScale = new Vector3(selectedScale, selectedScale, 1.0f);
				}

				// Cache for the next frame
				m_previousInput = inputData;
			}
		}

		base.UpdateActiveState ();
	}

	// Since all the main images in this prefab must fit the aspect ratio, we can have the
	// container handle it for all cases
	public RectTransform GetAspectRatioContainer()
	{
		return m_aspectRatioContainer;
	}

	/// <summary>
	/// Upward offset in world units that keeps the dragged sticker above the finger.
	/// </summary>
	private static readonly Vector2 k_positionOffset = new Vector2(0.0f, 1.5f);
}
