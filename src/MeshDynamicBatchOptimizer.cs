/*
 * Copies the attached MeshFilter's shared mesh into editable vertex, normal, UV and triangle
 * lists, merges a vertex into a coincident one, and writes the lists back as a new mesh.
 * loadFromMesh must run before removeIndex or makeMesh, since it creates and fills the lists they
 * use. removeIndex edits the lists in place, keeping the per-vertex lists aligned and every
 * triangle index valid. removeNormals ignores the lists and copies the current shared mesh
 * directly.
 */
using System.Collections.Generic;

using UnityEngine;
using ValdeRelMesh;
using System;

public class MeshDynamicBatchOptimizer : MonoBehaviour {
    public List<Vector3> verts;
    public List<Vector3> normals;
    public List<Vector2> uvs;
    public List<TripleInt> tris;

    public bool drawGizmos = true;
    public int fontSize = 8;
    public float gizmoOffset = 0.05f;

    public int highlightIndex = -1;

    public void loadFromMesh() {
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        verts = new List<Vector3>();
        uvs = new List<Vector2>();
        normals = new List<Vector3>();
        tris = new List<TripleInt>();

        Mesh mesh = meshFilter.sharedMesh;

        verts.AddRange(mesh.vertices);
        uvs.AddRange(mesh.uv);
        normals.AddRange(mesh.normals);

        int[] rawTris = mesh.triangles;
        // Unity stores three indices per triangle, so triangle i starts at i*3.
        int numTris = rawTris.Length / 3;

        for(int i = 0; i < numTris; i++) {
            TripleInt newTri = new TripleInt();
            newTri.val1 = rawTris[(i * 3)];
            newTri.val2 = rawTris[(i * 3) + 1];
            newTri.val3 = rawTris[(i * 3) + 2];
            tris.Add(newTri);
        }
    }

    public void removeIndex(int index) {
        if(index < 0 || index >= verts.Count) {
            return;
        }

        Vector3 pos = verts[index];

        // Without another vertex within 0.0001 units, nothing is removed.
        int dupeIndex = getDuplicateIndex( ref verts, pos, index);

        if(dupeIndex == -1) {
            return;
        }

        verts.RemoveAt(index);
        normals.RemoveAt(index);
        uvs.RemoveAt(index);

        // Removing index shifts later vertices down one; for index 2 and duplicate 5, the
        // duplicate becomes 4.
        if(dupeIndex > index) {
            dupeIndex--;
        }

        int numTris = tris.Count;
        for(int i = 0; i < numTris; i++) {
            TripleInt tri = tris[i];
            // Corners on the removed vertex move to the duplicate, and higher corners drop by one;
            // with index 2 and duplicate 4, corners 2 and 5 become 4, 7 becomes 6, and 1 stays.
            if(tri.val1 == index) {
                tri.val1 = dupeIndex;
            } else if(tri.val1 > index) {
                tri.val1--;
            }

            if(tri.val2 == index) {
                tri.val2 = dupeIndex;
            } else if(tri.val2 > index) {
                tri.val2--;
            }

            if(tri.val3 == index) {
                tri.val3 = dupeIndex;
            } else if(tri.val3 > index) {
                tri.val3--;
            }
            // Written back so the edit reaches the list even if TripleInt is a value type.
            tris[i] = tri;
        }
    }

    /// <summary>
    /// Linear scan returning the first vertex closer than 0.0001 to pos, skipping excludeIndex, or
    /// -1.
    /// </summary>
    int getDuplicateIndex(ref List<Vector3> list, Vector3 pos, int excludeIndex) {
        int num = list.Count;
        for(int i = 0; i < num; i++) {
            float dist = Vector3.Distance(pos, list[i]);
            if(dist < 0.0001 && i != excludeIndex) {
                return i;
            }
        }

        return -1;
    }

    public void makeMesh() {
        MeshFilter mf = GetComponent<MeshFilter>();
        Mesh mesh = mf.sharedMesh;

        Mesh newMesh = new Mesh();
        newMesh.name = mesh.name;
        // Adds the suffix once, so repeated rebuilds don't stack it.
        if(!newMesh.name.EndsWith("(crop)")) {
            newMesh.name = newMesh.name + "(crop)";
        }
        // Vertices are set before triangles because Unity checks triangle indices against the
        // current vertex count.
        newMesh.vertices = verts.ToArray();
        newMesh.normals = normals.ToArray();
        newMesh.uv = uvs.ToArray();

        int[] tris = new int[this.tris.Count * 3];
        for(int i = 0; i < this.tris.Count; i++) {
            TripleInt tri = this.tris[i];
            tris[i * 3] = tri.val1;
            tris[(i * 3) + 1] = tri.val2;
            tris[(i * 3) + 2] = tri.val3;
        }

        newMesh.triangles = tris;
        newMesh.RecalculateBounds();

        // Swaps in the new mesh; the previous mesh object itself is not modified.
        mf.sharedMesh = newMesh;
    }

    public void removeNormals() {
        MeshFilter mf = GetComponent<MeshFilter>();
        Mesh mesh = mf.sharedMesh;

        Mesh newMesh = new Mesh();
        newMesh.name = mesh.name;
        if(!newMesh.name.EndsWith("(crop)")) {
            newMesh.name = newMesh.name + "(crop)";
        }
        // Normals are never assigned, so the new mesh has none.
        newMesh.vertices = mesh.vertices;
        newMesh.uv = mesh.uv;
        newMesh.triangles = mesh.triangles;

        newMesh.RecalculateBounds();

        mf.sharedMesh = newMesh;
    }
}
