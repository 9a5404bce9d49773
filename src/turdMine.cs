/*
 * Spins a mine that slows from 1000 degrees per second toward rotationSpeedEnd over its lifetime.
 * It grows while it throws numPoosToShoot pieces at even intervals, then plays its explosion and
 * removes itself when the lifetime ends. The spin speed at each throw sets how hard the piece is
 * flung and spun.
 */
using UnityEngine;

public class turdMine : MonoBehaviour
{
	public Transform[] flyingPoos;
	public Vector3 enlargeVector = new Vector3( 0.02f, -0.1f, 0.02f );
	[System.NonSerialized]
	public float lifeTimeStart = 6f, rotationSpeedEnd;
	[System.NonSerialized]
	public int numPoosToShoot = 3;
	public const float rotationSpeedStart = 1000f;
	private int flyingPoosLength;
	private Transform myTransform;
	private Vector3 scaleMax;
	private Animator anim;
	private float rotationSpeedCurr, pooInstInterval;
	private bool destroyTriggered;
	private int flyingPooIndex;
	private float timeAlive;
	private int numPoosShot;

	void Start()
	{
		myTransform = transform;
		// Growth stops once x exceeds the original by 80 steps, which is 1.6 with the default
		// enlargeVector.
		scaleMax = myTransform.localScale + enlargeVector * 80;
		anim = GetComponent<Animator>();
		flyingPoosLength = flyingPoos.Length - 1;
		// With the defaults, (6 - 2) / 3 gives a throw about every 1.33 seconds, so all throws
		// finish two seconds before the end.
		pooInstInterval = ( lifeTimeStart - 2 ) / numPoosToShoot;
	}
	
	void Update()
	{
		timeAlive += Time.deltaTime;
		rotationSpeedCurr = Mathf.Lerp( rotationSpeedStart, rotationSpeedEnd, timeAlive / lifeTimeStart );
		myTransform.Rotate( new Vector3( 0, Time.deltaTime * rotationSpeedCurr, 0 ) );
		float distanceTillDestroy = lifeTimeStart - timeAlive;
		
		if( numPoosShot < numPoosToShoot ) {
			pooInstInterval -= Time.deltaTime;
			if( myTransform.localScale.x < scaleMax.x ) {
				myTransform.localScale += enlargeVector;
			}
			if( pooInstInterval < 0 ) {
				Transform spawnedObject = Instantiate(flyingPoos[flyingPooIndex], myTransform.position, myTransform.rotation);
				spawnedObject.GetComponent<Collider>().enabled = true;
				spawnedObject.localScale = flyingPoos[flyingPooIndex].lossyScale;
				numPoosShot++;
				Destroy( spawnedObject.gameObject, 5f );
				
				Vector3 giveAwayPos;
				// Each throw advances 1080 / numPoosToShoot degrees. With three throws that is a
				// full turn, so each piece leaves along the same world direction.
				float rotationCalc = 1080f / numPoosToShoot * numPoosShot * Mathf.Deg2Rad;
				float blowPower = rotationSpeedCurr / 80f;
				giveAwayPos = new Vector3( Mathf.Cos( rotationCalc ), Random.Range( 0.1f, 0.25f ), Mathf.Sin( rotationCalc ) );
				
				Rigidbody spawnedRigidbody = spawnedObject.GetComponent<Rigidbody>();
				spawnedRigidbody.isKinematic = false;
				spawnedRigidbody.AddForce( giveAwayPos * blowPower, ForceMode.Impulse );
				spawnedRigidbody.AddTorque( -Vector3.up * rotationSpeedCurr / 40, ForceMode.Impulse );

				
				flyingPooIndex++;
				if( flyingPooIndex > flyingPoosLength ) {
					flyingPooIndex = 0;
				}
				pooInstInterval = ( lifeTimeStart - 2 ) / numPoosToShoot;
			}
		} else {
			if( !destroyTriggered ) {
				anim.SetTrigger( "exp" );
				destroyTriggered = true;
			}
			// The explosion starts after the last throw, but removal waits until the lifetime is
			// up.
			if( distanceTillDestroy < 0 ) {
				Destroy( gameObject );
			}
		}
	}
}
