/*
 * Positions a row of hair root objects along a curve over a tracked face and scales this object to
 * the face size. UpdateHair takes face points and a matrix and sets localScale from the distances
 * between fixed point indices. It then bends a cubic Bezier between points 0 and 16 along the
 * direction from point 28 to 27 and places each root on it by index. Awake initialises every root
 * once, and Hide and Show only toggle their renderers and objects.
 */
using UnityEngine;

public class FaceHair : MonoBehaviour
{
    [SerializeField] private HairRoot[] m_roots;
    [SerializeField] private float m_faceSizeGuess = 0.8f;
    [SerializeField] private float m_faceHeightReference = 8.0f;
    [SerializeField] private float m_faceWidthReference = 6.0f;
    [SerializeField] private Vector3 m_offset = new Vector3(0, 0.25f, 0);

    public void Hide()
    {
        for (int i = 0; i < m_roots.Length; i++)
        {
            // Only roots that are active and enabled have their renderer turned off; inactive
            // roots are left as they are.
            if (m_roots[i].isActiveAndEnabled)
            {
                m_roots[i].Render.enabled = false;
            }
        }
    }

    public void Show()
    {
        for (int i = 0; i < m_roots.Length; i++)
        {
            // Show also reactivates the GameObject, so roots switched off elsewhere become visible
            // again.
            m_roots[i].gameObject.SetActive(true);
            m_roots[i].Render.enabled = true;
        }
    }

    public void UpdateHair(Vector3[] in_points, Matrix4x4 in_matrix)
    {
        Vector3 normal = (in_points[27] - in_points[28]);
        float faceWidth = (in_points[16] - in_points[0]).magnitude;
        float faceHeight = (in_points[27] - in_points[8]).magnitude;

        // The Vector2 widens to a Vector4 with w = 0, so only the matrix's rotation and scale act
        // on the size, not its translation. Example: with an identity matrix, a face 12 wide and
        // 16 high gives a scale of (12/6, 16/8, 1) = (2, 2, 1).
        Vector2 rectSize = in_matrix * new Vector2(faceWidth, faceHeight);
        float widthScale = rectSize.x / m_faceWidthReference;
        float heightScale = rectSize.y / m_faceHeightReference;
        transform.localScale = new Vector3(widthScale, heightScale, 1.0f);

        float leftDist = (in_points[27] - in_points[0]).magnitude;
        float rightDist = (in_points[27] - in_points[16]).magnitude;
        // When the distances from point 27 to the two side points differ by more than a quarter of
        // the width, the normal's x is mirrored. Example: width 100 with distances 70 and 40
        // differs by 30, which is over 25, so x flips.
        if (Mathf.Abs(leftDist - rightDist) > faceWidth * 0.25f)
        {
            normal.x = -normal.x;
        }

        // The bulge length is faceHeight / m_faceSizeGuess, e.g. 80 / 0.8 = 100 along the normal.
        Vector3 offset = normal.normalized * (faceHeight / m_faceSizeGuess);

        Vector3[] curvePoints = new Vector3[4]
        {
            in_points[0],
            in_points[0] + offset,
            in_points[16] + offset,
            in_points[16]
        };

        for (int i = 0; i < m_roots.Length; i++)
        {
            // t is spread evenly from 0 to 1, so with 5 roots t = 0, 0.25, 0.5, 0.75 and 1, and
            // the first and last roots sit on points 0 and 16.
            Vector3 position = BezierCurve(curvePoints, (float)i / (float)(m_roots.Length - 1));
            // Each root keeps its current world z, and only x and y follow the curve.
            position.z = m_roots[i].transform.position.z;
            position += m_offset;
            m_roots[i].transform.position = in_matrix * position;
        }
    }

    /// <summary>
    /// The four points are weighted by (1-t)^3, 3(1-t)^2 t, 3(1-t) t^2 and t^3; at t = 0.5 the
    /// weights are 0.125, 0.375, 0.375 and 0.125.
    /// </summary>
    Vector3 BezierCurve(Vector3[] points, float t)
    {
        float cosT = 1.0f - t;
        float cosT2 = t * t;
        float cosU = cosT * cosT;
        return (cosU * cosT) * points[0] + (3.0f * cosU * t) * points[1] + (3.0f * cosT * cosT2) * points[2] + cosT2 * t * points[3];
    }

	private void Awake()
    {
		for (int i = 0; i < m_roots.Length; i++)
        {
		    m_roots[i].InitComponents();
        }
	}
}
