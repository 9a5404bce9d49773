/*
 * Drives a minion that hangs from the boss and shoots at the player, then drops free to aim and
 * fire by itself, and is finally knocked out into a ragdoll. Update runs two timers. While
 * hanging, it fires every firing interval. Once the hang time runs out, it detaches and starts
 * mainRoutine, which refreshes the seeTarget flag once per reaction time. Update then uses that
 * flag to decide whether to fire, and a fear timer set through the static enemy-command event
 * stops it aiming and shooting. Collisions and triggers all end in knockOutObject, which
 * unregisters the minion, tells the boss controller and turns it into a ragdoll.
 */
using UnityEngine;
using System.Collections;

namespace CS.Boss
{
	
	public class turkeyShooter : MonoBehaviour {
		
		/// <summary>
		/// Used as the Slerp rate per second. At 60 fps the default 8 gives a step of about 0.13 of
		/// the remaining turn each frame.
		/// </summary>
		public float turnSpeed = 8;
		
		/// <summary>
		/// A raycast hit on any of these layers, between this minion and the player, counts as the
		/// view being blocked.
		/// </summary>
		public LayerMask targetingMask;		//can be checked by enemies
		
		/// <summary>
		/// Handed to GloFu.blowOffItems when the minion is knocked out.
		/// </summary>
		public Transform[] ragdollItems;
		
		/// <summary>
		/// Must be assigned before any knockout, because knockOutObject reports the death through
		/// its excavatorMainControl.
		/// </summary>
		[System.NonSerialized] public Transform mainBossController;

		Transform myTransform;
		[System.NonSerialized] public ObjectGlobalInfo objGloInf;
		[System.NonSerialized] public Rigidbody myRigidbody;

		/// <summary>
		/// Seconds between shots. It is overwritten in Awake from the character info.
		/// </summary>
		float firingInterval = 1.0f;
		float firingCurrentInterval;
		WeaponAimer myAimer;
		float reactionTime = 1.0f;
		WaitForSeconds wait_reactionTime;
		float weaponReach = 30;
		float seeDistance = 30;
		/// <summary>
		/// Remaining fear time in seconds. Below 0.01 the minion aims and fires normally. It only
		/// counts down after the minion has stopped hanging.
		/// </summary>
		float fearPowerUpTime;
		
		public bool hanging = true;
		/// <summary>
		/// Counts down from the moment the minion spawns. When it passes zero, the minion detaches
		/// once.
		/// </summary>
		float stopHangingTime = 3.0f;
		
		bool seeTarget;
		bool predictPosition;
		
		public Gval.CURRENTACTION myAction;
		
		bool killed;
		
		/// <summary>
		/// Copies timing and range values from the character info onto this instance, so every
		/// later check uses these per-instance copies. The WaitForSeconds is built once here and
		/// reused by mainRoutine.
		/// </summary>
		void Awake () {
			myTransform = transform;
			objGloInf = GetComponent<ObjectGlobalInfo>();
			myRigidbody = GetComponent<Rigidbody>();
			//my entire prefab may have its speed secretly changed, I build my own times

			firingInterval = objGloInf.myCharacterInfo.firingInterval;
			
			myAimer = GetComponent<WeaponAimer>();
			
			reactionTime = objGloInf.myCharacterInfo.reactionTime;
			wait_reactionTime = new WaitForSeconds(reactionTime);

			seeDistance = objGloInf.myCharacterInfo.seeDistance;
			weaponReach = objGloInf.myCharacterInfo.weaponReach;
			
			myAction = Gval.CURRENTACTION.NONE;
			// The handler is a static subscription, so OnDestroy removes it again. Without that,
			// the event would keep calling into a destroyed minion.
			MainController.HandleEnemyCommanderMessage += HandleEnemyCommanderMessage;
			
			// Registers the minion as active. knockOutObject removes it again.
			ResLoad.instance.updateActiveEnemiesList(objGloInf, true);
		}
		
		void OnDestroy () {
			MainController.HandleEnemyCommanderMessage -= HandleEnemyCommanderMessage;
		}
		
