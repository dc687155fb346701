/*
 * Button handler that asks for camera access when it is not yet authorised. On devices that
 * support recording and have at least one microphone, it also asks for microphone access when that
 * is not yet granted.
 */
using UnityEngine;
using UnityEngine.UI;

public class FaceRecognitionAuthorize : MonoBehaviour
{
	private void OnClick()
	{
		if (FaceRecognitionNative.AuthorizationStatus() != FaceRecognitionNative.AVAuthorizationStatus.AVAuthorizationStatusAuthorized)
		{
			FaceRecognitionNative.RequestAuthorization();
		}
		if (FaceRecognitionNative.IsRecordingSupported())
		{
			if (Microphone.devices.Length > 0 && FaceRecognitionNative.GetMicAuthorizationStatus() != FaceRecognitionNative.MicAuthorizationStatus.Granted)
			{
				FaceRecognitionNative.RequestMicAuthorization();
			}
		}
	}

	private void OnDisable()
	{
		GetComponent<Button>().onClick.RemoveListener(OnClick);
	}

	/// <summary>
	/// Paired with OnDisable so that each enable registers the click handler only once.
	/// </summary>
	private void OnEnable()
	{
		GetComponent<Button>().onClick.AddListener(OnClick);
	}
}
