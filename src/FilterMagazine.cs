/*
 * Scales the magazine sprite uniformly so it covers the main orthographic camera's whole view,
 * cropping whatever overflows. The face data passed to Render is not used.
 */
using UnityEngine;

public class FilterMagazine : IFilter {
    [Header("Magazine")]
    [SerializeField] private SpriteRenderer m_magazine = null;
    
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
        Vector2 imageBounds     = m_magazine.sprite.bounds.size;
        float width     = imageBounds.x;
        float height    = imageBounds.y;

        var camera      = Camera.main;

        // Camera information
        float cameraRadius  = camera.orthographicSize * 2f;
        float cameraWidth   = cameraRadius * camera.aspect;

        // Calculate the correct scale to fit the camera ratio
        float scale     = Mathf.Max(cameraWidth / width, cameraRadius / height);
        scale           += scale * 0.02f;

        // Apply scale transformation
        m_magazine.transform.localScale = new Vector3(scale, scale, 1);
    }
}
