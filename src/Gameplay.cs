/*
 * Several independent Unity behaviours drive scene objects, and most of them read the shared
 * player through Gval.player and Gval.playerController. Objects yaw toward a target or toward the
 * player, and a child trigger relays hits to weakDesertEdge, which shakes and then drops its
 * pieces. A spawnarea flattens when the player's killcheck collider or a thrown rock enters it,
 * reports two challenge updates to ScoreCounter, and pops back up after downTime, kicking off any
 * rock still on top. The tornado wanders inside a ranged area and bends a detached chain of nodes.
 * It pulls in the player, characters and rocks, then throws them. MultiKeyDictionary nests an
 * inner dictionary under each outer key and creates it on first read.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Yaws toward target while one is set, otherwise toward Gval.player; after a frame of steering
/// toward target, the next frame drops the target once it lies within 3 units sideways of the local
/// forward axis.
/// </summary>
public class rotateTowardsTarget: MonoBehaviour 
{
	Transform myTransform;
	public Transform target;
	public bool useAngleRotation;
	public float turnSpeed = 10;
	/// <summary>
	/// Starts true so the sideways check at the top of Update is skipped until a frame has actually
	/// steered toward target.
	/// </summary>
	public bool onTarget = true;

	void Start () 
	{
		myTransform = transform;
	}

	void Update () 
	{
		if(!onTarget)
		{
			// InverseTransformPoint puts the target in local space, so x is its sideways offset; a
			// target at local (2, 0, 10) gives 2 < 3, so it is cleared and the same frame already
			// turns toward the player.
			float xDiff = target != null ? Mathf.Abs(myTransform.InverseTransformPoint(target.position).x) : 0f;
			if(xDiff < 3)
			{
				target = null;
				onTarget = true;
			}
		}
		if(target != null)
		{
			if(!useAngleRotation)
			{
				Vector3 targetDir = target.position - myTransform.position;
				// Zeroing y keeps the rotation about the vertical axis only, so the object never
				// pitches toward a target above or below it.
				targetDir = new Vector3 (targetDir.x,0,targetDir.z);
				// Slerp closes a fraction of the remaining angle each frame, at half the rate used
				// for the player: turnSpeed 10 at 60 fps gives about 0.083, roughly 8% per frame.
				myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(targetDir), Time.deltaTime * turnSpeed* 0.5f);
			}
			else
			{
				Vector3 dirToAdjust= (target.position - myTransform.position).normalized;
				// The dot with right is the sine of the horizontal bearing: a target 90° to the
				// right gives 1, so turnSpeed 10 turns 10° per second, easing to zero as the
				// object lines up. A target straight behind gives 0 and no turn.
				float angle = Vector3.Dot(dirToAdjust, myTransform.right);
				myTransform.Rotate(Vector3.up * angle * Time.deltaTime * turnSpeed,Space.Self);
			}
			// Arms the clearance check for the next frame.
			onTarget = false;
		}
		else
		{
			if(Gval.player != null)
			{
				if(!useAngleRotation)
				{
					Vector3 targetDir = Gval.player.position- myTransform.position;
					targetDir = new Vector3 (targetDir.x,0,targetDir.z);
					myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(targetDir), Time.deltaTime * turnSpeed);
				}
				else
				{
					Vector3 dirToAdjust= (Gval.player.position - myTransform.position).normalized;
					float angle = Vector3.Dot(dirToAdjust, myTransform.right);
					myTransform.Rotate(Vector3.up * angle * Time.deltaTime * turnSpeed,Space.Self);
				}
			}
		}
	}
}

/// <summary>
/// Relays trigger hits on a child collider to the weakDesertEdge on its direct parent, which must
/// exist when Start runs.
/// </summary>
public class sendTriggerEventToParent : MonoBehaviour
{
	weakDesertEdge weakDesertEdgeScript;

	void Start() 
	{
		weakDesertEdgeScript = transform.parent.GetComponent<weakDesertEdge>();
	}

	void OnTriggerEnter(Collider collider)
	{
		// Only killcheck and Hunter tags start the collapse; all other colliders are ignored.
		if(collider.CompareTag("killcheck") || collider.CompareTag("Hunter"))
		{
			weakDesertEdgeScript.triggerFallDown();
		}
	}
}
/// <summary>
/// Forces the camera's projection aspect to w / h whatever the screen shape is, so 16 by 9 gives
/// about 1.778; h must be non-zero.
/// </summary>
public class setAspect : MonoBehaviour
{
	public float w = 16f;
	public float h = 9f;

	void Awake ()
	{
		// set the desired aspect ratio
		float targetaspect = w / h;

		// obtain camera component so we can modify its viewport
		Camera camera = GetComponent<Camera> ();
		// Setting aspect overrides Unity's automatic screen-based aspect until ResetAspect is
		// called; the viewport rect is left unchanged.
		camera.aspect = targetaspect;
	}
}

/// <summary>
/// OnEnable runs before Start on first activation, so the challenge-based choice is made first, and
/// Start can then still hide the button on the GameOver screen.
/// </summary>
public  class skipButton : MonoBehaviour 
{
	void Start()
	{
		if(ProgressPanelsV2.instance.currentMenuScreen == ProgressPanelsV2.MenuScreen.GameOver)
		{
			gameObject.SetActive(false);
		}
	}

	void OnEnable ()
	{
		// Challenges with an id above 6 hide the button; ids 6 and below keep it visible for the
		// current theme and level.
		if(ChallengeUpdater.instance.returnChallengeSet(GlobalController.currentThemeIndexValue,GlobalController.currentLevelIndexValue).challengeId > 6)
		{
			gameObject.SetActive(false);
		}
		else
		{
			gameObject.SetActive(true);
		}
	}
}
/// <summary>
/// Caches the slip configuration for surfaceType once in Start; the field is not serialized, so it
/// keeps its default value until Start has run.
/// </summary>
public class slipSurface : MonoBehaviour 
{
	[System.NonSerialized] public GeneralConfigsAsset.SlipSurfaceConfig mySlipValues;
	public GeneralConfigsAsset.SURFACETYPE surfaceType;

	void Start()
	{
		mySlipValues = ResLoad.instance.generalConfigsAsset.getSurfaceValues( surfaceType);
	}
}
/// <summary>
/// Keeps a particle trail just ahead of the player, facing the same way, and emits only while the
/// player is alive and moving; LateUpdate runs after that frame's Update movement.
/// </summary>
public class snowbuffupdater : MonoBehaviour
{
	Transform myTransform;
	public float targetForwardDist = 1f;
	ParticleSystem partsysTrail;
	int zeroCounter  =0;
	void Start ()
	{
		myTransform = transform;
		partsysTrail = myTransform.GetComponent<ParticleSystem>();
	}
	
	void LateUpdate ()
	{
		if(Gval.player != null)
		{
			// The particle system sits on this same object, so this rotation also orients the
			// trail.
			partsysTrail.transform.rotation = Gval.player.rotation;

			// Play and Stop are called only on a change of state, so emission isn't restarted
			// every frame; the default Stop halts emission but lets live particles finish.
			if(!Gval.playerController.killed && Gval.playerController.actualSpeed > 0.7f)
			{
				if(!partsysTrail.isPlaying)
				{
					partsysTrail.Play();
				}
			}
			else
			{
				if(partsysTrail.isPlaying)
				{
					partsysTrail.Stop();
				}
			}
			// A player at the origin facing +z with targetForwardDist 1 puts the trail at (0, 1,
			// 1).
			myTransform.position = new Vector3(Gval.player.position.x,Gval.player.position.y,Gval.player.position.z) + Gval.player.forward*(targetForwardDist) + Gval.player.up * 1f;
		}
	}
}
/// <summary>
/// Start and Update also run in the editor, so spawnsList is rebuilt there as well as in play.
/// </summary>
[ExecuteInEditMode]
public class spawnarea : MonoBehaviour 
{
	public ParticleSystem smokeBuff;
	public bool collapsable;
	public Transform extraSpawnObject;
	[Range(0,100)]public float weight = 20;
	public List<Vector3> spawnsList = new List<Vector3>();
	/// <summary>
	/// Number of spawn points per axis: x and z are used in 3D mode and x and y in 2D, so the
	/// default z of 0 makes a 3D list empty.
	/// </summary>
	public Vector3 spawnPointsPerAxel = new Vector3(5,1,0);
	public bool isGame2D = true;
	public bool available  =true;
	public float downTime = 7;

	float currentDownTime;
	Vector3 defaultScale;
	Transform myTransform;
	Transform rockSittingOnTop;
	Transform myModel;
	ObjectGlobalInfo myGlobalInfo;
	/// <summary>
	/// Half the model's x width, used as the radius within which a rock still counts as sitting on
	/// top.
	/// </summary>
	float approxSize = 1;

	void Start () 
	{

		myTransform = transform;
		// GetComponentsInChildren includes this object itself, so the first renderer found
		// anywhere in the hierarchy becomes the model that collapses.
		MeshRenderer[] rendererList = myTransform.GetComponentsInChildren<MeshRenderer>();
		if(rendererList.Length  == 0)
		{
			myModel = myTransform;
		}
		else
		{
			myModel = rendererList[0].transform;
		}
		myGlobalInfo = GetComponent<ObjectGlobalInfo>();
		if(myModel == null)
		{
			myModel = myTransform;
		}
		defaultScale = myModel.localScale;
		// Needs a Renderer on the model; a model 4 units wide gives 2.
		approxSize = myModel.GetComponent<Renderer>().bounds.extents.x;
		updateValues();
	}

	void Update()
	{
		// The countdown runs only while collapsed; reaching downTime restores the full depth and
		// clears the smoke.
		if(collapsable && !available)
		{
			currentDownTime += Time.deltaTime;
			if(currentDownTime > downTime)
			{
				GloFu.playAudioInSpot(myTransform.position,ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_tentup),2f);
				myModel.localScale = defaultScale;
				available = true;
				if(smokeBuff != null)
				{
					smokeBuff.Stop();
				}
				if(rockSittingOnTop != null)
				{
					// A rock that has rolled further than approxSize from the centre is just
					// forgotten, not launched.
					if(Vector3.Distance(myTransform.position,rockSittingOnTop.position) < approxSize)
					{
						Rigidbody rigib = rockSittingOnTop.GetComponent<Rigidbody>();
						Vector3 sideDir = GloFu.returnRandomFloatinPointBasedDirection(new Vector3(2,0,2));
						// Scaling by mass gives light and heavy rocks the same acceleration: 700
						// up and 500 sideways per unit of mass, plus a matching spin.
						rigib.AddForce(Vector3.up * rigib.mass * 700 + sideDir * rigib.mass * 500);
						rigib.AddTorque(sideDir * rigib.mass * 200);
					}
					rockSittingOnTop = null;
				}
			}
		}
	}
	void OnTriggerEnter(Collider collider)
	{
		// Player hits pass the player's own type as the breaker.
		if(collider.transform.CompareTag("killcheck") && collapsable)
		{
			collapse(Gval.playerController.myGlobInfo.globalType);
		}
		if(collider.transform.CompareTag("ThrowRock") && collapsable)
		{
			ObjectGlobalInfo objInfo = collider.gameObject.GetComponent<ObjectGlobalInfo>();
			Gval.GLOBALTYPE infoGlobalType = Gval.GLOBALTYPE.None;
			if(objInfo != null)
			{
				infoGlobalType = objInfo.globalType;
			}
			collapse(infoGlobalType);
			// Stored even when the area was already down, so a rock landing on a flattened
			// structure is launched when it pops up; a later rock replaces an earlier one.
			rockSittingOnTop = collider.transform;
		}
	}
	/// <summary>
	/// Does nothing while already down. Otherwise it flattens the model's local z to 0.1, restarts
	/// the timer, and reports one unit to both challenge types, with this object's type and the
	/// breaker's type.
	/// </summary>
	public void collapse(Gval.GLOBALTYPE breaker)
	{
		if(!available)
		{
			return;
		}		
		available = false;
		currentDownTime = 0f;
		myModel.localScale = new Vector3(myModel.localScale.x,myModel.localScale.y,0.1f);
		if(smokeBuff != null)
		{
			smokeBuff.Play();
		}
		GloFu.playAudioInSpot(myTransform.position,ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_tentdown),2f);
		Gval.GLOBALTYPE infoGlobalType = Gval.GLOBALTYPE.None;
		if(myGlobalInfo != null)
		{
			infoGlobalType = myGlobalInfo.globalType;
		}
		ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.DisableSpawnArea,Gval.playerController.myGlobInfo.globalType,1f,false,infoGlobalType,breaker);
		ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.KnockDownStructure,Gval.playerController.myGlobInfo.globalType,1f,false,infoGlobalType,breaker);
	}

	/// <summary>
	/// Rescales the weights of every object sharing this tag so they sum to 100: weights 10 and 30
	/// become 25 and 75. Every tagged object needs a spawnarea, and weights that all equal 0 give
	/// NaN.
	/// </summary>
	void updateWeightedValues()
	{
		GameObject[] spawnAreas = GameObject.FindGameObjectsWithTag(myTransform.tag);
		float weightSum  =0;
		int len =spawnAreas.Length;
		for (int i = 0; i < len; i++) 
		{
			weightSum += spawnAreas[i].GetComponent<spawnarea>().weight;
		}
		for (int i = 0; i < len; i++) 
		{
			spawnAreas[i].GetComponent<spawnarea>().weight = spawnAreas[i].GetComponent<spawnarea>().weight/weightSum * 100;
		}
	}

	/// <summary>
	/// Builds an evenly spaced grid strictly inside the model's bounds: x from 0 to 6 with 5 points
	/// gives a step of 1 and points at 1 to 5, never on the edges. 2D mode spans x and y at this
	/// object's z; 3D mode spans x and z at its y.
	/// </summary>
	void updateValues()
	{
		spawnsList.Clear();
		Renderer rendererComp =null;
		rendererComp = myModel.GetComponent<Renderer>();
		if(!isGame2D)
		{
			float xDif = Mathf.Abs(rendererComp.bounds.max.x - rendererComp.bounds.min.x )/(spawnPointsPerAxel.x+1);
			float zDif = Mathf.Abs(rendererComp.bounds.max.z - rendererComp.bounds.min.z )/(spawnPointsPerAxel.z+1);
			int i = 1;
			int j = 1;
			for (; i < spawnPointsPerAxel.x +1; i++) 
			{
				j =1;
				for (; j < spawnPointsPerAxel.z+1; j++) 
				{
					// MoveTowards walks from min toward max by the step and clamps at max, so a
					// point can never pass the far edge.
					spawnsList.Add(new Vector3(Mathf.MoveTowards(rendererComp.bounds.min.x, rendererComp.bounds.max.x, xDif*i),transform.position.y,Mathf.MoveTowards(rendererComp.bounds.min.z,rendererComp.bounds.max.z,zDif*j)));
				}
			}
		}
		else
		{
			float xDif = Mathf.Abs(rendererComp.bounds.max.x - rendererComp.bounds.min.x )/(spawnPointsPerAxel.x+1);
			float yDif = Mathf.Abs(rendererComp.bounds.max.y - rendererComp.bounds.min.y )/(spawnPointsPerAxel.y + 1);
			int i = 1;
			int j = 1;
			for (; i < spawnPointsPerAxel.x +1; i++) 
			{
				j =1;
				for (; j < spawnPointsPerAxel.y+1; j++) 
				{
					spawnsList.Add(new Vector3(Mathf.MoveTowards(rendererComp.bounds.min.x, rendererComp.bounds.max.x, xDif*i),
					Mathf.MoveTowards(rendererComp.bounds.min.y,rendererComp.bounds.max.y,yDif*j),
					transform.position.z));
				}
			}
		}
	}
}
/// <summary>
/// A rigidbody moves forward at 3 units per second and turns to a random heading within ±90° every
/// 4 seconds, or heads back inside the ranged area when it strays past maxRange. Update bends the
/// detached node column and handles captured objects.
/// </summary>
public class tornado : MonoBehaviour
{
	public Transform[] tornadoNodes;
	public Transform tornadoMiddlePoint;
	/// <summary>
	/// Copied from rangedPosition.maxRange in Start; Awake must find rangedPosition on
	/// tornadoMiddlePoint first.
	/// </summary>
	float tornadoMiddlePointMaxDistance;
	rangedPosition rangedPositionScript;
	Transform myTransform,nodeSetTransform;
	Rigidbody myRigibody;
	/// <summary>
	/// Each entry is lerped toward node 3 for 3 seconds and then flung, so tornadoNodes needs at
	/// least four entries.
	/// </summary>
	public List<objectsInTornado> objectsSuckedIn = new List<objectsInTornado>();
	Vector3 headingDirection;
	Quaternion targetRotation;
	Transform playerRagdoll;
	/// <summary>
	/// +1 leans a node forward of its anchor and -1 backward. Nodes 3 to 5 keep the speed, bend and
	/// anchor left by node 2, though their lean isn't halved.
	/// </summary>
	int bendDirection =  1;
	bool rotateBottomHalf;
	float nodeReactionSpeed = 2f;
	/// <summary>
	/// Set to 2 on capture: the first second pulls and tumbles the player, and the last second
	/// tries the throw each frame.
	/// </summary>
	float spinPlayerTime;
	/// <summary>
	/// Starting below zero makes the first in-range FixedUpdate pick a heading at once.
	/// </summary>
	float randomDirTime = -1;
	float checkMiddleDistance = 1f;

	void Awake()
	{
		myTransform = transform;
		myRigibody = GetComponent<Rigidbody>();
		rangedPositionScript = tornadoMiddlePoint.GetComponent<rangedPosition>();
	}

	void Start()
	{
		nodeSetTransform = myTransform;
		int len = tornadoNodes.Length;
		for (int i = 0; i < len; i++) 
		{
			// Unparenting stops the nodes from following the tornado rigidly; Update lerps them
			// after it, which gives the column its lag and bend.
			tornadoNodes[i].SetParent(null);
		}
		tornadoMiddlePointMaxDistance = rangedPositionScript.maxRange;
	}

	void FixedUpdate()
	{
		float tornadoDistFromMiddlePoint = Vector3.Distance(myTransform.position,tornadoMiddlePoint.position);
		if(tornadoDistFromMiddlePoint > tornadoMiddlePointMaxDistance)
		{
			// Past the limit it aims at a fresh point inside the minimum arch, and the timer reset
			// stops a random turn firing right after it comes back in range.
			targetRotation = Quaternion.LookRotation(rangedPositionScript.getRandomPositionInsideMinimumArch() - myTransform.position);
			randomDirTime = 4;
		}
		else
		{
			randomDirTime-= Time.deltaTime;
			if(randomDirTime < 0)
			{
				// Both bounds are int, so the int overload applies and the angle is -90 to 89.
				float randomAngle = UnityEngine.Random.Range(-90,90);
				// Relative to the current rotation, so headings drift rather than snapping to
				// world directions.
				targetRotation = myTransform.rotation * Quaternion.Euler(0,randomAngle,0);
				randomDirTime = 4;
			}
		}
		myRigibody.MovePosition(myRigibody.position + myTransform.forward * Time.deltaTime *3);
		// In FixedUpdate deltaTime is the fixed step, so at 0.02 each step closes 20% of the
		// remaining turn.
		myRigibody.rotation = Quaternion.Slerp(myRigibody.rotation,targetRotation,Time.deltaTime * 10);
	}

	void Update ()
	{
		checkMiddleDistance -= Time.deltaTime;
		if(checkMiddleDistance < 0)
		{
			checkMiddleDistance = 1f;
		}
		int len = tornadoNodes.Length;
		// Reduced by 30 before each node uses it, so node 0 spins at 470° per second and node 5 at
		// 320°.
		float extraSpeed = 500;
		for (int i = 0; i < len; i++) 
		{
			// Lean is half the node's height above the base, halved again for nodes 0 to 2: a node
			// 4 units up among them ends 1 unit ahead of the column.
			float extraForce = Mathf.Abs(tornadoNodes[i].position.y - myTransform.position.y);
			if(i < 3)
			{
				nodeReactionSpeed = 2f;
				extraForce *=0.5f;
				nodeSetTransform = myTransform;
				bendDirection = 1;
			}
			if(i > 5)
			{
				nodeReactionSpeed = 4.5f;
				bendDirection =-1;
				// Nodes past index 5 anchor on node 5 and lean backward, so one 3 units above node
				// 5 aims 1.5 units behind it. Node 5 must exist whenever there are more than six
				// nodes.
				extraForce = Mathf.Abs(tornadoNodes[i].position.y - tornadoNodes[5].position.y);
				nodeSetTransform = tornadoNodes[5];
			}
			extraSpeed -= 30;

			if(rotateBottomHalf)
			{
				if(i < 5)
				{
					// Only x and z chase the anchor, while the node keeps its own height; a higher
					// nodeReactionSpeed makes upper nodes follow faster.
					Vector3 towards = new Vector3(nodeSetTransform.position.x,tornadoNodes[i].position.y,nodeSetTransform.position.z) + myTransform.forward* extraForce/2 *bendDirection;
					tornadoNodes[i].position = Vector3.Lerp(tornadoNodes[i].position,towards,Time.deltaTime *  nodeReactionSpeed);
					tornadoNodes[i].Rotate(Vector3.up* Time.deltaTime * extraSpeed,Space.World);
				}
				else if(i > 4 && i< 8)
				{
					Vector3 towards =  new Vector3(nodeSetTransform.position.x,tornadoNodes[i].position.y,nodeSetTransform.position.z) + myTransform.forward* extraForce/2 *bendDirection;
					tornadoNodes[i].position = Vector3.Lerp(tornadoNodes[i].position,towards,Time.deltaTime *  nodeReactionSpeed);
					tornadoNodes[i].Rotate(Vector3.up* Time.deltaTime * extraSpeed,Space.World);
				}
				else
				{
					Vector3 towards =  new Vector3(nodeSetTransform.position.x,tornadoNodes[i].position.y,nodeSetTransform.position.z) + myTransform.forward* extraForce/2 *bendDirection;
					tornadoNodes[i].position = Vector3.Lerp(tornadoNodes[i].position,towards,Time.deltaTime *  nodeReactionSpeed);
					tornadoNodes[i].Rotate(Vector3.up* Time.deltaTime * extraSpeed,Space.World);
				}
			}
			else
			{
				if(i > 4 && i< 8)
				{
					Vector3 towards =  new Vector3(nodeSetTransform.position.x,tornadoNodes[i].position.y,nodeSetTransform.position.z) + myTransform.forward* extraForce/2 *bendDirection;
					tornadoNodes[i].position = Vector3.Lerp(tornadoNodes[i].position,towards,Time.deltaTime *  nodeReactionSpeed);
					tornadoNodes[i].Rotate(Vector3.up* Time.deltaTime * extraSpeed,Space.World);
				}
				else
				{
					Vector3 towards = new Vector3(nodeSetTransform.position.x,tornadoNodes[i].position.y,nodeSetTransform.position.z) + myTransform.forward* extraForce/2 *bendDirection;
					tornadoNodes[i].position = Vector3.Lerp(tornadoNodes[i].position,towards,Time.deltaTime *  nodeReactionSpeed);
					tornadoNodes[i].Rotate(Vector3.up* Time.deltaTime * extraSpeed,Space.World);
				}
			}
		}
		rotateBottomHalf = !rotateBottomHalf;

		if(spinPlayerTime >0)
		{
			spinPlayerTime -= Time.deltaTime;
			if(spinPlayerTime > 1)
			{
				// Pulls the player toward node 0 at lerp rate 1.5 while tumbling at 120, 170 and
				// 30 degrees per second.
				Gval.player.position = Vector3.Lerp(Gval.player.position,tornadoNodes[0].position,Time.deltaTime * 1.5f);
				Gval.player.rotation =  Gval.player.rotation * Quaternion.Euler(Time.deltaTime * 120,Time.deltaTime * 170,Time.deltaTime * 30);
			}
			else
			{
				// Turns back on the controller that capture disabled, unless the player has been
				// stopped.
				if(!Gval.playerController.isActiveAndEnabled && !Gval.playerController.playerIsStopped)
				{
					Gval.playerController.enableScript(true);
				}
				// This return leaves Update, so the objectsSuckedIn loop below is skipped on any
				// frame where the player is already spinning or flying inside the last second.
				if(Gval.playerController.moveFlagCheck(Gval.MovementMode.UncontrolledSpin) || Gval.playerController.moveFlagCheck(Gval.MovementMode.Flying))
				{
					return;
				}
				// Throws the player straight away from the tornado centre with force equal to 25
				// times its mass, and costs 10 health.
				Gval.playerController.trySendFlying((Gval.player.position - myTransform.position).normalized,Gval.playerController.myRigidbody.mass * 25,1f);
				Gval.playerController.UpdateHealth(-10,Gval.KILLTYPE.PUSHOBJECT);
				Vector3 playerInTornadoCenV3 = myTransform.InverseTransformPoint(Gval.player.position);
				// Local x below zero means the player is left of the tornado, which gives -550
				// spin and 550 on the right.
				if(playerInTornadoCenV3.x < 0)
				{
					Gval.playerController.spinspeed = -550;
				}
				else
				{
					Gval.playerController.spinspeed = 550;
				}
				Gval.player.position = new Vector3(Gval.player.position.x,0,Gval.player.position.z);
			}
		}

		if(objectsSuckedIn.Count > 0)
		{
			int count = objectsSuckedIn.Count;
			for (int  i= 0; i < count; i++) 
			{
				// Carried objects ease toward node 3 at rate 4, which overrides their own motion
				// while held.
				objectsSuckedIn[i].obj.position = Vector3.Lerp(objectsSuckedIn[i].obj.position,tornadoNodes[3].position,Time.deltaTime*4);
				objectsSuckedIn[i].timeInTornado += Time.deltaTime;
				// After 3 seconds, characters are pushed through their spine rigidbody scaled by
				// RagdollExtraForce; desert rocks and objects without ObjectGlobalInfo get a force
				// on their own rigidbody.
				if(objectsSuckedIn[i].timeInTornado > 3)
				{
					ObjectGlobalInfo charInfo = objectsSuckedIn[i].obj.GetComponent<ObjectGlobalInfo>();
					if(charInfo != null && charInfo.globalType != Gval.GLOBALTYPE.Desertrock)
					{
						charInfo.spine.GetComponent<Rigidbody>().AddForce(GloFu.returnRandomDir() * charInfo.myCharacterInfo.RagdollExtraForce * 10);
					}
					else
					{
						objectsSuckedIn[i].obj.GetComponent<Rigidbody>().AddForce(GloFu.returnRandomDir() * UnityEngine.Random.Range(5000,1000));
					}
					// Stepping i and count back after RemoveAt keeps the loop on the element that
					// shifted into this slot.
					objectsSuckedIn.RemoveAt(i);
					i--;
					count--;
				}
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player"))
		{
			ObjectGlobalInfo myGlobalInfo = other.GetComponent<ObjectGlobalInfo>();
			// Ghost and horseshoe player types, or a player without ObjectGlobalInfo, pass through
			// uncaptured.
			if(myGlobalInfo != null && myGlobalInfo.globalType != Gval.GLOBALTYPE.PlayerGhost && myGlobalInfo.globalType != Gval.GLOBALTYPE.Horseshoe  )
			{
				Gval.playerController.enableScript(false);
				spinPlayerTime = 2;
			}
		}
		else if(other.CompareTag("Hunter"))
		{
			ObjectGlobalInfo myGlobalInfo = other.gameObject.GetComponent<ObjectGlobalInfo>();
			Transform characterShaken = null;
			if(myGlobalInfo != null)
			{
				// Only a non-null transform returned by knockout is carried.
				characterShaken = myGlobalInfo.knockout(true,0,Vector3.up,0,Gval.DEATHEFFECTTYPE.TORNADO);
			}
			if(characterShaken != null)	
			{
				// The int overload gives nodePos 2 to 5 here; the rock's (1, 2) below always gives
				// 1.
				objectsSuckedIn.Add(new objectsInTornado(characterShaken,0,0,UnityEngine.Random.Range (2,6)));
			}
		}
		else if(other.CompareTag("ThrowRock"))
		{
			// Made non-kinematic so the release force at 3 seconds can move it.
			other.GetComponent<Rigidbody>().isKinematic = false;
			objectsSuckedIn.Add(new objectsInTornado(other.transform,0,0,UnityEngine.Random.Range (1,2)));
		}
		else if(other.CompareTag("Vehicle"))
		{
			ObjectGlobalInfo myGlobalInfo = other.gameObject.GetComponent<ObjectGlobalInfo>();
			if(myGlobalInfo != null)
			{
				// Vehicles are knocked out in place and never carried.
				myGlobalInfo.knockout(true,10,Vector3.up,500,Gval.DEATHEFFECTTYPE.TORNADO);
			}
		}
	}
	/// <summary>
	/// Per-object capture record; timeInTornado accumulates in Update and decides the release.
	/// </summary>
	public class objectsInTornado
	{
		public Transform obj;
		public float timeInTornado,rot;
		public int nodePos;
		public objectsInTornado(Transform obj,float timeInTornado,float rot,int nodePos)
		{
			this.obj = obj;
			this.timeInTornado = timeInTornado;
			this.rot = rot;
			this.nodePos = nodePos;
		}
	}
}
/// <summary>
/// setScale sizes the marker from the target's bounds and shrinks it to zero. Update then grows it
/// and drives blend shape 0 toward 100 on unscaled time, so it animates even with timeScale at 0,
/// and it stops once the weight passes 99.
/// </summary>
public class tutorialndicator : MonoBehaviour 
{
	Transform myTransform;
	public float scalingFactor = 0.1f;
	public float speed = 1;
	Vector3 originalScale;
	bool startEnlargeningDone;
	SkinnedMeshRenderer circleSkinMeshRend;

	void Awake()
	{
		myTransform = transform;
		// Needs at least two children, with a SkinnedMeshRenderer on the second.
		circleSkinMeshRend = transform.GetChild(1).GetComponent<SkinnedMeshRenderer>();
	}

	public void setScale(Transform target)
	{
		ObjectGlobalInfo gInfo = target.GetComponent<ObjectGlobalInfo>();
		Renderer modelRend = null;
		if(gInfo != null)
		{
			modelRend = gInfo.myModel;
		}
		Vector3 targetSize = new Vector3(2,2,2);
		if(modelRend != null)
		{
			targetSize = modelRend.bounds.size;
		}
		else
		{
			modelRend = target.GetComponent<Renderer>();
			if(modelRend != null)
			{
				targetSize = modelRend.bounds.size;
			}
		}
		// The larger horizontal size is halved and clamped to 3 to 10: bounds of 8 by 4 give 4 and
		// a final scale of 0.6. The fallback size of 2 gives 1, clamped to 3, which is 0.45.
		float scaleFactor = Mathf.Clamp((Mathf.Max(targetSize.x,targetSize.z))*0.5f,3,10);
		myTransform.localScale = Vector3.zero;
		originalScale = new Vector3(scaleFactor,scaleFactor ,scaleFactor) * 0.15f;
	}
	
	void Update () 
	{
		if(!startEnlargeningDone)
		{
			float newVal = Mathf.Lerp(circleSkinMeshRend.GetBlendShapeWeight(0),100,Time.unscaledDeltaTime*6);
			circleSkinMeshRend.SetBlendShapeWeight(0,newVal);
			myTransform.localScale = Vector3.Lerp(myTransform.localScale, originalScale ,Time.unscaledDeltaTime * 10);

			if(newVal > 99)
			{
				newVal = 99;
				startEnlargeningDone = true;
			}
		}
	}
}
public class valueindicator : MonoBehaviour 
{
	Transform myTransform;

	void Start () 
	{
		myTransform = transform;
		Vector3 p = (-Vector3.forward);
		// Set once in Start: it faces world -z, then tilts by -45° about its own x axis, and later
		// parent rotation is not undone.
		myTransform.rotation = Quaternion.LookRotation(p) * Quaternion.Euler(-45,0,0);
	}
}
/// <summary>
/// sendTriggerEventToParent starts the countdown. The edge detaches, shakes its model harder as
/// time passes, then drops every child rigidbody and destroys itself 5 seconds later.
/// </summary>
public class weakDesertEdge : MonoBehaviour 
{
	Transform myTransform,myTransformParent;
	Rigidbody[] edgeObjets;
	bool startFalling;
	public float fallOffTime = 1.5f;
	float defaultFallOffTime = 1;
	bool falling;
	Transform model;
	Vector3 origModelPos;
	void Start()
	{
		myTransform = transform;
		// The third child is the model that shakes.
		model = myTransform.GetChild(2);
		edgeObjets = myTransform.GetComponentsInChildren<Rigidbody>();
		origModelPos = model.localPosition;
		defaultFallOffTime = fallOffTime;
	}

	void Update()
	{
		if(startFalling)
		{
			fallOffTime -= Time.deltaTime;
			// Shake radius equals elapsed time: with fallOffTime 1.5, after 1 second the random
			// offset reaches up to 1 unit.
			Vector3 shake = origModelPos + UnityEngine.Random.insideUnitSphere * (defaultFallOffTime-fallOffTime);
			model.localPosition = Vector3.Lerp(model.localPosition,shake,Time.deltaTime*3);
		}
		// fallOffTime only drops while startFalling is set, and falling makes the release run
		// once.
		if(fallOffTime < 0 && !falling)
		{
			int len = edgeObjets.Length;
			for (int i = 0; i < len ; i++) 
			{
				edgeObjets[i].isKinematic = false;
				// An impulse that isn't scaled by mass, so heavier pieces gain less downward
				// speed.
				edgeObjets[i].AddForce(Vector3.down * 1000,ForceMode.Impulse);
			}
			falling = true;
			Destroy(gameObject,5f);
		}
	}
	public void triggerFallDown()
	{
		falldown();
	}

	void falldown()
	{
		// Repeat triggers only set the flag and detach again, so the countdown is not restarted.
		if(!falling || !startFalling)
		{
			startFalling = true;
			myTransform.SetParent(null);
		}
	}
}
/// <summary>
/// On any trigger contact the parent waits 1.5 seconds, then sinks 5 units per second for 1.5
/// seconds (about 7.5 units) and is destroyed with this object; a parent is required.
/// </summary>
public class weakIceberg : MonoBehaviour 
{
	float floatingAng = 0.05f, sunkTime = 1.5f, floatSpeed = 0.05f;
	bool sunk;
	Transform myTransform,myTransformParent;

	void Start()
	{
		myTransform = transform;
		myTransformParent = myTransform.parent;
	}
	void Update()
	{
		if(sunk)
		{
			sunkTime -= Time.deltaTime;
			if(sunkTime < 0)
			{
				myTransformParent.Translate(Vector3.down * Time.deltaTime * 5,Space.World);
				if(sunkTime < -1.5f)
				{
					Destroy(myTransform.parent.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// No tag filter: any collider entering sinks the floe, and only the first entry counts.
	/// </summary>
	void OnTriggerEnter(Collider collider)
	{
		if(!sunk)
		{
			sunk = true;
			floatSpeed = floatSpeed*32;
			floatingAng = floatingAng * 10;
		}
	}
}


public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
	/// <summary>
	/// Gets or sets a key pair subdictionary.
	/// </summary>
	/// <value>
	/// A subdictionary from key pair.
	/// </value>
	/// <param name="key">The key.</param>
	public new Dictionary<T2, T3> this[T1 key]
	{
		// Reading a missing outer key adds an empty inner dictionary, so lookups grow Count. With
		// no setter, values are written as dict[k1][k2] = v. A null key throws from Dictionary,
		// and through a base-type reference the base indexer runs instead.
		get
		{
			if (!ContainsKey(key))
				Add(key, new Dictionary<T2,T3>());
			Dictionary<T2, T3> temp;
			TryGetValue(key, out temp);
			return temp;
		}
	}


	/// <summary>
	/// Checks whether key pair combination exists.
	/// </summary>
	/// <param name="key1">The key1.</param>
	/// <param name="key2">The key2.</param>
	/// <returns>
	/// True if key pair combination exists.
	/// </returns>
	public bool ContainsKey(T1 key1, T2 key2)
	{
		// TryGetValue leaves temp null for a missing key, so this check never adds an entry,
		// unlike the indexer.
		Dictionary<T2, T3> temp;
		TryGetValue(key1, out temp);
		if (temp == null)
		{
			return false;
		}
		return temp.ContainsKey(key2);
	}
}
