/*
 * Knocks this wall and an optional child over when an object named Avab(Clone) hits it, and
 * reports one destroyed log wall to the challenge score.
 */
using UnityEngine;

public class LevelAvalancheBlockade : MonoBehaviour
{
	public Rigidbody collapseChild;
	private Rigidbody myRigidbody;
	private bool knockedDown;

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
		// Only the first matching collision pushes the wall and updates the challenge.
		if( !knockedDown && collision.transform.name == "Avab(Clone)" ) {
			knockedDown = true;
			KnockDownObject();
		}
	}
}
