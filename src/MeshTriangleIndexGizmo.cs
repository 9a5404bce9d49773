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
}
