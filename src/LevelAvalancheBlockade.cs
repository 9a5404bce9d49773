/*
 * Knocks this wall and an optional child over when an object named Avab(Clone) hits it, and
 * reports one destroyed log wall to the challenge score.
 */
using UnityEngine;

public class LevelAvalancheBlockade : MonoBehaviour
{
	public Rigidbody collapseChild;
	private Rigidbody myRigidbody;

	void Awake()
	{
		myRigidbody = GetComponent<Rigidbody>();
	}

	void KnockDownObject() {
		myRigidbody.isKinematic = false;
		myRigidbody.AddForce( -Vector3.forward * 150f + Vector3.up * 25f, ForceMode.Impulse );
		if( collapseChild != null ) {
			collapseChild.isKinematic = false;
			collapseChild.AddForce( -Vector3.forward * 100f + Vector3.up * 25f, ForceMode.Impulse );
		}

		ScoreCounter.instance.updateChallenge( Gval.CHALLENGETYPE.DestroyLogWall, Gval.playerController.myGlobInfo.globalType, 1, false );
	}

	void OnCollisionEnter( Collision collision )
	{
		// Every matching collision repeats the push and the challenge update.
		if( collision.transform.name == "Avab(Clone)" ) {
			KnockDownObject();
		}
	}
}
