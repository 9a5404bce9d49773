/*
 * Runs a chainsaw boss as a state machine. A coroutine picks between charging and attacking once
 * per reaction interval. Update advances timers and the per-state logic for resting, falling back,
 * standing still and taking damage, and FixedUpdate pushes the rigidbody according to the current
 * state. Every state change goes through the myBehaviourProperty setter, which plays that state's
 * animation, sound and collider changes once. Collisions route to handlers that call UpdateHealth,
 * which puts the boss into the damage state and turns it into a ragdoll at zero health. While the
 * level controller holds the fight, the boss instead walks a loop of camp points.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using CS.Boss;
using CS.Character;

namespace CS.Boss
{
    public class Lumberjack : MonoBehaviour
    {
        /// <summary>
        /// Starts the fight and depends on Awake having cached the components, speeds and turn
        /// rate. Health begins at half of the character's maximum, so the boss bar opens at 0.5
        /// (for example, 100 of 200).
        /// </summary>
        public void ObjectStart()
        {
            //OBJECT START
            objGloInf.Health = objGloInf.myCharacterInfo.health / 2;
            Gval.mainCamScript.icons.setBossHp((float)(objGloInf.Health / objGloInf.myCharacterInfo.health));
            levelControl = GameObject.FindGameObjectWithTag("LC").GetComponent<LevelController>();
			if (chainSawAudioSource != null) 
			{
                chainSawAudioSource.clip = ResLoad.instance.returnAudioFile(objGloInf.myCharacterInfo.attackSounds[0]);
				if (!chainSawAudioSource.isPlaying && chainSawAudioSource.clip != null) 
				{
					chainSawAudioSource.Play ();
				}
			}
            // Started by name. The coroutine loops for the object's lifetime and only makes
            // decisions while the fight is not on hold.
            StartCoroutine("mainRoutine");

            GetComponent<ObjectGlobalInfo>().enabled = true;
            GetComponent<Collider>().enabled = true;
            chainsaw.gameObject.SetActive(true);
            chainsaw.GetComponent<Collider>().enabled = true;
            // Keeps the blade from colliding with the terrain collider, so ground contact never
            // reaches OnCollisionEnter as a chainsaw hit.
            Physics.IgnoreCollision(chainsaw.GetComponent<Collider>(), terrainCollider.GetComponent<Collider>());
            // Forces from FixedUpdate only move the boss once the rigidbody is no longer
            // kinematic.
            myRigidbody.isKinematic = false;
            speed = defaultSpeed;
            // Awake sets this layer's weight to 0, so it only plays after the fight starts.
            anim.SetLayerWeight(1, 1f);
        }
        /// <summary>
        /// Runs every 2 seconds. It casts a ray straight down from 2 units above the boss over 5
        /// units, which covers 3 units below its feet. If the ray hits nothing, or hits something
        /// not tagged Terrain, the boss is moved to the first camp point.
        /// </summary>
        private void checkOutOfBounds()
        {
            checkOutOfBoundsInterval -= Time.deltaTime;
            if (checkOutOfBoundsInterval < 0)
            {
                Ray newRay = new Ray(new Vector3(myTransform.position.x, myTransform.position.y + 2f, myTransform.position.z), -Vector3.up);
                RaycastHit hit;
                if (Physics.Raycast(newRay, out hit, 5f, Gval.terrainMask))
                {
                    if (!hit.transform.CompareTag("Terrain"))
                    {
                        myTransform.position = camppoints[0].position;
                    }
                }
                else
                {
                    myTransform.position = camppoints[0].position;
                }
                checkOutOfBoundsInterval = 2f;
            }
        }
        // Update is called once per frame
        void Update()
        {
            checkOutOfBounds();
            float velocity = myRigidbody.velocity.magnitude;
            float deltaTime = Time.deltaTime;
            anim.SetFloat("walkspeed", velocity);

            // While the fight runs, the states below drive behaviour. While it is on hold, the
            // else branch walks the camp points instead.
            if (!Gval.levelController.bossFightOnHold)
            {
                // Eases speed toward targetSpeed. At 60 fps the factor is about 0.067, so roughly
                // 7% of the gap closes each frame.
                speed = Mathf.Lerp(speed, targetSpeed, Time.deltaTime * 4f);
                checkAheadInterval -= deltaTime;

                // These timers tick in every state. avoidTime gates the coroutine's decisions, and
                // fallbackTime ends the FALLBACK state.
                avoidTime -= deltaTime;
                fallbackTime -= deltaTime;
                stayStillTimeCoolDown -= deltaTime;



                // The setter starts this state with takingDmg true and a 1 second timer that
                // counts down in the last branch. Once the timer goes below zero, "getup" starts
                // the get-up animation. When lumberjackIsUp clears takingDmg, the next frame
                // re-enables the chainsaw, returns to IDLE and leaves the timer at 0.75.
                if (myBehaviour == LUMBERJACKBOSSBEHAVIOURS.TAKINGDMG)
                {
                    if (takingDmgTime < 0f && takingDmg)
                    {
                        if (!anim.GetBool("getup"))
                        {
                            anim.SetBool("getup", true);
                        }
                    }
                    else if (!takingDmg)
                    {
                        chainsaw.GetComponent<Collider>().enabled = true;
                        myBehaviourProperty = LUMBERJACKBOSSBEHAVIOURS.IDLE;
                        takingDmgTime = 0.75f;
                    }
                    else
                    {
                        takingDmgTime -= Time.deltaTime;
                    }
                }
                else if (stamina < 0f || myBehaviour == LUMBERJACKBOSSBEHAVIOURS.REST)
                {
                    //rest	
                    stamina += Time.deltaTime * 1.3f;
                    if (myBehaviour != LUMBERJACKBOSSBEHAVIOURS.REST)
                    {
                        myBehaviourProperty = LUMBERJACKBOSSBEHAVIOURS.REST;
                    }
                    if (stamina > 5f)
                    {
                        if (sweatEffect != null)
                        {
                            Destroy(sweatEffect.gameObject);
                        }
                        myAudioSource.Stop();
                        myBehaviourProperty = LUMBERJACKBOSSBEHAVIOURS.IDLE;
                    }
                    if (sweatEffect != null)
                    {
                        // The particle cap shrinks as stamina recovers: stamina 1 allows 4
                        // particles, and stamina 4 allows 1.
                        sweatEffect.GetComponent<ParticleSystem>().maxParticles = (int)(5f - stamina);
                    }
                }
                else if (myBehaviour == LUMBERJACKBOSSBEHAVIOURS.FALLBACK)
                {
                    targetSpeed = defaultSpeed;
                    rotateLumberJack();
                    if (fallbackTime < 0f)
                    {
                        myBehaviourProperty = LUMBERJACKBOSSBEHAVIOURS.IDLE;
                    }
                }

                else if (myBehaviour == LUMBERJACKBOSSBEHAVIOURS.STAYSTILL)
                {
                    rotateLumberJack();
                    stayStillTime -= Time.deltaTime;
                    if (Vector3.Distance(myTransform.position, Gval.player.position) < maxMiddlePointDistance * 0.9f)
                    {
                        stayStillTimeCoolDown = 2f;
                        myBehaviourProperty = LUMBERJACKBOSSBEHAVIOURS.IDLE;
                    }
                    if (stayStillTime < 0f)
                    {
                        stayStillTimeCoolDown = 2f;
                        myBehaviourProperty = LUMBERJACKBOSSBEHAVIOURS.IDLE;
                    }

                }
                // This is a new if rather than an else-if, so it also runs in a frame where the
                // chain above just switched state. For example, a boss that leaves REST for IDLE
                // also rotates this frame.
                if (myBehaviour == LUMBERJACKBOSSBEHAVIOURS.CHARGE)
                {
                    target = Gval.player;
                    // A charge drains 1 stamina per second. After the 4.5 seconds set by the
                    // setter, stamina is forced to -1 so the next frame enters REST.
                    chargingTime -= Time.deltaTime;
                    targetSpeed = chargeSpeed;
                    stamina -= Time.deltaTime;
                    if (chargingTime < 0f)
                    {
                        stamina = -1f;
                    }
                    rotateLumberJack();
                }

                else if (myBehaviour == LUMBERJACKBOSSBEHAVIOURS.ATTACK)
                {
                    target = Gval.player;
                    targetSpeed = defaultSpeed;
                    // Attacking drains 0.45 stamina per second, so a full 5 lasts about 11 seconds
                    // before REST.
                    stamina -= Time.deltaTime * 0.45f;
                    rotateLumberJack();
                }
                else if (myBehaviour == LUMBERJACKBOSSBEHAVIOURS.IDLE)
                {
                    rotateLumberJack();
                }
            }
            else
            {
                // Advances to the next camp point within 1.5 units and wraps to index 0 after the
                // last one, so the points form a closed loop.
                if (Vector3.Distance(camppoints[camppointIndex].position, myTransform.position) < 1.5f)
                {
                    camppointIndex++;
                }
                if (camppointIndex > camppoints.Length - 1)
                {
                    camppointIndex = 0;
                }
                myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(camppoints[camppointIndex].position - myTransform.position), Time.deltaTime * turnspeed * 0.8f);
                if (sweatEffect != null)
                {
                    Destroy(sweatEffect.gameObject);
                }
                // Resets the boss to IDLE with full stamina, so the fight resumes from a fresh
                // state when the hold ends.
                myBehaviourProperty = LUMBERJACKBOSSBEHAVIOURS.IDLE;
                stamina = 5f;
                // A boss that is down when the hold begins gets up at once instead of finishing
                // the damage state.
                if (takingDmg)
                {
                    takingDmgTime = 0f;
                    lumberjackIsUp();
                }
            }

            //check out of bounds
            middlePointDistance = Vector3.Distance(myTransform.position, mapMiddlePoint.position);
            // The limit comes from rangedPosition.maxRange in Awake. Resting and damaged bosses
            // are exempt. Because the setter ignores repeated values, staying outside does not
            // recompute fallBackPoint every frame.
            if (middlePointDistance > maxMiddlePointDistance && myBehaviour != LUMBERJACKBOSSBEHAVIOURS.REST && myBehaviour != LUMBERJACKBOSSBEHAVIOURS.TAKINGDMG)
            {
                myBehaviourProperty = LUMBERJACKBOSSBEHAVIOURS.FALLBACK;

            }



        }
        private float actualSpeed;
        private Vector3 previousSpot = new Vector3();
        void FixedUpdate()
        {
            // Speed is measured from the position change since the last physics step, scaled by
            // GlobalController.timeScale.
            actualSpeed = (myTransform.position - previousSpot).magnitude / (Time.fixedDeltaTime * GlobalController.timeScale);
            // Chainsaw volume rises with speed: 0.3 at rest, 0.8 at 5 units per second, and 1.0 at
            // 7.
            chainSawAudioSource.volume = 0.3f + (actualSpeed / 10f);
            if (!Gval.levelController.bossFightOnHold)
            {
                if (myBehaviour == LUMBERJACKBOSSBEHAVIOURS.CHARGE)
                {
                    // Inside FixedUpdate, Time.deltaTime returns the fixed step. For the first
                    // second of a charge the boss backs up at 80% speed as a wind-up, then drives
                    // forward at charge speed.
                    chargeWalkTime -= Time.deltaTime;
                    if (chargeWalkTime < 0f)
                    {
                        myRigidbody.AddRelativeForce(Vector3.forward * speed, ForceMode.Force);
                    }
                    else
                    {
                        myRigidbody.AddRelativeForce(-Vector3.forward * speed * 0.8f, ForceMode.Force);
                    }
                }
                else if (myBehaviour == LUMBERJACKBOSSBEHAVIOURS.ATTACK)
                {
                    myRigidbody.AddRelativeForce(Vector3.forward * speed, ForceMode.Force);
                }
                else if (myBehaviour == LUMBERJACKBOSSBEHAVIOURS.FALLBACK)
                {
                    myRigidbody.AddRelativeForce(Vector3.forward * speed * 0.5f, ForceMode.Force);
                }
            }
            else
            {
                // On hold, the boss always walks forward at 80% speed, while Update turns it
                // toward the current camp point.
                myRigidbody.AddRelativeForce(Vector3.forward * speed * 0.8f, ForceMode.Force);
            }
            // Stored for the next step's speed measurement.
            previousSpot = myTransform.position;
        }
        /// <summary>
        /// Slerps the rigidbody's rotation according to the state. FALLBACK turns toward
        /// fallBackPoint at half rate, and STAYSTILL turns toward the player at 0.8 rate. Other
        /// states turn toward target projected to the boss's own height, at 0.15 rate while
        /// charging (so a charge barely steers) and at full rate otherwise.
        /// </summary>
        private void rotateLumberJack()
        {
            if (myBehaviour == LUMBERJACKBOSSBEHAVIOURS.FALLBACK)
            {
                myRigidbody.rotation = Quaternion.Slerp(myRigidbody.rotation, Quaternion.LookRotation(fallBackPoint - myRigidbody.position), Time.deltaTime * turnspeed / 2f);
            }
            else if (myBehaviour == LUMBERJACKBOSSBEHAVIOURS.STAYSTILL)
            {
                myRigidbody.rotation = Quaternion.Slerp(myRigidbody.rotation, Quaternion.LookRotation(Gval.player.position - myRigidbody.position), Time.deltaTime * turnspeed * 0.8f);
            }
            else if (target != null)
            {
                if (myBehaviour == LUMBERJACKBOSSBEHAVIOURS.CHARGE)
                {
                    myRigidbody.rotation = Quaternion.Slerp(myRigidbody.rotation, Quaternion.LookRotation(new Vector3(target.position.x, myRigidbody.position.y, target.position.z) - myRigidbody.position), Time.deltaTime * turnspeed * 0.15f);
                }
                else
                {
                    myRigidbody.rotation = Quaternion.Slerp(myRigidbody.rotation, Quaternion.LookRotation(new Vector3(target.position.x, myRigidbody.position.y, target.position.z) - myRigidbody.position), Time.deltaTime * turnspeed);
                }
            }

        }
        /// <summary>
        /// Once the fight is not on hold, this enters an inner loop that never exits and
        /// re-evaluates every reaction interval. A decision is only made when the boss is not
        /// resting, falling back, standing still or taking damage, and avoidTime has run out.
        /// </summary>
        IEnumerator mainRoutine()
        {
            while (true)
            {
                if (!Gval.levelController.bossFightOnHold)
                {
                    // The values come in declaration order, and only the CHARGE and ATTACK cases
                    // act. CHARGE is tested first and ATTACK always succeeds, so each decision is
                    // either a charge or an attack.
                    LUMBERJACKBOSSBEHAVIOURS[] myBehaviours = ((LUMBERJACKBOSSBEHAVIOURS[])System.Enum.GetValues(typeof(LUMBERJACKBOSSBEHAVIOURS)));
                    int behmax = myBehaviours.Length;
                    while (true)
                    {
                        if (!Gval.levelController.bossFightOnHold && myBehaviour != LUMBERJACKBOSSBEHAVIOURS.REST && avoidTime < 0f && (myBehaviour != LUMBERJACKBOSSBEHAVIOURS.FALLBACK && myBehaviour != LUMBERJACKBOSSBEHAVIOURS.TAKINGDMG) && myBehaviour != LUMBERJACKBOSSBEHAVIOURS.STAYSTILL && !takingDmg)
                        {
                            int i = 0;
                            while (i < behmax)
                            {
                                switch (myBehaviours[i])
                                {
                                    case LUMBERJACKBOSSBEHAVIOURS.CHARGE:
                                        // A charge needs all of these: stamina above 3, the player
                                        // within 14 units, a 1-in-5 roll (Range(0, 5) yields 0 to
                                        // 4), a non-null target, and the player within 20 degrees
                                        // of the boss's facing. Because target is set only in the
                                        // CHARGE and ATTACK updates, the first pick cannot be a
                                        // charge unless target was assigned beforehand.
                                        float angleToPlayer = Vector3.Angle(Gval.player.position - myTransform.position, myTransform.forward);
                                        if (myBehaviour == LUMBERJACKBOSSBEHAVIOURS.CHARGE)
                                        {
                                            // Setting i to behmax ends the scan after the i++
                                            // below. An ongoing charge therefore continues instead
                                            // of falling through to ATTACK.
                                            i = behmax;
                                        }
                                        else if (stamina > 3f && Vector3.Distance(myTransform.position, Gval.player.position) < 14f && UnityEngine.Random.Range(0, 5) == 1 && target != null && angleToPlayer < 20f)
                                        {
                                            myBehaviourProperty = LUMBERJACKBOSSBEHAVIOURS.CHARGE;
                                            i = behmax;
                                        }
                                        break;
                                    case LUMBERJACKBOSSBEHAVIOURS.ATTACK:
                                        if (myBehaviour != LUMBERJACKBOSSBEHAVIOURS.ATTACK)
                                        {
                                            myBehaviourProperty = LUMBERJACKBOSSBEHAVIOURS.ATTACK;
                                        }
                                        i = behmax;
                                        break;
                                }
                                i++;
                            }
                        }
                        // The cached wait is used even when no decision was made, so decisions are
                        // at least one reaction interval apart.
                        yield return wait_reactionTime;
                    }
                }
                yield return null;
            }
        }

        /// <summary>
        /// Probes horizontal rays at height 1 from the boss, rotated about the vertical axis by
        /// growing multiples of angleDispersion, with the sign flipping each step. It returns a
        /// world rotation toward the first direction with no hit within avoidDistance, or the
        /// current rotation if every probe is blocked. For example, 45 degrees gives 8 probes at
        /// +45, -90, +135, -180 and so on, with the signs reversed when leftfirst is set.
        /// </summary>
        private Quaternion AvoidanceDirection(float angleDispersion, bool leftfirst, LayerMask avoidanceMask)
        {
            Vector3 direction = new Vector3(0f, 0f, 0f);
            Quaternion rotation;
            Ray ray;
            RaycastHit hit;
            int dispersions = (int)(360 / angleDispersion);
            int leftOffset = 1;
            if (leftfirst)
            {
                leftOffset = -1;
            }
            for (int i = 1; i <= dispersions; i++)
            {
                rotation = Quaternion.AngleAxis(angleDispersion * i, Vector3.up * leftOffset);
                direction = rotation * myTransform.forward;
                direction.y = 0;
                ray = new Ray(new Vector3(myTransform.position.x, 1f, myTransform.position.z), direction);
                if (!Physics.Raycast(ray, out hit, avoidDistance, avoidanceMask))
                {
                    Debug.DrawRay(new Vector3(myTransform.position.x, 1f, myTransform.position.z), direction * avoidDistance, Color.magenta, 5f);
                    return (Quaternion.FromToRotation(Vector3.forward, direction));
                }
                leftOffset *= -1;
            }


            return myTransform.rotation;
        }

        /// <summary>
        /// Scans the level's ordered camp points for the smallest distance that is greater than 1
        /// unit. The starting bound of 5555 means distances at or beyond it never count.
        /// </summary>
        void nearestCampPointIndex()
        {
            int campMax = levelControl.campPointsInOrder.Length;
            float minDist = 5555f;
            float distToSpot = 5555f;
            for (int i = 0; i < campMax; i++)
            {
                distToSpot = Vector3.Distance(levelControl.campPointsInOrder[i].position, myTransform.position);
                if (distToSpot < minDist && distToSpot>1f)
                {
                    minDist = distToSpot;
                }
            }
        }
        void OnTriggerEnter(Collider other)
        {
            if (invulnerability || !objGloInf.active)
                return;
        }
        /// <summary>
        /// Dispatches on the tag of the object hit.
        /// </summary>
        void OnCollisionEnter(Collision collision)
        {
            if (collision.transform.CompareTag("Player"))
            {
                HandleCollision_Player(collision);
            }
            else if (collision.transform.CompareTag("ThrowRock"))
            {
                HandleCollision_ThrowRock(collision);
            }
            else if (collision.transform.CompareTag("Hunter"))
            {
                HandleCollision_Enemy(collision);
            }
        }
        /// <summary>
        /// The rock is ignored if any contact involves the boss's chainsaw collider, named "csaw".
        /// Otherwise it only hurts if its instance ID appears in the level's list of objects thrown
        /// by the player and the speed-and-mass check with 50 passes. A hit costs 20 health.
        /// </summary>
        private void HandleCollision_ThrowRock(Collision collision)
        {
            int contacts = collision.contacts.Length;
            for (int i = 0; i < contacts; i++)
            {
                if (collision.contacts[i].thisCollider.transform.name == "csaw")
                {
                    return;
                }
            }
            bool projectCheck = false;
            contacts = Gval.levelController.ObjectsThrownByPlayerList.Count;
            for (int i = 0; i < contacts; i++)
            {
                if (Gval.levelController.ObjectsThrownByPlayerList[i].thrownObject.GetInstanceID() == collision.transform.GetInstanceID())
                {
                    projectCheck = true;
                }
            }
            if (projectCheck && GloFu.returnColDmgBasedOnSpeedAndMass(collision, 50f))
            {
                UpdateHealth(-20);
                GloFu.playAnimatorEffect(Gval.DEATHEFFECTTYPE.THROWROCK, -1, "none", collision.contacts[0].point);
            }
        }
        /// <summary>
        /// Only contact through the chainsaw knocks out a Hunter, and only if it is killable. The
        /// hit direction points from the blade to the Hunter, and only the first chainsaw contact
        /// counts.
        /// </summary>
        private void HandleCollision_Enemy(Collision collision)
        {
            int contacts = collision.contacts.Length;
            for (int i = 0; i < contacts; i++)
            {
                if (collision.contacts[i].thisCollider.transform.name == "csaw")
                {
                    ObjectGlobalInfo enemyObject = collision.transform.GetComponent<ObjectGlobalInfo>();
                    if (enemyObject != null && enemyObject.isKillable())
                    {
                        Vector3 hitDirection = collision.transform.position - collision.contacts[i].thisCollider.transform.position;
                        enemyObject.knockout(false, 0f, hitDirection, 0f, Gval.DEATHEFFECTTYPE.NONE);
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Any player contact removes the sweat effect. hitByChainsaw stays true only when no
        /// contact involves the chainsaw, meaning the player touched the body; a chainsaw contact
        /// instead costs the player 10 health. Body contact hurts the boss only while the player is
        /// invulnerable or the boss is resting.
        /// </summary>
        private void HandleCollision_Player(Collision collision)
        {
            if (sweatEffect != null)
            {
                Destroy(sweatEffect.gameObject);
            }
			int contacts = collision.contacts.Length;
			bool hitByChainsaw = true;
			for (int i = 0; i < contacts; i++) {
				if (collision.contacts [i].thisCollider.transform.name == "csaw") {
					hitByChainsaw = false;
					Gval.playerController.UpdateHealth (-10f, Gval.KILLTYPE.PUSHOBJECT);
					break;
				}
			}
            if (Gval.playerController.invulnerable)
            {
                if (hitByChainsaw)
                {
                    UpdateHealth(-20);
                    GloFu.playAnimatorEffect(Gval.DEATHEFFECTTYPE.PLAYERHIT, -1, "none", collision.contacts[0].point);
                }
                if (GlobalController.currentCharacterBoost.myGlobalType == Gval.GLOBALTYPE.Boost_spin)
                {
                    // Player speed is capped at 1.5. The knockback impulse is mass × speed × 6 ×
                    // drag; for example, mass 1, speed 1.5 and drag 2 give 18.
                    float velocity = Gval.playerController.myRigidbody.velocity.magnitude;
                    if (velocity > 1.5f)
                    {
                        velocity = 1.5f;
                    }
                    Gval.playerController.GetComponent<Boost>().generalEndTime = 0f;
                    Gval.playerController.myRigidbody.AddForce(((Gval.player.position - myTransform.position).normalized * Gval.playerController.myRigidbody.mass * velocity * 6f * Gval.playerController.myRigidbody.drag), ForceMode.Impulse);
                }
                // The boss's own push is 120 × 2.5 × drag × its speed capped at 1.5, which is 450
                // at full speed with drag 1 and nothing when it stands still.
                float myVel = myRigidbody.velocity.magnitude;
                if (myVel > 1.5f)
                {
                    myVel = 1.5f;
                }
                myRigidbody.AddForce(((myTransform.position - Gval.player.position).normalized * 120f * myVel * 2.5f * myRigidbody.drag), ForceMode.Impulse);
            }
            else if (myBehaviour == LUMBERJACKBOSSBEHAVIOURS.REST)
            {
                myAudioSource.Stop();
                if (hitByChainsaw)
                {
                    UpdateHealth(-20);
                    GloFu.playAnimatorEffect(Gval.DEATHEFFECTTYPE.PLAYERHIT, -1, "none", collision.contacts[0].point);
                }
            }
        }
        /// <summary>
        /// Pass a negative value for damage. Each call plays a hit sound, and any damage switches
        /// to TAKINGDMG; because the setter ignores repeats, hits during that state do not restart
        /// its timer. At zero health the killed flag makes the death sequence run only once. For
        /// example, with a maximum of 200 the boss starts at 100 and falls after five 20-point
        /// hits.
        /// </summary>
        public void UpdateHealth(int dec)
        {
            objGloInf.Health += dec;
            if (objGloInf.myCharacterInfo.deathClips.Length > 0)
            {
                GloFu.playAudioInSpot(myTransform.position, objGloInf.myCharacterInfo.deathClips, 1f);
            }
            else
            {
                GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_hit_bump01), 1f);
            }

            if (dec < 0)
            {
                myBehaviourProperty = LUMBERJACKBOSSBEHAVIOURS.TAKINGDMG;
            }
            if (objGloInf.Health <= 0f && !killed)
            {
                Vector3 placeOfDeath = myTransform.position;
                killed = true;
                // Replaces the boss with a ragdoll and points the level's boss reference at the
                // ragdoll's spine. The first ragdoll item needs a Rigidbody before it can be blown
                // off.
                Transform ragdoll = ObjectToRagdoll.TurnObjectToRagdollNoDisable(myTransform, null, Vector3.down, true);
                Gval.levelController.theBoss = ragdoll.GetComponent<ObjectGlobalInfo>().spine;
                ragdollItems[0].gameObject.AddComponent<Rigidbody>();
                GloFu.blowOffItems(ragdollItems, false);
                GloFu.playAudioInSpot(myTransform.position, objGloInf.myCharacterInfo.deathClips, 1f);
                GloFu.stopActions = true;
                GloFu.challengeCompletionAndKeyUpdate(myTransform, placeOfDeath, Gval.CHALLENGETYPE.DefeatForestBoss);



            }
            // The boss bar is only refreshed while the boss is alive.
            if (!killed)
            {
                Gval.mainCamScript.icons.setBossHp((float)(objGloInf.Health / objGloInf.myCharacterInfo.health));
            }

        }
        void LateUpdate()
        {
            // Pins the rigidbody to height 0 every frame, whatever forces or rotations acted on
            // it.
            myRigidbody.position = new Vector3(myRigidbody.position.x, 0f, myRigidbody.position.z);
        }
        /// <summary>
        /// Ends the damage state. With takingDmg cleared, the next Update returns to IDLE. It also
        /// removes the damage animation layer, resets "getup" and restores full stamina.
        /// </summary>
        public void lumberjackIsUp()
        {
            takingDmg = false;
            anim.SetLayerWeight(2, 0f);
            anim.SetBool("getup", false);
            stamina = 5f;
        }
        /// <summary>
        /// Entry actions run only when the value actually changes, so each transition fires its
        /// triggers once. Writing myBehaviour directly skips them.
        /// </summary>
        public LUMBERJACKBOSSBEHAVIOURS myBehaviourProperty
        {
            get
            {
                return myBehaviour;
            }
            set
            {
                if (value != myBehaviour)
                {
                    myBehaviour = value;
                    if (myBehaviour == LUMBERJACKBOSSBEHAVIOURS.TAKINGDMG)
                    {
                        myAudioSource.Stop();
                        // With the blade collider off, player contact during the damage state
                        // counts as body contact.
                        chainsaw.GetComponent<Collider>().enabled = false;
                        if (sweatEffect != null)
                        {
                            Destroy(sweatEffect.gameObject);
                        }
                        takingDmg = true;
                        takingDmgTime = 1f;
                        stamina = -1f;
                        anim.SetLayerWeight(2, 1);
                        anim.SetTrigger("takedmg");

                    }
                    else if (myBehaviour == LUMBERJACKBOSSBEHAVIOURS.CHARGE)
                    {
                        // A charge gets a 1 second backing-up wind-up, a 2-point stamina boost and
                        // a 4.5 second limit before it forces a rest.
                        chargeWalkTime = 1f;
                        stamina += 2f;
                        chargingTime = 4.5f;
                        anim.SetTrigger("charge");
                    }
                    else if (myBehaviour == LUMBERJACKBOSSBEHAVIOURS.FALLBACK)
                    {
                        myBehaviour = LUMBERJACKBOSSBEHAVIOURS.FALLBACK;
                        Vector3 myAngle = mapMiddlePoint.position - myTransform.position;
                        // The fallback point lies toward the map middle by a fraction equal to the
                        // current distance divided by 100. At 60 units out, it sits 60% of the way
                        // in.
                        fallBackPoint = (myTransform.position + (myAngle * middlePointDistance / 100f));
                        // The integer overload excludes its upper bound, so this yields 2 seconds.
                        fallbackTime = UnityEngine.Random.Range(2, 3);

                    }
                    else if (myBehaviour == LUMBERJACKBOSSBEHAVIOURS.ATTACK)
                    {
                        // Range(0, 2) yields 0 or 1, giving an even split between the two attack
                        // animations.
                        if (UnityEngine.Random.Range(0, 2) == 0)
                        {
                            anim.SetTrigger("att1");
                        }
                        else
                        {
                            anim.SetTrigger("att2");
                        }
                    }
                    else if (myBehaviour == LUMBERJACKBOSSBEHAVIOURS.IDLE)
                    {
                        chainsaw.GetComponent<Collider>().enabled = true;
                    }
                    else if (myBehaviour == LUMBERJACKBOSSBEHAVIOURS.REST)
                    {
                        myAudioSource.clip = ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_boss_lumberjack_fatigue);
                        myAudioSource.Play();
                        anim.SetTrigger("rest");
                        // The sweat effect spawns at the head, rotated -90 degrees about x, and
                        // follows it. The chainsaw is disabled so a resting boss can only be
                        // struck on the body.
                        sweatEffect = Instantiate(ResLoad.instance.effAssets.bossSweatEffect, objGloInf.head.position, Quaternion.Euler(-90f, 0f, 0f));
                        sweatEffect.SetParent(objGloInf.head);
                        chainsaw.GetComponent<Collider>().enabled = false;
                        foxGuide.instance.foxGuideEventReceived(Loc.ID.boss_fatique, null);
                    }
                }
            }
        }


        //inspector properties
        public Transform[] camppoints;
        public Collider terrainCollider;
        public Transform mapMiddlePoint;
        public LayerMask avoidanceMask;
        public Transform chainsaw;
        public Transform[] ragdollItems;
        public LayerMask targetingMask;
        public float avoidDistance = 5f;
        [System.NonSerialized()]
        public Rigidbody myRigidbody;
        [System.NonSerialized()]
        public float playerDistance = 555f;
        public float seeDistance = 30f;
        /// <summary>
        /// Replaced in Awake by the character's reaction time, which also sets the coroutine's
        /// wait.
        /// </summary>
        private float reactionTime = 1f;
        public float stamina = 5f;
        public float behaviourRunningTime = 1f;
        public float takingDmgTime = 0.75f;
        private float checkAheadInterval = 0.05f;
        public float avoidTime = 1f;
        public float middlePointDistance = 555f;
        /// <summary>
        /// Replaced in Awake by the middle point's rangedPosition maxRange.
        /// </summary>
        private float maxMiddlePointDistance = 555f;
        private float fallbackTime = 2f;
        public float stayStillTime = 2f;
        public float stayStillTimeCoolDown = 2f;
        private float chargingTime = 4.5f;
        private float chargeWalkTime = 1f;
        private float checkOutOfBoundsInterval = 2f;
        public Gval.KILLTYPE myKillType;
        public Gval.CURRENTACTION myAction;
        public Transform objectSlinger;
        private Animator anim;
        public bool invulnerability = false;
        [System.NonSerialized()]
        public Gval.GLOBALTYPE activeBoostEffect;
        [System.NonSerialized()]
        public ObjectGlobalInfo objGloInf;
        LevelController levelControl;
        Transform myTransform;
        [System.NonSerialized()]
        public bool markToBeDestroyed;
        private Ray ray;
        private bool killed = false;

        // switchable behaviours---------
        public bool mainRoutineEnabled;
        public bool predictPositionMoving = false;
        public bool proceduralAnimationEnabled;
        /// <summary>
        /// Cached once in Awake so the coroutine reuses one wait object.
        /// </summary>
        private WaitForSeconds wait_reactionTime;

        public delegate void movementRespond(Gval.MOVEMENTRESPONSE resp);

        public enum LUMBERJACKBOSSBEHAVIOURS
        {
            IDLE,
            REST,
            CHARGE,
            ATTACK,
            TAKINGDMG,
            AVOID,
            FALLBACK,
            STAYSTILL //just stands like a dummy, used as a trick when running away
        }
        public LUMBERJACKBOSSBEHAVIOURS myBehaviour = LUMBERJACKBOSSBEHAVIOURS.IDLE;

        /// <summary>
        /// Speed, charge speed (three times speed) and turn rate are all set in Awake from the
        /// character info.
        /// </summary>
        private float defaultSpeed = 0f;
        private float chargeSpeed = 0f;
        public float targetSpeed;
        public Transform target;
        private float turnspeed = 0f;
        private float speed = 0f;
        private Vector3 fallBackPoint;
        private Vector3 playerPos;
        private int camppointIndex = 0;
        private bool takingDmg = false;
        private AudioSource myAudioSource;
        private AudioSource chainSawAudioSource;
        private Transform sweatEffect;

        /// <summary>
        /// Caches components and derives speeds and timings from the character info. chainsaw and
        /// mapMiddlePoint must be assigned in the inspector, with an AudioSource and a
        /// rangedPosition respectively.
        /// </summary>
        void Awake()
        {
            myTransform = transform;
            objGloInf = GetComponent<ObjectGlobalInfo>();
            myAudioSource = GetComponent<AudioSource>();
            chainSawAudioSource = chainsaw.GetComponent<AudioSource>();
            myRigidbody = GetComponent<Rigidbody>();
            anim = GetComponent<Animator>();
            reactionTime = objGloInf.myCharacterInfo.reactionTime;
            wait_reactionTime = new WaitForSeconds(reactionTime);
            seeDistance = objGloInf.myCharacterInfo.seeDistance;
            AnimatorControllerParameter[] anparams = anim.parameters;
            for (int i = 0; i < anparams.Length; i++)
            {
                if (anparams[i].name == "gesture")
                {
                    break;
                }
            }
            defaultSpeed = objGloInf.myCharacterInfo.speed;
            chargeSpeed = defaultSpeed * 3f;
            targetSpeed = defaultSpeed;
            turnspeed = objGloInf.myCharacterInfo.rotationSpeed;
            maxMiddlePointDistance = mapMiddlePoint.GetComponent<rangedPosition>().maxRange;
            // Kept off until ObjectStart turns it back on.
            anim.SetLayerWeight(1, 0f);
        }
    }
}
