/*
 * Once the body is nearly still (speed under 0.1) and below a height of 0.5, turns its collider
 * into a trigger, makes the rigidbody kinematic without gravity, and removes this script so the
 * check stops.
 */
using UnityEngine;

public class mushRoom : MonoBehaviour {

    Transform myTransform;
    Rigidbody myRigidBody;

	// Use this for initialization
	void Start () {
        myTransform = transform;
        myRigidBody = GetComponent<Rigidbody>();
	}
	
	// Update is called once per frame
	void Update () {
        if (myRigidBody.velocity.magnitude < 0.1f)
        {
            if (myTransform.position.y < 0.5f)
            {
                GetComponent<Collider>().isTrigger = true;
                Rigidbody r = GetComponent<Rigidbody>();
                r.useGravity = false;
                r.isKinematic = true;
                // Only this component is destroyed, so the object stays in the scene as a frozen
                // trigger.
                Destroy(this);
            }
        }
	}
}
