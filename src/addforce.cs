/*
 * Launches its rigidbody forward with an impulse of force at Start. While enabled, it applies a
 * mass-scaled force each time the randomforce.HandleRandomForceSender event fires.
 */
using UnityEngine;

public class addforce : MonoBehaviour
{
    private Rigidbody myRigidBody;
	public  float force = 1000f;
	public float randomForce = 2000f;


	void Start ()
	{
        myRigidBody = GetComponent<Rigidbody>();
	      myRigidBody.AddRelativeForce(Vector3.forward * force, ForceMode.Impulse);
	}
    void HandleHandleRandomForceSender(Vector3 f, float force)
    {
        myRigidBody.AddForce(f * force * myRigidBody.mass, ForceMode.Force);
    }

    void OnEnable()
    {
        randomforce.HandleRandomForceSender += HandleHandleRandomForceSender;
    }
    void OnDisable()
    {
        randomforce.HandleRandomForceSender -= HandleHandleRandomForceSender;
    }
}
