/*
 * When drawGizmo is on, draws every vertex normal of the shared mesh as a world-space line of
 * length lineLen, starting at that vertex's transformed position.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MeshNormalGizmo : MonoBehaviour
{
    public bool drawGizmo;

    public float lineLen = 5f;

    void OnDrawGizmos()
    {
        if (!drawGizmo)
        {
            return;
        }
        MeshFilter meshFilter = transform.GetComponent<MeshFilter>();
        if (meshFilter == null || meshFilter.sharedMesh == null)
        {
            return;
        }
        Mesh mesh = meshFilter.sharedMesh;

        Vector3[] meshVertices = mesh.vertices;
        Vector3[] meshNormals = mesh.normals;
        // The loop count comes from the normals array, so a mesh without normals draws no lines.
        int numVertices = meshNormals.Length;

        // Handle transforms
        Matrix4x4 mat = transform.localToWorldMatrix;
        for (int i = 0; i < numVertices; i++)
        {
            Vector3 norm = meshNormals[i];
            Vector3 vert = mat.MultiplyPoint(meshVertices[i]);

            // Normals go through the inverse-transpose of the object matrix, not
            // localToWorldMatrix, so they stay perpendicular to the surface under non-uniform
            // scale; renormalising then makes every line exactly lineLen long.
            norm = transform.worldToLocalMatrix.transpose.MultiplyVector(norm);
            norm.Normalize();

            Gizmos.DrawLine(vert, vert + norm * lineLen);
        }
    }
}
