using UnityEngine;

/// <summary>
/// The camera picture of the selfie scene: its renderer shows the session's texture while the
/// camera runs, and nothing once the image is cleared.
/// </summary>
public class FaceRecognitionImage : MonoBehaviour
{
    public void SetImage(Texture in_texture)
    {
        Renderer imageRenderer = GetComponent<Renderer>();
        imageRenderer.material.mainTexture = in_texture;
        imageRenderer.enabled = true;
    }

    public void ClearImage()
    {
        Renderer imageRenderer = GetComponent<Renderer>();
        imageRenderer.material.mainTexture = null;
        imageRenderer.enabled = false;
    }
}
