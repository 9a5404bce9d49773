/*
 * Breaks an object apart when explode is called. Every entry in objectsToExplode after the first
 * gets a rigidbody and is thrown upward with a random sideways push and spin. Entry 0 then sinks
 * toward y = -10, and the whole object is removed after 4 s.
 */
using UnityEngine;

public class ExplodeObject : MonoBehaviour {
	public Transform[] objectsToExplode;
	
	bool pullMainObjectBelowGround;
	Vector3 belowGroundPosition;
	
    void Start ()
    {
	
	}

    void Update ()
    {
		if(pullMainObjectBelowGround)
        {
			// Moves 0.75 times the frame time of the remaining distance each frame; at 60 frames
			// per second that is about 1.25%.
			objectsToExplode[0].position = Vector3.Lerp(objectsToExplode[0].position, belowGroundPosition, Time.deltaTime*0.75f);
		}
	}
	
	public void explode ()
    {
		if(objectsToExplode.Length > 0)
        {
			// Index 0 is skipped because it is the main piece that sinks instead of flying.
			for(int i = 1, leng = objectsToExplode.Length; i < leng; i ++)
            {
				objectsToExplode[i].gameObject.AddComponent<Rigidbody>();
				// Sideways push of 200 plus an upward push of 800. The same vector also sets the
				// spin.
				Vector3 randomForce = GloFu.returnRandomZXDir() * 200 + Vector3.up * 800;
				Rigidbody tempRigidBody = objectsToExplode[i].GetComponent<Rigidbody>();
				tempRigidBody.AddForce(randomForce); 
				tempRigidBody.AddTorque(randomForce);
				tempRigidBody.mass = 10;
			}
			pullMainObjectBelowGround = true;
			belowGroundPosition = new Vector3(objectsToExplode[0].transform.position.x, -10, objectsToExplode[0].transform.position.z);
			Destroy(gameObject, 4);
		}
        else
        {
			// With an empty array there is nothing to animate, so the object is removed at once.
			Destroy(gameObject);
		}
	}
}
