/*
 * Pins two transforms to the bottom-left and bottom-right of the main orthographic camera's view
 * and scales them to fit its width. The face mesh and matrix passed to Render are ignored.
 * Camera.main is looked up again on every call.
 */
using UnityEngine;

public class FilterGroup : IFilter {
    [Header("Magazine")]
    [SerializeField] private float m_referenceWidth = 0.0f;
    [SerializeField] private Transform m_clawdeen   = null;
    [SerializeField] private Transform m_frankie    = null;

    public override void Initialize() {
        Deactivate();
    }

    public override void Activate() {
        gameObject.SetActive(true);
    }

    public override void Deactivate() {
        gameObject.SetActive(false);
    }      
    
    public override void Render(FaceMesh in_faceMesh, Matrix4x4 in_matrix) {
        var camera      = Camera.main;

        // Camera information
        float cameraSize    = camera.orthographicSize;
        float cameraWidth   = cameraSize * camera.aspect;

        // For clawdeen
        float offset        = 7.68f;
        // Each sits at the larger of 7.68 and the half-width, so they never move closer to the
        // centre than 7.68; the y of -orthographicSize is the bottom edge.
        m_clawdeen.transform.position   = new Vector3(Mathf.Max(offset, cameraWidth), -cameraSize, 0);
        m_frankie.transform.position    = new Vector3(-Mathf.Max(offset, cameraWidth), -cameraSize, 0);

        // Scale them up to fit the screen
        float worldToPixelWidth    = cameraWidth / (m_referenceWidth * 0.5f);
        Vector3 scale              = new Vector3(worldToPixelWidth, worldToPixelWidth, 1);
        m_clawdeen.localScale      = scale;
        m_frankie.localScale       = scale;
    }
}
