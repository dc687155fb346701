using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Renders a camera that is kept disabled into Texture2D objects on request. RenderInstant draws
/// and reads back at once. Render returns a new texture straight away and only fills it in the next
/// LateUpdate by draining a queue. Callers reach the component through Instance.
/// </summary>
[RequireComponent(typeof(Camera))]
public class RenderCamera : MonoBehaviour
{
    Camera m_camera;
    Queue<Texture2D> m_queuedRenders = new Queue<Texture2D>();

    [SerializeField]
    float m_aspect = 0;

    public static RenderCamera Instance
    {
        get
        {
            // Searches the scene on every access and gives null when no RenderCamera exists.
            return GameObject.FindObjectOfType<RenderCamera>();
        }
    }

    void RenderAtEndOfFrame(Texture2D in_texture)
    {
        m_queuedRenders.Enqueue(in_texture);
    }

    public Texture2D Create720ScreenTexture(int screenWidth, int screenHeight)
    {
        int textureHeight = 720;
        // Keeps the screen's aspect at a fixed height of 720; 1920x1080 gives a multiplier of
        // about 0.667 and a width of 1280.
        float multiplier = (float)textureHeight / (float)screenHeight;
        int textureWidth = (int)(screenWidth * multiplier);

        Texture2D texture = new Texture2D(textureWidth, textureHeight, TextureFormat.ARGB32, false);
        return texture;
    }

    /// <summary>
    /// The returned texture stays blank until LateUpdate renders the queued entry.
    /// </summary>
    public Texture2D Render(int width, int height)
    {
        Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
        RenderAtEndOfFrame(texture);

        return texture;
    }

    public Texture2D RenderScreen720Instant(int screenWidth, int screenHeight)
    {
        Texture2D texture = Create720ScreenTexture(screenWidth, screenHeight);
        RenderInstant(texture);
        return texture;
    }

    public void RenderInstant(Texture2D in_texture)
    {
        RenderTexture pause_renderTexture = RenderTexture.GetTemporary(in_texture.width, in_texture.height, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);

        // The camera's own target is restored after rendering, so its setup outside this call is
        // unchanged.
        RenderTexture originalRenderTexture = m_camera.targetTexture;

        m_camera.targetTexture = pause_renderTexture;
        m_camera.Render();

        m_camera.targetTexture = originalRenderTexture;

        RenderTexture originalActiveRenderTexture = RenderTexture.active;

        RenderTexture.active = pause_renderTexture;
        // ReadPixels reads from RenderTexture.active, which is why the active texture is swapped
        // in first. Apply then uploads the copied pixels.
        in_texture.ReadPixels(new Rect(0, 0, in_texture.width, in_texture.height), 0, 0, false);
        in_texture.Apply();

        RenderTexture.active = originalActiveRenderTexture;

        RenderTexture.ReleaseTemporary(pause_renderTexture);
    }

    private void Awake()
    {
        m_camera = GetComponent<Camera>();
        // Disabled so the camera draws only when Render is called on it manually.
        m_camera.enabled = false;

        if (m_aspect > 0f)
        {
            m_camera.aspect = m_aspect;
        }
        else
        {
            m_camera.ResetAspect();
        }
    }

    private void LateUpdate()
    {
        while (m_queuedRenders.Count > 0)
        {
            Texture2D texture = m_queuedRenders.Dequeue();
            RenderInstant(texture);
        }
    }
}
