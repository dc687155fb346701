/*
 * Debug filter that draws the tracked face mesh and the derived FaceInfo guide lines on layer 31
 * with a Sprites/Default material. Awake creates the material, a scratch mesh and a property
 * block, and OnDestroy destroys the material and mesh. Render skips every face whose frame is not
 * the one the native tracker reports for rendering. It then draws submeshes 1–3 of the face mesh
 * and rebuilds the scratch mesh as guide lines. These are eye, face and nose axes through vertex
 * 27, plus crosses at the head top and centre.
 */
using UnityEngine;

public class FilterDebug : IFilter
{
    private Material m_material;
    private Mesh m_mesh;
    private MaterialPropertyBlock m_block;

    void Awake()
    {
        m_material = new Material(Shader.Find("Sprites/Default"));
        m_mesh = new Mesh();
        m_block = new MaterialPropertyBlock();
    }

    void OnDestroy()
    {
        Destroy(m_material);
        Destroy(m_mesh);
    }

    public override void Render(FaceMesh in_faceMesh, Matrix4x4 in_matrix)
    {
        FaceRecognitionNative.Data data = FaceRecognitionNative.SessionData;
        // Drawing only the frame chosen for rendering keeps the debug lines in step with what is
        // shown.
        if (in_faceMesh.Frame != FaceRecognitionNative.GetIndexOfRender())
        {
            return;
        }

        // One property block is reused; each SetColor replaces the colour for the next DrawMesh
        // call.
        m_block.SetColor("_Color", Color.white);
        Graphics.DrawMesh(in_faceMesh.Mesh, in_matrix, m_material, 31, null, 1, m_block);

        m_block.SetColor("_Color", Color.magenta);
        Graphics.DrawMesh(in_faceMesh.Mesh, in_matrix, m_material, 31, null, 2, m_block);
        Graphics.DrawMesh(in_faceMesh.Mesh, in_matrix, m_material, 31, null, 3, m_block);

        Vector3[] vertices = in_faceMesh.Vertices;
        FaceInfo info = new FaceInfo(in_faceMesh);

        Vector2 eyeHDir = info.eyeDirection * info.width;
        Vector2 faceHDir = info.faceDirection * info.height;
        Vector2 noseHDir = info.noseDirection * info.height;
        // Each cross is two diagonals reaching 5 units along each axis from its point.
        Vector2 vDir1 = new Vector2(1f, 1f) * 5f;
        Vector2 vDir2 = new Vector2(1f, -1f) * 5f;

        Vector2 cc = vertices[27];
        m_mesh.vertices = new Vector3[] {
            cc - eyeHDir, cc + eyeHDir,
            cc - faceHDir, cc + faceHDir,
            cc - noseHDir, cc + noseHDir,
            info.headTop - vDir1, info.headTop + vDir1,
            info.headTop - vDir2, info.headTop + vDir2,
            info.centre - vDir1, info.centre + vDir1,
            info.centre - vDir2, info.centre + vDir2,
        };

        // Counting resets to 0 and each SetIndices post-increments, creating submeshes 0, 1 and 2
        // in order. Line topology pairs indices, giving 0–1 and 2–3 in submesh 0, 4–5 in submesh 1
        // and four cross segments in submesh 2.
        m_mesh.subMeshCount = 0;
        m_mesh.SetIndices(new int[] { 0, 1, 2, 3 }, MeshTopology.Lines, m_mesh.subMeshCount++);
        m_mesh.SetIndices(new int[] { 4, 5 }, MeshTopology.Lines, m_mesh.subMeshCount++);
        m_mesh.SetIndices(new int[] { 6, 7, 8, 9, 10, 11, 12, 13 }, MeshTopology.Lines, m_mesh.subMeshCount++);

        int k = 0;
        // The lines are offset one unit along -z in mesh space before in_matrix, so they draw at a
        // different depth from the face mesh.
        Matrix4x4 diMatrix = in_matrix * Matrix4x4.TRS(Vector3.back, Quaternion.identity, Vector3.one);
        m_block.SetColor("_Color", Color.red);
        // Red draws the eye and face axes, cyan the nose axis and green the crosses, matching
        // submeshes 0, 1 and 2 through k.
        Graphics.DrawMesh(m_mesh, diMatrix, m_material, 31, null, k++, m_block);
        m_block.SetColor("_Color", Color.cyan);
        Graphics.DrawMesh(m_mesh, diMatrix, m_material, 31, null, k++, m_block);
        m_block.SetColor("_Color", Color.green);
        Graphics.DrawMesh(m_mesh, diMatrix, m_material, 31, null, k++, m_block);
    }
}
