using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Combines the meshes of the world-map path dots (mapPath.pathNodes) of one drawn segment into a
/// single mesh under this object, so the drawn path is one draw call. The combined dots are
/// switched off; the combined mesh shows them, also when they never were active (immediate drawing).
/// </summary>
public class combineMeshesDynamically : MonoBehaviour
{
	// nodes[from..to], both included
	public void combineMeshes(int from, int to, List<Transform> nodes)
	{
		if (nodes == null || nodes.Count == 0)
			return;
		from = Mathf.Clamp(from, 0, nodes.Count - 1);
		to = Mathf.Clamp(to, from, nodes.Count - 1);

		List<CombineInstance> combine = new List<CombineInstance>();
		Material material = null;
		Matrix4x4 toLocal = transform.worldToLocalMatrix;
		for (int i = from; i <= to; i++)
		{
			if (nodes[i] == null)
				continue;
			MeshFilter filter = nodes[i].GetComponent<MeshFilter>();
			if (filter == null || filter.sharedMesh == null)
				continue;
			CombineInstance ci = new CombineInstance();
			ci.mesh = filter.sharedMesh;
			ci.transform = toLocal * nodes[i].localToWorldMatrix;
			combine.Add(ci);

			Renderer rend = nodes[i].GetComponent<Renderer>();
			if (material == null && rend != null)
				material = rend.sharedMaterial;
			nodes[i].gameObject.SetActive(false);
		}
		if (combine.Count == 0)
			return;

		GameObject segment = new GameObject("combinedPath_" + from + "_" + to);
		segment.transform.SetParent(transform, false);
		Mesh mesh = new Mesh();
		mesh.CombineMeshes(combine.ToArray(), true, true);
		segment.AddComponent<MeshFilter>().sharedMesh = mesh;
		segment.AddComponent<MeshRenderer>().sharedMaterial = material;
	}
}
