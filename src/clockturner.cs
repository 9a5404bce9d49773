/*
 * Spins this transform about its local y axis at speed degrees per second, frame by frame.
 */
using UnityEngine;

public class clockturner : MonoBehaviour
{
    public Transform candyObject;
    private Transform myTransform;
	public float speed = 1f;
    private Quaternion compareRotation;

	// Use this for initialization
	void Start ()
	{
        myTransform = transform;
	}
	
	// Update is called once per frame
	void Update ()
	{
		myTransform.Rotate(0,Time.deltaTime*speed,0);
	}
}
