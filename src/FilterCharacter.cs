/*
 * Base face-tracking character filter. Initialize collects every FilterAttachment below this
 * object and optionally builds a hair controller. It also creates a shader controller tinted with
 * the face colour, then leaves everything deactivated. Activate shows the filter and starts an
 * optional ambient sound; Deactivate stops all of it and hides the object. Render runs once per
 * face frame: it fits the containers to the face, pins attachments, hair, eye markers and makeup,
 * renders the shader, and finally calls UpdateFilter so subclasses can animate from the same
 * FaceInfo.
 */
using UnityEngine;
using LordeRix;

public class FilterCharacter : IFilter
{
    [Header("Character")]
    [SerializeField] private Characters m_characterType;
    [SerializeField] private HairHead m_hairHead;
    [SerializeField] private FilterAttachment m_hairAttachment;
    [SerializeField] private Transform m_container;
    [SerializeField] private Transform m_uniformContainer;
    [SerializeField] private FilterAttachment m_eyeLeft;
    [SerializeField] private FilterAttachment m_eyeRight;
    [SerializeField] private Transform m_makeupLeft;
    [SerializeField] private Transform m_makeupRight;
    [Header("Filter Parameters")]
    [SerializeField] private Color m_faceColor;
    [SerializeField] private bool m_showMakeup = true;
    [SerializeField] private Vector2 m_makeupBaseSize = new Vector2(5f, 25f);
    [SerializeField] private string m_ambientSoundID = string.Empty;
    [SerializeField] [Range(0f, 1f)] private float m_ambientSoundVolume = 1f;

    private FilterAttachment[] m_attachments;
    private FilterHairController m_hairController;
    private FilterShaderController m_shaderController;

    [HideInInspector]
    public float m_faceWidthReference = 11.3f;
    [HideInInspector]
    public float m_faceHeightReference = 13f;

    /// <summary>
    /// int.MinValue means no sound instance. Activate starts a sound only while the field holds it,
    /// and Deactivate resets it, so repeated activation never stacks ambient sounds.
    /// </summary>
    protected int m_audioInstanceIDAmbient = int.MinValue;

    /// <summary>
    /// Hook run at the end of every Render, after all transforms are set, so overrides see and can
    /// change the final placement; the base version does nothing.
    /// </summary>
    protected virtual void UpdateFilter(FaceInfo in_info)
    {
    }

    public override void Initialize()
    {
        // Passing true includes inactive children; the list is gathered once, so attachments added
        // later are never pinned.
        m_attachments = GetComponentsInChildren<FilterAttachment>(true);

        m_hairController = null;
        if (m_hairHead != null)
        {
            m_hairController = new FilterHairController(m_characterType, m_hairHead, m_hairAttachment);
        }

        // Beautify and deform are always on for characters, unlike FilterBeautify where they are
        // switches.
        m_shaderController = new FilterShaderController(true, true, m_faceColor);
        // Leaves the filter hidden until Activate. Deactivate is virtual, so a subclass override
        // also runs here, during initialisation.
        Deactivate();
    }

    public override void Activate()
    {
        gameObject.SetActive(true);

        if (!string.IsNullOrEmpty(m_ambientSoundID) && m_audioInstanceIDAmbient == int.MinValue)
        {
            AudioService audioService = GlobalDirector.Service<AudioService>();
            m_audioInstanceIDAmbient = audioService.Play2DSound(m_ambientSoundID, 0);
            // The volume is set right after Play2DSound because the sound is started with 0 as its
            // second argument.
            audioService.SetSoundVolume(m_audioInstanceIDAmbient, m_ambientSoundVolume);
        }

        if (m_hairController != null)
        {
            m_hairController.Activate();
        }
        
        m_shaderController.Activate();
    }

    public override void Deactivate()
    {
        if (m_hairController != null)
        {
            m_hairController.Deactivate();
        }
        
        m_shaderController.Deactivate();

        if (m_audioInstanceIDAmbient != int.MinValue)
        {
            AudioService audioService = GlobalDirector.Service<AudioService>();
            // Stops the sound only if it is still playing, but clears the ID either way so the
            // next Activate starts afresh.
            if (audioService.IsSoundPlaying(m_audioInstanceIDAmbient))
            {
                audioService.StopSound(m_audioInstanceIDAmbient);
            }
            m_audioInstanceIDAmbient = int.MinValue;
        }

        gameObject.SetActive(false);
    }

