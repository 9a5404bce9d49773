/*
 * Drives a falling whale with physics and ends its fall in a one-time ground slam. While airborne,
 * FixedUpdate pushes it down and pitches it forward. Once a one-second wait has passed, Update
 * starts the landing animation below height 5 and marks it landed below height 1, after which
 * FixedUpdate pushes it forward instead. Its first terrain contact after the wait runs
 * slamOnGroundEffect once. That effect spawns a buff, plays a sound, hits enemies through
 * slamCallback, shakes the camera and harms the player according to distance. Entering a
 * "random"-tagged trigger switches it to leaving, which takes priority over both other movement
 * modes.
 */
using UnityEngine;

public class FlyingWhale : MonoBehaviour {

	#region fields
	public Transform slamBuff;

	private Rigidbody myRigidbody;
	private Transform myTransform;
	private bool landed;
	private bool leaving;
	/// <summary>
	/// Rigidbody rotation at the moment leaving starts; FixedUpdate measures further turning
	/// against it.
	/// </summary>
	private Quaternion divingRotation;

	/// <summary>
	/// Counts down from 1 second until landing. Both the landing checks and the ground slam wait
	/// until it drops below zero, so contacts right after spawning are ignored.
	/// </summary>
	private float startCheckLandingTime = 1f;
	private bool buffInstantiated;
	private bool startLandingAnimation;

	private Animator anim;

	#endregion


	#region unity methods
	private void Start () 
	{
		myRigidbody = GetComponent<Rigidbody>();
		myTransform = transform;

		anim = GetComponent<Animator> ();
		anim.SetBool ("jump", true);
	}

	private void Update()
	{
		if (landed == false) 
		{
			startCheckLandingTime -= Time.deltaTime;

			if (startCheckLandingTime < 0f) 
			{
				// startLandingAnimation ensures the "land" trigger fires only once, even though
				// the whale stays below height 5 for many frames.
				if (myTransform.position.y < 5f && startLandingAnimation == false) 
				{
					anim.SetTrigger ("land");
					anim.SetBool ("jump", false);
					startLandingAnimation = true;
				}

				if (myTransform.position.y < 1f) 
				{
					landed = true;
				}
			}
		}
	}


	private void FixedUpdate()
	{
		if (leaving) 
		{
			// Pitches at 140 degrees per second while pushing forward, and stops once the rotation
			// is 90 degrees from divingRotation. That takes about 0.64 s (90 / 140).
			if (Quaternion.Angle (divingRotation, myRigidbody.rotation) < 90) 
			{
				myRigidbody.rotation = myRigidbody.rotation * Quaternion.Euler (140f * Time.deltaTime, 0, 0);
				myRigidbody.AddRelativeForce (Vector3.forward*220000f);
			}
		}
		else if (landed) 
		{
			myRigidbody.AddRelativeForce (Vector3.forward*200000f);
		}
		else 
		{
			// Airborne state: a constant downward force plus a 40 degrees per second nose-down
			// pitch.
			myRigidbody.AddForce (Vector3.down * 140000f);
			myRigidbody.rotation = myRigidbody.rotation * Quaternion.Euler (40f * Time.deltaTime, 0, 0);
		}
	}


	private void OnCollisionEnter(Collision collision)
	{
		if (collision.transform.CompareTag ("Terrain") && startCheckLandingTime < 0f && buffInstantiated == false) 
		{
			slamOnGroundEffect ();
			buffInstantiated = true;
		}
	}

	private void OnTriggerEnter (Collider other) 
	{
		if (other.CompareTag ("random")) 
		{
			leaving = true;
			divingRotation = myRigidbody.rotation;
		}
	}
	#endregion


	#region Methods
	private void slamCallback( ObjectGlobalInfo ogi )
	{
		float dis = Vector3.Distance( myTransform.position, ogi.myTransform.position );
		Vector3 dirFromSelfToThat = ogi.myTransform.position - myTransform.position;
		dirFromSelfToThat.Normalize();

		bool die = false;

		// Only enemies within 1.8 units that have an Enemy component are flattened. Everything
		// else in the slam circle is knocked out along the direction pointing away from the whale.
		if( dis < 1.8f )
		{
			Enemy enemyScript = ogi.GetComponent<Enemy>();
			if( enemyScript != null )
			{
				enemyScript.flattenObject( Gval.GLOBALTYPE.None, false );
				die = true;
			}
		}
		if( die == false )
			ogi.knockout( false, ogi.getRagdollExtraForce(), dirFromSelfToThat, 30f, Gval.DEATHEFFECTTYPE.PLAYERHIT );
	}
	

	private void slamOnGroundEffect()
	{
		// The buff is placed at ground height (y = 0) directly under the whale.
		Instantiate( slamBuff, new Vector3( myTransform.position.x, 0, myTransform.position.z ), Quaternion.Euler(-90,0,0) );
		
		float boostRange = 15f;
		
		GloFu.playAudioInSpot( myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_smackdown_massive), 1f );
		
		GloFu.killEnemiesWithBoost_circle( myTransform.position, boostRange, false, Gval.GLOBALTYPE.None, slamCallback );
		
		if( GlobalController.activeCameraShaker != null )
			GlobalController.activeCameraShaker.shakeCamera( 0.3f, 1.5f, 4f, 4f, true, myTransform );
		
		if( Gval.player != null )
		{
			float dist = Vector3.Distance( Gval.player.position, myTransform.position );
			
			// Distance bands: under 3 units kills the player, 3 to 5 throws them with force 6000,
			// and 5 to 10 with force 3000. At 10 or more units nothing happens. For example, a
			// distance of 4 gives the 6000 throw.
			if( dist < 3f ) // VERY NEAR!
			{
				Gval.playerController.killPlayer( Gval.KILLTYPE.NONE );
			}
			else if( dist < 5f ) // NEAR!
			{
				Gval.playerController.trySendFlying( (Gval.player.position - myTransform.position).normalized, 6000f, 1f );
			}
			else if( dist < 10f ) // FARAWAY!
			{
				Gval.playerController.trySendFlying( (Gval.player.position - myTransform.position).normalized, 3000f, 1f );
			}
		}
	}
	#endregion


}
