/*
 * Pushes a cannonball up for 2.5 seconds, then moves it to uplandPosition with velocity cleared
 * and pushes it gently down while a ground shadow follows it.
 */
using UnityEngine;

public class BigGunCannonBall : MonoBehaviour {

	public Transform landingShadow;
	[System.NonSerialized] public Vector3 uplandPosition;
	Rigidbody myRigidbody;
	Transform shadow;
	bool goingUp = true;
	float landingTime = 2.5f;

	void Awake()
	{
		myRigidbody = GetComponent<Rigidbody> ();
		// The shadow is the second child, hidden until the drop starts.
		shadow = transform.GetChild (1);
		shadow.gameObject.SetActive (false);
	}
	
	void FixedUpdate () 
	{
		landingTime -= Time.deltaTime;
		if (landingTime < 0 && goingUp) {
			myRigidbody.position = uplandPosition;
			goingUp = false;
			myRigidbody.velocity = Vector3.zero;
			shadow.gameObject.SetActive (true);
		}
		if (goingUp)
			myRigidbody.AddForce (Vector3.up * 100);
		else
			myRigidbody.AddForce (Vector3.down);
	}
	/// <summary>
	/// Sets the shadow position and size.
	/// </summary>
	void LateUpdate()
	{
		shadow.position = new Vector3 (myRigidbody.position.x, 0.1f, myRigidbody.position.z);
		shadow.rotation = Quaternion.Euler (0, 90, 0);
		float bal = myRigidbody.position.y;
		if (bal > 40)
			bal = 20;
		// Lower balls cast bigger shadows: y = 5 gives (20 - 5) / 30 = 0.5, and above 40 height is
		// treated as 20, giving scale 0.
		shadow.localScale = Vector3.one * ((20-bal) / 30);
	}
}