    public override void Render(FaceMesh in_faceMesh, Matrix4x4 in_matrix)
    {
        FaceRecognitionNative.Data data = FaceRecognitionNative.SessionData;

        Vector3[] vertices = in_faceMesh.Vertices;
        FaceInfo info = new FaceInfo(in_faceMesh);

        Quaternion rotation = Quaternion.Euler(0f, -info.yawAngle, info.rollAngle); // face - it turned out that we need to rotate around y axis (yaw) to get a right screen transformation
        // in_matrix * Vector3.forward treats forward as a direction (w = 0); the face's negated
        // yaw and its roll are applied on top of that look rotation.
        Quaternion toCameraRotation = Quaternion.LookRotation(in_matrix * Vector3.forward) * rotation;
        Vector2 vectorScale = in_matrix * new Vector2(info.width, info.height);
        Vector3 uniformScale = new Vector3(vectorScale.x / m_faceWidthReference, vectorScale.y / m_faceHeightReference, 1f);
        // Example: scales (2, 1.5) give 1.5, so the uniform container keeps its aspect ratio while
        // the other container stretches.
        float uniformScaleFactor = Mathf.Min(uniformScale.x, uniformScale.y);

        // Transform characters
        if (m_container != null)
        {
            m_container.rotation = toCameraRotation; // face
            m_container.localScale = uniformScale;
        }

        if (m_uniformContainer != null)
        {
            m_uniformContainer.rotation = toCameraRotation; // face
            m_uniformContainer.localScale = new Vector3(uniformScaleFactor, uniformScaleFactor, 1f);
        }

        // Attachments
        for (int i = 0; i < m_attachments.Length; ++i)
        {
            FilterAttachment attach = m_attachments[i];
            Vector2 basePos = Vector2.zero;
            switch (attach.location)
            {
                case FilterAttachment.Location.POINT:
                    // attach.point must be a valid vertex index; only x and y are kept.
                    basePos = vertices[attach.point];
                    break;

                case FilterAttachment.Location.CENTRE:
                    basePos = info.centre;
                    break;

                case FilterAttachment.Location.TOP:
                    basePos = info.headTop;
                    break;

                case FilterAttachment.Location.LEFTEYE:
                    basePos = info.leftEye;
                    break;

                case FilterAttachment.Location.RIGHTEYE:
                    basePos = info.rightEye;
                    break;
            }

            // Offsets are stored as fractions of face width and height, so they follow face size.
            // Example: offset (0, 0.5) on a face 20 high sits 10 units above its anchor.
            Vector2 offset = new Vector2(attach.offset.x * info.width, attach.offset.y * info.height);
            // The position is built in face-mesh space, then mapped to world space through
            // in_matrix.
            attach.transform.position = in_matrix.MultiplyPoint3x4(basePos + offset);
        }

        // Update the position of the hair
        if (m_hairController != null)
        {
            m_hairController.Render(info, in_matrix);
        }

        // Beautify
        if (m_eyeLeft != null && m_eyeRight != null)
        {
            m_eyeLeft.transform.position = in_matrix.MultiplyPoint3x4(info.leftEye + new Vector2(m_eyeLeft.offset.x * info.width, m_eyeLeft.offset.y * info.height));
            m_eyeRight.transform.position = in_matrix.MultiplyPoint3x4(info.rightEye + new Vector2(m_eyeRight.offset.x * info.width, m_eyeRight.offset.y * info.height));
        }

        // Makeup
        if (m_makeupLeft != null && m_makeupRight != null)
        {
            m_makeupLeft.gameObject.SetActive(m_showMakeup);
            m_makeupRight.gameObject.SetActive(m_showMakeup);

            if (m_showMakeup)
            {
                // The eye extent is measured between vertices 42 and 45 across and 43 and 47 down,
                // then taken as a fraction of face width and height below.
                float distanceXLeft = Mathf.Abs(in_faceMesh.Vertices[42].x - in_faceMesh.Vertices[45].x);
                float distanceYLeft = Mathf.Abs(in_faceMesh.Vertices[43].y - in_faceMesh.Vertices[47].y);
                float percentualWidthLeft = distanceXLeft / info.width;
                float percentualHeightLeft = distanceYLeft / info.height;
                m_makeupLeft.localScale = new Vector3(percentualWidthLeft * m_makeupBaseSize.x, percentualHeightLeft * m_makeupBaseSize.y, 1);
                // The right side reuses the left measurement with a negative x scale, mirroring
                // the sprite.
                m_makeupRight.localScale = new Vector3(-percentualWidthLeft * m_makeupBaseSize.x, percentualHeightLeft * m_makeupBaseSize.y, 1);
            }
        }

        // Shader
        m_shaderController.Render(in_faceMesh);

        UpdateFilter(info);
    }

    /// <summary>
    /// Unlike Deactivate, Kill does not stop the ambient sound or hide the object.
    /// </summary>
    public override void Kill()
    {
        if (m_hairController != null)
        {
            m_hairController.Kill();
        }

        m_shaderController.Kill();
    }
}
