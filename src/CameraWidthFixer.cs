/*
 * Each frame sets the main camera's orthographic size to 3.75 × height ÷ width, which keeps the
 * visible world width at 7.5 units.
 */
using UnityEngine;

public class CameraWidthFixer : MonoBehaviour
{
	void Start()
	{
		
	}

	void Update()
	{
		float desiredWidth = 3.75f;
		float scale = (desiredWidth / Screen.width) * Screen.height;

		Camera.main.orthographicSize = scale;

		Debug.Log("Width: " + Screen.width+ " Height: " + Screen.height);
	}
}
