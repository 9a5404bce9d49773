/*
 * Controls a boss that waits for bossRunning, falls into the arena and then runs between random
 * points of runArea until a player collision brings its health to zero. mainRoutine sequences the
 * intro: it drops the boss to height zero, plays the fall layer, waits for BossHasLanded, then
 * enables physics and starts an AIMover path. From then on, FixedUpdate pushes the rigidbody
 * forward and steers it toward targetPosition. NewTargetPosition picks the next point and is also
 * triggered by the AIMover PATHTARGETING callback. Death turns the boss into a ragdoll and reports
 * the challenge.
 */
using UnityEngine;
using System.Collections;

public class GentlemanBoss : MonoBehaviour {

	public delegate void movementRespond(Gval.MOVEMENTRESPONSE resp);

	public rangedPosition runArea;
	public bool bossRunning;
	public bool killed;
	float checkOutOfAreaInterval = 0.5f;
	float turnspeed = 1f;
	[System.NonSerialized]
	public AIMover myAIMover;
	[System.NonSerialized]
	public ObjectGlobalInfo objGloInf;
	Rigidbody myRigidbody;
	Transform myTransform;
	Animator anim;
	Vector3 targetPosition;
	float speed;
	float sameTargetTime = 0f;
	bool bossHasLanded = false;

	public float debugDist = 555f;
	float randomLaughAudioTime = 5f;

	// Use this for initialization
	void Awake () 
	{
		myTransform = transform;
		myRigidbody = GetComponent<Rigidbody>();
		anim = GetComponent<Animator>();
		myAIMover = GetComponent<AIMover>();
		objGloInf = GetComponent<ObjectGlobalInfo>();
		speed = objGloInf.myCharacterInfo.speed;
		turnspeed = objGloInf.myCharacterInfo.rotationSpeed;
		// Lets AIMover report path results back to movementResponse.
		myAIMover.myAIMoverRespond = new Gval.movementRespond(movementResponse);

	}
	
	void Start ()
	{
		StartCoroutine("mainRoutine");
	}

	// Update is called once per frame
	void Update () 
	{

		randomLaughAudioTime -= Time.deltaTime;

		if (randomLaughAudioTime < 0)
		{
			GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_boss_arcticboss_laughter), 1f);
			// The int overload is used, so the next laugh comes after a whole number of seconds
			// from 5 to 14.
			randomLaughAudioTime = Random.Range(5, 15);
		}
	}

	void FixedUpdate()
	{
		if (bossRunning)
		{
			bool targetOutOfArea = false;
			sameTargetTime += Time.deltaTime;
			// The range check runs only every 0.5 s, and between checks targetOutOfArea stays
			// false.
			checkOutOfAreaInterval -= Time.deltaTime;
			if (checkOutOfAreaInterval < 0)
			{
				if (Vector3.Distance(runArea.transform.position, myTransform.position) > runArea.maxRange)
				{
					targetOutOfArea = true;
				}
				checkOutOfAreaInterval = 0.5f;
			}

			myRigidbody.AddRelativeForce(Vector3.forward * speed, ForceMode.Force);

			float playerDist = Vector3.Distance(targetPosition, myTransform.position);
			debugDist = playerDist;
			// A new target is chosen when the boss is within 1 unit of the current one, when it
			// strays beyond maxRange of the area centre, or after 4 s spent on the same point.
			if (playerDist < 1f || targetOutOfArea || sameTargetTime > 4f)
			{
				NewTargetPosition();
			}

			// Turns only in yaw. With rotationSpeed 10 and a 0.02 s step, the slerp covers 3 % of
			// the remaining angle per step.
			myRigidbody.rotation = Quaternion.Slerp(myRigidbody.rotation, Quaternion.LookRotation(new Vector3(targetPosition.x, myRigidbody.position.y, targetPosition.z) - myRigidbody.position), Time.deltaTime * turnspeed * 0.15f);
		}
	}

	public void UpdateHealth(int dec)
	{
		// dec is added, so damage is passed as a negative number, as with the -100 from a player
		// hit.
		objGloInf.Health += dec;
		if (objGloInf.myCharacterInfo.deathClips.Length > 0)
		{
			GloFu.playAudioInSpot(myTransform.position, objGloInf.myCharacterInfo.deathClips, 1f);
		}
		else
		{
			GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_hit_bump01), 1f);
		}
		
		if (objGloInf.Health <= 0)
		{

			Vector3 lastPos = myTransform.position;
			killed = true;
			// From here on, levelController.theBoss refers to the ragdoll's spine rather than this
			// object.
			Transform bossRagdoll = ObjectToRagdoll.TurnObjectToRagdollNoDisable(myTransform, null, Vector3.down, true);
			Gval.levelController.theBoss = bossRagdoll.GetComponent<ObjectGlobalInfo>().spine;
			GloFu.playAudioInSpot(myTransform.position, objGloInf.myCharacterInfo.deathClips, 1f);
			GloFu.stopActions = true;
			GloFu.challengeCompletionAndKeyUpdate(myTransform, lastPos, Gval.CHALLENGETYPE.DefeatArcticBoss);

		}
	}


	IEnumerator mainRoutine()
	{

		while(!bossRunning)
		{
			yield return null;
		}

		myTransform.position = new Vector3(myTransform.position.x, 0f, myTransform.position.z);

		anim.SetLayerWeight(1, 1f);
		anim.SetTrigger("fall");

		while(!bossHasLanded)
		{
			yield return null;
		}
		anim.SetLayerWeight(1, 0f);
		myRigidbody.isKinematic = false;
		anim.SetTrigger("run");
		anim.SetFloat("walkspeed", 1f);

		targetPosition = runArea.getRandomPositionInsideArch();
		// A random point within 0.1 of the world origin is treated as no result and replaced by
		// the area centre.
		if (targetPosition.magnitude <= 0.1f)
		{
			targetPosition = runArea.transform.position;
		}

		myAIMover.startPathFindRoutine(targetPosition, Gval.MOVEMENTRESPONSE.PATHTARGETING);

			
		while (!killed)
		{
			yield return null;
		}

	}

	public void movementResponse(Gval.MOVEMENTRESPONSE resp)
	{
		if (resp == Gval.MOVEMENTRESPONSE.PATHTARGETING)
		{
			NewTargetPosition();
		}
	}

	void NewTargetPosition()
	{
		targetPosition = runArea.getRandomPositionInsideArch();

		myAIMover.stopMovement(false, false);
		myAIMover.startPathFindRoutine(targetPosition, Gval.MOVEMENTRESPONSE.PATHTARGETING);
		sameTargetTime = 0f;
	}

	void OnCollisionEnter(Collision collision)
	{
		// Collisions during the intro, before bossRunning is set, do no damage.
		if (!bossRunning)
		{
			return;
		}
		if (collision.transform.CompareTag("Player"))
		{
			HandleCollision_Player(collision);
		}
	}

	void HandleCollision_Player(Collision collision)
	{
		UpdateHealth(-100);
	}

	public void BossHasLanded()
	{
		bossHasLanded = true;
	}
}
