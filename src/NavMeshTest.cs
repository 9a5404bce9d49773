/*
 * Once a second, recomputes a navmesh path to the target and draws a 20-second red downward ray at
 * each corner but the last.
 */
using UnityEngine;

public class NavMeshTest : MonoBehaviour {


	
	public Transform target;
	NavMeshPath path;
	float elapsed = 0.0f;
	void Start () {
		path = new NavMeshPath();

	}
	
	// Update is called once per frame
	void Update () {
		elapsed += Time.deltaTime;
		if (elapsed > 1.0f) {
			elapsed -= 1.0f;
			NavMesh.CalculatePath (transform.position, target.position, NavMesh.AllAreas, path);
			for (int k = 0; k < path.corners.Length - 1; k++)
				Debug.DrawRay (new Vector3 (path.corners [k].x,2, path.corners [k].z), Vector3.down*5, Color.red, 20.0f);
		}
	}
}
