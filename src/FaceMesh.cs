/*
 * Keeps one dynamic Unity Mesh that mirrors a tracked face, with 72 vertices: 68 face points plus
 * the 4 corners of a face rectangle. The constructor sets the static index tables once as four
 * submeshes: filled triangles, a wireframe built from those triangles, an outline and the
 * rectangle loop. Both UpdateMesh overloads turn image-space points (origin top left, y down) into
 * vertices centred on the image with y up, and they write UVs from the same points. They also
 * record the frame number and push both arrays back to the mesh. UpdateRect moves only the four
 * corners, and after Destroy no other method may be called.
 */
using UnityEngine;

public class FaceMesh
{
	public const int k_facePoints = 68;
	/// <summary>
	/// Indices 0 to 67 are the face points, and 68 to 71 are the rectangle corners written by
	/// UpdateMesh and UpdateRect.
	/// </summary>
	public const int k_vertexCount = 68 + 4;

	public float averageLuminace;
	public float minLuminance;
	public float maxLuminance;

	private static readonly int[] k_triangles = new int[] {
        21, 22, 27, 0, 17, 36, 17, 18, 36, 18, 37, 36, 18, 19, 37, 19, 20, 37, 20, 38, 37, 20, 21, 38, 21, 39, 38, 21, 27, 39, 36, 37, 41, 37, 38, 41, 38, 40, 41, 38, 39, 40, 22, 42, 27, 22, 43, 42, 22, 23, 43, 23, 44, 43, 23, 24, 44, 24, 25, 44, 25, 45, 44, 25, 26, 45, 26, 16, 45, 42, 43, 47, 43, 44, 46, 43, 46, 47, 44, 45, 46,
		0, 36, 1, 1, 36, 41, 1, 41, 2, 2, 41, 31, 2, 31, 3, 3, 31, 48, 3, 48, 4, 4, 48, 5, 16, 15, 45, 15, 46, 45, 15, 14, 46, 14, 35, 46, 14, 13, 35, 13, 54, 35, 13, 12, 54, 12, 11, 54,
		27, 28, 39, 28, 29, 39, 29, 40, 39, 29, 31, 40, 31, 41, 40, 27, 42, 28, 28, 42, 29, 29, 42, 47, 29, 47, 35, 35, 47, 46, 29, 30, 31, 29, 35, 30, 30, 32, 31, 30, 33, 32, 30, 34, 33, 30, 35, 34, 31, 49, 48, 31, 32, 49, 32, 50, 49, 32, 33, 50, 33, 51, 50, 33, 52, 51, 33, 34, 52, 34, 53, 52, 34, 35, 53, 35, 54, 53,
		48, 49, 60, 49, 61, 60, 49, 50, 61, 50, 51, 61, 51, 62, 61, 51, 63, 62, 51, 52, 63, 52, 53, 63, 53, 64, 63, 53, 54, 64, 60, 61, 67, 61, 62, 67, 62, 66, 67, 62, 65, 66, 62, 63, 65, 63, 64, 65,
		48, 60, 59, 60, 67, 59, 67, 58, 59, 67, 66, 58, 66, 57, 58, 66, 56, 57, 66, 65, 56, 65, 55, 56, 65, 64, 55, 64, 54, 55,
		5, 48, 59, 5, 59, 6, 6, 59, 58, 6, 58, 7, 7, 58, 57, 7, 57, 8, 8, 57, 9, 9, 57, 56, 9, 56, 10, 10, 56, 55, 10, 55, 11, 11, 55, 54
	};

	/// <summary>
	/// Index pairs for MeshTopology.Lines: each two consecutive entries form one segment.
	/// </summary>
	private static readonly int[] k_lines = new int[] {
        17, 18, 18, 19, 19, 20, 20, 21, 22, 23, 23, 24, 24, 25, 25, 26, 36, 37, 37, 38, 38, 39, 39, 40, 40, 41, 41, 36, 42, 43, 43, 44, 44, 45, 45, 46, 46, 47, 47, 42, 27, 28, 28, 29, 29, 30, 30, 31, 31, 32, 32, 33, 33, 34, 34, 35, 35, 30, 48, 49, 49, 50, 50, 51,
		51, 52, 52, 53, 53, 54, 54, 55, 55, 56, 56, 57, 57, 58, 58, 59, 59, 48, 60, 61, 61, 62, 62, 63, 63, 64, 64, 65, 65, 66, 66, 67, 67, 60, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13, 14, 14, 15, 15, 16
	};

