/*
 * Runs a tracked boss vehicle that picks a behaviour on a timer, drives itself through a Rigidbody
 * and fires two kinds of projectile. mainRoutine waits for the main controller's start flag. After
 * that, every reactionTime seconds, once behaviourRunningTime has run out and the boss is not
 * falling back, it takes the first behaviour that fits from a fixed scan order. Update carries out
 * the current behaviour by setting myMoveStatus and turning the transform. FixedUpdate turns
 * myMoveStatus into MovePosition steps and measures actualSpeed, which LateUpdate uses to tilt the
 * armature. Collisions and triggers lower health through UpdateHealth, which at 100 or below marks
 * the boss killed and stops every coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

namespace CS.Boss
{
    public class Excavator_Boss : MonoBehaviour
    {
        public bool enableBehaviourLogs;
        /// <summary>
        /// Set once by UpdateHealth when health reaches 100 or below; Update skips all behaviour
        /// logic after that.
        /// </summary>
        [System.NonSerialized]
        public bool killed;

        /// <summary>
        /// The boss turns to face this point once it has parked at the map middle while the fight
        /// is on hold.
        /// </summary>
        public Transform startLookAtPoint;
        /// <summary>
        /// Centre of the arena; its rangedPosition maxRange becomes maxMiddlePointDistance in
        /// Awake, which limits both driving and fallback points.
        /// </summary>
        public Transform mapMiddlePoint;
        /// <summary>
        /// Layers the three charge rays test against when choosing how far to charge.
        /// </summary>
        public LayerMask obstacleAvoidMask;

        private Rigidbody myRigidbody;
	
        /// <summary>
        /// Replaced in Awake by the character info speed, so this default only matters in the
        /// editor.
        /// </summary>
        public float speed = 5000f;
        public float turnSpeed = 0.2f;
        /// <summary>
        /// Full at 20; a charge needs more than 19, chargeRoutine empties it and REST refills it at
        /// 10 per second.
        /// </summary>
        private float stamina = 20f;
        private float firingInterval = 1f;
        private float reactionTime = 1f;
        /// <summary>
        /// Current distance to mapMiddlePoint, recomputed every running frame in Update and
        /// compared against maxMiddlePointDistance.
        /// </summary>
        private float middlePointDistance = 555f;
        private float maxMiddlePointDistance = 555f;
        /// <summary>
        /// Multiplies movement in FixedUpdate; Update sets it to 0.5 during the fight and 1.5 while
        /// the fight is on hold.
        /// </summary>
        private float speedInc = 0.5f;
        /// <summary>
        /// Extra forward multiplier used only while chargeSpeedEnabled is true; chargeRoutine ramps
        /// it from 0 upwards and back, and resets it to 1.
        /// </summary>
        private float chargeSpeed = 1f;
        /// <summary>
        /// Pitch offsets in degrees, relative to the treads, that LateUpdate blends the armature
        /// toward: -3 when driving forward, half of 5 when reversing, and 5 times
        /// forwardTiltAngleDef for the nod after stopping.
        /// </summary>
        private float armatureMaxBackTilt = -3f;
        private float armatureMinForwardTilt = 5f;
        private float forwardTiltAngleDef = 1f;

        private bool stopped;

        private ObjectGlobalInfo objGloInf;
        /// <summary>
        /// Seconds since the last shot decision; SPINATTACK and ATTACK call enableAnimation once it
        /// passes firingInterval, then zero it.
        /// </summary>
        private float firingCurrentInterval;
        private float fearPowerUpTime;

        public offsetmove treads;
        public Transform frame, armature, treadsTrans, explosion;
        public ParticleSystem exhaust;
        /// <summary>
        /// Measured in FixedUpdate from the distance moved since the previous step, then capped at
        /// 11.
        /// </summary>
        public float actualSpeed; //info
        // OilBarrel is used as a projectile
        public Transform oilBarrel;
        public Transform hunterProjectile;
        public Transform[] ragdollItems;
        public Gval.KILLTYPE myKillType;

        /// <summary>
        /// mainRoutine scans these in declared order, so REST is checked before CHARGE, then
        /// SPINATTACK, then ATTACK; FALLBACK, STARTPOSITION and AVOIDINVULNERABILITY are only set
        /// from Update and the collision handlers.
        /// </summary>
        public enum EXCAVATORBOSSBEHAVIOURS { IDLE, REST, CHARGE, SPINATTACK, ATTACK, FALLBACK, STARTPOSITION, AVOIDINVULNERABILITY };
        public EXCAVATORBOSSBEHAVIOURS myBehaviour;
        private Transform myTransform;
        private WeaponAimer myAimer;
        private Transform myShootTarget;
        private Ray ray;
        private RaycastHit hit;
        /// <summary>
        /// Seconds the player has stayed within 15 degrees of the boss's nose; zeroed as soon as
        /// the player leaves that cone.
        /// </summary>
        private float playerAtFrontTime;
        /// <summary>
        /// True while the boss is beyond maxMiddlePointDistance and not resting; chargeRoutine
        /// reads it to start braking early.
        /// </summary>
        private bool goneTooFar;
        /// <summary>
        /// When true, the FALLBACK branch of Update turns the rear toward fallBackPoint and
        /// reverses; otherwise it turns the nose toward it and drives forward.
        /// </summary>
        private bool backUp;
        /// <summary>
        /// World position FALLBACK drives toward; reaching within 3 units of it returns the boss to
        /// IDLE.
        /// </summary>
        private Vector3 fallBackPoint;
        private Transform directTarget;
        /// <summary>
        /// Turret component found on the weapon's parent; enableAnimation points it at a camp point
        /// and Update fires once its onTarget flag is set.
        /// </summary>
        private rotateTowardsTarget pipe;
        /// <summary>
        /// Raised by enableAnimation and cleared by Update after the hunter projectile is fired, so
        /// each decision fires at most one hunter.
        /// </summary>
        private bool spawnPipeHunter;
        /// <summary>
        /// Position at the end of the last FixedUpdate, the reference for the next actualSpeed
        /// measurement.
        /// </summary>
        private Vector3 previousSpot;
        /// <summary>
        /// While true, FixedUpdate multiplies forward movement by chargeSpeed.
        /// </summary>
        private bool chargeSpeedEnabled;
        private cameraShake cameraShakeScript;
        /// <summary>
        /// Set while driving forward fast; after slowing down LateUpdate nods the armature forward
        /// until it is within 1 degree of the target, then clears this.
        /// </summary>
        private bool tiltForward;
        private AudioSource myAudioSource;
        [System.Serializable]
        public struct SmokeSettings {
            public float startLifeTime;
            public float speed;
            public float size;
            public float rate;
            public Color color;

            /// <summary>
            /// Parameters take size before speed, unlike the field order, so positional calls must
            /// follow the parameter order.
            /// </summary>
            public SmokeSettings(float startLifeTime, float size, float speed, float rate, Color color) {
                this.startLifeTime = startLifeTime;
                this.size = size;
                this.speed = speed;
                this.rate = rate;
                this.color = color;

            }
        }
        public ParticleSystem knockedOutSmoke, knockedOutBigBuffSmoke;

        public Gval.CURRENTACTION myAction;
        private Quaternion armaTiltQ;
        public bool predictPositionMoving; //not used
        /// <summary>
        /// Countdown in seconds, reduced each running frame in Update; mainRoutine only chooses a
        /// new behaviour once it is below zero.
        /// </summary>
        public float behaviourRunningTime = 1f;

        public bool mainRoutineEnabled;
        public enum MOVESTATUS { STOPPED, FORWARD, BACKWARD };
        /// <summary>
        /// The single movement request FixedUpdate acts on; Update, reset and the coroutines all
        /// write it.
        /// </summary>
        public MOVESTATUS myMoveStatus;


        public delegate void movementRespond(Gval.MOVEMENTRESPONSE resp);
        /// <summary>
        /// Reads the character's tuning values and caches the components the other methods rely on,
        /// so it must run before Start launches mainRoutine.
        /// </summary>
        void Awake() {
            
            myTransform = transform;
            objGloInf = GetComponent<ObjectGlobalInfo>();
            myRigidbody = GetComponent<Rigidbody>();
            myAudioSource = GetComponent<AudioSource>();
            /**DEPENDS ON CHARACTER WE USE**/
            reactionTime = objGloInf.myCharacterInfo.reactionTime;
            // Built once here because reactionTime comes from the character info; mainRoutine
            // yields this between decisions.
            wait_reactionTime = new WaitForSeconds(reactionTime);
            // Subscription to a static event; OnDestroy removes it so the event keeps no reference
            // to a destroyed boss.
            MainController.HandleEnemyCommanderMessage += HandleEnemyCommanderMessage;
            maxMiddlePointDistance = mapMiddlePoint.GetComponent<rangedPosition>().maxRange;
            turnSpeed = objGloInf.myCharacterInfo.rotationSpeed;
            speed = objGloInf.myCharacterInfo.speed;
            myAimer = GetComponent<WeaponAimer>();
            // The turret that aims hunter shots sits on the parent of the aimer's weapon
            // transform.
            pipe = myAimer.weapon.parent.GetComponent<rotateTowardsTarget>();

            // Starting tilt target of 15 degrees of pitch; LateUpdate overwrites it on its first
            // movement frame.
            armaTiltQ = armature.rotation * Quaternion.Euler(15, 0, 0);
            // Both knockout smoke systems stay hidden until UpdateHealth detects the kill.
            knockedOutSmoke.gameObject.SetActive(false);
            knockedOutBigBuffSmoke.gameObject.SetActive(false);
        }

        /// <summary>
        /// Static, so one half-second wait object serves every instance while polling
        /// doneStartWait.
        /// </summary>
        private static WaitForSeconds wait_500ms = new WaitForSeconds(0.5f);

        /// <summary>
        /// Starts the engine loop, shows the initial boss health ratio, starts the behaviour loop
        /// and finds the camera shake used by UpdateHealth.
        /// </summary>
        void Start() {
            if (myAudioSource != null) {
                myAudioSource.clip =
                    ResLoad.instance.returnAudioFile(objGloInf.myCharacterInfo.moveSound);
                if (!myAudioSource.isPlaying && myAudioSource.clip != null) {
                    myAudioSource.Play();
                }
            }
            // Health bar gets current health as a fraction of the character's maximum health.
            Gval.mainCamScript.icons.setBossHp(objGloInf.Health / (objGloInf.myCharacterInfo.health));
            ObjectStart();
            cameraShakeScript = GlobalController.activeCamera.root.GetComponent<cameraShake>();
        }

        /// <summary>
        /// Reads the firing interval and starts mainRoutine by name, which lets StopAllCoroutines
        /// in UpdateHealth stop it.
        /// </summary>
        void ObjectStart() {

            firingInterval = objGloInf.myCharacterInfo.firingInterval;
            StartCoroutine("mainRoutine");
        }

        /// <summary>
        /// Exhaust start speed follows actualSpeed up to 5 and jumps to 5.1 above that; particle
        /// size is 4 above speed 3 and 2 otherwise.
        /// </summary>
        private void setSpeedRelatedExtraValues() {
            if (actualSpeed > 5)
                exhaust.startSpeed = 5.1f;
            else
                exhaust.startSpeed = actualSpeed;
            if (actualSpeed > 3)
                exhaust.startSize = 4f;
            else
                exhaust.startSize = 2f;
        }

        void FixedUpdate() {
            // Speed in units per second of scaled time, for example 0.1 units moved with a 0.02 s
            // fixed step at time scale 1 gives 5.
            actualSpeed = ((myTransform.position - previousSpot).magnitude / (Time.fixedDeltaTime * GlobalController.timeScale));
            // Engine volume uses the unclamped speed, so it is set before the cap of 11 below.
            if (myAudioSource != null)
                myAudioSource.volume = 0.3f + actualSpeed / 10f;
            //clamp these
            if (actualSpeed > 11f)
                actualSpeed = 11f;
            // Move forward depending on the speed of the character
            if (myMoveStatus == MOVESTATUS.FORWARD) {

                if (!chargeSpeedEnabled) {
                    // Step length is speed times fixed step times speedInc, for example speed 10,
                    // step 0.02 and speedInc 0.5 move 0.1 units per step.
                    myRigidbody.MovePosition(myTransform.position + myTransform.forward * speed * Time.fixedDeltaTime * speedInc);
                    setSpeedRelatedExtraValues();
                    treads.speed = actualSpeed / 4f;
                }
                else {
                    // During a charge the same step is scaled by chargeSpeed, which starts at 0 so
                    // the boss accelerates from a standstill.
                    myRigidbody.MovePosition(myTransform.position + myTransform.forward * speed * Time.fixedDeltaTime * speedInc * chargeSpeed);
                    setSpeedRelatedExtraValues();
                    treads.speed = actualSpeed / 4f;
                }

            }
            else if (myMoveStatus == MOVESTATUS.BACKWARD) {
                // Reverse movement never uses chargeSpeed.
                myRigidbody.MovePosition(myTransform.position + -myTransform.forward * speed * Time.fixedDeltaTime * speedInc);
                setSpeedRelatedExtraValues();
                treads.speed = -actualSpeed / 4f;
            }
            else {
                treads.speed = 0;
            }

            // Zeroing both velocities every physics step leaves MovePosition as the only source of
            // motion, so impacts do not leave the boss drifting or spinning.
            myRigidbody.angularVelocity = Vector3.zero;

            myRigidbody.velocity = Vector3.zero;
            // Stored last so the next step's actualSpeed covers exactly one step of travel.
            previousSpot = myTransform.position;
        }

        void Update() {
            if (!killed) {
                if (!Gval.levelController.bossFightOnHold) {
                    // The hunter shot waits until the turret has turned onto the camp point chosen
                    // by enableAnimation.
                    if (spawnPipeHunter && pipe.onTarget) {
                        myAimer.fireProjectile(myShootTarget.position, Vector3.zero, myTransform, 0);
                        spawnPipeHunter = false;
                    }
                    // Restores the normal pace each frame after the on-hold branch raised it.
                    speedInc = 0.5f;
                    middlePointDistance =
                      Vector3.Distance(myTransform.position, mapMiddlePoint.position);



                    // Leaving the allowed radius marks goneTooFar; REST is exempt so a resting
                    // boss stays put.
                    if (middlePointDistance > maxMiddlePointDistance
                        && myBehaviour != EXCAVATORBOSSBEHAVIOURS.REST) {
                        if (enableBehaviourLogs) {
                            
                        }
                        // A charge or fallback already running keeps its behaviour; a charge
                        // reacts to this flag by braking.
                        goneTooFar = true;

                        if (myBehaviour != EXCAVATORBOSSBEHAVIOURS.CHARGE
                            && myBehaviour != EXCAVATORBOSSBEHAVIOURS.FALLBACK) {
			
                            // reset stops the boss and zeroes behaviourRunningTime before FALLBACK
                            // takes over.
                            reset();
                            myBehaviour = EXCAVATORBOSSBEHAVIOURS.FALLBACK;
                            Vector3 middleDirectionVector =
                                  mapMiddlePoint.position - myTransform.position;
                            float angleOfMiddlePos =
                                  Vector3.Angle(middleDirectionVector, myTransform.forward);

                            // The offset toward the middle is the full vector scaled by distance
                            // over 100, so its length is distance squared over 100, for example 30
                            // units out gives a point 9 units closer.
                            fallBackPoint =
                                  myTransform.position + (middleDirectionVector)
                                  * (middlePointDistance / 100f);

                            // Over 90 degrees means the middle lies behind the boss, so it
                            // reverses instead of turning around.
                            if (angleOfMiddlePos > 90) {
                                //move backwards
                                backUp = true;

                            }
                            else {
                                //Move forwards
                                backUp = false;
                            }

                        }
                    }
                    else
                        goneTooFar = false;

                    if (myBehaviour == EXCAVATORBOSSBEHAVIOURS.REST) {
                        // Stamina rises at 10 per second, so a full refill from 0 takes about two
                        // seconds.
                        stamina += Time.deltaTime * 10f;
                        myMoveStatus = MOVESTATUS.STOPPED;
                        // Capping at exactly 20 keeps REST from being chosen again, since it needs
                        // stamina below 20; zeroing behaviourRunningTime lets mainRoutine choose
                        // at its next tick, and the exhaust stopped by chargeRoutine restarts.
                        if (stamina > 20) {
                            behaviourRunningTime = 0f;
                            stamina = 20f;
                            myBehaviour = EXCAVATORBOSSBEHAVIOURS.IDLE;
                            exhaust.Play();
                        }
                    }
                    else if (myBehaviour == EXCAVATORBOSSBEHAVIOURS.FALLBACK) {
                        // Fallback ends early when the boss is back within 90 percent of the
                        // radius and the player is within 5 units.
                        if (middlePointDistance < (maxMiddlePointDistance * 0.9f)
                            && Vector3.Distance(myTransform.position, Gval.player.position) < 5) {
                            myBehaviour = EXCAVATORBOSSBEHAVIOURS.IDLE;
                            goneTooFar = false;
                        }
                        else if (backUp) {
                            // move backwards
                            myMoveStatus = MOVESTATUS.BACKWARD;
                            // Looking from fallBackPoint toward the boss puts the rear toward the
                            // point, so BACKWARD movement carries the boss there.
                            myTransform.rotation =
                              Quaternion.Slerp(myTransform.rotation,
                                               Quaternion.LookRotation(myTransform.position
                                                                       - fallBackPoint),
                                               Time.deltaTime * 1f);
                        }
                        else {
                            // move forwards
                            myMoveStatus = MOVESTATUS.FORWARD;
                            myTransform.rotation =
                                Quaternion.Slerp
                                (myTransform.rotation,
                                 Quaternion.LookRotation(fallBackPoint - myTransform.position),
                                 Time.deltaTime * 1f);
                        }

                        // Reaching the fallback point also ends FALLBACK, whichever way the boss
                        // was driving.
                        if (Vector3.Distance(fallBackPoint, myTransform.position) < 3) {
                            myBehaviour = EXCAVATORBOSSBEHAVIOURS.IDLE;
                            goneTooFar = false;
                        }
                    }

                    else if (directTarget != null) {
                        //different turn speed for every action
                        if (myBehaviour == EXCAVATORBOSSBEHAVIOURS.SPINATTACK) {

                            // Target height is replaced by the boss's own height so the turn only
                            // changes yaw; spin attack turns 1.3 times faster than ATTACK.
                            myTransform.rotation =
                                Quaternion.Slerp
                                (myTransform.rotation,
                                 Quaternion.LookRotation
                                 (new Vector3(Gval.player.position.x,
                                              myTransform.position.y,
                                              Gval.player.position.z)
                                  - myTransform.position),
                                              Time.deltaTime * turnSpeed * 1.3f);

                            // enableAnimation decides what to fire, and the interval restarts even
                            // when it fires nothing.
                            if (firingCurrentInterval > firingInterval) {
                                enableAnimation();
                                firingCurrentInterval = 0f;
                            }
                        }
                        else if (myBehaviour == EXCAVATORBOSSBEHAVIOURS.ATTACK) {
                            myTransform.rotation =
                                Quaternion.Slerp
                                (myTransform.rotation,
                                 Quaternion.LookRotation
                                 (new Vector3(Gval.player.position.x,
                                              myTransform.position.y,
                                              Gval.player.position.z)
                                  - myTransform.position),
                                 Time.deltaTime * turnSpeed);

                            if (firingCurrentInterval > firingInterval) {
                                enableAnimation();
                                firingCurrentInterval = 0f;
                            }
                        }
                    }
                    // Cone test that feeds playerAtFrontTime, which the CHARGE choice in
                    // mainRoutine requires to exceed 1.7 seconds.
                    float angleOfPos =
                        Vector3.Angle(myTransform.forward, Gval.player.position - myTransform.position);
                    if (angleOfPos < 15f)
                        playerAtFrontTime += Time.deltaTime;
                    else
                        playerAtFrontTime = 0f;
                    // All three timers only advance while the boss is not stopped.
                    if (!stopped) {
                        fearPowerUpTime -= Time.deltaTime;
                        firingCurrentInterval += Time.deltaTime;
                        behaviourRunningTime -= Time.deltaTime;
                    }
                }
                else {
                    //boss fight on hold
                    StopCoroutine("chargeRoutine");
                    // Clears charge movement along with the stopped charge coroutine so
                    // FixedUpdate does not keep using chargeSpeed.
                    chargeSpeedEnabled = false;
                    // Triple the normal pace, so the boss returns to the middle quickly while the
                    // fight is paused.
                    speedInc = 1.5f;
                    // reset runs until the boss enters STARTPOSITION, so the drive back is not
                    // interrupted each frame.
                    if (myBehaviour != EXCAVATORBOSSBEHAVIOURS.STARTPOSITION) {
                        reset();
                    }
                    // The 2 unit tolerance decides between driving back and parking.
                    if (Vector3.Distance(myTransform.position, mapMiddlePoint.position) > 2f) {
                        Vector3 go = mapMiddlePoint.position - myTransform.position;
                        float angleOfPos = Vector3.Angle(go, myTransform.forward);
                        myBehaviour = EXCAVATORBOSSBEHAVIOURS.STARTPOSITION;
                        // Middle within 90 degrees of the nose: drive forward; otherwise aim the
                        // rear at it with the negated vector and reverse.
                        if (angleOfPos < 90) {
                            myMoveStatus = MOVESTATUS.FORWARD;
                            myTransform.rotation =
                                Quaternion.Slerp(myTransform.rotation,
                                                 Quaternion.LookRotation(go),
                                                 Time.deltaTime * turnSpeed * 3);
                        }
                        else {
                            myMoveStatus = MOVESTATUS.BACKWARD;
                            myTransform.rotation =
                                Quaternion.Slerp(myTransform.rotation,
                                                 Quaternion.LookRotation(-go),
                                                 Time.deltaTime * turnSpeed * 3);
                        }
                    }
                    else {
                        // Once parked, the boss only rotates toward startLookAtPoint.
                        myMoveStatus = MOVESTATUS.STOPPED;
                        Vector3 go = startLookAtPoint.position - myTransform.position;
                        myTransform.rotation =
                            Quaternion.Slerp(myTransform.rotation,
                                             Quaternion.LookRotation(go),
                                             Time.deltaTime * turnSpeed * 3);
                    }
                }
            }
        }
        /// <summary>
        /// Only the target is stored; the flag and prediction arguments have no effect here.
        /// </summary>
        public void changeBossDirectTargetStatus(bool hasDirectTarget, Transform target,
                                                 bool predictPosition) {

            directTarget = target;
        }

        IEnumerator avoidGoingTooFar() {
            yield return null;
        }
        /// <summary>
        /// Plans a straight charge, waits one second, then drives forward while ramping chargeSpeed
        /// up and down, and ends in REST with stamina at 0.
        /// </summary>
        IEnumerator chargeRoutine() {
            myBehaviour = EXCAVATORBOSSBEHAVIOURS.CHARGE;
            // Rays go out at -5, 0 and 5 units to the side at height 1.5, so the whole width of
            // the vehicle is checked up to 100 units ahead.
            float offset = -5;
            float shortestDistance = 555f;
            while (offset < 6) {
                ray = new Ray(new Vector3(myTransform.position.x, 1.5f, myTransform.position.z)
                              + myTransform.right * offset,
                              myTransform.forward);
                Debug.DrawRay((new Vector3(myTransform.position.x, 1.5f, myTransform.position.z) + myTransform.right * offset),
                              myTransform.forward * 100f, Color.yellow, 10f);
                if (Physics.Raycast(ray, out hit, 100f, obstacleAvoidMask)) {
                    // Distance is measured to the hit object's transform position, not to the hit
                    // point.
                    float dist = Vector3.Distance(hit.transform.position, myTransform.position);
                    if (dist < shortestDistance)
                        shortestDistance = dist;
                }
                offset += 5;
            }
            float maxChargeDistance = 20;
            // Charge length is the smaller of 20 and half the nearest obstacle distance, for
            // example an obstacle 30 away limits it to 15; with no hit, 555 halved keeps it at 20.
            if (maxChargeDistance > (shortestDistance / 2f)) { //because the sweetspot is in the middle
                maxChargeDistance = shortestDistance / 2f;
            }
            Vector3 endPos = myTransform.position + myTransform.forward * maxChargeDistance;

            //wait to charge
            yield return new WaitForSeconds(1f);
            // The charge lasts at most five seconds even if the end position is never reached.
            float endTime = Time.time + 5f;
            chargeSpeedEnabled = true;
            bool chargeSpeedCooldown = false;
            chargeSpeed = 0f;
            myMoveStatus = MOVESTATUS.FORWARD;
            while (Time.time < endTime) {
                // chargeSpeed grows by 8 per second until the boss is within 2 units of endPos or
                // leaves the allowed radius.
                if (!chargeSpeedCooldown && !goneTooFar) {
                    chargeSpeed += Time.deltaTime * 8f;
                    if (Vector3.Distance(endPos, myTransform.position) < 2f) {
                        chargeSpeedCooldown = true;
                    }
                }
                else {
                    // Braking sheds 12 per second and ends the loop below 1, for example a ramp of
                    // 1.5 s reaches 12 and brakes back in about 0.92 s.
                    chargeSpeed -= Time.deltaTime * 12f;
                    if (chargeSpeed < 1f) {
                        chargeSpeedCooldown = false;
                        chargeSpeedEnabled = false;
                        chargeSpeed = 1f;
                        break;
                    }
                }
                yield return null;
            }
            // After any ending, the boss rests with empty stamina, which Update refills before it
            // can charge again.
            myBehaviour = EXCAVATORBOSSBEHAVIOURS.REST;
            stamina = 0f;
            chargeSpeedEnabled = false;
            chargeSpeed = 1f;
            exhaust.Stop();
        }

        /// <summary>
        /// Behaviour selector; it runs until StopAllCoroutines in UpdateHealth ends it.
        /// </summary>
        IEnumerator mainRoutine() {
            // Polls every half second until the main controller reports its start wait is done.
            while (!Gval.mainController.GetComponent<MainController>().doneStartWait) { //WAIT until we can go on, it means that all the items got activated
                yield return wait_500ms;
            }
            // Enum values come back in declared order, which fixes the priority of the scan below.
            EXCAVATORBOSSBEHAVIOURS[] myBehaviours =
                (EXCAVATORBOSSBEHAVIOURS[])Enum.GetValues(typeof(EXCAVATORBOSSBEHAVIOURS));
            int behmax = myBehaviours.Length;
            while (true) {
                // No new choice is made while paused, while the current behaviour still has time
                // left, or during FALLBACK.
                if (!Gval.levelController.bossFightOnHold && behaviourRunningTime < 0 && myBehaviour != EXCAVATORBOSSBEHAVIOURS.FALLBACK) {
                    for (int i = 0; i < behmax; i++) {
                        EXCAVATORBOSSBEHAVIOURS mybehave = myBehaviours[i];
                        switch (mybehave) {
                        case EXCAVATORBOSSBEHAVIOURS.CHARGE:
                            // A charge needs the player ahead for over 1.7 s, more than 12 units
                            // away and nearly full stamina; chargeRoutine sets the CHARGE
                            // behaviour itself.
                            if (playerAtFrontTime > 1.7f && Vector3.Distance(Gval.player.position, myTransform.position) > 12f && stamina > 19f) {

                                if (enableBehaviourLogs) {

                                    myBehaviour = EXCAVATORBOSSBEHAVIOURS.CHARGE;

                                }

                                // Setting i to behmax ends the scan after this choice; the same
                                // trick is used in each case below.
                                i = behmax;
                                reset();
                                // reset zeroes behaviourRunningTime, so the 10 seconds are set
                                // after it.
                                behaviourRunningTime = 10f;
                                playerAtFrontTime = 0f;

                                StartCoroutine("chargeRoutine");
                            }
                            break;
                        case EXCAVATORBOSSBEHAVIOURS.IDLE:
                            break;
                        // Any stamina short of full rests the boss for 5 seconds before another
                        // choice.
                        case EXCAVATORBOSSBEHAVIOURS.REST:
                            //stamina goes down, if stamina zero, rest until full
                            if (stamina < 20f) {

                                if (enableBehaviourLogs) {

                                }

                                myBehaviour = EXCAVATORBOSSBEHAVIOURS.REST;
                                reset();
                                behaviourRunningTime = 5f;
                                i = behmax;
                            }
                            break;
                        case EXCAVATORBOSSBEHAVIOURS.SPINATTACK:
                            //if player is near the vehicle

                            if (Vector3.Distance(Gval.player.position, myTransform.position) < 13f) {
                                if (enableBehaviourLogs) {

                                }
                                // A spin attack is not chosen twice in a row; when the boss is
                                // already spinning the scan falls through to ATTACK.
                                if (myBehaviour != EXCAVATORBOSSBEHAVIOURS.SPINATTACK) {

                                    reset();
                                    directTarget = Gval.player;
                                    myBehaviour = EXCAVATORBOSSBEHAVIOURS.SPINATTACK;
                                    i = behmax;
                                    behaviourRunningTime = 2f;
                                }
                            }
                            break;
                        // Last in the scan, ATTACK is taken whenever nothing earlier matched; it
                        // leaves behaviourRunningTime below zero, so the choice is made again at
                        // the next tick.
                        case EXCAVATORBOSSBEHAVIOURS.ATTACK:
                            directTarget = Gval.player;

                            if (enableBehaviourLogs) {

                            }
                            myBehaviour = EXCAVATORBOSSBEHAVIOURS.ATTACK;
                            myMoveStatus = MOVESTATUS.FORWARD;
                            i = behmax;
                            break;

                        }

                    }
                }
                // Decisions happen once per reactionTime, not every frame.
                yield return wait_reactionTime;
            }
        }

        /// <summary>
        /// Assigned in Awake from the character's reaction time.
        /// </summary>
        private WaitForSeconds wait_reactionTime;

        /// <summary>
        /// Stops movement and clears the action; zeroing behaviourRunningTime makes mainRoutine
        /// choose again unless the caller sets a new duration afterwards.
        /// </summary>
        public void reset() {

            myRigidbody.velocity = Vector3.zero;
            myAction = Gval.CURRENTACTION.NONE;
            behaviourRunningTime = 0f;
            myMoveStatus = MOVESTATUS.STOPPED;
        }

	/// <summary>
	/// Only colliders on layer 18 count, and only when their ObjectGlobalInfo marks a smashed oil
	/// barrel, which costs 20 health.
	/// </summary>
	void OnTriggerEnter(Collider other) {
	    
	    if (other.gameObject.layer == 18) {
		// Oilbarrel destroyed
		if (other.transform.GetComponent<ObjectGlobalInfo>().globalType ==
		    Gval.GLOBALTYPE.Oilbarrel_smashed) {
		    UpdateHealth(-20);
		}
	    }
	}

	/// <summary>
	/// Loaded from Resources on the first rock hit and reused afterwards.
	/// </summary>
	private Transform woodEffectPrefab;

        /// <summary>
        /// Player and thrown-rock hits are checked separately, so a collider with either tag gets
        /// its own handler.
        /// </summary>
        void OnCollisionEnter(Collision collision) {
	    if (collision.transform.CompareTag("Player")) { //player hit
		HandleCollision_Player(collision);
            }
	    if (collision.transform.CompareTag("ThrowRock")) {
		HandleCollision_ThrowRock(collision);
	    }
        }

	/// <summary>
	/// Damage depends on GloFu's speed and mass check; the wood effect and the rock's destruction
	/// happen whether or not damage was dealt.
	/// </summary>
	void HandleCollision_ThrowRock(Collision collision) {
	    if (GloFu.returnColDmgBasedOnSpeedAndMass(collision, 50)) {
		GloFu.playAudioInSpot(
		    collision.transform.position,
		    ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_boss_excavator_gethit),
		    1f);
		// A hit on any collider named S_arm1 costs no health.
		int contactLength = collision.contacts.Length;
		bool noContactName = true;
		for (int i = 0; i < contactLength; i++) {
		    if (collision.contacts[i].thisCollider.transform.name
			== "S_arm1") {
			noContactName = false;
			break;
		    }
		}
		// A counted hit adds knockout time to the score pool, removes 20 health and plays a hit
		// effect at the first contact point.
		if (noContactName) {
		    ScoreCounter.instance.updateTimePool(ScoreCounter.TimeAddition.KnockoutNoBoost,
							 0f);
		    UpdateHealth(-20);
		    
		    GloFu.playAnimatorEffect(Gval.DEATHEFFECTTYPE.PLAYERHIT,
					     -1, "none", collision.contacts[0].point);
		}
	    }
	    if (woodEffectPrefab == null)
		woodEffectPrefab = Resources.Load<Transform>(
		    "Prefabs/GeneralPrefabs/Effects/" + "WoodBreakEffect");

	    Transform effectTransform =
		Instantiate(woodEffectPrefab, collision.transform.position,
				       Quaternion.Euler(-90f, 0f, 0f));

	    Destroy(effectTransform.gameObject, 2f);
	    // The rock is removed on every hit, and its effect lasts two seconds.
	    Destroy(collision.gameObject);
	}

	/// <summary>
	/// Touching the player only hurts the boss while the player is invulnerable; then it tries to
	/// back off and loses 20 health.
	/// </summary>
	void HandleCollision_Player(Collision collision) {
	    if (Gval.playerController.invulnerable) {
		ScoreCounter.instance.updateTimePool(ScoreCounter.TimeAddition.KnockoutNoBoost,
						     0f);
		bool fallbackAllowed = true;
		//if there's no space to get away, don't fallback..
		Vector3 vecFromObs = (myTransform.position - Gval.player.position);
		// vecFromObs points from the player to the boss, so this angle compares the nose with the
		// direction away from the player.
		float angleOfPos =
		    Vector3.Angle(vecFromObs, myTransform.forward);

		// First try puts the fallback point twice the gap beyond the boss, for example 6 units
		// past it when the player is 3 units away.
		fallBackPoint = myTransform.position + vecFromObs * 2f;
		float fallPointDist = Vector3.Distance(fallBackPoint,
						       mapMiddlePoint.position);
		// If that point is outside the radius, a point one gap away is tried; if that is also
		// outside, no fallback happens.
		if (maxMiddlePointDistance < fallPointDist) {
		    //try more time maybe a bit more move forward
		    fallBackPoint = myTransform.position + vecFromObs;
		    fallPointDist = Vector3.Distance(fallBackPoint,
						     mapMiddlePoint.position);
		    if (maxMiddlePointDistance < fallPointDist) {
			fallbackAllowed = false;
		    }
		    
		}

		// Any running charge is cancelled unless the boss is resting.
		if (myBehaviour != EXCAVATORBOSSBEHAVIOURS.REST) {
		    chargeSpeedEnabled = false;
		    chargeSpeed = 0f;
		    StopCoroutine("chargeRoutine");
		}

		// When the point lies within 90 degrees of the nose, backUp is set, so Update swings the
		// rear toward it and reverses.
		if (fallbackAllowed) {
		    reset();
		    myBehaviour = EXCAVATORBOSSBEHAVIOURS.FALLBACK;

		    // need to know if the way is in front or behind
		    if (angleOfPos < 90)
			//move backwards
			backUp = true;
		    else
			//Move forwards
			backUp = false;
		
		    Debug.DrawRay(new Vector3(fallBackPoint.x, 0, fallBackPoint.z),
				  myTransform.up * 100, Color.blue, 10f);
		}
		// Health drops whether or not a fallback was possible.
		UpdateHealth(-20);
		if (GlobalController.currentCharacterBoost.myGlobalType ==
		    Gval.GLOBALTYPE.Boost_spin) {
		    // With a spin boost the boost ends and the player is thrown away with impulse mass
		    // times capped speed times 3 times drag, for example mass 2, speed 4 capped to 1.5 and
		    // drag 1 give 9.
		    float dist = Gval.playerController.myRigidbody.velocity.magnitude;
		    if (dist > 1.5f)
			dist = 1.5f;
		    Gval.playerController.GetComponent<Boost>().generalEndTime = 0f;
		    Gval.playerController.myRigidbody.AddForce(
			(Gval.player.position - myTransform.position).normalized *
			Gval.playerController.myRigidbody.mass * dist * 3f *
			Gval.playerController.myRigidbody.drag, ForceMode.Impulse);
		}
		GloFu.playAudioInSpot(
		    collision.transform.position,
		    ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_boss_excavator_gethit), 1f);
	    }
	}

	/// <summary>
	/// Adds dec to health, where a negative value is damage and shakes the camera, greys the
	/// exhaust and, on the first drop to 100 or below, runs the knockout sequence.
	/// </summary>
	public void UpdateHealth(int dec) {
	    if (dec < 0)
		cameraShakeScript.shakeCamera(0.3f, 2, 5.0f, 3f, true,
						myTransform);

	    objGloInf.Health += dec;
	    // Each exhaust channel is health over 500, so 500 gives white and lower health gives a
	    // darker exhaust.
	    Color c = new Color(objGloInf.Health / 500,
	                        objGloInf.Health / 500,
	                        objGloInf.Health / 500, 1);

	    exhaust.startColor = c;
	    // The killed flag makes the knockout sequence run only once, even if more damage arrives.
	    if (objGloInf.Health <= 100 && !killed) {
		GloFu.playAudioInSpot(myTransform.position,
				      objGloInf.myCharacterInfo.deathClips,
				      1f);

		killed = true;

		knockedOutSmoke.gameObject.SetActive(true);
		knockedOutSmoke.Play();
		knockedOutBigBuffSmoke.gameObject.SetActive(true);
		knockedOutBigBuffSmoke.Play();
		exhaust.Stop();
		reset();
		Destroy(myAudioSource);
		Destroy(pipe.GetComponent<rotateTowardsTarget>());
		explosion.gameObject.SetActive(true);
		// This ends mainRoutine and any charge, and killed stops the Update logic, so the boss
		// makes no further decisions.
		StopAllCoroutines();
		GetComponent<excavatorMainControl>().excavatorDestroyed();
		myAudioSource.Stop();


	    }
	    //Update healthbar
	    Gval.mainCamScript.icons.setBossHp(objGloInf.Health / (objGloInf.myCharacterInfo.health));
	}


	/// <summary>
	/// Chooses the next shot: usually a hunter fired later from the turret, otherwise an oil barrel
	/// thrown at the player at once.
	/// </summary>
	void enableAnimation() {
	    // Integer Range excludes 3, so values 0 and 1 out of 0, 1 and 2 give a hunter two times in
	    // three.
	    if (UnityEngine.Random.Range(0, 3) < 2) {
		//spawn hunter
		spawnPipeHunter = true;

		myAimer.projectile = hunterProjectile;
		myAimer.firingArch = 360f;
		// A random camp point becomes both the turret's target and the shot target; Update fires
		// when the turret is on target.
		Transform targetPipe = Gval.levelController.campPointsInOrder[UnityEngine.Random.Range(0,
		       Gval.levelController.campPointsInOrder.Length)];
		myShootTarget = targetPipe;
		pipe.target = targetPipe;


	    }
	    else {
		//spawn rock
		if (Vector3.Distance(Gval.player.position,
				    myTransform.position) > 15) /*no throw if too close*/
		{
		    // The barrel is only thrown when the player is more than 15 units away, so this branch
		    // fires nothing at close range.
		    myAimer.projectile = oilBarrel;
		    myAimer.firingArch = 200f;
		    myShootTarget = Gval.player;
		    // Aims at the centre of the player's shoot target bounds when there is one, else half
		    // a unit above the player, and passes the player's velocity to the aimer.
		    Vector3 playerTarget = Gval.playerController.shootTarget != null
		        ? Gval.playerController.shootTarget.bounds.center
			: Gval.player.position + Vector3.up * 0.5f;
		    myAimer.fireProjectile(playerTarget,
		                           Gval.playerController.myRigidbody.velocity,
		                           myTransform, 0);
		}
	    }

	}

        //Visual armature rotation spec
        void LateUpdate() {

            // Keeps only yaw, removing any pitch or roll the physics or slerps introduced.
            myTransform.localEulerAngles =
                new Vector3(0, myTransform.localEulerAngles.y, 0);

            // Above speed 1 the armature leans with the driving direction; below it, it nods
            // forward once and then settles onto the treads.
            if (actualSpeed > 1) {
                // Blend rate grows with the mismatch between treads and armature, for example 20
                // degrees apart gives a multiplier of 3.
                float frameDifMul =
                1f + Quaternion.Angle(treadsTrans.rotation, armature.rotation) / 10f;
                if (myMoveStatus == MOVESTATUS.FORWARD) {
                    armaTiltQ = treadsTrans.rotation
                                * Quaternion.Euler(armatureMaxBackTilt, 0, 0);
                    armature.rotation =
                        Quaternion.Slerp(armature.rotation,
                                         armaTiltQ,
                                         Time.deltaTime * 1f * frameDifMul
                                         * (1f + actualSpeed));
                    // With actualSpeed capped at 11, this clamp gives a value from 1 to 1.1, so
                    // the stopping nod is 5 to 5.5 degrees.
                    forwardTiltAngleDef = Mathf.Clamp(actualSpeed / 10, 1f, 3);
                    tiltForward = true;
                }
                else if (myMoveStatus == MOVESTATUS.BACKWARD) {

                    // Reversing tips the armature forward by 2.5 degrees.
                    armaTiltQ = treadsTrans.rotation
                                * Quaternion.Euler(armatureMinForwardTilt / 2f, 0, 0);
                    armature.rotation =
                        Quaternion.Slerp(armature.rotation,
                                         armaTiltQ,
                                         Time.deltaTime * 1f * frameDifMul
                                         * (1f + actualSpeed));
                }

            }
            else {

                // Same mismatch multiplier as the moving case, now scaled by the low speed.
                float frameDifMul =
                    1f + Quaternion.Angle(treadsTrans.rotation, armature.rotation)
                    / 10f;
                if (tiltForward) {
                    armaTiltQ = treadsTrans.rotation
                                * Quaternion.Euler(armatureMinForwardTilt * forwardTiltAngleDef, 0, 0);
                    // The nod ends once the armature is within 1 degree of the forward tilt, and
                    // then the next branch eases it back to the treads.
                    if (Quaternion.Angle(armaTiltQ, armature.rotation) > 1f) {
                        armature.rotation =
                        Quaternion.Slerp(armature.rotation,
                                         armaTiltQ,
                                         Time.deltaTime * 3f * frameDifMul
                                         * (1f + actualSpeed));
                    }
                    else {
                        tiltForward = false;
                    }

                }
                else {
                    // After the nod the armature returns to the treads rotation.
                    armature.rotation =
                    Quaternion.Lerp(armature.rotation,
                                    treadsTrans.rotation,
                                    Time.deltaTime * 2f * frameDifMul
                                    * (1f + actualSpeed));
                }
            }
        }

        /// <summary>
        /// Removes the static event subscription made in Awake.
        /// </summary>
        void OnDestroy() {
            MainController.HandleEnemyCommanderMessage -= HandleEnemyCommanderMessage;
        }
        public void HandleEnemyCommanderMessage(Gval.ENEMYCOMMAND command, float effect) {
        }

        //helpers
        void throwOutCoins() {
            // Spawns one coin per point of the current combo; zero combo spawns none.
            int coins = ScoreCounter.instance.currentCombo;
            for (int i = 0; i < coins; i++) {
                Vector3 startPos = myTransform.position;
                // One random vector sets both the horizontal scatter within 2 units and the launch
                // velocity, with an upward part between 0.25 and 2.
                Vector3 distances =
                    new Vector3(UnityEngine.Random.Range(-2f, 2f),
                                UnityEngine.Random.Range(0.25f, 2f),
                                UnityEngine.Random.Range(-2f, 2f));
                startPos.y += 3;
                startPos.x += distances.x;
                startPos.z += distances.z;

                Transform coin = Instantiate(ResLoad.instance.PrefabKoin,
                                                        startPos,
                                                        Quaternion.identity);
                Rigidbody coinRig = coin.GetComponent<Rigidbody>();
                // Each coin flies outward in the direction of its own offset from 3 units above
                // the boss.
                coinRig.velocity = distances;
                coinRig.useGravity = true;
            }
        }
    }
}
