/*
 * Frees a kinematic rigidbody on its first collision with anything except the ignored transform,
 * and starts it from rest.
 */
using UnityEngine;

public class disableKinematics : MonoBehaviour
{
	public Transform ignoreCollisions;
	private Rigidbody myRigidbody;

	void Start()
	{
		myRigidbody = GetComponent<Rigidbody>();
	}

	void OnCollisionEnter( Collision collision )
	{
		bool validCollisionReceived = true;
		if( ignoreCollisions != null ) {
			if( ignoreCollisions.GetInstanceID() == collision.transform.GetInstanceID() ) {
				validCollisionReceived = false;
			}
		}
		if( validCollisionReceived ) { 
			myRigidbody.isKinematic = false;
			myRigidbody.velocity = Vector3.zero;
			// Removing the component makes the release happen only once.
			Destroy( this );
		}
	}
}