	/// <summary>
	/// Closed loop over the corner vertices: 68 to 69, 69 to 70, 70 to 71 and 71 back to 68.
	/// </summary>
	private static readonly int[] k_rect = new int[] {
		k_facePoints, k_facePoints + 1, k_facePoints + 1, k_facePoints + 2, k_facePoints + 2, k_facePoints + 3, k_facePoints + 3, k_facePoints
	};

	private static readonly int[] k_wireframe;

	/// <summary>
	/// Each triangle (a, b, c) becomes the edges a-b, b-c and c-a, six indices for every three, so
	/// the array is twice the triangle list's length. Edges shared by two triangles are listed
	/// twice.
	/// </summary>
	static FaceMesh()
	{
		k_wireframe = new int[k_triangles.Length * 2];
		for (int i = 0, j = 0; i < k_triangles.Length - 2; i += 3)
		{
			k_wireframe[j++] = k_triangles[i + 0];
			k_wireframe[j++] = k_triangles[i + 1];
			k_wireframe[j++] = k_triangles[i + 1];
			k_wireframe[j++] = k_triangles[i + 2];
			k_wireframe[j++] = k_triangles[i + 2];
			k_wireframe[j++] = k_triangles[i + 0];
		}
	}

	/// <summary>
	/// The frame passed to the last UpdateMesh; UpdateRect leaves it unchanged, and
	/// FaceRecognitionDebugDisplay compares it with the render index.
	/// </summary>
	private int m_frame;
	private Mesh m_mesh;
	private Vector3[] m_vertices;
	private Vector2[] m_uvs;

	public FaceMesh()
	{
		m_vertices = new Vector3[k_vertexCount];
		m_uvs = new Vector2[k_vertexCount];

		m_mesh = new Mesh();
		m_mesh.MarkDynamic();
		// Assigning Mesh.vertices copies the array, so later edits to m_vertices reach the mesh
		// only when an update method assigns it again.
		m_mesh.vertices = m_vertices;
		m_mesh.uv = m_uvs;
		m_mesh.SetIndices(k_triangles, MeshTopology.Triangles, 0);
		// Each subMeshCount++ raises the count before SetIndices runs and passes the previous
		// count as the index, so every line list lands in a new submesh after the triangles.
		m_mesh.SetIndices(k_wireframe, MeshTopology.Lines, m_mesh.subMeshCount++);
		m_mesh.SetIndices(k_lines, MeshTopology.Lines, m_mesh.subMeshCount++);
		m_mesh.SetIndices(k_rect, MeshTopology.Lines, m_mesh.subMeshCount++);
	}

	public int Frame
	{
		get { return m_frame; }
	}

	public Mesh Mesh
	{
		get { return m_mesh; }
	}

	/// <summary>
	/// Returns the live array, not a copy, and a caller's edits show on the mesh only after the
	/// next assignment in an update method.
	/// </summary>
	public Vector3[] Vertices
	{
		get { return m_vertices; }
	}

	public Vector2[] UVS
	{
		get { return m_uvs; }
	}

	/// <summary>
	/// After the fields are nulled, Mesh, Vertices and UVS return null, and the update methods
	/// would throw on the null arrays.
	/// </summary>
	public void Destroy()
	{
		m_vertices = null;
		m_uvs = null;
		GameObject.Destroy(m_mesh);
		m_mesh = null;
	}

