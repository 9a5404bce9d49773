/*
 * Runs an enemy vehicle that first drives to a camp point to enter the arena, then every
 * reactionTime seconds checks line of sight to the player and gives AIMover either a direct target
 * or a path request. Boosts and enemy commands store an effect and a countdown in boostEffectLeft,
 * which pauses targeting until Update expires it and restores shader, damage and player chase.
 * Collisions, triggers and falls end in a knockout that spawns a ragdoll, records challenge scores
 * and removes the vehicle. The killed flag blocks every later kill path and the AI loop.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class Vehicle : MonoBehaviour, ObjectGlobalInfo.IKillableEnemy, ObjectGlobalInfo.IBoostEffectEnemy
{
	/// <summary>
	/// Filled in Awake from the ObjectGlobalInfo on the same object; most methods read it, so
	/// nothing here works before Awake.
	/// </summary>
	[System.NonSerialized]
	public ObjectGlobalInfo objGloInf;
// Private Variables
	Rigidbody myRigidbody;
	public LayerMask targetingMask;
	/// <summary>
	/// Last targeting mode chosen by mainRoutine; GOTPATHTARGET blocks a repeated path request, and
	/// movementResponse turns CAMPPOSITION and GOTDIRECTTARGET back into NONE.
	/// </summary>
	public Gval.CURRENTACTION myAction;
	public Transform[] ragdollItems;
	public Collider colli;
	/// <summary>
	/// Boost or command effect currently applied; Update clears it to None when boostEffectLeft
	/// runs out, and OnCollisionEnter reads it to decide whether the player may knock this vehicle
	/// out.
	/// </summary>
	[System.NonSerialized]
	public Gval.GLOBALTYPE activeBoostEffect;
/////////////////////// PARAMETERS ///////////
	float reactionTime = 1f;
	/// <summary>
	/// Both reactionTime and seeDistance are replaced in Awake by the character info values.
	/// </summary>
	float seeDistance = 100f;
	/// <summary>
	/// While either flag is set, the next mainRoutine pass drives to the nearest camp point first;
	/// both are cleared after arrival or on an ENTERARENA response. Awake overwrites
	/// enterArenaFromHide, while enterArenaFromOpen keeps its inspector value.
	/// </summary>
	public bool enterArenaFromHide = true;
	public bool enterArenaFromOpen = true;
//////////////////////////////////////////////	
// Private Variables
	LevelController levelControl;
	Transform myTransform;
	/// <summary>
	/// Index into levelControl.campPointsInOrder set by nearestCampPointIndex; keeps its previous
	/// value, 0 at first, when no camp point qualifies.
	/// </summary>
	int campIndex;
	public Gval.KILLTYPE myKillType;
	/// <summary>
	/// Drawn at random once in Awake and passed as the chase argument on every player targeting
	/// call, so each instance keeps one setting.
	/// </summary>
	bool chaseTarget;
	/// <summary>
	/// Seconds of effect left; above zero it suspends targeting in mainRoutine, and Update counts
	/// it down.
	/// </summary>
	float boostEffectLeft;
	Ray ray;
	RaycastHit hit;
	AIMover aiMover;
	bool killed;

	/// <summary>
	/// Spawns the ragdoll prefab found for this global type at the vehicle's pose, pushes it along
	/// forceDirection with mass times collisionForce plus a random spin of mass times 300, then
	/// hides the vehicle. Returns the rider ragdoll for the vulture bicycle, otherwise null, and
	/// null at once if already killed.
	/// </summary>
	Transform ObjectGlobalInfo.IKillableEnemy.knockout(bool playeffect, float extraRagdollForce, Vector3 forceDirection, float collisionForce, Gval.DEATHEFFECTTYPE dType)
	{
		if (killed)
			return null;
		
		Transform rgPrab = null;
		GGval.ragdollsDict.TryGetValue(objGloInf.globalType, out rgPrab);
		rgPrab = GameObject.Instantiate(rgPrab, myTransform.position, myTransform.rotation);
		
		Rigidbody rg = rgPrab.GetComponent<Rigidbody>();
		rg.AddForce(myRigidbody.mass * forceDirection * collisionForce);
		rg.AddTorque(GloFu.returnRandomDir() * myRigidbody.mass * 300);
		// Deactivating fires OnDisable, which unsubscribes from enemy commands and removes this
		// enemy from the active list; it also stops mainRoutine.
		myTransform.gameObject.SetActive(false);
		Transform ragDollEnemy = null;
		// checkKilledByBoost credits boost knockouts itself and returns how many boosts were
		// active; only when none was does the plain KnockoutVehicle challenge get its point here.
		if (checkKilledByBoost() <= 0)
		{
			ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.KnockoutVehicle, Gval.playerController.myGlobInfo.globalType, 1, false,
			                                      objGloInf.globalType, Gval.GLOBALTYPE.None);
		}
		if (objGloInf.myCharacterInfo.myType == Gval.GLOBALTYPE.Snowmobile)
		{
			// GetComponentsInChildren returns the root itself first, so the loop starts at 1 and
			// turns only the descendants into loose physics pieces.
			Transform[] childs = ragdollItems[0].GetComponentsInChildren<Transform>(true);
			int length = childs.Length;
			for (int i = 1; i < length; i++)
			{
				childs[i].transform.SetParent(null);
				Rigidbody rgpart = childs[i].GetComponent<Rigidbody>();
				Collider colpart = childs[i].GetComponent<Collider>();
				colpart.enabled = true;
				colpart.isTrigger = false;
				rgpart.isKinematic = false;
				rgpart.useGravity = true;
			}
			// Passes twice the current combo to throwOutItems with the coin prefab, for example 6
			// for a combo of 3.
			GloFu.throwOutItems(ScoreCounter.instance.currentCombo * 2, myTransform.position, ResLoad.instance.PrefabKoin);
		}
		else if (objGloInf.myCharacterInfo.myType == Gval.GLOBALTYPE.Vulture_bicycle)
		{
			// The rider is the first child; it becomes its own ragdoll with a small downward push
			// and a randomly chosen death cry.
			ObjectGlobalInfo objGlo = myTransform.GetChild(0).GetComponent<ObjectGlobalInfo>();
			ragDollEnemy = ObjectToRagdoll.TurnObjectToRagdoll(myTransform.GetChild(0), 1 * Vector3.down, 
				objGlo.myCharacterInfo.deathCries[Random.Range(0, objGlo.myCharacterInfo.deathCries.Length)], null);
		}
		killed = true;
		// The object is already inactive, so none of its Update or collision code runs during the
		// 2 second delay.
		Object.Destroy(myTransform.gameObject, 2f);

		return ragDollEnemy;
	}




	/// <summary>
	/// Stores the boost and its duration for Update to count down, whatever the boost type. Fear
	/// resets AIMover and shows a red outline; charm shows a cyan outline and sends the vehicle at
	/// the nearest target. Returns true only for charm.
	/// </summary>
	bool ObjectGlobalInfo.IBoostEffectEnemy.handleBoostEffect(Gval.GLOBALTYPE boost, Transform sender, float effect, float extraValue)
	{
		activeBoostEffect = boost;
		boostEffectLeft = effect;
		switch (boost)
		{
			case Gval.GLOBALTYPE.Boost_general_fear:
				ScoreCounter.instance.boostGeneralEnemiesAffected++;
				aiMover.reset(true, Gval.MOVEMENTRESPONSE.NONE);
				ResLoad.instance.changeOutlineShader(objGloInf.myModel.material, new Color(1f, 0.376f, 0.376f));
				break;
			case Gval.GLOBALTYPE.Boost_general_charm:
				ScoreCounter.instance.boostGeneralEnemiesAffected++;
				// AIMover is reset only once arena entry is over.
				if (!enterArenaFromHide && !enterArenaFromOpen)
				{
					aiMover.reset(true, Gval.MOVEMENTRESPONSE.NONE);
				}
				ResLoad.instance.changeOutlineShader(objGloInf.myModel.material, new Color(0.62f, 1f, 1f));
				// returnNearestTarget is tried with 0 first and with 1 as fallback; if both return
				// null, only the outline changes.
				Transform charmTarget = GloFu.returnNearestTarget(myTransform, 0);
				if (charmTarget != null)
				{
					aiMover.changeDirectTargetStatus(true, charmTarget, chaseTarget);
				}
				else
				{
					charmTarget = GloFu.returnNearestTarget(myTransform, 1);
					if (charmTarget != null)
						aiMover.changeDirectTargetStatus(true, charmTarget, chaseTarget);
				}
				return true;
		}
		return false;
	}

	/// <summary>
	/// Records a HitEnemies challenge score, then knocks out with a push away from worldPosKill of
	/// strength 400 times velocity; returns null without effect while objGloInf is inactive.
	/// </summary>
	Transform ObjectGlobalInfo.IKillableEnemy.killWithBoost
	(Vector3 worldPosKill, float velocity, bool generalBoost, Gval.DEATHEFFECTTYPE deathEffectTYpe, Gval.GLOBALTYPE globalType)
	{
		if (!objGloInf.active)
			return null;
		
		ScoreCounter.instance.updateChallengeScores(Gval.CHALLENGETYPE.HitEnemies, Gval.playerController.myGlobInfo.globalType, objGloInf.globalType, globalType);
		return objGloInf.knockout(true, -1, (myTransform.position - worldPosKill).normalized, 
		                          400 * velocity, Gval.DEATHEFFECTTYPE.NONE);
	}

	Gval.GLOBALTYPE ObjectGlobalInfo.IBoostEffectEnemy.getActiveBoostEffect()
	{
		return activeBoostEffect;
	}


	void Awake()
	{
		myTransform = transform;
		aiMover = GetComponent<AIMover>();
		objGloInf = GetComponent<ObjectGlobalInfo>();
		myRigidbody = GetComponent<Rigidbody>();

		reactionTime = objGloInf.myCharacterInfo.reactionTime;
		seeDistance = objGloInf.myCharacterInfo.seeDistance;
		chaseTarget = GloFu.randBool();

		enterArenaFromHide = objGloInf.myCharacterInfo.enterArenaFromHide;

		// A vehicle entering from hiding gets a trigger collider and no gravity; mainRoutine makes
		// the collider solid again once the camp point is reached.
		if (colli != null && enterArenaFromHide)
		{
			colli.isTrigger = true;
			myRigidbody.useGravity = false;
		}
	}

	void Start()
	{
		levelControl = Gval.levelController;
		if (levelControl == null)
		{
			levelControl = GameObject.Find("/LevelController/").GetComponent<LevelController>();
		}
		// The callback is assigned before mainRoutine starts, so responses during the first
		// approach already reach movementResponse.
		aiMover.myAIMoverRespond = movementResponse;
		StartCoroutine("mainRoutine");
		ResLoad.instance.updateActiveEnemiesList(objGloInf, true);
	}


	void Update()
	{
		// An effect of 3 expires on the first frame the remaining time drops below zero, about 3
		// seconds later.
		if (boostEffectLeft > 0)
		{
			boostEffectLeft -= Time.deltaTime;
			if (boostEffectLeft < 0)
			{
				boostEffectLeft = 0;
				// Undoes the effect: damage comes back on after FEAR switched it off, the plain
				// shader replaces the outline, and the vehicle targets the player again.
				GetComponent<DmgObj>().enabled = true;
				activeBoostEffect = Gval.GLOBALTYPE.None;
				objGloInf.myModel.material.shader = Shader.Find("Mobile/VertexLit");
				aiMover.changeDirectTargetStatus(true, Gval.player, chaseTarget);
			}
		}
		// After a fall death a downward force of 2000 scaled by deltaTime times 60 is applied each
		// frame, matching 2000 per frame at 60 fps.
		if (killed && myKillType == Gval.KILLTYPE.FALL)
		{
			myRigidbody.useGravity = true;
			myRigidbody.AddForce(Vector3.down * 2000 * Time.deltaTime * 60f);
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		ObjectGlobalInfo objGlo = other.GetComponent<ObjectGlobalInfo>();
		// A player ghost or an object tagged Trap kills on contact, each with its own cause.
		if (objGlo != null && objGlo.globalType == Gval.GLOBALTYPE.PlayerGhost)
		{
			objGloInf.killWithBoost(Gval.GLOBALTYPE.PlayerGhost, other.transform.position, 10, false, Gval.DEATHEFFECTTYPE.THROWROCK);
		}
		if (other.transform.CompareTag("Trap"))
		{
			objGloInf.killWithBoost(Gval.GLOBALTYPE.Turd, other.transform.position, 10, false, Gval.DEATHEFFECTTYPE.NONE);
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		if (collision.transform.CompareTag("Player") && !killed)
		{
			ObjectGlobalInfo playerObjLInfo = collision.transform.GetComponent<ObjectGlobalInfo>();
			bool playerCanKO = false;
			// The player can knock out in three ways, checked in order: it has both CanKOVehicle
			// and Boost flags; this vehicle's own active effect has CanKOVehicle, which is then
			// kept as the cause; or the player has CanKOVehicle and the global active boost has it
			// too.
			if (playerObjLInfo != null && playerObjLInfo.checkFlag(Gval.GLOBALTYPE_FLAG.CanKOVehicle)
			    && playerObjLInfo.checkFlag(Gval.GLOBALTYPE_FLAG.Boost))
			{
				playerCanKO = true;
			}

			Gval.GLOBALTYPE lastBoostEffect = Gval.GLOBALTYPE.None;
			if (!playerCanKO && ResLoad.instance.globalTypeInfoAsset.checkFlag(objGloInf.getActiveBoostEffect(), 
				Gval.GLOBALTYPE_FLAG.CanKOVehicle))
			{
				playerCanKO = true;
				lastBoostEffect = objGloInf.getActiveBoostEffect();
			}
			if (!playerCanKO && playerObjLInfo != null && 
				playerObjLInfo.checkFlag(Gval.GLOBALTYPE_FLAG.CanKOVehicle) &&
				ResLoad.instance.globalTypeInfoAsset.checkFlag(GlobalController.activeBoost,
				                                               Gval.GLOBALTYPE_FLAG.CanKOVehicle))
			{
				playerCanKO = true;
			}

			Gval.playerController.tryTriggerBoostEffect(objGloInf);
			// An invulnerable player knocks out regardless of flags; otherwise only the hit sound
			// plays.
			if (Gval.playerController.invulnerable || playerCanKO)
			{
				aiMover.enabled = false;
				myKillType = Gval.KILLTYPE.CRASH;
				GloFu.playAudioInSpot(myTransform.position, 
				                      objGloInf.myCharacterInfo.deathClips, 1.5f);

				// When the vehicle's own effect was not the cause, the kill is credited to the
				// global active boost.
				if (lastBoostEffect == Gval.GLOBALTYPE.None)
				{
					lastBoostEffect = GlobalController.activeBoost;
				}
				objGloInf.killWithBoost(lastBoostEffect, collision.transform.position, 10, false, Gval.DEATHEFFECTTYPE.NONE);
			}
			else
			{
				GloFu.playAudioInSpot(myTransform.position, 
				                      ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_hit_vehicle), 1.5f);
			}
		}
		else if (collision.transform.CompareTag("Vehicle") && !killed)
		{
			ObjectGlobalInfo objgloinf = collision.transform.GetComponent<ObjectGlobalInfo>();
			if (objgloinf != null)
			{
				// Only a Train, HotDogCart or Whale knocks out another vehicle.
				if (objgloinf.globalType == Gval.GLOBALTYPE.Train 
				    || objgloinf.globalType == Gval.GLOBALTYPE.HotDogCart
				    || objgloinf.globalType == Gval.GLOBALTYPE.Whale)
				{
					aiMover.enabled = false;
					myKillType = Gval.KILLTYPE.CRASH;

					// The push points toward the other vehicle with up to a tenth of random
					// deviation, at a fixed force of 800.
					Vector3 dir = (collision.transform.position - myTransform.position).normalized + GloFu.returnRandomDir() * 0.1f;
					dir.Normalize();
					objGloInf.knockout(true, -1, dir, 800, Gval.DEATHEFFECTTYPE.NONE);
					GloFu.playAudioInSpot(myTransform.position, 
					                      objGloInf.myCharacterInfo.deathClips, 1.5f);
				}
			}
		}
	}

	/// <summary>
	/// Also runs when knockout deactivates the object, so the enemy leaves the active list at that
	/// moment.
	/// </summary>
	void OnDisable()
	{
		MainController.HandleEnemyCommanderMessage -= HandleEnemyCommanderMessage;
		ResLoad.instance.updateActiveEnemiesList(objGloInf, false);
	}
	
	IEnumerator mainRoutine()
	{
		// Polls every half second until the start wait is done, then waits 0, 1 or 2 whole
		// seconds, since integer Random.Range excludes the upper bound.
		while (!Gval.mainController.GetComponent<MainController>().doneStartWait)
			yield return new WaitForSeconds(0.5f);
		yield return new WaitForSeconds(Random.Range(0, 3));

		while (true)
		{
			if (!Gval.playerController.killed && !killed)
			{
				// Targeting is skipped while at least 0.01 seconds of effect remain.
				if (boostEffectLeft < 0.01f)
				{
					// The sight ray starts 0.4 above the vehicle and aims 0.4 above the player.
					Vector3 dir = new Vector3(Gval.player.position.x, Gval.player.position.y + 0.4f, Gval.player.position.z) - myTransform.position;
					ray = new Ray(new Vector3(myTransform.position.x, myTransform.position.y + 0.4f, myTransform.position.z), dir);

					// Entry runs only once, as both flags are cleared at its end; its inner loop
					// yields every frame, so sight checks wait until the camp point is reached.
					if (enterArenaFromHide || enterArenaFromOpen)
					{
						nearestCampPointIndex();
						aiMover.stopMovement(true, true);
						// Faces the camp point at its own height, turning only around the vertical
						// axis.
						myTransform.LookAt(new Vector3(levelControl.campPointsInOrder[campIndex].position.x, myTransform.position.y, levelControl.campPointsInOrder[campIndex].position.z));
						aiMover.changeDirectTargetStatus(true, levelControl.campPointsInOrder[campIndex], false);
						float dist = Vector3.Distance(levelControl.campPointsInOrder[campIndex].position, myTransform.position);
						bool boostAffected = false;
						// Drives until within 2 units; while an effect is active the vehicle is
						// held, and the camp target is restored once it ends.
						while (dist > 2f)
						{
							if (boostEffectLeft > 0)
							{
								aiMover.stopMovement(true, true);
								boostAffected = true;
							}
							else if (boostAffected)
							{
								aiMover.changeDirectTargetStatus(true, levelControl.campPointsInOrder[campIndex], false);
								boostAffected = false;
							}
							dist = Vector3.Distance(levelControl.campPointsInOrder[campIndex].position, myTransform.position);
							yield return null;
						}
						enterArenaFromHide = false;
						enterArenaFromOpen = false;
						aiMover.stopMovement(false, false);
						
						aiMover.changeDirectTargetStatus(false, null, false);
	
						if (colli != null)
						{
							colli.isTrigger = false;
						}
					}


					// A direct chase needs the player within seeDistance and the first hit on
					// targetingMask tagged Player; any other first hit leads to a path request.
					if (Vector3.Distance(Gval.player.position, myTransform.position) < seeDistance
					    && Physics.Raycast(ray, out hit, seeDistance, targetingMask))
					{
						if (hit.transform.CompareTag("Player"))
						{
							// A direct target is set only if AIMover has none and is not avoiding.
							if (!aiMover.hasDirectTarget && !aiMover.avoid)
							{
								aiMover.stopMovement(false, false);
								aiMover.changeDirectTargetStatus(true, Gval.player, chaseTarget);
								myAction = Gval.CURRENTACTION.GOTDIRECTTARGET;
							}
						}
						else
						{
							// A path is requested once, and not again while moving forward or
							// while the mode is GOTPATHTARGET.
							if (!aiMover.moveForward && myAction != Gval.CURRENTACTION.GOTPATHTARGET)
							{
								aiMover.changeDirectTargetStatus(false, null, false);
								aiMover.instantPathFindAndMoveToPosition(Gval.player.position, Gval.MOVEMENTRESPONSE.PATHTARGETING);
								myAction = Gval.CURRENTACTION.GOTPATHTARGET;
							}
						}
					}
				}
			}
			yield return new WaitForSeconds(reactionTime);
		}
	}


	/// <summary>
	/// Picks the nearest camp point more than 1 unit away, skipping one the vehicle stands on;
	/// points 5555 or more away are never chosen.
	/// </summary>
	void nearestCampPointIndex()
	{
		int arrlen = levelControl.campPointsInOrder.Length;
		float minDist = 5555;
		float dist;
		for (int i = 0; i < arrlen; i++)
		{
			dist = Vector3.Distance(levelControl.campPointsInOrder[i].position, myTransform.position);
			if (dist < minDist && dist > 1)
			{
				minDist = dist;
				campIndex = i;
			}
		}
	}

	
	/// <summary>
	/// Stops every coroutine including mainRoutine, resets AIMover and clears myAction; nothing
	/// here restarts mainRoutine.
	/// </summary>
	void reset()
	{
		StopAllCoroutines();
		aiMover.reset(false, Gval.MOVEMENTRESPONSE.NONE);
		myAction = Gval.CURRENTACTION.NONE;
	}



	/// <summary>
	/// Called by AIMover through myAIMoverRespond. FELL while alive becomes a fall death destroyed
	/// after 10 seconds, with Update pulling it down meanwhile.
	/// </summary>
	public void movementResponse(Gval.MOVEMENTRESPONSE resp)
	{
		if (resp == Gval.MOVEMENTRESPONSE.FELL && !killed)
		{
			myRigidbody.useGravity = true;
			aiMover.enabled = false;
			myKillType = Gval.KILLTYPE.FALL;
			killed = true;
			myRigidbody.constraints = RigidbodyConstraints.None;
			Object.Destroy(gameObject, 10f);
			if (objGloInf.myCharacterInfo.myType == Gval.GLOBALTYPE.Vulture_bicycle)
				objGloInf.knockout(false, -1, Vector3.down, 1200, Gval.DEATHEFFECTTYPE.NONE);
		}
		else if (resp == Gval.MOVEMENTRESPONSE.ENTERARENA)
		{
			enterArenaFromHide = false;
			enterArenaFromOpen = false;
		}
		// Runs for every response, leaving GOTPATHTARGET unchanged.
		if (myAction == Gval.CURRENTACTION.CAMPPOSITION || myAction == Gval.CURRENTACTION.GOTDIRECTTARGET)
		{
			myAction = Gval.CURRENTACTION.NONE;
		}
	}

	/// <summary>
	/// Handles commands broadcast by MainController. FEAR applies fear for effect seconds: red
	/// outline, mover reset, and DmgObj off until Update's countdown re-enables it.
	/// </summary>
	public void HandleEnemyCommanderMessage(Gval.ENEMYCOMMAND command, float effect)
	{
		switch (command)
		{
			case Gval.ENEMYCOMMAND.FEAR:
				activeBoostEffect = Gval.GLOBALTYPE.Boost_fear;
				ResLoad.instance.changeOutlineShader(objGloInf.myModel.material, new Color(1f, 0.376f, 0.376f));
				ScoreCounter.instance.boostEnemiesAffected++;//some kind of time fear effect
				aiMover.reset(true, Gval.MOVEMENTRESPONSE.NONE);
				boostEffectLeft = effect;
				GetComponent<DmgObj>().enabled = false;
				break;
		}
	}
	void OnEnable()
	{
		MainController.HandleEnemyCommanderMessage += HandleEnemyCommanderMessage;
	}

	/// <summary>
	/// Returns how many boosts were active, 0, 1 or 2; a character boost and a general boost each
	/// add their KO counter, two challenge entries and one analytics count. With both active it
	/// returns 2 and num_knockoutBoost rises by 2.
	/// </summary>
	public int checkKilledByBoost()
	{
		Gval.GLOBALTYPE activeBoost = Gval.GLOBALTYPE.None;
		Gval.GLOBALTYPE enType = objGloInf.globalType;
		int found = 0;

		if (Gval.playerController.activeBoost != Gval.GLOBALTYPE.None)
		{
			activeBoost = GlobalController.currentCharacterBoost.myGlobalType;
			ScoreCounter.instance.boostEnemiesKOd ++;

			ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.KnockoutEnemiesWithCharacterBoost, Gval.playerController.myGlobInfo.globalType,
			                                      1, false, enType, activeBoost);	
			ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.KnockoutVehicle, Gval.playerController.myGlobInfo.globalType,
			                                      1, false, enType, activeBoost);
			ScoreCounter.instance.analytic.num_knockoutBoost ++;
			found++;
		}
		if (Gval.playerController.activeGeneralBoost != Gval.GLOBALTYPE.None
			&& GlobalController.currentGeneralBoost != null)
		{
			activeBoost = GlobalController.currentGeneralBoost.myGlobalType;
			ScoreCounter.instance.boostGeneralEnemiesKOd ++;

			ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.KnockoutEnemiesWithGeneralBoost, Gval.playerController.myGlobInfo.globalType,
			                                      1, false, enType, activeBoost);	
			ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.KnockoutVehicle, Gval.playerController.myGlobInfo.globalType,
			                                      1, false, enType, activeBoost);
			ScoreCounter.instance.analytic.num_knockoutBoost ++;
			found++;
		}
		return found;
	}
}
