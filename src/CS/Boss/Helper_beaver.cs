/*
 * Drives a helper creature through a repeating ammo cycle. It paths to a shore point and plays a
 * jump animation that throws it into the water. After waiting there, it is placed at a water point
 * with a fresh projectile parented to it, jumps back, walks to a firing spot, turns toward the
 * boss and arms the projectile. A coroutine that ticks once per reaction time picks the behaviour
 * by scanning the behaviour enum in declaration order. Update applies the delayed water jump
 * force, the turn toward the boss and the boss type check. Trigger callbacks advance the jump
 * status, and dropAmmo breaks the cycle so the creature flees.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace CS.Boss
{
	public class Helper_beaver : MonoBehaviour
	{
		/// <summary>
		/// Declaration order matters: mainRoutine walks these values from first to last each tick,
		/// so EVADE is checked before GETAMMO, and GETAMMO before ATTACKPOSITION.
		/// </summary>
		public enum BEAVERBEHAVIOURS
		{
			IDLE,
			EVADE,
			GETAMMO,
			ATTACKPOSITION,
			MOVINGTOATTACKPOSITION,
			SETUP,
			AIMING,
			READYTOFIRE
		}
		
		/// <summary>
		/// One ammo trip runs ONGROUND, JUMPINGONWATER, INWATER, JUMPINGONLAND, LANDED and then
		/// back to ONGROUND, with each step set by jumpBeaver, OnTriggerEnter or mainRoutine.
		/// </summary>
		public enum JUMPINGSTATUS
		{
			ONGROUND,
			JUMPINGONWATER,
			INWATER,
			JUMPINGONLAND,
			LANDED
		}
		
		public bool enableBehaviourLogs = false;
		public Transform[] ragdollItems;
		public Transform spine;
		public Transform boss;
		public Transform  catapultAmmo;
		public Transform catapultAmmoPrefab;
		public Transform[] ammoLoadPoints;
		public Transform[] catapultPoints;
		public Transform projectilePositioner;

		public LayerMask targetingMask;

		public Gval.KILLTYPE myKillType = Gval.KILLTYPE.NONE;
		public Gval.CURRENTACTION myAction = Gval.CURRENTACTION.NONE;
		
		public delegate void movementRespond (Gval.MOVEMENTRESPONSE resp);
		/// <summary>
		/// Overwritten in Awake from the character info, and used both as the coroutine tick length
		/// and as the base of evasionTime.
		/// </summary>
		private float reactionTime = 1f;
		public float loadingAmmoTime = 5f;
		public Transform objectSlinger;
		public float debugDist = 555f;

		[System.NonSerialized]
		public bool enterArenaFromHide = false;
		[System.NonSerialized]
		public bool enterArenaFromOpen = false;

		public bool invulnerability;

		public bool predictPositionMoving = false;

		/// <summary>
		/// Countdown in seconds; mainRoutine skips its whole behaviour scan until it reaches zero,
		/// so the first scan waits about 1.5 s.
		/// </summary>
		private float evasionTime = 1.5f;

		[System.NonSerialized]
		public Rigidbody myRigidbody;
		[System.NonSerialized]
		public AIMover aiMover;
		private Animator anim;
		[System.NonSerialized]
		public bool startsFromScene = false;
		private ObjectGlobalInfo objGloInf;
		private Transform myTransform;

		private bool leaveScene = false;

		[System.NonSerialized]
		public bool markToBeDestroyed = false;

		private GameObject[] firingPositions;
		public Vector3 currentFiringPosition;
		
		private WaitForSeconds wait_reactionTime;

		public bool mainRoutineEnabled = false;
		public bool proceduralAnimationEnabled = false;
		
		/// <summary>
		/// Set to 2 when a trip to a firing spot starts and reset to 0 on launch or drop; while
		/// positive, ATTACKPOSITION does not pick a new firing spot.
		/// </summary>
		private float settingUpTime = 0f;

		private Vector3 targetLandingPosition;

		/// <summary>
		/// Projectiles already armed for launch; they are destroyed from Update once the boss is no
		/// longer the expected type.
		/// </summary>
		private List<Transform> catapultsList = new List<Transform>();
		
		public BEAVERBEHAVIOURS myCurrentBehaviour = BEAVERBEHAVIOURS.IDLE;
		public JUMPINGSTATUS myJumpStatus = JUMPINGSTATUS.ONGROUND;
		
		RaycastHit hit = new RaycastHit();
		Ray ray = new Ray();

		RigidbodyConstraints defaultRigidBodyConstraints;
		float defaultDrag = 1f;

		private bool turnToBoss = false;

		/// <summary>
		/// Grace period counted down in Update; until it passes, dropAmmo returns at once, so the
		/// creature neither flees nor drops ammo in its first 3 seconds.
		/// </summary>
		private float dontLeaveSceneBeforeThisTime = 3f;
		/// <summary>
		/// Set by beaverJumpEvent and consumed by Update, which splits the water jump into an
		/// animation start and a later physics push.
		/// </summary>
		private bool animatorJumpTrigger = false;

		void Awake()
		{
			myTransform = transform;
			objGloInf = GetComponent<ObjectGlobalInfo>();

			// A copy placed away from the origin (more than 1 unit, since the squared length
			// exceeds 1) counts as scene-placed, while one at the origin counts as spawned.
			if(myTransform.position.sqrMagnitude > 1f)
			{
				startsFromScene = true;
			}
			else
			{
				startsFromScene = false;
			}
			aiMover = GetComponent<AIMover>();
			
			myRigidbody = GetComponent<Rigidbody>();
			anim = GetComponent<Animator>();

			reactionTime = objGloInf.myCharacterInfo.reactionTime;
			
			wait_reactionTime = new WaitForSeconds(reactionTime);
			
			// Saved so resetJumpValues can restore the walking physics after each jump changes
			// constraints and drag.
			defaultRigidBodyConstraints = myRigidbody.constraints;
			defaultDrag = myRigidbody.drag;
		}

		void Start()
		{
			// Firing spots are found once here, and getNearestGoodFiringPosition indexes this
			// array.
			firingPositions = GameObject.FindGameObjectsWithTag("camppoint");
			
			ObjectStart();
		}
		
		void ObjectStart()
		{
			if(!startsFromScene)
			{
				enterArenaFromHide = objGloInf.myCharacterInfo.enterArenaFromHide;
				enterArenaFromOpen = objGloInf.myCharacterInfo.enterArenaFromOpen;
			}
			else
			{
				enterArenaFromHide = false;
				enterArenaFromOpen = false;

				// Scene-placed copies ignore the arena entry flags from the character info.
				markToBeDestroyed = true;
			}
			
			if(enterArenaFromHide)
			{
				GetComponent<Collider>().isTrigger = true;
			}
			
			// The AIMover callback must be set before the coroutine starts issuing path requests.
			aiMover.myAIMoverRespond = movementResponse;
			
			StartCoroutine ("mainRoutine");
		}
		
		void Update()
		{
			// Runs every frame, unlike mainRoutine, so the grace period counts real time.
			dontLeaveSceneBeforeThisTime -= Time.deltaTime;

			if(null != Gval.levelController.theBoss && !leaveScene)
			{
				// Once the boss is any other type, the creature leaves unless it is in the air,
				// and every armed projectile is destroyed each frame from now on.
				if(Gval.levelController.theBoss.GetComponent<ObjectGlobalInfo>().myCharacterInfo.myType != Gval.GLOBALTYPE.Boss_Excavator)
				{
					if(myJumpStatus != JUMPINGSTATUS.JUMPINGONLAND && myJumpStatus != JUMPINGSTATUS.JUMPINGONWATER)
					{
						leaveScene = true;
						dropAmmo();
					}

					for(int i = catapultsList.Count, j = 0; j < i; j++)
					{
						if(null != catapultsList[j])
						{
							Destroy(catapultsList[j].gameObject);
						}
					}

					turnToBoss = false;
				}
				
				if(turnToBoss)
				{
					// The target is flattened to y 0, so the turn stays mostly horizontal while
					// the creature stands near ground level.
					myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(new Vector3(boss.position.x, 0f, boss.position.z) - myTransform.position), Time.deltaTime * 4f);
					
					float ang = Vector3.Angle(myTransform.forward, boss.position - myTransform.position);
					
					// Under 3 degrees the projectile is armed, and catapultAmmo is cleared, so the
					// next mainRoutine tick sends the creature back to the shore for more ammo.
					if(ang < 3f)
					{
						turnToBoss = false;
						
						myCurrentBehaviour = BEAVERBEHAVIOURS.READYTOFIRE;
						settingUpTime = 0f;
						
						catapultAmmo.GetComponent<catapult>().setForLaunch();

						catapultsList.Add(catapultAmmo);
						
						catapultAmmo = null;
					}
				}
			}

			// Second half of the water jump: jumpBeaver only started the animation, and the push
			// happens here once beaverJumpEvent has fired. The push aims at the water point,
			// raised by 13 on y, times 1000.
			if(myJumpStatus == JUMPINGSTATUS.JUMPINGONWATER && animatorJumpTrigger)
			{
				aiMover.gravityYLevel = true;
				myRigidbody.useGravity = true;
				myRigidbody.constraints = RigidbodyConstraints.None;
				myRigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezeRotationY;
				myRigidbody.drag = 0.5f;
				
				Vector3 dir = ammoLoadPoints[1].position - myTransform.position + new Vector3(0,13,0);
				
				myRigidbody.AddForce(dir * 1000);
				
				animatorJumpTrigger = false;
			}
		}
		
		IEnumerator mainRoutine()
		{
			BEAVERBEHAVIOURS[] myBehaviours = (BEAVERBEHAVIOURS[])System.Enum.GetValues (typeof(BEAVERBEHAVIOURS));
			int behmax = myBehaviours.Length;
			
			float elapsedTime = 0f;
			float timeBeforeYield = Time.time;
			
			while(true)
			{
				// Time since the last tick, about reactionTime. For example, with reactionTime 1
				// and evasionTime 4 after a drop, the scan resumes after about four ticks.
				elapsedTime = Time.time - timeBeforeYield;
				
				evasionTime -= elapsedTime;
				
				if(evasionTime <= 0f)
				{
					for(int i = 0; i < behmax; i++)
					{
						switch (myBehaviours[i])
						{
							case BEAVERBEHAVIOURS.EVADE:
								
								List<ObjectGlobalInfo> enemies = ResLoad.instance.activeEnemies;

								if(enemies.Count >= 1 && null != enemies[0] && Vector3.Distance(myTransform.position, enemies[0].myTransform.position) < 13f)
								{
									dropAmmo();
									// Setting i to behmax ends this tick's scan, so the later
									// cases are skipped once the creature has fled.
									i = behmax;
								}

								break;
							
							case BEAVERBEHAVIOURS.GETAMMO:

								// Also entered while the creature still holds ammo during the
								// water and landing steps, because the return trip must finish
								// here.
								if(null == catapultAmmo || myJumpStatus == JUMPINGSTATUS.INWATER || myJumpStatus == JUMPINGSTATUS.LANDED || myJumpStatus == JUMPINGSTATUS.JUMPINGONLAND)
								{
									// Counted down during the whole trip and reset to 5 at the
									// shore, so the creature stays in the water for about 5
									// seconds before returning.
									loadingAmmoTime -= elapsedTime;

									if(myCurrentBehaviour != BEAVERBEHAVIOURS.GETAMMO)
									{
										aiMover.startPathFindRoutine(ammoLoadPoints[0].position, Gval.MOVEMENTRESPONSE.NONE);
										
										aiMover.changeDirectTargetStatus(false);
										
										i = behmax;
										
										myCurrentBehaviour = BEAVERBEHAVIOURS.GETAMMO;
									}
									else
									{
										if(Vector3.Distance(ammoLoadPoints[0].position, myTransform.position) < 1f && myJumpStatus == JUMPINGSTATUS.ONGROUND)
										{
											aiMover.reset(false);
											
											loadingAmmoTime = 5f;
											
											// Starts only the animation half of the jump. The
											// force is applied later in Update.
											jumpBeaver(ammoLoadPoints[1].position - myTransform.position + new Vector3(0,13,0), 1000f, JUMPINGSTATUS.JUMPINGONWATER);
											
											i = behmax;
										}
										else
										{
											// While the fight is on hold, the creature stays in
											// the water.
											if(loadingAmmoTime <= 0f && !Gval.levelController.bossFightOnHold)
											{
												if(myJumpStatus == JUMPINGSTATUS.INWATER)
												{
													if(Gval.levelController.theBoss != null)
													{
														ObjectGlobalInfo ogi = Gval.levelController.theBoss.GetComponent<ObjectGlobalInfo>();
													
														if(null == ogi)
														{
															Destroy(this.gameObject);
															// A boss without character info, or of another type,
															// ends this creature while it is out of sight in the
															// water.
															yield break;
														}
														
														if(null == ogi.myCharacterInfo)
														{
															Destroy(this.gameObject);
															yield break;
														}
														
														
														if(ogi.myCharacterInfo.myType != Gval.GLOBALTYPE.Boss_Excavator || leaveScene)
														{
															Destroy(this.gameObject);
															yield break;
														}
													}

													// Placed on the water point with all motion cleared,
													// so the return jump always starts from the same
													// spot.
													myTransform.position = ammoLoadPoints[1].position;
													myTransform.LookAt(new Vector3(ammoLoadPoints[0].position.x, 0f, ammoLoadPoints[0].position.z));
													myRigidbody.velocity = Vector3.zero;
													myRigidbody.angularVelocity = Vector3.zero;

													Transform temp = Instantiate(catapultAmmoPrefab, projectilePositioner.position, projectilePositioner.rotation);
													temp.SetParent(projectilePositioner);
													
													jumpBeaver(ammoLoadPoints[0].position - myTransform.position + new Vector3(0,14,0), 1200f, JUMPINGSTATUS.JUMPINGONLAND);

													catapultAmmo = temp;
																										
													i = behmax;
												}
												else if(myJumpStatus == JUMPINGSTATUS.LANDED)
												{
													// No early exit here, so the same tick goes on to
													// ATTACKPOSITION and starts the walk to a firing
													// spot.
													myCurrentBehaviour = BEAVERBEHAVIOURS.ATTACKPOSITION;
													
													myJumpStatus = JUMPINGSTATUS.ONGROUND;
													
													resetJumpValues();
												}
												else
												{
													i = behmax;
												}
											}
											else
											{
												i = behmax;
											}
										}
									}
								}
								break;
							
							case BEAVERBEHAVIOURS.ATTACKPOSITION:

									if(null != catapultAmmo && myCurrentBehaviour != BEAVERBEHAVIOURS.READYTOFIRE)
									{
										// A new firing spot is picked only when none is being
										// walked to and the setup timer has run out.
										if(settingUpTime <= 0f && myCurrentBehaviour != BEAVERBEHAVIOURS.MOVINGTOATTACKPOSITION)
										{
											aiMover.reset(true);
											
											currentFiringPosition = getNearestGoodFiringPosition();
											
											aiMover.startPathFindRoutine(currentFiringPosition, Gval.MOVEMENTRESPONSE.NONE);
											
											myCurrentBehaviour = BEAVERBEHAVIOURS.MOVINGTOATTACKPOSITION;
											
											settingUpTime = 2f;
											
											i = behmax;
										}
										else
										{
											// Once within 1 unit of the spot, Update takes over
											// the turn, and the setup timer runs down each tick.
											if(Vector3.Distance(myTransform.position, currentFiringPosition) < 1f)
											{
												aiMover.reset(true);
												
												settingUpTime -= elapsedTime;

												turnToBoss = true;
											}
										}
									}
								break;
							
							default:
								break;
						}
					}
				}
				
				timeBeforeYield = Time.time;
				yield return wait_reactionTime;
			}
		}
		
		private void dropAmmo()
		{
			// Also blocks the flight that the boss check in Update requests during the grace
			// period.
			if(dontLeaveSceneBeforeThisTime > 0f)
				return;

			if(null != catapultAmmo)
			{
				// The projectile is detached and made physical, so it falls with a small upward
				// push instead of staying with the creature.
				catapultAmmo.SetParent(null);
				
				Rigidbody tag = catapultAmmo.GetComponent<Rigidbody>();
				catapultAmmo.GetComponent<Collider>().isTrigger = false;
				catapultAmmo.GetComponent<catapult>().cdest();
				
				tag.isKinematic = false;
				tag.useGravity = true;
				tag.AddForce(Vector3.up * 20f);

				settingUpTime = 0f;
				
				catapultAmmo = null;
			}
			
			Vector3 dir;
			
			List<ObjectGlobalInfo> enemies = ResLoad.instance.activeEnemies;
			// Flees from the first listed enemy only, or along world forward when there is none.
			if(enemies.Count >= 1 && null != enemies[0])
				dir = aiMover.GetEscapeDirection(enemies[0].myTransform);
			else
				dir = Vector3.forward;			
			
			aiMover.startPathFindRoutine(dir, Gval.MOVEMENTRESPONSE.EVADING);
			
			aiMover.changeDirectTargetStatus(false);
			
			myCurrentBehaviour = BEAVERBEHAVIOURS.EVADE;
			// For example, reactionTime 1 gives 4 seconds before mainRoutine scans again.
			evasionTime = reactionTime * 4f;
			
			turnToBoss = false;
		}

		/// <summary>
		/// Public so an outside caller, such as an animation event, can mark the moment the water
		/// jump push should happen.
		/// </summary>
		public void beaverJumpEvent()
		{
			animatorJumpTrigger = true;
		}

		private void jumpBeaver(Vector3 dir, float force, JUMPINGSTATUS jStatus)
		{
			// The water jump waits for the animation, while the landward jump pushes at once with
			// gravity on, free position constraints and lower drag.
			if(jStatus == JUMPINGSTATUS.JUMPINGONWATER)
			{
				animatorJumpTrigger = false;
				anim.SetBool("jw", true);
			}
			else
			{
				aiMover.gravityYLevel = true;
				myRigidbody.useGravity = true;
				myRigidbody.constraints = RigidbodyConstraints.None;
				myRigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezeRotationY;
				myRigidbody.drag = 0.5f;
				
				myRigidbody.AddForce(dir * force);
			}
			
			myJumpStatus = jStatus;
		}
		
		private void resetJumpValues()
		{
			aiMover.gravityYLevel = false;
			myRigidbody.useGravity = false;
			myRigidbody.constraints = defaultRigidBodyConstraints;
			myRigidbody.drag = defaultDrag;
		}

		private Vector3 getNearestGoodFiringPosition()
		{
			float minDistancePermited = 17f;
			
			int loops = 20;
			// Starts at a random spot, tries up to 20 spots in a row, and wraps the index to 0
			// past the end.
			int index = UnityEngine.Random.Range(0, firingPositions.Length);
		
			while(loops > 0)
			{
				Vector3 posToCheck = firingPositions[index].GetComponent<rangedPosition>().getRandomPositionInsideArch();

				// Check if someone is in too close to the position
				List<ObjectGlobalInfo> enemies = ResLoad.instance.activeEnemies;

				for(int i = enemies.Count, j = 0; j < i; j++)
				{
					if( Vector3.Distance(enemies[j].myTransform.position, posToCheck) > minDistancePermited && enemies[j].checkFlag(Gval.GLOBALTYPE_FLAG.Vehicle) )
					{
						return posToCheck;
					}
				}

				index++;
				if(index > firingPositions.Length - 1)
				{
					index = 0;
				}

				loops--;
			}
		
			// Fallback when no try returns, using the raw position of a random spot.
			return firingPositions[UnityEngine.Random.Range(0, firingPositions.Length)].transform.position;
		}
		
		public void reset()
		{
			// Stops mainRoutine as well, so the behaviour cycle stays halted until something
			// restarts it.
			StopAllCoroutines ();
			
			mainRoutineEnabled = false;
			
			aiMover.reset(true);
			
			myAction = Gval.CURRENTACTION.NONE;
		}
		
		void OnCollisionEnter (Collision collision)
		{
		    // Hits from rocks are ignored while the creature is turning toward the boss.
		    if (collision.transform.CompareTag("ThrowRock") && !turnToBoss)
			{
		       anim.SetTrigger("spin");
		    }
		}

		void OnTriggerEnter(Collider other)
		{
			if(other.transform.CompareTag("random") )
			{
				
				// Entering a "random" trigger during the water jump counts as reaching the water.
				if(myJumpStatus == JUMPINGSTATUS.JUMPINGONWATER)
				{
					myJumpStatus = JUMPINGSTATUS.INWATER;
					anim.SetBool("jw", false);
				}
			}
			else if(other.transform.CompareTag("Terrain") && myJumpStatus == JUMPINGSTATUS.JUMPINGONLAND)
			{
				myRigidbody.velocity = Vector3.zero;
				// Snaps to ground height 0 and stops the body, so mainRoutine sees LANDED on a
				// level footing.
				myTransform.position = new Vector3(myTransform.position.x, 0f, myTransform.position.z);
				myJumpStatus = JUMPINGSTATUS.LANDED;
			}
		}
		
		/// <summary>
		/// Registered as the AIMover callback in ObjectStart; every response is ignored.
		/// </summary>
		public void movementResponse(Gval.MOVEMENTRESPONSE resp)
		{
			
		}
	}
}