		void Update () {
			firingCurrentInterval += Time.deltaTime;
			stopHangingTime -= Time.deltaTime;
			
			if (!hanging) {
				fearPowerUpTime -= Time.deltaTime;
				
				if (myTransform.parent != null) {
				}
				
				if (!Gval.levelController.bossFightOnHold) {
					// Fires only when it is not afraid, is within weaponReach and the interval has
					// passed. The timer resets even when the target is not visible, so a blocked
					// shot still waits a full interval before the next try.
					if (fearPowerUpTime < 0.01f && Vector3.Distance(Gval.player.position, myTransform.position) < weaponReach && firingCurrentInterval > firingInterval) {
						if (seeTarget) {
							attemptToAttack();
						}
						firingCurrentInterval = 0;
					}

	
					//let everyone go after the player
					if (!predictPosition && fearPowerUpTime < 0.01f && Gval.player != null) {
						// Turns only around the vertical axis, because the look point is flattened
						// to the minion's own height.
						myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(new Vector3(Gval.player.position.x, myTransform.position.y, Gval.player.position.z) - myTransform.position), Time.deltaTime * turnSpeed);
					} else if (fearPowerUpTime < 0.01f && Gval.player != null) {
						//make it look ahead of time
						Vector3 targetLeadPos = GloFu.FirstOrderIntercept(						
							myTransform.position,
							Vector3.zero,
							28.0f,//turkeyShooter bullet speed
							new Vector3(Gval.player.position.x, Gval.player.position.y + 0.5f, Gval.player.position.z),
							Gval.playerController.myRigidbody.velocity
						);
						// Aims at the intercept point for a 28 speed projectile fired from a still
						// shooter at a point 0.5 above the player, again flattened to yaw only.
						myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(new Vector3(targetLeadPos.x, myTransform.position.y, targetLeadPos.z) - myTransform.position), Time.deltaTime * turnSpeed);
					}
					
				}
			} else {
				// While hanging, it fires on the interval without checking range or sight.
				if (firingCurrentInterval > firingInterval && !Gval.levelController.bossFightOnHold) {
					attemptToAttack();
					firingCurrentInterval = 0;
				}
				
				// Runs only once, because hanging is set to false straight after, so this branch
				// is never reached again.
				if (stopHangingTime < 0) {
					//get free NOW
					enableToAction();
					
					//set hanging to false
					hanging = false; 
					
					StartCoroutine("mainRoutine");	//make him see the player
				}
			}
		}
		
		void enableToAction () {
			//turn on isKinematic
			myRigidbody.useGravity = false;
			// Kinematic with no gravity, so the minion stays where it is placed rather than
			// falling once the joint is gone.
			myRigidbody.isKinematic = true;
			
			//disconnect the rigidbody cable
			Destroy(GetComponent<HingeJoint>());
			
			//return the transform to not be connected to the rigidbody
			myTransform.SetParent(GetComponent<HingeJoint>().connectedBody.transform, true);
			// The local offset depends on which spawn anchor the joint was attached to. The joint
			// can still be read after Destroy because Unity removes components at the end of the
			// frame.
			if (myTransform.parent.name == "leftspawnspot") {
				myTransform.localPosition = new Vector3(0.11f, -2.66f, 0.11f);
			} else {
				myTransform.localPosition = new Vector3(0.02f, -1.08f, -2.0f);
			}
		}
		
		static WaitForSeconds	wait_500ms = new WaitForSeconds(0.5f);
		IEnumerator mainRoutine () {
			// Polls every half second until the main controller reports that its start wait is
			// done.
			while(!Gval.mainController.GetComponent<MainController>().doneStartWait) {
				yield return wait_500ms;
			}	
			while(true) {

				// While the player is dead or the minion is afraid, seeTarget keeps its last
				// value.
				if (!Gval.playerController.killed && !killed && fearPowerUpTime < 0.01f) {
					Vector3 targetPos = (Gval.playerController.shootTarget != null) ? Gval.playerController.shootTarget.bounds.center : Gval.player.position + Vector3.up * 0.5f;
					// The ray runs horizontally at the target's height, from the minion's x and z
					// toward the player's x and z.
					Vector3 dir = new Vector3(Gval.player.position.x, targetPos.y, Gval.player.position.z) - new Vector3(myTransform.position.x, targetPos.y, myTransform.position.z);
					Ray ray = new Ray(new Vector3(myTransform.position.x, targetPos.y, myTransform.position.z), dir);
					RaycastHit hit;
					
					// Any hit on targetingMask short of the player (and within seeDistance) means
					// blocked. No hit means seen.
					if (Physics.Raycast (ray, out hit, Mathf.Min(seeDistance, dir.magnitude), targetingMask)) {
							seeTarget = false;
					} else {
						seeTarget = true;
					}
				}
				// Sight is rechecked only once per reaction time, so Update may fire on a result
				// up to that old.
				yield return wait_reactionTime;
			}
		}
		
		/// <summary>
		/// Every knockout path uses the contact point minus the other object's position as the push
		/// direction, and the other object's Rigidbody speed as the force. The other object is
		/// therefore expected to carry a Rigidbody.
		/// </summary>
		void OnCollisionEnter(Collision collision) {			
			if (collision.transform.CompareTag("ThrowRock") || collision.transform.CompareTag("Arrow")) {
				// A rock or arrow only knocks the minion out if this speed-and-mass check against
				// 50 passes. Otherwise it is ignored.
				if (GloFu.returnColDmgBasedOnSpeedAndMass(collision, 50.0f)) {
					ObjectGlobalInfo hitByObjectInfo = collision.gameObject.GetComponent<ObjectGlobalInfo>();
					Gval.GLOBALTYPE hitBy = Gval.GLOBALTYPE.None;
					if (hitByObjectInfo != null) {
						hitBy = hitByObjectInfo.globalType;
					}
					ScoreCounter.instance.updateTimePool(ScoreCounter.TimeAddition.KnockoutNoBoost, 0f);
					ScoreCounter.instance.updateChallengeScores(Gval.CHALLENGETYPE.HitEnemies, Gval.playerController.myGlobInfo.globalType, objGloInf.globalType, hitBy);
	
					ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.KnockOutEnemiesWithItem, Gval.playerController.myGlobInfo.globalType, 1, false, objGloInf.globalType, hitBy);
					
					GloFu.throwOutItems(ScoreCounter.instance.currentCombo, myTransform.position, ResLoad.instance.PrefabKoin);
					knockOutObject(true, objGloInf.myCharacterInfo.RagdollExtraForce, collision.contacts[0].point - collision.transform.position, collision.transform.GetComponent<Rigidbody>().velocity.magnitude, true, true, Gval.DEATHEFFECTTYPE.THROWROCK);
				}
			} else if (collision.transform.CompareTag("Player")) {
				ObjectGlobalInfo hitByObjectInfo = collision.gameObject.GetComponent<ObjectGlobalInfo>();
				Gval.GLOBALTYPE hitBy = Gval.GLOBALTYPE.None;
				if (hitByObjectInfo != null) {
					hitBy = hitByObjectInfo.globalType;
				}
				ScoreCounter.instance.updateChallengeScores(Gval.CHALLENGETYPE.HitEnemies, Gval.playerController.myGlobInfo.globalType, objGloInf.globalType, hitBy);
				// With a boost active, it counts the knockout as a boost knockout and adds the
				// character-boost or general-boost challenge, checked in that order.
				Gval.GLOBALTYPE boost = GlobalController.activeBoost;
				if (boost != Gval.GLOBALTYPE.None) {
					ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.KnockoutEnemiesWithBoost, Gval.playerController.myGlobInfo.globalType, 1, false, objGloInf.globalType, boost);
					ScoreCounter.instance.analytic.num_knockoutBoost++;
					ScoreCounter.instance.boostEnemiesKOd++;
					ScoreCounter.instance.updateTimePool(ScoreCounter.TimeAddition.KnockoutBoost, 0f);
					if (Gval.playerController.activeBoost != Gval.GLOBALTYPE.None) {
						ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.KnockoutEnemiesWithCharacterBoost, Gval.playerController.myGlobInfo.globalType, 1, false, objGloInf.globalType, boost);
					} else if (Gval.playerController.activeGeneralBoost != Gval.GLOBALTYPE.None) {
						ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.KnockoutEnemiesWithGeneralBoost, Gval.playerController.myGlobInfo.globalType, 1, false, objGloInf.globalType, boost);
					}
				} else {
					ScoreCounter.instance.updateTimePool(ScoreCounter.TimeAddition.KnockoutNoBoost, 0f);
				}
				GloFu.throwOutItems(ScoreCounter.instance.currentCombo, myTransform.position, ResLoad.instance.PrefabKoin);
				knockOutObject(true, objGloInf.myCharacterInfo.RagdollExtraForce, collision.contacts[0].point - collision.transform.position, collision.transform.GetComponent<Rigidbody>().velocity.magnitude, true, true, Gval.DEATHEFFECTTYPE.PLAYERHIT);
			} else if (collision.transform.CompareTag("Vehicle")) {
				// Vehicles knock the minion out and drop coins but update no score or challenge.
				GloFu.throwOutItems(ScoreCounter.instance.currentCombo, myTransform.position, ResLoad.instance.PrefabKoin);
				knockOutObject(true, objGloInf.myCharacterInfo.RagdollExtraForce, collision.contacts[0].point - collision.transform.position, collision.transform.GetComponent<Rigidbody>().velocity.magnitude, true, true, Gval.DEATHEFFECTTYPE.PLAYERHIT);
			}
		}
		
		void OnTriggerEnter(Collider other) {
			if (other.transform.CompareTag("Trap")) {
				Gval.GLOBALTYPE boost = GlobalController.currentCharacterBoost.myGlobalType;
				ScoreCounter.instance.updateChallengeScoresCheckNoCamping(Gval.CHALLENGETYPE.HitEnemies, Gval.playerController.myGlobInfo.globalType, objGloInf.globalType, boost);
				
				// Traps push along the minion's own forward at half the extra force. With a
				// collision force of 0, the push multiplier comes out as exactly 1.
				knockOutObject(true, objGloInf.myCharacterInfo.RagdollExtraForce/2.0f, myTransform.forward, 0, false, false, Gval.DEATHEFFECTTYPE.NONE);
				
			} else if (other.gameObject.layer == 18) {
				//check if projectile came from player
				bool isPlayerShot = false;
				// The shot counts as the player's only when its shotBy object is tagged killcheck.
				ProjectileController projectile = other.GetComponent<ProjectileController>();
				if (projectile != null) {
					if (projectile.shotBy == null) {
					} else if (projectile.shotBy.CompareTag("killcheck")) {
						isPlayerShot = true;
					}
				} else {
				}
								
				Gval.GLOBALTYPE projectileHitBy = Gval.GLOBALTYPE.None;
				ObjectGlobalInfo projectileObjectInfo = other.gameObject.GetComponent<ObjectGlobalInfo>();
				if (projectileObjectInfo != null) {
					projectileHitBy = projectileObjectInfo.globalType;
				}
				
				if (isPlayerShot) {
					ScoreCounter.instance.updateTimePool(ScoreCounter.TimeAddition.KnockoutNoBoost, 0f);
					ScoreCounter.instance.updateChallengeScores(Gval.CHALLENGETYPE.HitEnemies, Gval.playerController.myGlobInfo.globalType, objGloInf.globalType, projectileHitBy);
					if (GlobalController.activeBoost != Gval.GLOBALTYPE.None) {
						ScoreCounter.instance.analytic.num_knockoutBoost++;
					}
				}
				
				// The friendly-fire challenge is updated for every hit on this layer, whether or
				// not the player fired the shot.
				ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.EnemyFriendlyFire, Gval.playerController.myGlobInfo.globalType, 1, false, objGloInf.globalType, projectileHitBy);
				Vector3 randDirection = Random.onUnitSphere;
				if (randDirection.y < 0) randDirection.y *= -1;
				knockOutObject(true, objGloInf.myCharacterInfo.RagdollExtraForce/2.0f, myTransform.forward, 0, false, false, Gval.DEATHEFFECTTYPE.NONE);

			}
		}
		
		/// <summary>
		/// Every knockout passes through here: it unregisters the minion, reports it to the boss
		/// with its own id and its anchor's id, unparents it, plays effect and audio, then turns it
		/// into a ragdoll.
		/// </summary>
		public void knockOutObject (bool playeffect, float extraRagdollForce, Vector3 forceDirection, float collisionForce, bool playAudio, bool showCombo, Gval.DEATHEFFECTTYPE dType) {
			ResLoad.instance.updateActiveEnemiesList(objGloInf, false);

			
			// A hanging minion's anchor is the joint's connected body. A detached one was parented
			// to that body in enableToAction, so its parent is used instead.
			if (GetComponent<HingeJoint>() != null) {
				HingeJoint mtHing = GetComponent<HingeJoint>();
				mainBossController.GetComponent<excavatorMainControl>().minionDied(myTransform.GetInstanceID(), mtHing.connectedBody.transform.GetInstanceID());
				Destroy(mtHing);
			} else {
				mainBossController.GetComponent<excavatorMainControl>().minionDied(myTransform.GetInstanceID(), myTransform.parent.GetInstanceID());
			}
			myTransform.SetParent(null);

			
			// Caps the force. For example, a speed of 800 becomes 600, so the random factor in the
			// ragdoll call falls between 300 and 600. With an extra force of 2, the push
			// multiplier is then between 601 and 1201.
			if (collisionForce > 600) {
				collisionForce = 600;
			}
			
			if (playeffect) {
				GloFu.playOneInstanceEffect(ResLoad.EspecialEffects.ToonBonk01PS, new Vector3(myTransform.position.x, 1.0f, myTransform.position.z), Vector3.up);
			}
			GloFu.blowOffItems(ragdollItems, false);
			
			//play zombie die audio
			if (objGloInf.myCharacterInfo.deathClips.Length > 0) {
				GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(objGloInf.myCharacterInfo.deathClips[0]), 1f);
			}
			ObjectToRagdoll.TurnObjectToRagdoll(myTransform, forceDirection * (1 + extraRagdollForce * Random.Range((collisionForce - collisionForce/2.0f), collisionForce)), objGloInf.myCharacterInfo.deathCries[Random.Range(0,objGloInf.myCharacterInfo.deathCries.Length)], null);
		}

		
		/// <summary>
		/// Only FEAR is handled, and it replaces any remaining fear time instead of adding to it.
		/// Other commands are ignored.
		/// </summary>
		public void HandleEnemyCommanderMessage (Gval.ENEMYCOMMAND command, float effect) {
			switch(command) {
				case Gval.ENEMYCOMMAND.FEAR:
					fearPowerUpTime = effect;
					ScoreCounter.instance.boostEnemiesAffected++;
					break;
			};
		}
	
		/// <summary>
		/// Aims at the player's shootTarget bounds centre if there is one, otherwise 0.5 above the
		/// player, and lets WeaponAimer decide whether a shot is possible.
		/// </summary>
		void attemptToAttack () {
						
			Vector3 targetPos = (Gval.playerController.shootTarget != null) ? Gval.playerController.shootTarget.bounds.center : Gval.player.position + Vector3.up * 0.5f;
						
			WeaponAimer.FIRINGSTATUS turkeyStatus = myAimer.checkFiringSolution(targetPos, Gval.playerController.myRigidbody.velocity, myTransform);
			if (turkeyStatus == WeaponAimer.FIRINGSTATUS.ABLETOFIRE) {
				Vector3 targetVelocity = Vector3.zero;
				Rigidbody targetRigid = Gval.player.GetComponent<Rigidbody>();
				if (targetRigid != null) {
					targetVelocity = targetRigid.velocity;
				}
				// Uses the Rigidbody on the player's transform for velocity, or zero if it has
				// none.
				myAimer.fireProjectile(targetPos, targetVelocity, myTransform, 0);
			}
		}
		
		public void fireWeapon () {
			
		}
	}
}
