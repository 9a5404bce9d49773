// Stand-in for Unity's Mesh, MeshFilter and CombineInstance: written from Unity's documented behaviour.
// The mesh data is kept and computed for real (bounds, normals, combining); nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a mesh's vertex, normal, UV and triangle arrays and derives its bounds from the
    /// vertices; combining appends the meshes and shifts each one's triangle indices by the
    /// vertices already added.
    /// </summary>
    public sealed class Mesh : Object
    {
        [SerializeField] Vector3[] verts = new Vector3[0];
        [SerializeField] Vector3[] norms = new Vector3[0];
        [SerializeField] Vector2[] uvs = new Vector2[0];
        [SerializeField] int[] tris = new int[0];

        public Mesh() { }

        internal Mesh Copy()
        {
            Mesh m = new Mesh();
            m.verts = verts; m.norms = norms; m.uvs = uvs; m.tris = tris; m.bounds = bounds;
            return m;
        }

        [field: SerializeField] public Bounds bounds { get; set; }
        public int vertexCount { get { return verts.Length; } }

        // The arrays are copies, as in Unity.
        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
        /// <summary>
        /// Any length is taken here, while Unity logs an error and keeps the old normals when the
        /// length differs from vertexCount.
        /// </summary>
        public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
        /// <summary>
        /// Any length is taken here, while Unity logs an error when the length differs from
        /// vertexCount.
        /// </summary>
        public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
        // Assigning triangles checks the indices and recalculates the bounds, as Unity does.
        public int[] triangles
        {
            get { return (int[])tris.Clone(); }
            set
            {
                int[] t = value ?? new int[0];
                if (t.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
                foreach (int i in t)
                    if (i < 0 || i >= verts.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
                tris = (int[])t.Clone();
                RecalculateBounds();
            }
        }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(verts[0], Vector3.zero);
            foreach (Vector3 v in verts) b.Encapsulate(v);
            bounds = b;
        }

        // Sub-meshes are not kept: the result is always one mesh of all the triangles.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
            List<Vector2> u = new List<Vector2>();
            List<int> t = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int offset = v.Count;
                Matrix4x4 matrix = useMatrices ? ci.transform : Matrix4x4.identity;
                foreach (Vector3 p in m.verts) v.Add(matrix.MultiplyPoint3x4(p));
                for (int i = 0; i < m.verts.Length; i++)
                {
                    n.Add(i < m.norms.Length ? matrix.MultiplyVector(m.norms[i]).normalized : Vector3.zero);
                    u.Add(i < m.uvs.Length ? m.uvs[i] : Vector2.zero);
                }
                foreach (int i in m.tris) t.Add(i + offset);
            }
            verts = v.ToArray(); norms = n.ToArray(); uvs = u.ToArray(); tris = t.ToArray();
            RecalculateBounds();
        }
    }

    public struct CombineInstance
    {
        Matrix4x4 matrix;
        bool matrixSet;
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get { return matrixSet ? matrix : Matrix4x4.identity; } set { matrix = value; matrixSet = true; } }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh shared;
        bool instanced;

        public Mesh sharedMesh { get { return shared; } set { shared = value; instanced = false; } }

        // As in Unity, reading mesh gives this filter its own copy of the shared mesh the first time.
        public Mesh mesh
        {
            get
            {
                if (shared != null && !instanced)
                {
                    Mesh copy = shared.Copy();
                    copy.name = shared.name + " Instance";
                    shared = copy;
                    instanced = true;
                }
                return shared;
            }
            set { shared = value; instanced = true; }
        }
    }
}
