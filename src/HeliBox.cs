/*
 * Carries a vehicle away once it enters the trigger. The vehicle is parented to this box, the
 * box's Animator is set to close, and a coroutine lifts the box and returns it. The canPickUp flag
 * blocks any second pickup until that coroutine has finished.
 */
using UnityEngine;
using System.Collections;

public class HeliBox : MonoBehaviour {

	private Animator anim;
	private Transform myTransform;
	private bool canPickUp = true;

	// Use this for initialization
	private void Start () {
		myTransform = transform;
		anim = GetComponent<Animator>();
	}

	private void OnTriggerEnter (Collider collider) {
		if (!collider.CompareTag("Vehicle"))
			return;
		if (!canPickUp)
			return;
		canPickUp = false;
		// This local shadows the anim field, so the box's own Animator is reached through
		// this.anim below.
		TankAnimator anim =  collider.transform.root.GetComponent<TankAnimator>() ;
		anim.dontMove = true;
		// The world position is kept, so the vehicle rides along as the box moves.
		anim.transform.SetParent(myTransform, true);
		Destroy(collider.gameObject, 3f);
		this.anim.SetBool("close" ,true);
		StartCoroutine(pickUp());
	}

	private IEnumerator pickUp() {
		Vector3 startPos = myTransform.position;
		Vector3 raiseUpPos = myTransform.position;
		raiseUpPos.y += 30f;
		float raiseTimePassed = 0;
		while (raiseTimePassed < 2f) {
			// The Slerp fraction goes from 0 to 1 over two seconds, lifting the box 30 units.
			myTransform.position = Vector3.Slerp(startPos, raiseUpPos, raiseTimePassed / 2f);
			raiseTimePassed += Time.deltaTime;
			yield return null;
		}
		anim.SetBool("close" ,false);
		while (Vector3.Distance(myTransform.position, startPos) > 0.1f) {
			// This eases back by a fraction of the remaining distance each frame, and stops within
			// 0.1 units of the start.
			myTransform.position = Vector3.Slerp(myTransform.position, startPos, Time.deltaTime * 2f);
			yield return null;
		}
		canPickUp = true;
	}
}
