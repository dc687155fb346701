/*
 * Renders the camera face texture onto a quad-like mesh by recomputing its second UV set every
 * frame, so the mesh shows the region of the session texture around the detected face. Initialize
 * builds the shared MaterialPropertyBlock and starts hidden; Activate and Refresh bind the session
 * texture, and Render writes the luminance values and pushes the block to the renderer. An
 * optional ambient sound is started on Activate and stopped on Deactivate, and its playback
 * position is kept so the next activation resumes from where it stopped. Subclasses hook teardown
 * through OnFilterDestroy and reuse UpdateUVs for extra meshes.
 */
using UnityEngine;
using LordeRix;

public class FilterFaceMask : IFilter
{
    [Header("Face Mask")]
    [SerializeField] protected MeshRenderer m_renderer;

    [SerializeField] protected Vector2 m_uvOffset = Vector2.zero;
    [SerializeField] protected Vector2 m_uvScale = Vector2.one;
    [SerializeField] protected string m_ambientSoundID = string.Empty;

    /// <summary>
    /// Holds the _Face texture and the luminance floats; it only reaches the renderer when Render
    /// calls SetPropertyBlock, so a texture set in Activate appears from the next Render on.
    /// </summary>
    protected MaterialPropertyBlock m_propertyBlock;
    protected Mesh m_mesh;
    protected Vector2[] m_uvs;

    protected int m_musicTimeSample;
    /// <summary>
    /// int.MinValue marks that no sound is playing; StartMusic refuses to start a second sound
    /// while this holds a real id.
    /// </summary>
    protected int m_audioInstanceID = int.MinValue;

    #region Lifecycle
    private void OnDestroy()
    {
        // Runs the subclass hook first, so subclasses release their own meshes before this one.
        OnFilterDestroy();

        if (m_mesh != null)
        {
            Destroy(m_mesh);
        }
    }

    protected virtual void OnFilterDestroy() { }

    public override void Initialize()
    {
        m_propertyBlock = new MaterialPropertyBlock();
        // Reading MeshFilter.mesh gives this renderer its own mesh instance, which is why
        // OnDestroy destroys it and why writing uv2 here does not touch the shared asset.
        m_mesh = m_renderer.GetComponent<MeshFilter>().mesh;
        m_uvs = new Vector2[4];

        // Hides the object right after setup; StopMusic does nothing here because no sound id is
        // stored yet.
        Deactivate();
    }

    public override void Activate()
    {
        m_propertyBlock.SetTexture("_Face", FaceRecognitionNative.SessionTexture);
        gameObject.SetActive(true);

        StartMusic();
    }

    public override void Refresh()
    {
        m_propertyBlock.SetTexture("_Face", FaceRecognitionNative.SessionTexture);
    }

    public override void Deactivate()
    {
        StopMusic();

        gameObject.SetActive(false);
    }
    #endregion

    public override void Render(FaceMesh in_faceMesh, Matrix4x4 in_matrix)
    {
        FaceRecognitionNative.Data data = FaceRecognitionNative.SessionData;
        FaceInfo info = new FaceInfo(in_faceMesh);

        UpdateUVs(m_uvs, info, data, m_uvScale, m_uvOffset);

        m_mesh.uv2 = m_uvs;

        m_propertyBlock.SetFloat("_Min", in_faceMesh.minLuminance);
        m_propertyBlock.SetFloat("_Max", in_faceMesh.maxLuminance);
        m_propertyBlock.SetFloat("_Average", in_faceMesh.averageLuminace);

        m_renderer.SetPropertyBlock(m_propertyBlock);
    }

    #region Music
    private void StartMusic()
    {
        if (!string.IsNullOrEmpty(m_ambientSoundID) && m_audioInstanceID == int.MinValue)
        {
            // m_musicTimeSample is 0 on the first play and afterwards holds the sample saved by
            // StopMusic, so playback resumes rather than restarting.
            m_audioInstanceID = GlobalDirector.Service<AudioService>().Play2DSound(m_ambientSoundID, m_musicTimeSample);
        }
    }

    private void StopMusic()
    {
        if (m_audioInstanceID != int.MinValue)
        {
            AudioService audioService = GlobalDirector.Service<AudioService>();

            // The position must be read before StopSound, while the instance id is still valid.
            m_musicTimeSample = audioService.GetSoundTimeSample(m_audioInstanceID);
            audioService.StopSound(m_audioInstanceID);

            m_audioInstanceID = int.MinValue;
        }
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Maps the face box into 0..1 texture space: face centre coordinates are measured from the
    /// image centre, and uvOffset is in half-box units. Example: texture 640x480, face 200x240 at
    /// centre (0,0), scale (1,1), offset (0,0) gives half sizes 0.15625 and 0.25 and centre
    /// (0.5,0.5), so corners (0.34375,0.25), (0.65625,0.75), (0.65625,0.25), (0.34375,0.75).
    /// </summary>
    protected void UpdateUVs(Vector2[] in_uvs, FaceInfo in_info, FaceRecognitionNative.Data in_data, Vector2 in_uvScale, Vector2 in_uvOffset)
    {
        float textureWidth = 1.0f / in_data.width;
        float textureHeight = 1.0f / in_data.height;

        float textureResizeWidth = in_info.width * in_uvScale.x * textureWidth * 0.5f;
        float textureResizeHeight = in_info.height * in_uvScale.y * textureHeight * 0.5f;

        Vector2 offset = new Vector2(textureResizeWidth * in_uvOffset.x, textureResizeHeight * in_uvOffset.y);
        // Adding half the texture size moves the origin from the image centre to its corner before
        // dividing by the size.
        Vector2 centre = new Vector2((in_info.centre.x + (in_data.width * 0.5f)) * textureWidth, (in_info.centre.y + (in_data.height * 0.5f)) * textureHeight) + offset;

        in_uvs[0] = new Vector2(centre.x - textureResizeWidth, centre.y - textureResizeHeight);
        in_uvs[1] = new Vector2(centre.x + textureResizeWidth, centre.y + textureResizeHeight);
        in_uvs[2] = new Vector2(centre.x + textureResizeWidth, centre.y - textureResizeHeight);
        in_uvs[3] = new Vector2(centre.x - textureResizeWidth, centre.y + textureResizeHeight);
    }
    #endregion
}
