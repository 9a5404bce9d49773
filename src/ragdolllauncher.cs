/*
 * Every six seconds, on a coin flip, spawns a ragdoll, shoves its spine forward and destroys it
 * five seconds later.
 */
using UnityEngine;
using System.Collections;

public class ragdolllauncher : MonoBehaviour
{
	public Transform ragdoll;

	// Use this for initialization
	void Start()
	{
		StartCoroutine( "launchRagdoll" );
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	IEnumerator launchRagdoll() {
		while( true ) {
			if( Random.Range( 0, 2 ) == 1 ) {
				Transform o = Instantiate(ragdoll, transform.position, transform.rotation);
				o.FindChild("Armature").FindChild("pelvis").FindChild("spine").GetComponent<Rigidbody>().AddRelativeForce( Vector3.forward * 40000 );
				Destroy( o.gameObject, 5f );
			}
			yield return new WaitForSeconds( 6f );
		}
	}
}
