/*
 * Draws a wire sphere at each vertex of the attached MeshFilter's shared mesh whenever editor
 * gizmos are drawn; a missing filter or mesh draws nothing.
 */
using UnityEngine;

public class MeshVerticesGizmo : MonoBehaviour
{
    public float radius = 0.02f;
    public Color color = Color.magenta;

    void OnDrawGizmos()
    {
        var mf = GetComponent<MeshFilter>();
        if (mf == null) return;
        var mesh = mf.sharedMesh;
        if (mesh == null) return;

        var verts = mesh.vertices;
        int count = verts != null ? verts.Length : 0;

        Matrix4x4 m = transform.localToWorldMatrix;
        Gizmos.color = color;

        for (int i = 0; i < count; i++)
        {
            // Mesh vertices are local, so the transform's matrix places each one in world space.
            Vector3 p = m.MultiplyPoint(verts[i]);
            Gizmos.DrawWireSphere(p, radius);
        }
    }
}