	public void UpdateMesh(int in_frame, Vector2[] in_points, Rect in_rect, float in_width, float in_height)
	{
		// The offset centres the image. With 640x480, image point (0,0) becomes vertex (-320, 239)
		// and (639,479) becomes (319, -240).
		Vector2 screenOffset = new Vector2(in_width, in_height) * 0.5f;
		float normWidth = 1.0f / in_width;
		float normHeight = 1.0f / in_height;
		float height = in_height - 1.0f;

		// in_points needs at least 68 entries, and any further entries are ignored.
		for (int i = 0; i < k_facePoints; i++)
		{
			Vector2 point = in_points[i];
			m_vertices[i] = new Vector2(point.x, height - point.y) - screenOffset;
			// UVs divide by the full size, so point (320,240) in 640x480 maps to (0.5, 0.5), while
			// the vertex y is based on height minus one.
			m_uvs[i] = new Vector2(point.x * normWidth, 1.0f - (point.y * normHeight));
		}

		// Corner order is the rect origin, then the right end of that row, then the far corner,
		// then the left end of the far row; k_rect joins the corners in this order.
		m_vertices[k_facePoints + 0] = new Vector2(in_rect.x, height - in_rect.y) - screenOffset;
		m_vertices[k_facePoints + 1] = new Vector2(in_rect.xMax, height - in_rect.y) - screenOffset;
		m_vertices[k_facePoints + 2] = new Vector2(in_rect.xMax, height - in_rect.yMax) - screenOffset;
		m_vertices[k_facePoints + 3] = new Vector2(in_rect.x, height - in_rect.yMax) - screenOffset;

		m_frame = in_frame;
		m_mesh.vertices = m_vertices;
		m_mesh.uv = m_uvs;
	}

	public void UpdateMesh(int in_frame, FaceRecognitionService.FaceData in_faceData, float in_width, float in_height)
	{
		// Same mapping as the overload above, with the points and rect taken from the FaceData and
		// the luminance values copied for readers of this mesh.
		Vector2[] points = in_faceData.points;
		Vector2 screenOffset = new Vector2(in_width, in_height) * 0.5f;
		float normWidth = 1.0f / in_width;
		float normHeight = 1.0f / in_height;
		float height = in_height - 1.0f;

		for (int i = 0; i < k_facePoints; i++)
		{
			Vector2 point = points[i];
			m_vertices[i] = new Vector2(point.x, height - point.y) - screenOffset;
			m_uvs[i] = new Vector2(point.x * normWidth, 1.0f - (point.y * normHeight));
		}

		Rect rect = in_faceData.rect;
		m_vertices[k_facePoints + 0] = new Vector2(rect.x, height - rect.y) - screenOffset;
		m_vertices[k_facePoints + 1] = new Vector2(rect.xMax, height - rect.y) - screenOffset;
		m_vertices[k_facePoints + 2] = new Vector2(rect.xMax, height - rect.yMax) - screenOffset;
		m_vertices[k_facePoints + 3] = new Vector2(rect.x, height - rect.yMax) - screenOffset;

		m_frame = in_frame;
		m_mesh.vertices = m_vertices;
		m_mesh.uv = m_uvs;

        averageLuminace = in_faceData.averageLuminace;
        minLuminance = in_faceData.minLuminance;
        maxLuminance = in_faceData.maxLuminance;
	}

	/// <summary>
	/// Face points, UVs and Frame keep their last values.
	/// </summary>
	public void UpdateRect(Rect in_rect, float in_width, float in_height)
	{
		Vector2 screenOffset = new Vector2(in_width, in_height) * 0.5f;
		float height = in_height - 1.0f;

		m_vertices[k_facePoints + 0] = new Vector2(in_rect.x, height - in_rect.y) - screenOffset;
		m_vertices[k_facePoints + 1] = new Vector2(in_rect.xMax, height - in_rect.y) - screenOffset;
		m_vertices[k_facePoints + 2] = new Vector2(in_rect.xMax, height - in_rect.yMax) - screenOffset;
		m_vertices[k_facePoints + 3] = new Vector2(in_rect.x, height - in_rect.yMax) - screenOffset;
		m_mesh.vertices = m_vertices;
	}
}
