/*
 * Button that asks the face recognition service to switch cameras; Start hides it unless the
 * device has both a front and a back camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class FaceRecognitionChangeCamera : MonoBehaviour
{
	private void Start()
	{
		gameObject.SetActive(FaceRecognitionNative.HasFrontCamera() && FaceRecognitionNative.HasBackCamera());
	}

	private void OnClick()
	{
		LordeRix.LocalDirector director = LordeRix.LocalDirector.GetInstance();
		// Clicks are ignored until the local director exists and reports ready.
		if (director == null || !director.IsReady())
		{
			return;
		}
		FaceRecognitionService service = director.GetService<FaceRecognitionService>();
		service.ChangeCamera();
	}

	private void OnDisable()
	{
		GetComponent<Button>().onClick.RemoveListener(OnClick);
	}

	private void OnEnable()
	{
		GetComponent<Button>().onClick.AddListener(OnClick);
	}
}
