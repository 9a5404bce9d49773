/*
 * Stores the object's forward direction at Start in targetVector.
 */
using UnityEngine;

public class characterdirindicator : MonoBehaviour
{
    [System.NonSerialized]
    public Vector3 targetVector;
    private Transform myTransform;

    void Start()
    {
        targetVector = transform.forward;
    }
	
	void Update()
	{
	
	}
}
