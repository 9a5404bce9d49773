/*
 * Drives a projectile that is pushed forward every physics step until it hits something. A
 * Vehicle-tagged part whose Vehicle is found is knocked out with the projectile's position and
 * speed. A hit on a DmgObj, or on any other layer, only ends the flight. Vehicle-tagged parts with
 * neither component, and untagged parts, are passed through.
 */
using UnityEngine;

public class Boost_throwobject : MonoBehaviour {

	Rigidbody myRigidbody;
	Collider myCollider;
	[System.NonSerialized] public float speed = 10;
	private bool moveObject = true;

	void Awake()
	{
		myRigidbody = GetComponent<Rigidbody>();
		myCollider = GetComponent<Collider>();
	}

	void OnTriggerEnter(Collider other)
	{
		if (!moveObject)
			return;
		if (other.gameObject.layer == LayerMask.NameToLayer ("Part")) {
			if (other.CompareTag ("Vehicle")) {
				Vehicle v = null;
				if (other.transform.parent != null)
					v = other.transform.parent.GetComponent<Vehicle> ();
				if (v != null) {
					v.objGloInf.killWithBoost (Gval.GLOBALTYPE.Horseshoe, transform.position, myRigidbody.velocity.magnitude, false, Gval.DEATHEFFECTTYPE.NONE);
					destroyObject ();
				} else {
					DmgObj dmgO = other.transform.GetComponent<DmgObj> ();
					if (dmgO != null) {
						destroyObject ();
					}
				}
			}
		} else
			destroyObject ();
	}
	void OnCollisionEnter(Collision collision)
	{
		if (!moveObject)
			return;
		Transform other = collision.transform;
		if (other.gameObject.layer == LayerMask.NameToLayer ("Part") || other.gameObject.layer == LayerMask.NameToLayer ("VehicleBody")) {
			if (other.CompareTag ("Vehicle")) {
				Vehicle v = other.transform.GetComponent<Vehicle> ();
				if (v == null && other.transform.parent != null)
					v = other.transform.parent.GetComponent<Vehicle> ();
				
				if (v != null) {
					v.objGloInf.killWithBoost (Gval.GLOBALTYPE.Horseshoe, transform.position, myRigidbody.velocity.magnitude, false, Gval.DEATHEFFECTTYPE.NONE);
					destroyObject ();
				} else {
					DmgObj dmgO = other.transform.GetComponent<DmgObj> ();
					if (dmgO != null) {
						destroyObject ();
					}
				}
			}
		} else
			destroyObject ();	
	}
	void knockOutVehicle()
	{
		
	}
	/// <summary>
	/// Turns the projectile into a falling solid body so it drops where it hit, then removes it one
	/// second later.
	/// </summary>
	void destroyObject()
	{
		myRigidbody.useGravity = true;
		myRigidbody.isKinematic = false;
		myCollider.isTrigger = false;
		moveObject = false;
		Destroy (gameObject, 1f);
	}

	void FixedUpdate()
	{
		// VelocityChange ignores mass and adds speed to the velocity every step, so with speed 10
		// the velocity grows by 10 per step, less any drag.
		if (moveObject)
			myRigidbody.AddRelativeForce (Vector3.forward * speed, ForceMode.VelocityChange);
	}
}
