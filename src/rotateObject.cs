using UnityEngine;

public class rotateObject : MonoBehaviour {

    public Vector3 rotationVector;
    Transform myTransform;
	// Use this for initialization
	void Start () 
    {
        myTransform = transform;
	}
	
	// Update is called once per frame
	void Update () 
    {
        myTransform.Rotate(rotationVector * Time.deltaTime, Space.Self);
	}
}
