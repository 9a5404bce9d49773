/*
 * Launches a pooled projectile and then steers its flight, hits and return each frame. A firing
 * method (straight, fragment, fixed-speed arc or fixed-angle arc) first sets the orientation. It
 * then applies one impulse along forward and calls markFireSpot, which starts the lifetime clock.
 * Update counts down the delay before collisions are switched on, moves the detached trail,
 * retires the projectile by age or distance, and samples the player distance to count a dodge.
 * OnTriggerEnter then deals direct or blast damage, reflects the shot while a boost is active, or
 * sticks the projectile to what it hit. deactivate and the ObjectGlobalInfo_* pair hand the object
 * to and from the pool and reset per-shot state.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProjectileController : MonoBehaviour
{
    /// <summary>
    /// Used for three separate limits: the dodge radius around the player, the maximum trail
    /// length, and the lifetime in seconds checked in Update.
    /// </summary>
    const float minDistanceToCountAsDodged = 10f;

#region inspectorVars

    /// <summary>
    /// Also the impulse size in every linear and fixed-speed launch; because ForceMode.Impulse
    /// divides by mass, the resulting velocity equals speed only at a mass of 1.
    /// </summary>
    [Tooltip("Actual velocity")]
    public float speed = 20f;
    public int damage = 15;
    public ResLoad.EspecialEffects myHitEffect = ResLoad.EspecialEffects.se_hit;
    public bool sticky = false;
    public bool applyForce = true;
    public bool causeDamage = true;

    public float speedRandomnessMin;
    public float speedRandomnessMax;

    /// <summary>
    /// Fraction of the projectile-to-player vector that hit effects are pushed toward the player;
    /// 0.5 places the effect halfway between them.
    /// </summary>
    public float offset;

    public TravelType travelType = TravelType.Linear;
    public DamageType damageType = DamageType.Direct;
    /// <summary>
    /// Blast damage falls off across this distance, and a player beyond it takes no blast damage.
    /// </summary>
    public float explosionRadius;

    public bool spin = false;
    public Transform[] spinOffObjects;

    /// <summary>
    /// Euler angles added per second, times 10, to the local rotation; a vector with a squared
    /// length at or below 0.001 turns the rotation off in Awake.
    /// </summary>
    public Vector3 rotateObjectDirection;

    bool rotateFiredObject = false;
    bool spinEffectEnabled = false;
#endregion
    
    /// <summary>
    /// Seconds left before the rigidbody starts detecting collisions again; it is loaded from
    /// waitTime in Awake and on each reactivation.
    /// </summary>
    [System.NonSerialized]
    public float turnCollisionsOnCounter;
    /// <summary>
    /// NaN means the projectile is not in flight, so the age and distance checks in Update are
    /// skipped; markFireSpot sets it to 0.
    /// </summary>
    [System.NonSerialized]
    public float timeSinceFired;
    /// <summary>
    /// Launch position, used by Update to retire the projectile after it travels more than 100
    /// units.
    /// </summary>
    [System.NonSerialized]
    public Vector3 firePos;
    /// <summary>
    /// Kinematic flag recorded in Awake so that reactivation can restore it after a shot changed
    /// it.
    /// </summary>
    [System.NonSerialized]
    bool defaultIsKinematic;

    /// <summary>
    /// Speed from the inspector, captured in Awake because a reflection multiplies speed by 1.8 and
    /// reactivation has to undo that.
    /// </summary>
    float defaultSpeed = 20f;

    /// <summary>
    /// At 0 or below, collisions are on from the start; above 0, the projectile cannot hit
    /// anything, including its shooter, until this many seconds pass.
    /// </summary>
    [Tooltip("Time to wait before trigger collider.")]
    public float waitTime = 0.3f;

    //for disabling ext mark
    [System.NonSerialized]
    public ActionScale groundMarker;
    /// <summary>
    /// Id of the marker when it was made; OnDestroy closes the marker only if it still carries this
    /// id.
    /// </summary>
    [System.NonSerialized]
    public int groundMarkerID = 0;

    /// <summary>
    /// Collider owner that OnTriggerEnter ignores; a reflection sets it to the reflecting
    /// transform.
    /// </summary>
    [System.NonSerialized]
    public Transform shotBy = null;

    /// <summary>
    /// Chooses which analytics counter a player hit increments.
    /// </summary>
    [System.NonSerialized]
    public ShootType shootType = ShootType.Other;

    /// <summary>
    /// Trail object that stays unparented and follows on its own in Update; it exists only for
    /// Linear projectiles.
    /// </summary>
    Transform projectileTrail = null;
    Transform myTransform;
    Rigidbody myRB;
    /// <summary>
    /// Set after the first scoring or impact handling so a later trigger in the same flight cannot
    /// deal damage or play effects again.
    /// </summary>
    bool consumed = false;
    /// <summary>
    /// Shadows myRB.detectCollisions so that Update can tell whether the countdown still needs to
    /// run.
    /// </summary>
    bool detectCollisions = true;

    /// <summary>
    /// Smallest player distance seen at any of the 5-frame samples during this flight.
    /// </summary>
    [System.NonSerialized]
    float closestDistToPlayer = Mathf.Infinity;
    /// <summary>
    /// Frame counter that wraps 0..4, so the dodge check in Update runs on one frame out of five.
    /// </summary>
    [System.NonSerialized]
    byte frames;
    /// <summary>
    /// Count of samples since the player distance last shrank; 100 is a marker meaning the dodge
    /// was already reported or ruled out.
    /// </summary>
    [System.NonSerialized]
    byte dodged;

    /// <summary>
    /// Caches components and sets up the per-instance state; the pool calls
    /// ObjectGlobalInfo_reActivate to reset the same fields on reuse.
    /// </summary>
    void Awake()
    {
        myTransform = transform;
        myRB = GetComponent<Rigidbody>();
        // Starts the collision delay even for projectiles that are never reactivated from the
        // pool.
        turnCollisionsOnCounter = waitTime;
        consumed = false;
        detectCollisions = true;
        // Not in flight until a firing method calls markFireSpot.
        timeSinceFired = float.NaN;
        defaultSpeed = speed;

        // Must be read before any shot changes isKinematic so that reactivation restores the
        // prefab value.
        defaultIsKinematic = myRB.isKinematic;

        // Switching collisions off here keeps the projectile from triggering on its shooter at
        // spawn.
        if (waitTime > 0f)
        {
            myRB.detectCollisions = false;
            detectCollisions = false;
        }

        if (rotateObjectDirection.sqrMagnitude > 0.001f)
        {
            rotateFiredObject = true;
        }

        // One trail is made per projectile for its whole life and kept inactive until a shot turns
        // it on; without ResLoad no trail exists and every trail step is skipped.
        if (travelType == TravelType.Linear)
        {
            if (ResLoad.instance != null)
            {
                projectileTrail = Instantiate(ResLoad.instance.getEffect(ResLoad.EspecialEffects.se_projectileTrail), myTransform.position, myTransform.rotation);
                projectileTrail.gameObject.SetActive(false);
            }
        }

        closestDistToPlayer = Mathf.Infinity;
    }
    // Use this for initialization
    void Start()
    {
        // Repeats the Awake switch-off, so collisions stay off at least until the first Update
        // countdown.
        if (waitTime > 0f)
        {
            myRB.detectCollisions = false;
            detectCollisions = false;
        }
    }

    /// <summary>
    /// Snaps the trail to the projectile's pose and shrinks it back to the prefab scale, so its
    /// length grows again from the muzzle for each shot.
    /// </summary>
    void activateProjectileTrail()
    {
        if (projectileTrail != null)
        {
            if (!projectileTrail.gameObject.activeSelf)
            {
                projectileTrail.gameObject.SetActive(true);
            }
            projectileTrail.position = myTransform.position;
            projectileTrail.rotation = myTransform.rotation;
            projectileTrail.localScale = ResLoad.instance.getEffect(ResLoad.EspecialEffects.se_projectileTrail).localScale;
        }
    }

    /// <summary>
    /// Straight shot; nothing happens, not even a rotation, unless applyForce is set.
    /// </summary>
    public void fireProjectile(Vector3 direction, float disperYRot)
    {
        //for running through a lot of projectiles
        if (applyForce)
        {
            // Yaw error drawn uniformly from [-disperYRot, disperYRot] degrees; a value of 5 can
            // turn the shot up to 5 degrees left or right.
            float dispersionDeg = Random.Range(-disperYRot, disperYRot);
            myTransform.rotation = Quaternion.LookRotation(direction);
            myTransform.rotation = myTransform.rotation * Quaternion.Euler(0f, dispersionDeg, 0f);
            // Force is relative, so it follows the rotation just set, dispersion included.
            myRB.AddRelativeForce(Vector3.forward * speed, ForceMode.Impulse);

            if (spin)
            {
                spinEffectEnabled = true;
            }

            activateProjectileTrail();

            markFireSpot();
        }
    }

    /// <summary>
    /// Aims ahead of a moving target at a straight-line speed and returns the aim point; the
    /// applyForce parameter hides the field of the same name.
    /// </summary>
    public Vector3 fireProjectile_linear_predict(Vector3 target, Vector3 targetVelocity, out float flightTime, bool applyForce, float disperYRot)
    {
        // First flight-time guess: straight distance over speed, for example 30 units at speed 20
        // gives 1.5 s; GloFu receives it by ref and the value it leaves is returned as flightTime.
        float distButterfly = Vector3.Distance(target, myTransform.position) / speed;
        Vector3 target1 = GloFu.return_fireProjectile_linear_predict_position(target, targetVelocity, myTransform, speed, ref distButterfly);
       
        flightTime = distButterfly;
        myTransform.LookAt(target1);

        // The yaw dispersion is applied after LookAt, so the returned aim point holds no
        // dispersion even though the projectile flies with it.
        float dispersionDeg = Random.Range(-disperYRot, disperYRot);
        myTransform.rotation = myTransform.rotation * Quaternion.Euler(0f, dispersionDeg, 0f);

        // Without force the shot is only aimed and its lifetime clock is not started, but the
        // trail is still turned on below.
        if (applyForce)
        {
            myRB.AddRelativeForce(0f, 0f, speed, ForceMode.Impulse);
            markFireSpot();
        }
        activateProjectileTrail();
        return target1;
    }

    void Update()
    {
        // Rate of rotateObjectDirection times 10 degrees per second; a value of (0, 36, 0) spins
        // 360 degrees per second.
        if (rotateFiredObject)
        {
            myTransform.localEulerAngles += rotateObjectDirection * Time.deltaTime * 10;
        }

        // Collision countdown; once it reaches 0, collisions stay on until the next reactivation.
        if (!detectCollisions)
        {
            turnCollisionsOnCounter -= Time.deltaTime;
            if (turnCollisionsOnCounter <= 0f)
            {
                myRB.detectCollisions = true;
                detectCollisions = true;
            }
        }

        // Fixed spin of 350 degrees per second around the local Y axis, turned on only by the
        // shots that check spin.
        if (spinEffectEnabled)
        {
            myTransform.Rotate(0, Time.deltaTime * 350f, 0, Space.Self);
        }

        if (projectileTrail != null)
        {
            // The trail stretches by speed*1.2 per second while moving at speed/1.8 until it
            // reaches 10 units long, then moves at full speed; at speed 20 it grows 24 units per
            // second and reaches full length after about 0.42 s.
            if (projectileTrail.localScale.z < minDistanceToCountAsDodged)
            {
                projectileTrail.localScale = new Vector3(projectileTrail.localScale.x, projectileTrail.localScale.y, projectileTrail.localScale.z + Time.deltaTime * (speed * 1.2f));
                projectileTrail.Translate(Vector3.forward * Time.deltaTime * (speed / 1.8f), Space.Self);
            }
            else
            {
                projectileTrail.Translate(Vector3.forward * Time.deltaTime * (speed), Space.Self);
            }
        }

        // Sticky projectiles skip this check so that once stuck they are not pulled back into the
        // pool by age.
        if (!float.IsNaN(timeSinceFired) && !sticky)
        { 
            timeSinceFired += Time.deltaTime;
            //force destroy projectile if goes too far away
            if (timeSinceFired > minDistanceToCountAsDodged || Vector3.Distance(firePos, myTransform.position) > 100f)
            {
                timeSinceFired = float.NaN;
                deactivate();
            }
        }


        // Runs only on frames where the wrapping counter is 0, that is one Update in five.
        if (frames <= 0)
        {
            frames = 0;

            if (Gval.player != null && dodged < 100)
            {
                //calculate closest distance
                float currDist = Vector3.Distance(myTransform.position, Gval.player.position);
                // While the projectile keeps getting closer, the record drops and the miss count
                // resets.
                if (currDist < closestDistToPlayer)
                {
                    closestDistToPlayer = currDist;
                    dodged = 0;
                }
                else if (closestDistToPlayer <= minDistanceToCountAsDodged)
                {
                    // Counts samples after the closest approach, but only if that approach came
                    // within 10 units; for samples at 12, 8, 9, 9.5 and 10 units, the record
                    // becomes 8 and the three later samples add 1 each.
                    dodged += 1;

                    // Three samples in a row moving away, 15 frames in all, report one dodge;
                    // setting 100 stops further checks for this flight.
                    if (dodged >= 3)
                    {
                        dodged = 100;

                        // The dodge is reported only while the pool still counts this object as
                        // active.
                        ObjectGlobalInfo myObGI = GetComponent<ObjectGlobalInfo>();
                        if (myObGI != null && myObGI.active)
                        {
                            ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.DodgeProjectile, Gval.GLOBALTYPE.None, 1f, false);
                        }
                    }
                }
            }
        }
        // Wraps the counter to 0 after 4, so the check at the top fires again five frames later.
        frames++;
        if (frames >= 5)
        {
            frames = 0;
        }
    }

    /// <summary>
    /// Launches a child fragment tilted upward at a random compass heading with a random impulse
    /// between minVel and maxVel.
    /// </summary>
    public void fireFragment(float minAngle, float maxAngle, float minVel, float maxVel)
    {
        float angle = Random.Range(minAngle, maxAngle);
        float vel = Random.Range(minVel, maxVel);

        // Pitch of -90 + angle; for angle in [1, 45] the pitch is -89 to -45 degrees, which aims
        // between straight up and 45 degrees above level in Unity's axes.
        myTransform.rotation = Quaternion.Euler(-90 + angle, Random.Range(0f, 360f), 0f);

        myRB.AddRelativeForce(0f, 0f, vel, ForceMode.Impulse);

        markFireSpot();
    }

#region trajectories
    /// <summary>
    /// Lobs at the fixed speed and returns the aim point; flightTime gets the estimated time in the
    /// air, or 0 when no arc is found.
    /// </summary>
    public Vector3 fireProjectile_arcFixedSpeed(Vector3 target, Vector3 targetVelocity, out float flightTime, bool applyForce)
    {
        if (spin)
        {
            spinEffectEnabled = true;
        }

        // Horizontal distance only; height is handled by the arc solver.
        float currDist = Vector2.Distance(new Vector2(myTransform.position.x, myTransform.position.z), new Vector2(target.x, target.z));
        float travelTime = currDist / speed;
        Vector3 projTarget = target + targetVelocity * travelTime;
        
        // The first lead uses the straight-line time, then the low root of the arc formula picks
        // the flatter trajectory.
        float angle = CalculateArcAngle_fixedSpeed(speed, myTransform.position, projTarget, true);
        float flightTime_fixedSpeed = arcTravelTime(speed, angle, myTransform.position, projTarget);

        //prediction doesn't work well
        if (targetVelocity != Vector3.zero)
        {
            // Each pass leads the target by the latest arc flight time and solves the angle again;
            // a stationary target skips the loop.
            for (int i = 0; i < 3; i++)
            {
                projTarget = target + targetVelocity * flightTime_fixedSpeed;
                angle = CalculateArcAngle_fixedSpeed(speed, myTransform.position, projTarget, true);
                flightTime_fixedSpeed = arcTravelTime(speed, angle, myTransform.position, target);
            }
        }

        // Defaults that hold unless the angle check below swaps them.
        Vector3 outProjTarget = projTarget;
        float outAngle = angle;
        flightTime = flightTime_fixedSpeed;

        //use low ballistic angle if x/z dist is too far; or if angle is "broken"
        if (float.IsNaN(angle) || angle < -0.6981317f || angle > 1.570796f)
        {
            // The angle is NaN when the speed cannot reach the point, so the solver is retried
            // with its other root (lowAngle false).
            Vector3 projTarget_backup = target + targetVelocity * travelTime * 4f;
            float angle_crawl = CalculateArcAngle_fixedSpeed(speed, myTransform.position, projTarget_backup, false);
            float flightTime_crawl = arcTravelTime(speed, angle_crawl, myTransform.position, target);

            //prediction doesn't work well
            if (targetVelocity != Vector3.zero)
            {
                for (int i = 0; i < 5; i++)
                {
                    projTarget_backup = target + targetVelocity * flightTime_crawl;
                    angle_crawl = CalculateArcAngle_fixedSpeed(speed, myTransform.position, projTarget_backup, false);
                    flightTime_crawl = arcTravelTime(speed, angle_crawl, myTransform.position, target);
                }
            }

            // The retried angle is accepted only between -0.6981317 and 60 degrees, in radians.
            if (!float.IsNaN(angle_crawl) && (angle_crawl > -0.6981317f && angle_crawl < 60f * Mathf.Deg2Rad))
            {
                outProjTarget = projTarget_backup;
                outAngle = angle_crawl;
                flightTime = flightTime_crawl;
            }
            else
            {
                // When no root fits, it fires at a fixed 0.6981317 radians straight at the current
                // target position and reports a flight time of 0.
                outProjTarget = target;
                outAngle = 0.6981317f;
                flightTime = 0;
            }
        }

        // LookAt supplies only the yaw; the next line rebuilds the rotation with the solved pitch
        // and zero roll.
        myTransform.LookAt(outProjTarget);
        // Negative pitch is upward in Unity, so an angle of 0.2563 rad becomes about -14.7 degrees
        // on X.
        myTransform.rotation = Quaternion.Euler(Mathf.Rad2Deg * (-outAngle), myTransform.rotation.eulerAngles.y, 0);

        if (applyForce)
        {
            myRB.AddRelativeForce(0f, 0f, speed, ForceMode.Impulse);
            markFireSpot();
        }

        return outProjTarget;
    }

    /// <summary>
    /// Lobs at a fixed launch angle in degrees, solving for the speed that reaches the target, and
    /// returns the lead point.
    /// </summary>
    public Vector3 fireProjectile_arcFixedAngle(Vector3 target, Vector3 targetVelocity, float angle, out float flightTime, bool applyForce)
    {
        if (spin)
        {
            spinEffectEnabled = true;
        }

        //NOTE: disregarding target height, or assume same height?
        float currDist = Vector2.Distance(new Vector2(myTransform.position.x, myTransform.position.z), new Vector2(target.x, target.z));
        // fireVel is the horizontal speed from x = v*t and y = x*tan(angle) - g*x²/(2v²); with
        // gravity -9.81, 20 units away at the same height and 45 degrees, this gives
        // sqrt(4.905*400/20) ≈ 9.9.
        float fireVel = Mathf.Sqrt(-0.5f * Physics.gravity.y * currDist * currDist / (currDist * Mathf.Tan(angle * Mathf.Deg2Rad) - target.y + myTransform.position.y));
        // With the numbers above, 20 / 9.9 ≈ 2.02 s in flight.
        float travelTime = currDist / fireVel; //t = d/v

        // If the target sits above the line the angle aims along, the denominator turns negative
        // and the square root gives NaN, which reaches projTarget and travelTime.
        Vector3 projTarget = target + targetVelocity * travelTime;

        if (targetVelocity != Vector3.zero)
        {
            // Four passes re-lead the target by the latest flight time and recompute speed against
            // the led point, height included.
            for (int i = 0; i < 4; i++)
            {
                currDist = Vector2.Distance(new Vector2(myTransform.position.x, myTransform.position.z), new Vector2(projTarget.x, projTarget.z));
                fireVel = Mathf.Sqrt(-0.5f * Physics.gravity.y * currDist * currDist / (currDist * Mathf.Tan(angle * Mathf.Deg2Rad) - projTarget.y + myTransform.position.y));
                travelTime = currDist / fireVel; //t = d/v

                projTarget = target + targetVelocity * travelTime;
            }
        }

        flightTime = travelTime;

        // Vertical speed component: tan(angle) times the horizontal speed, so about 9.9 at 45
        // degrees in the example.
        float height = Mathf.Tan(angle * Mathf.Deg2Rad) * fireVel;
        // Launch speed along the aimed direction; the example gives sqrt(2)*9.9 ≈ 14.0.
        float totalVel = Mathf.Sqrt(fireVel * fireVel + height * height);

        myTransform.LookAt(projTarget);
        myTransform.rotation = Quaternion.Euler(-angle, myTransform.rotation.eulerAngles.y, 0);

        // Replaces an unsolvable speed with an impulse of 1 so that no NaN force reaches the
        // rigidbody.
        if (float.IsNaN(totalVel))
        {
            totalVel = 1f;
        }

        if (applyForce)
        {
            myRB.AddRelativeForce(0f, 0f, totalVel, ForceMode.Impulse);
            markFireSpot();
        }

        return projTarget;
    }

    /// <summary>
    /// Fixed-speed lob like fireProjectile_arcFixedSpeed, but the lead points come from the
    /// camera's position predictor rather than straight velocity extrapolation.
    /// </summary>
    public Vector3 fireProjectile_arcFixedSpeed_predict(Vector3 target, Vector3 targetVelocity, out float flightTime, bool applyForce)
    {
        //only use basic calcs for linear distance, but back project both target and my pos to add collect to speed/height differences
        float currDist = Vector2.Distance(new Vector2(myTransform.position.x, myTransform.position.z), new Vector2(target.x, target.z));
        // The floor of 0.1 s keeps the predictor window above zero when the target is almost under
        // the launcher.
        float travelTime = currDist / speed;
        if (travelTime < 0.1f)
        {
            travelTime = 0.1f;
        }

        // Random look-back window of half the travel time, scaled by 0.75 to 1.25; 30 units at
        // speed 20 gives 1.5 s and a window of 0.5625 to 0.9375 s.
        float pastBacktrackBehavior = travelTime * 0.5f * Random.Range(0.75f, 1.25f);
        PlayerPosPredictor.Avg avgCast = Gval.mainCamScript.posPredictor.calcAvg(pastBacktrackBehavior);
        Vector3 projTarget = Gval.mainCamScript.posPredictor.calcPosAvg(target, targetVelocity, travelTime, avgCast);

        // The low root gives the flatter arc, as in the non-predicting version.
        float angle = CalculateArcAngle_fixedSpeed(speed, myTransform.position, projTarget, true);
        float flightTime_fixedSpeed = arcTravelTime(speed, angle, myTransform.position, projTarget);

        //prediction doesn't work well
        if (targetVelocity != Vector3.zero)
        {
            // Each pass asks the predictor for the position at the latest flight time, reusing the
            // same averaged sample avgCast.
            for (int i = 0; i < 3; i++)
            {
                projTarget = Gval.mainCamScript.posPredictor.calcPosAvg(target, targetVelocity, flightTime_fixedSpeed, avgCast);

                angle = CalculateArcAngle_fixedSpeed(speed, myTransform.position, projTarget, true);
                flightTime_fixedSpeed = arcTravelTime(speed, angle, myTransform.position, target);
            }
        }

        Vector3 outProjTarget = projTarget;
        float outAngle = angle;
        flightTime = flightTime_fixedSpeed;

        //use low ballistic angle if x/z dist is too far; or if angle is "broken"
        if (float.IsNaN(angle) || angle < -0.6981317f || angle > 90 * Mathf.Deg2Rad)
        {
            // Fallback after a NaN or out-of-range angle: the predicted point four straight-line
            // travel times ahead, with the solver switched to its other root.
            Vector3 projTarget_backup = Gval.mainCamScript.posPredictor.calcPosAvg(target, targetVelocity, travelTime * 4f, avgCast);
            float angle_crawl = CalculateArcAngle_fixedSpeed(speed, myTransform.position, projTarget_backup, false);
            float flightTime_crawl = arcTravelTime(speed, angle_crawl, myTransform.position, target);

            //prediction doesn't work well
            if (targetVelocity != Vector3.zero)
            {
                for (int i = 0; i < 5; i++)
                {
                    projTarget_backup = Gval.mainCamScript.posPredictor.calcPosAvg(target, targetVelocity, flightTime_crawl, avgCast);

                    angle_crawl = CalculateArcAngle_fixedSpeed(speed, myTransform.position, projTarget_backup, false);
                    flightTime_crawl = arcTravelTime(speed, angle_crawl, myTransform.position, target);
                }
            }

            // Here the retried angle may go up to 90 degrees, where the non-predicting version
            // stops at 60.
            if (!float.IsNaN(angle_crawl) && (angle_crawl > -0.6981317f && angle_crawl < 90 * Mathf.Deg2Rad))
            {
                outProjTarget = projTarget_backup;
                outAngle = angle_crawl;
                flightTime = flightTime_crawl;
            }
            else
            {
                // Same fixed fallback angle with flight time 0 as in fireProjectile_arcFixedSpeed.
                outProjTarget = target;
                outAngle = 0.6981317f;
                flightTime = 0;
            }
        }

        // Yaw comes from the aim point and the pitch from the solved angle, as in the other arc
        // shots.
        myTransform.LookAt(outProjTarget);
        myTransform.rotation = Quaternion.Euler(Mathf.Rad2Deg * (-outAngle), myTransform.rotation.eulerAngles.y, 0);

        if (applyForce)
        {
            myRB.AddRelativeForce(0f, 0f, speed, ForceMode.Impulse);
            markFireSpot();
        }

        return outProjTarget;
    }

    /// <summary>
    /// Fixed-angle lob that leads the target with the position predictor; it always runs four
    /// refinement passes, even when currVel is zero.
    /// </summary>
    public Vector3 fireProjectile_arcFixedAngle_snapshot(Vector3 target, Vector3 currVel, float angle, out float flightTime, bool applyForce)
    {
        //NOTE: disregarding target height, or assume same height?

        float currDist = Vector2.Distance(new Vector2(myTransform.position.x, myTransform.position.z), new Vector2(target.x, target.z));
        // Same horizontal-speed solution as fireProjectile_arcFixedAngle, measured to the current
        // target.
        float fireVel = Mathf.Sqrt(-0.5f * Physics.gravity.y * currDist * currDist / (currDist * Mathf.Tan(angle * Mathf.Deg2Rad) - target.y + myTransform.position.y));
        float travelTime = currDist / fireVel; //t = d/v

        // The look-back window is half the travel time with a random 0.75 to 1.25 factor, capped
        // at 3 s so long lobs do not average over a long past.
        float pastBacktrackBehavior = travelTime * 0.5f * Random.Range(0.75f, 1.25f);
        if (pastBacktrackBehavior > 3f)
        {
            pastBacktrackBehavior = 3f;
        }
        PlayerPosPredictor.Avg avgCast = Gval.mainCamScript.posPredictor.calcAvg(pastBacktrackBehavior);
        Vector3 projTarget = Gval.mainCamScript.posPredictor.calcPosAvg(target, currVel, travelTime, avgCast);
        
        // Each pass re-measures the distance to the predicted point and asks the predictor again
        // with the new flight time.
        for (int i = 0; i < 4; i++)
        {
            currDist = Vector2.Distance(new Vector2(myTransform.position.x, myTransform.position.z), new Vector2(projTarget.x, projTarget.z));
            fireVel = Mathf.Sqrt(-0.5f * Physics.gravity.y * currDist * currDist / (currDist * Mathf.Tan(angle * Mathf.Deg2Rad) - projTarget.y + myTransform.position.y));
            travelTime = currDist / fireVel; //t = d/v

            projTarget = Gval.mainCamScript.posPredictor.calcPosAvg(target, currVel, travelTime, avgCast);
        }

        flightTime = travelTime;

        float height = Mathf.Tan(angle * Mathf.Deg2Rad) * fireVel;
        float totalVel = Mathf.Sqrt(fireVel * fireVel + height * height);

        myTransform.LookAt(projTarget);
        myTransform.rotation = Quaternion.Euler(-angle, myTransform.rotation.eulerAngles.y, 0);
        
        if (applyForce)
        {
            // An unsolvable speed falls back to an impulse of 1, the same rule
            // fireProjectile_arcFixedAngle uses.
            if (!float.IsNaN(totalVel))
            {
                myRB.AddRelativeForce(0f, 0f, totalVel, ForceMode.Impulse);
            }
            else
            {
                myRB.AddRelativeForce(0f, 0f, 1f, ForceMode.Impulse);
            }
            markFireSpot();
        }

        return projTarget;
    }

    /// <summary>
    /// Returns the launch angle in radians for a given speed from the projectile-motion angle
    /// formula; lowAngle picks the minus root (flatter arc) and false the plus root (steeper arc).
    /// </summary>
    static float CalculateArcAngle_fixedSpeed(float speed, Vector3 start, Vector3 target, bool lowAngle)
    {
        //from http://en.wikipedia.org/wiki/Trajectory_of_a_projectile#Angle_required_to_hit_coordinate_.28x.2Cy.29
        //theta = atan( (v^2 +/- sqrt(v^4 - g(gx^2 + 2yv^2))) / gx )
        //v = initial speed
        //g = acceleration due to gravity
        //x = horizontal distance to target               -- in x AND z
        //y = height difference to target                 -- y
        //theta = angle above horizontal to aim, in RADIANS
        float grav = -Physics.gravity.y;
        // Example with speed 20, gravity 9.81, 20 units away at equal height: the root term is
        // sqrt(160000 - 38494) ≈ 348.6, giving atan(51.4/196.2) ≈ 0.256 rad low or
        // atan(748.6/196.2) ≈ 1.31 rad high.
        float v = speed;
        float horzDist = Vector2.Distance(new Vector2(start.x, start.z), new Vector2(target.x, target.z));
        float yDist = target.y - start.y;

        // If the target is out of range the root term goes negative and the result is NaN; the
        // callers test for that.
        if (lowAngle)
        {
            return Mathf.Atan((v * v - Mathf.Sqrt(v * v * v * v - grav * (grav * horzDist * horzDist + 2f * v * v * yDist))) / (grav * horzDist));
        }
        else
        {
            return Mathf.Atan((v * v + Mathf.Sqrt(v * v * v * v - grav * (grav * horzDist * horzDist + 2f * v * v * yDist))) / (grav * horzDist));
        }
    }
    public static float arcTravelTime(float speed, float angle, Vector3 start, Vector3 target)
    {
        // Returns the time for a lob at this speed and angle to fall to the target's height, using
        // the positive root of the vertical motion; the previous example gives (5.07 + 5.07) /
        // 9.81 ≈ 1.03 s, and 19.35 horizontal speed times 1.03 covers the 20 units.
        float grav = -Physics.gravity.y;

        //from http://en.wikipedia.org/wiki/Projectile_motion#Derivation_of_the_trajectory_equation
        //x(t) = (v * cos(theta) ) * t
        //y(t) = (v*sin(theta) - gt) * t
        //t = time
        float flightTime = (speed * Mathf.Sin(angle) + Mathf.Sqrt(speed * Mathf.Sin(angle) * speed * Mathf.Sin(angle) + 2f * grav * (start.y - target.y))) / grav;

        return flightTime;
    }
    /// <summary>
    /// Static form of the fixed-speed intercept for callers without a projectile; it returns the
    /// aim point and puts the flight time and angle in its out parameters.
    /// </summary>
    public static Vector3 calcIntercept_ArcFixedSpeed(Vector3 myStart, Vector3 targetPos, Vector3 targetVel, float mySpeed, int maxIters, bool lowAngle, out float flightTime, out float angle)
    {
        // Straight-line first guess, for example 30 horizontal units at speed 20 gives 1.5 s.
        float currDist = Vector2.Distance(new Vector2(myStart.x, myStart.z), new Vector2(targetPos.x, targetPos.z));
        float travelTime = currDist / mySpeed;
        Vector3 innerTargetPos = targetPos + targetVel * travelTime;

        float aimedAngle = CalculateArcAngle_fixedSpeed(mySpeed, myStart, innerTargetPos, lowAngle);
        float flightTime_fixedSpeed = arcTravelTime(mySpeed, aimedAngle, myStart, innerTargetPos);

        //prediction doesn't work well
        if (targetVel != Vector3.zero)
        {
            // maxIters sets how many times the lead point and angle are solved again; at 0 only
            // the first guess is used.
            for (int i = 0; i < maxIters; i++)
            {
                innerTargetPos = targetPos + targetVel * flightTime_fixedSpeed;
                aimedAngle = CalculateArcAngle_fixedSpeed(mySpeed, myStart, innerTargetPos, lowAngle);
                flightTime_fixedSpeed = arcTravelTime(mySpeed, aimedAngle, myStart, targetPos);
            }
        }

        // If no arc solution exists, it falls back to a 45-degree angle (PI/4) and 1.5 times the
        // straight time, so 1.5 s becomes 2.25 s, with the target led by that time.
        if (float.IsNaN(aimedAngle) || float.IsNaN(flightTime_fixedSpeed))
        {
            flightTime = travelTime * 1.5f;
            angle = Mathf.PI / 4;
            return targetPos + targetVel * flightTime;
        }
        else
        {
            angle = aimedAngle;
            flightTime = flightTime_fixedSpeed;

            return innerTargetPos;
        }
    }
#endregion

    /// <summary>
    /// Turns the projectile toward the enemy nearest the player and launches it again; it returns
    /// true when the player should still take the hit and false after a reflection.
    /// </summary>
    bool bounceProjectileBack(Transform objectHit)
    {
        // A projectile without ObjectGlobalInfo is never reflected, so the hit falls through to
        // damage.
        ObjectGlobalInfo myOBGI = transform.GetComponent<ObjectGlobalInfo>();
        if (myOBGI == null)
        {
            return true;
        }

        // Smashed oil barrels cannot be reflected.
        if (myOBGI.globalType == Gval.GLOBALTYPE.Oilbarrel_smashed)
        {
            return true;
        }

        //projectile changes direction to the closest enemy, if one exists
        GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_reflect_projectile), 1f);
        List<ObjectGlobalInfo> activeEnemies = ResLoad.instance.activeEnemies;
        float closestDist = Mathf.Infinity;
        Transform closestEnemy = null;
        // Picks the enemy nearest the player rather than nearest the projectile; with no active
        // enemies closestEnemy stays null.
        for (int modI = activeEnemies.Count, i = 0; i < modI; i++)
        {
            float currDist = Vector3.Distance(Gval.player.position, activeEnemies[i].myTransform.position);
            if (currDist < closestDist)
            {
                closestEnemy = activeEnemies[i].myTransform;
                closestDist = currDist;
            }
        }

        // Both names refer to this same component, so the changes below apply to this projectile.
        Transform projectileTargetTrans = myTransform;
        ProjectileController projectileController = projectileTargetTrans.GetComponent<ProjectileController>();
        // Zeroing both velocities first means the new impulse alone sets the outgoing motion.
        projectileController.myRB.velocity = Vector3.zero;
        projectileController.myRB.angularVelocity = Vector3.zero;

        // Each reflection multiplies speed by 1.8 again; ObjectGlobalInfo_reActivate restores
        // defaultSpeed.
        projectileController.speed = projectileController.speed * 1.8f;
        // Makes OnTriggerEnter ignore the reflecting collider so the shot does not hit it right
        // after bouncing off.
        projectileController.shotBy = objectHit;

         Vector3 posToAim; //if no target, just goes forward
         Vector3 velToAim = Vector3.zero; //if no target, just goes forward
         // The aim is flattened to the projectile's own height, and the enemy's rigidbody velocity
         // is used as the lead.
         if (closestEnemy != null)
         {
             posToAim = new Vector3(closestEnemy.position.x, projectileController.transform.position.y, closestEnemy.position.z);
             velToAim = closestEnemy.GetComponent<Rigidbody>().velocity;
         }
         else
         {
            // With no enemy, the aim point is 10 units behind the projectile's current facing,
            // which sends it back the way it came.
            posToAim = myTransform.position + (-myTransform.forward * minDistanceToCountAsDodged);
         }
        // The intercept uses the already raised speed.
        Vector3 interceptDist = GloFu.FirstOrderIntercept(myTransform.position, Vector3.zero, GetComponent<ProjectileController>().speed, posToAim, velToAim);
        Vector3 outVec = interceptDist - myTransform.position;
        // No dispersion; fireProjectile launches only while applyForce is set, and it also
        // restarts the trail and the lifetime clock.
        projectileController.fireProjectile(outVec, 0f);

        //notify helper chracter of the boost bat BEFORE isntead changing the boost character
        if (Gval.playerController.rider != null && Gval.playerController.rider.GetComponent<HelperCharacter>() != null)
        {
            Gval.playerController.rider.GetComponent<HelperCharacter>().receiveHelperEvent(HelperCharacter.HELPCHAREVENT.PROJECTILEHIT, myTransform);
        }

        // The boost effect runs after the helper character has been notified.
        Gval.playerController.tryTriggerBoostEffect(GetComponent<ObjectGlobalInfo>());
        return false;
    }
    /// <summary>
    /// Routes each trigger hit: a rider reflects it, a Linear shot deals direct damage or impact
    /// effects, and other travel types go through the blast path.
    /// </summary>
    void OnTriggerEnter(Collider collider)
    {
        // Projectiles that cannot cause damage ignore every trigger, including reflection.
        if (!causeDamage)
        {
            return;
        }

        // Instance ids are compared so that the shooter's own collider never triggers the shot.
        if (shotBy != null)
        {
            if (collider.gameObject.GetInstanceID() == shotBy.gameObject.GetInstanceID())
            {
                return;
            }
        }

        // Cleared on every path that reflects, so the reflected projectile keeps flying.
        bool destroyProjectile = true;

        // A rider reflects the shot whatever boost is active; it aims at the player's shootTarget
        // when one exists and otherwise at the rider.
        if (collider.CompareTag("rider") && !consumed)
        {
            Transform projectileTarget = null;
            if (Gval.playerController.shootTarget == null)
            {
                projectileTarget = collider.transform;
            }
            else
            {
                projectileTarget = Gval.playerController.shootTarget.transform;
            }

            bounceProjectileBack(projectileTarget);
            destroyProjectile = false;
        }
        //detect parts for enemy
        else if (travelType == TravelType.Linear)
        {
            // Linear shots: a killcheck collider is the player.
            destroyProjectile = true;
            if (collider.CompareTag("killcheck") && !consumed)
            {
                // Every first player hit adds ProjectileHit to the time pool, including hits that
                // end up reflected or blocked.
                ScoreCounter.instance.updateTimePool(ScoreCounter.TimeAddition.ProjectileHit, 0f);

                bool dealPlayerDamage = true;
                if (!Gval.playerController.killed)
                {
                    // While a reflecting boost is active the projectile is never returned to the
                    // pool, but the reflection only happens on the two boost states tested below.
                    if (canBounceProjectileBack())
                    {
                        Transform projectileTarget = null;
                        if (Gval.playerController.shootTarget == null)
                        {
                            projectileTarget = collider.transform;
                        }
                        else
                        {
                            projectileTarget = Gval.playerController.shootTarget.transform;
                        }

                        // The squirrel-bat general boost reflects only while it is not used up;
                        // otherwise dealPlayerDamage stays true.
                        if (Gval.playerController.activeGeneralBoost == Gval.GLOBALTYPE.Boost_general_squirrelBat)
                        {
                            if (!Gval.mainContScript.generalBoostUsedUp)
                            {
                                dealPlayerDamage = bounceProjectileBack(projectileTarget);
                            }
                        }
                        else if (Gval.playerController.activeBoost == Gval.GLOBALTYPE.Boost_tailwhip && Gval.playerController.boostCharacterEndTimeDelay > 0)
                        {
                            dealPlayerDamage = bounceProjectileBack(projectileTarget);
                        }
                        // Set whether or not a reflection happened.
                        destroyProjectile = false;
                    }

                    // The shield blocks damage and shows the hit effect instead; it is checked
                    // after the reflection, so it blocks even when a reflection returned true.
                    if (Gval.playerController.activeGeneralBoost == Gval.GLOBALTYPE.Boost_general_shield)
                    {
                        dealPlayerDamage = false;

                        // The effect is moved toward the player by the offset fraction, and its
                        // scale is damage/6 in integer division, so 15 damage gives 2.
                        Vector3 enlargeToAir = (Gval.player.position - myTransform.position) * offset;
                        if(myHitEffect == ResLoad.EspecialEffects.se_hit)
                        {
                            GloFu.playEffect(ResLoad.EspecialEffects.se_hit, myTransform.position + enlargeToAir, damage / 6, 0.5f);
                        }
                        else
                        {
                            GloFu.playEffect(myHitEffect, myTransform.position + enlargeToAir, damage / 6, 0.5f);
                        }
                    }
                }
                
                // A dead player skips the boost and shield checks, so dealPlayerDamage stays true.
                if (dealPlayerDamage)
                {
                    // The health change is negative, so a damage of 15 takes away 15 health.
                    Gval.playerController.UpdateHealth(-damage, Gval.KILLTYPE.PROJECTILE);

                    if (applyForce)
                    {
                        Vector3 enlargeToAir = (Gval.player.position - myTransform.position) * offset;
                        if (myHitEffect == ResLoad.EspecialEffects.se_hit)
                        {
                            GloFu.playEffect(ResLoad.EspecialEffects.se_hit, myTransform.position + enlargeToAir, damage / 6, 0.5f);
                        }
                        else
                        {
                            GloFu.playEffect(myHitEffect, myTransform.position + enlargeToAir, damage / 6, 0.5f);
                        }
                    }
                    else
                    {
                        Vector3 enlargeToAir = (Gval.player.position - myTransform.position) * offset;
                        if (myHitEffect == ResLoad.EspecialEffects.se_hit)
                        {
                            GloFu.playEffect(ResLoad.EspecialEffects.se_hit, myTransform.position + enlargeToAir, damage / 6, 0.5f);
                        }
                        else
                        {
                            GloFu.playEffect(myHitEffect, myTransform.position + enlargeToAir, damage / 6, 0.5f);
                        }
                    }
                }

                // Marks the projectile spent so that other killcheck triggers in this flight
                // cannot hit again.
                consumed = true;
                if (shootType == ShootType.Predict)
                {
                    ScoreCounter.instance.analytic.num_projectileHitPredict += 1;
                }
                else if (shootType == ShootType.Basic)
                {
                    ScoreCounter.instance.analytic.num_projectileHitBasic += 1;
                }
                else
                {
                    ScoreCounter.instance.analytic.num_projectileHitOther += 1;
                }
            }
            else if (applyForce && !consumed)
            {
                // Hitting anything other than the player plays the impact effect at the projectile
                // itself, only once per flight.
                if (myHitEffect == ResLoad.EspecialEffects.se_hit)
                {
                    GloFu.playEffect(ResLoad.EspecialEffects.se_hit, myTransform.position, damage / 6, 0.5f);
                }
                else
                {
                    GloFu.playEffect(myHitEffect, myTransform.position, damage / 6, 0.5f);
                }

                consumed = true;

                // A miss that lands within 10 units of the player counts as a dodge right away,
                // unless the Update sampling already reported one.
                if (Gval.player != null && dodged < 100)
                {
                    float currDist = Vector3.Distance(Gval.player.position, myTransform.position);
                    if (currDist <= minDistanceToCountAsDodged)
                    {
                        ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.DodgeProjectile, Gval.GLOBALTYPE.None, 1f, false);
                        dodged = 100;
                    }
                }
            }

            // Without force no cleanup happens, so the projectile stays in play until something
            // else removes it.
            if (applyForce)
            {
                if (!sticky)
                {
                    // A reflected projectile is not deactivated here even though it is not sticky.
                    if (destroyProjectile)
                    {
                        deactivate();
                    }
                }
                else
                {
                    // Removing the rigidbody and collider freezes the projectile, so it rides
                    // along with whatever it hit.
                    Destroy(myRB);
                    GetComponent<Collider>().enabled = false;

                    myTransform.SetParent(collider.transform);
                    myTransform.tag = "sticky";

                    // Stuck to the player, it stays as long as the player does; stuck to anything
                    // else, it is removed after 2 s.
                    if (!collider.transform.CompareTag("killcheck"))
                    {
                        Destroy(gameObject, 2f);
                    }

                    // The trail is destroyed rather than hidden because a sticky projectile leaves
                    // the pool cycle.
                    destroyTrail();

                }
            }
        }
        else
        {
            // Arc travel types: a player hit while a reflecting boost is active reflects the shot;
            // every other hit explodes.
            bool dealPlayerDamage = true;
            if (collider.CompareTag("killcheck") && canBounceProjectileBack())
            {
                dealPlayerDamage = bounceProjectileBack(collider.transform);
            }
            else
            {
                // This branch requires an ObjectGlobalInfo on the projectile.
                if (GetComponent<ObjectGlobalInfo>().globalType == Gval.GLOBALTYPE.Oilbarrel_smashed)
                {
                    // The ray starts 0.5 above the projectile and reaches 5 units down, so the
                    // spawned object appears only when the terrain mask is hit within that range.
                    Ray sourceTerrainCheckRay = new Ray(new Vector3(myTransform.position.x, myTransform.position.y + 0.5f, myTransform.position.z), Vector3.down);
                    if (Physics.Raycast(sourceTerrainCheckRay, out RaycastHit terrainHit, 5f, Gval.terrainMask))
                    {
                        //set slidefire collider object
                        Instantiate(spinOffObjects[0], new Vector3(myTransform.position.x, 0.1f, myTransform.position.z), Quaternion.Euler(0f, Random.Range(0, 180), 0));
                    }
                }

                // The explosion sound and effect play even when the player is out of range.
                GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_explosion), 0.4f);
                GloFu.PlayEffectAsset(myTransform.position, ResLoad.instance.effAssets.boomEffect);

                // The blast distance is the full 3D distance to the player's position.
                float currDist = Vector3.Distance(Gval.player.position, myTransform.position);
                if (currDist <= explosionRadius)
                {
                    if (dealPlayerDamage)
                    {
                        // The health change is -damage times (1 - distance/radius), truncated toward
                        // zero; with damage 15 and radius 5 it is -9 at 2 units and -15 at the
                        // center.
                        Gval.playerController.UpdateHealth((int)(-damage * (1f - currDist / explosionRadius)), Gval.KILLTYPE.PROJECTILE);
                    }
                }
                else if (damageType != DamageType.Fragment && dodged < 100 && currDist <= minDistanceToCountAsDodged)
                {
                    // Outside the blast but within 10 units counts as a dodge, except for fragment
                    // shells, whose fragments are handled separately.
                    ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.DodgeProjectile, Gval.GLOBALTYPE.None, 1f, false);
                    dodged = 100;
                }

                // A fragment shell spawns three copies of spinOffObjects[0], which must carry a
                // ProjectileController.
                if (damageType == DamageType.Fragment)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        Transform projectileTransform = Instantiate(spinOffObjects[0], myTransform.position, Quaternion.identity);
                        ProjectileController projectileController = projectileTransform.GetComponent<ProjectileController>();
                        // Each fragment rises 1 to 45 degrees off vertical at an impulse between 5
                        // and 10.
                        projectileController.fireFragment(1, 45, 5, minDistanceToCountAsDodged);
                    }
                }
                // The exploding projectile always goes back to the pool or is destroyed, whatever
                // its stickiness.
                deactivate();
            }
        }
    }

    /// <summary>
    /// Pool hook that returns a reused projectile to its just-spawned state before the next shot.
    /// </summary>
    public void ObjectGlobalInfo_reActivate()
    {
        // Undoes the speed raise from any reflection in the last flight.
        speed = defaultSpeed;

        gameObject.SetActive(true);
        consumed = false;
        // Matches Awake: collisions are off for waitTime, or on at once when waitTime is 0 or
        // below.
        if (waitTime > 0f)
        {
            myRB.detectCollisions = false;
            detectCollisions = false;
        }
        else
        {
            detectCollisions = true;
            myRB.detectCollisions = true;
        }
        turnCollisionsOnCounter = waitTime;
        // Restores the kinematic flag and clears the leftover motion so the next impulse starts
        // from rest.
        myRB.isKinematic = defaultIsKinematic;
        timeSinceFired = float.NaN;
        myRB.angularVelocity = Vector3.zero;
        myRB.velocity = Vector3.zero;

        dodged = 0;
        closestDistToPlayer = Mathf.Infinity;
    }

    /// <summary>
    /// Pool hook: marks the projectile as not in flight, hides its trail and parks it away from
    /// play before disabling it.
    /// </summary>
    public void ObjectGlobalInfo_returnToPool()
    {
        timeSinceFired = float.NaN;
        // The park position lies on the world up axis, scaled by the value ResLoad returns.
        myTransform.position = Vector3.up * ResLoad.instance.getOutSideScreenSpot();
        if (projectileTrail != null)
        {
            projectileTrail.gameObject.SetActive(false);
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Unlike returning to the pool, this removes the trail for good, so later shots of this
    /// projectile have none.
    /// </summary>
    public void destroyTrail()
    {
        if (projectileTrail != null)
        {
            Destroy(projectileTrail.gameObject);
            projectileTrail = null;
        }
    }

    /// <summary>
    /// Creates at most one ground marker per projectile; later calls return at once while a marker
    /// is still referenced.
    /// </summary>
    public void addMarkerToGround(Vector3 pos, float time)
    {
        if (groundMarker != null)
        {
            return;
        }

        Transform explodeMark = Instantiate(ResLoad.instance.getEffect(ResLoad.EspecialEffects.se_grenadeGroundMark), pos, Quaternion.Euler(90, 0, 0));
        // The id is stored with the marker so OnDestroy can tell if the same ActionScale still
        // belongs to this projectile.
        groundMarker = Gval.anim.add_scale(explodeMark, 0.5f, 1.5f, time);
        groundMarkerID = groundMarker.id;
    }

    /// <summary>
    /// Closes the ground marker and removes the trail so neither outlives the projectile.
    /// </summary>
    void OnDestroy()
    {
        if (groundMarker != null)
        {
            // The marker is finished only if its id still matches, so an ActionScale that now
            // carries another id is left alone.
            if (groundMarker.id == groundMarkerID)
            {
                groundMarker.done = true;
                groundMarker.canClean = true;
            }

            groundMarker = null;
        }
        destroyTrail();
    }

    /// <summary>
    /// Starts the lifetime and range checks in Update; every firing method calls it once force is
    /// applied.
    /// </summary>
    public void markFireSpot()
    {
        firePos = myTransform.position;
        timeSinceFired = 0f;
    }
    /// <summary>
    /// Hands the projectile to its ObjectGlobalInfo only while it is active, so a second call in
    /// the same flight does nothing; without ObjectGlobalInfo nothing happens.
    /// </summary>
    void deactivate()
    {
        ObjectGlobalInfo myOBGI = GetComponent<ObjectGlobalInfo>();
        if (myOBGI != null)
        {
            if (myOBGI.active)
            {
                myOBGI.destroyOrReturnToPool();
            }
        }
    }

    /// <summary>
    /// True while the tailwhip boost or the squirrel-bat general boost is active; callers still
    /// check the timing or used-up state themselves.
    /// </summary>
    static bool canBounceProjectileBack()
    {
        return Gval.playerController.activeBoost == Gval.GLOBALTYPE.Boost_tailwhip || Gval.playerController.activeGeneralBoost == Gval.GLOBALTYPE.Boost_general_squirrelBat;
    }
    /// <summary>
    /// Analytics category for a player hit in OnTriggerEnter.
    /// </summary>
    public enum ShootType { Other, Basic, Predict };
    /// <summary>
    /// Linear shots take the direct-hit and sticky path in OnTriggerEnter and get a trail; the arc
    /// types take the blast path.
    /// </summary>
    public enum TravelType { Linear, Arc_fixedSpeed, Arc_fixedAngle };
    /// <summary>
    /// Fragment shells spawn three fragments when they explode and are not counted as a dodge from
    /// the blast.
    /// </summary>
    public enum DamageType { Direct, Explosion, Fragment };
}
