/*
 * One button in a selfie filter list that selects its filter, takes a picture or records,
 * depending on how it is pressed. SetFilter fills it from a filter description, and SetEnable
 * marks it as the active button, changing its size, background sprite and the service's filter.
 * Holding the enabled button for half a second while its filter is current starts recording
 * through a coroutine. Releasing stops recording; after a short tap still over the button, it
 * instead takes a picture or selects the filter. Locked buttons push a lock response state through
 * the flow service, and FaceRecognitionService must be assigned before SetEnable is called.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using TMPro;
using LordeRix;
using Time = UnityEngine.Time;

[RequireComponent(typeof(Button))]
public class FaceRecognitionFilterButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	/// <summary>
	/// Hold time in seconds before a press turns into recording.
	/// </summary>
	private const float k_recordingActivationTime = 0.5f;
    private const string k_spriteFilterDisabled = "Icon_ClothesOff";
    private const string k_spriteFilterEnabled = "Icon_ClothesOn";

    [SerializeField] Image m_background = null;
    [SerializeField] Image m_icon = null;
    [SerializeField] TMP_Text m_text = null;
    [SerializeField] Image m_recording = null;

	private bool m_isRecording;
	private string m_filterPrefabPath;
	private float m_recordingStartTime;

	/// <summary>
	/// SetEnable updates this before its lock check, so the value changes on the locked path too.
	/// </summary>
	public bool IsEnabled { get; private set; }
	public FaceRecognitionService FaceRecognitionService { get; set; }

	public void SetEnable(bool in_enabled)
	{
		// Calls with an unchanged value do nothing, so the sprites, filter and tutorial message
		// are applied only on a change.
		if (IsEnabled == in_enabled)
		{
			return;
		}
		IsEnabled = in_enabled;

        var lockName = GetComponent<UILockedButtonStatusController>().GetLockName();
        // Enabling a locked button pushes the lock response when the flow can change state, clears
        // any active filter and skips the enabled styling.
        if (LockBank.GetInstance().IsLocked(lockName) && in_enabled)
        {
            FlowService service = LocalDirector.GetInstance().GetService<FlowService>();
            if (service.IsReadyForStateChange())
            {
                LocalDirector.GetInstance().GetService<FlowService>().PushState(FALockedButtonControllerStatic.RespondToLock(lockName, "SelfieFilters", transform));
            }

            if (FaceRecognitionService.CurrentFilterPath != null)
            {
                FaceRecognitionService.SetFilter(null);
            }

            return;
        }

        if (IsEnabled)
        {
            GetComponent<RectTransform>().sizeDelta = new Vector2(320.0f, 320.0f);
            m_background.GetComponent<UISpriteSetter>().SetSprite(k_spriteFilterEnabled);

            // Leaves the service alone when this button's filter is already current.
            if (FaceRecognitionService.CurrentFilterPath != m_filterPrefabPath)
            {
                FaceRecognitionService.SetFilter(m_filterPrefabPath);
            }

            TutorialBank.GetInstance().ProcessMessage("SelfieFilterActivated_" + lockName);
        }
        else
        {
            GetComponent<RectTransform>().sizeDelta = new Vector2(280.0f, 280.0f);
            m_background.GetComponent<UISpriteSetter>().SetSprite(k_spriteFilterDisabled);

            // Cancels a pending hold so that a disabled button cannot start recording, then ends
            // any recording in progress and empties the recording indicator.
            StopAllCoroutines();
            if (m_isRecording)
            {
                m_isRecording = false;
                FaceRecognitionService.StopRecording();

                SetRecordingProgress(1.0f);
            }
        }
    }

    public void SetFilter(FaceRecognitionFiltersList.FilterDesc desc, string nameAppendix)
	{
        // A locked button keeps its previous content, and CheckIsLocked may push the lock state.
        if (CheckIsLocked())
        {
            return;
        }

        m_filterPrefabPath = desc.PrefabPath;
		transform.parent.name = desc.DisplayName;

        LocalisationService localisationService = GlobalDirector.Service<LocalisationService>();
        m_text.text = localisationService.GetLocalisedText(desc.DisplayName) + nameAppendix;

        if (!string.IsNullOrEmpty(desc.ImageKey))
		{
			m_icon.GetComponent<UISpriteSetter>().SetSprite(desc.ImageKey);
			m_icon.enabled = true;
		}
        else
        {
			m_icon.enabled = false;
		}
	}

	public void SetRecordingProgress(float progress)
    {
		// The fill shrinks as progress grows: 0 gives a full indicator, 0.25 gives 0.75, and
		// anything at or above 1 gives empty.
		m_recording.fillAmount = 1.0f - Mathf.Clamp01(progress);
	}

	private void Update()
    {
        if (m_isRecording)
        {
			// Progress spans six seconds; 3 s after the start it is 0.5, so the fill is 0.5.
			SetRecordingProgress((Time.time - m_recordingStartTime) / 6.0f);
        }
	}

	private IEnumerator WaitForActivation()
    {
		// OnPointerUp and OnDisable stop this coroutine, so a release before 0.5 s never starts
		// recording.
		yield return new WaitForSeconds(k_recordingActivationTime);
		// Without recording support the hold does nothing, and the later release is handled as a
		// tap.
		if (FaceRecognitionService != null && FaceRecognitionNative.IsRecordingSupported())
        {
			m_isRecording = true;
            FaceRecognitionService.StartRecording();

            m_recordingStartTime = Time.time;
            SetRecordingProgress(0.0f);
        }
    }

	public void OnPointerDown(PointerEventData eventData)
    {
		if (!IsEnabled)
		{
			return;
		}
		// A hold counts only while the service is running and this button's filter is already
		// applied.
		if (FaceRecognitionService == null || FaceRecognitionService.State != FaceRecognitionService.ServiceState.RUNNING)
        {
			return;
		}
		if (FaceRecognitionService.CurrentFilterPath != m_filterPrefabPath)
        {
			return;
		}
		StartCoroutine(WaitForActivation());
	}

	public void OnPointerUp(PointerEventData eventData)
    {
		// Stopping coroutines first cancels a pending hold even when the rest of the method
		// returns early.
		StopAllCoroutines();
		if (!IsEnabled)
		{
			return;
		}
		if (FaceRecognitionService == null)
        {
			return;
		}
        if (CheckIsLocked())
        {
            return;
        }

        // A release while recording ends the recording. Otherwise, a release still over this
        // button takes a picture if its filter is active or switches to its filter, and a release
        // that ends off the button does nothing.
        if (FaceRecognitionService.State == FaceRecognitionService.ServiceState.RECORDING ||
			FaceRecognitionService.State == FaceRecognitionService.ServiceState.RUNNING)
        {
			if (m_isRecording)
            {
				m_isRecording = false;
				FaceRecognitionService.StopRecording();

				SetRecordingProgress(1.0f);
			}
            else if (eventData.hovered.Contains(gameObject))
            {
				if (FaceRecognitionService.CurrentFilterPath == m_filterPrefabPath)
                {
					FaceRecognitionService.TakePicture();
				}
                else
                {
					FaceRecognitionService.SetFilter(m_filterPrefabPath);
				}
			}
		}
	}

    private void OnDisable()
    {
        this.StopAllCoroutines();
    }

    /// <summary>
    /// Returns true only when the lock is set and the flow service can take the lock response
    /// state. A locked button returns false while the flow is not ready, and the caller carries on.
    /// </summary>
    private bool CheckIsLocked()
    {
        var lockName = GetComponent<UILockedButtonStatusController>().GetLockName();

        if (LockBank.GetInstance().IsLocked(lockName))
        {
            FlowService service = LocalDirector.GetInstance().GetService<FlowService>();
            if (service.IsReadyForStateChange())
            {
                LocalDirector.GetInstance().GetService<FlowService>().PushState(FALockedButtonControllerStatic.RespondToLock(lockName, "SelfieFilters", transform));

                return true;
            }
        }

        return false;
    }
}
