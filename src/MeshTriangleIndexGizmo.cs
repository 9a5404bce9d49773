using UnityEngine;

[ExecuteInEditMode]
public class MeshTriangleIndexGizmo : MonoBehaviour {

    public bool drawGizmo;

    public int  fontSize;

    public int highlightTri;

    public float highLightSmaller = 0.25f;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    // Outlines triangle highlightTri, pulled in toward its middle by highLightSmaller so it stands out from the
    // mesh's own edges (the index labels at fontSize are the editor's Handles, which the player has not).
    void OnDrawGizmos () {
        if (!drawGizmo) return;
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        if (meshFilter == null || meshFilter.sharedMesh == null) return;
        Mesh mesh = meshFilter.sharedMesh;
        int[] tris = mesh.triangles;
        if (highlightTri < 0 || highlightTri * 3 + 2 >= tris.Length) return;
        Vector3[] verts = mesh.vertices;
        Vector3[] corners = new Vector3[3];
        for (int i = 0; i < 3; i++) corners[i] = transform.TransformPoint(verts[tris[highlightTri * 3 + i]]);
        Vector3 middle = (corners[0] + corners[1] + corners[2]) / 3f;
        for (int i = 0; i < 3; i++) corners[i] = Vector3.Lerp(corners[i], middle, highLightSmaller);
        for (int i = 0; i < 3; i++) Gizmos.DrawLine(corners[i], corners[(i + 1) % 3]);
    }
}
