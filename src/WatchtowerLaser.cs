/*
 * Aims and fires arcing projectiles from laserStart at the player. A virtual aim point,
 * currentPoint, wanders between the children of lookoutPoints, while the behaviour coroutine ticks
 * every behaviourTime seconds and switches between Lookout and Chase depending on whether the
 * player is near the aim point and inside the range band around laserStart. In Chase the aim point
 * follows the player and fire spawns a projectile whose ProjectileController computes the arc.
 * Update counts down the simplified firing cooldown and disables the component once a hit moves
 * laserStart vertically.
 */
using UnityEngine;
using System.Collections;

public class WatchtowerLaser : MonoBehaviour
{
    private const int damage = -25;
    /// <summary>
    /// Distance in units, height included, the aim point must be from the player before a shot is
    /// armed or fired.
    /// </summary>
    private const float distUntilShoot = 1f;
    /// <summary>
    /// Added to the aim point's height after a timed shot, moving it away from the player so it
    /// must close in again before the next shot.
    /// </summary>
    private const float recoilY = 5f;
    /// <summary>
    /// Serves as the coroutine tick in seconds and as the movement time step, so a speed of 5 moves
    /// the aim point 0.5 units per tick, 5 units per second; also the arrival tolerance in
    /// atTargetPosition.
    /// </summary>
    private const float behaviourTime = 0.1f;

    /// <summary>
    /// The player must be horizontally between minRange and maxRange of laserStart to be chased.
    /// </summary>
    [Range(0, 200)]
    public float maxRange = 50f;
    [Range(0, 100)]
    public float minRange = 10f;
    [Range(0, 100)]
    [Tooltip("will start following player this close")]
    public float playerSpotRange = 10f;

    [Range(0, 40)]
    public float chaseMoveSpeed = 10f;
    [Range(0, 40)]
    public float lookoutMoveSpeed = 5f;
    [Range(0.1f, 20)]
    public float lookoutPointRadius = 3f;

    [Range(0.1f, 60)]
    public float firingAngle = 20f;

    public ProjectileController.TravelType travelType = ProjectileController.TravelType.Arc_fixedSpeed;

    public bool useAdvancedPredict = true;
    public bool groundMarkerEnabled = true;

    public float simplifiedTargetingFiringTime = 2f;
    /// <summary>
    /// Start sets this to 0 so the first simplified shot can come at once; Update keeps lowering
    /// it.
    /// </summary>
    private float currentsimplifiedTargetingFiringTime = 2f;
    public float shootDelay = 1f;

    [Tooltip("set from inspector")]
    public Transform lookoutPoints;
    [Tooltip("set from inspector")]
    public Transform laserStart;
    [Tooltip("what will block our bullet")]
    public LayerMask maskHit;
    [Tooltip("player mask, player takes damage if we hit this layer")]
    public LayerMask playerMask;
    [Tooltip("set from inspector")]
    public Transform PrefabProjectile;
    
    public bool useClosestLookoutPoint; //this will bias attack pattern towards lookout points
    public bool simplifiedTargeting;
    public bool randomScale;
    public bool controlledByOutsideScript; //use this to disable this script and enable from a different script

    /// <summary>
    /// 0 means no shot is armed; otherwise the Time.time at which the armed shot fires.
    /// </summary>
    private float timeReadyToShoot; //will be reset back to 0
    private State state;
    private int currPointIndex;
    private int targetIndex;
    /// <summary>
    /// Only x and z matter for spotting and arrival checks; height counts in the distance check
    /// before shooting.
    /// </summary>
    private Vector3 currentPoint;
    private Vector3 targetPoint;
    /// <summary>
    /// Height of laserStart at Start, compared in Update once imhit is set.
    /// </summary>
    private float startPositionY = 10;
    public bool imhit;

    // Use this for initialization
    void Start()
    {
        timeReadyToShoot = 0f;
        // setNextTarget runs while both indices are still 0, so the first target is drawn relative
        // to point 0 before the starting point is randomized.
        setNextTarget();
        currPointIndex = UnityEngine.Random.Range(0, lookoutPoints.childCount);
        currentPoint = lookoutPoints.GetChild(currPointIndex).position;
        StartCoroutine(behaviour());
        startPositionY = laserStart.position.y;
        currentsimplifiedTargetingFiringTime = 0f;
    }

    // Update is called once per frame
    void Update()
    {       
        
        // After imhit is set, a vertical shift of laserStart by more than 1 unit from its start
        // height stops behaviour and disables this component.
        if (imhit)
        {
            if(Mathf.Abs(startPositionY - laserStart.position.y) > 1)
            {
                StopAllCoroutines();
                enabled = false;
            }
        }

        currentsimplifiedTargetingFiringTime -= Time.deltaTime;
 
    }


    /*  helper functions below   */
    void setNextTarget() //picks next point and assigns to targetPoint
    {
        // The old target becomes the current index before the next one is drawn from it.
        currPointIndex = targetIndex;
        targetIndex = getNextIndex();

        targetPoint = lookoutPoints.GetChild(targetIndex).position;
    }
    int getNextIndex()
    {
        /*  will pick next index based on predefined probability  */
        int rand = UnityEngine.Random.Range(1, 101);
        int nextIndex;

        if (rand <= 40) nextIndex = currPointIndex - 1;
        else if (rand <= 80) nextIndex = currPointIndex + 1;
        else return UnityEngine.Random.Range(0, lookoutPoints.childCount); //will pick any random number

        // Wraps around; with 5 points, index 4 plus 1 becomes 0 and index 0 minus 1 becomes 4.
        if (nextIndex >= lookoutPoints.childCount) nextIndex = 0;
        else if (nextIndex < 0) nextIndex = lookoutPoints.childCount - 1;

        return nextIndex;
    }
    float getDistToTarget(Vector3 target) //gets 2d distance ignoring height
    {
        return Vector2.Distance(new Vector2(currentPoint.x, currentPoint.z), new Vector2(target.x, target.z));
    }
    IEnumerator behaviour()
    {
        while (true)
        {
            // Waits frame by frame until the main controller's start wait is done.
            if (!Gval.mainContScript.doneStartWait)
            {
                yield return null;
                continue;
            }

            switch (state)
            {
                case State.Lookout:
                    // On spotting, the state switches and the chase step runs in the same tick.
                    if (playerWithinSpotDistance())
                    {
                        state = State.Chase;
                        behaviour_chase();
                    }
                    else behaviour_lookout();
                    break;

                case State.Chase:
                    // Losing the player returns to Lookout at once.
                    if (playerWithinSpotDistance()) behaviour_chase();
                    else behaviour_lostPlayer();
                    break;
            }
            yield return new WaitForSeconds(behaviourTime);
        }
    }

    void LateUpdate()
    {
    }

    /// <summary>
    /// Both must hold: the aim point is horizontally within playerSpotRange of the player, and the
    /// player is horizontally between minRange and maxRange of laserStart. With defaults, a player
    /// 30 units from the tower and 8 from the aim point is spotted, one 5 units from the tower is
    /// not.
    /// </summary>
    bool playerWithinSpotDistance()
    {
        Vector3 playerPos = Gval.player.position;

        float distHorizontal = getDistToTarget(playerPos);

        float distFromLaserStart = Vector2.Distance(new Vector2(laserStart.position.x, laserStart.position.z),
                                                    new Vector2(playerPos.x, playerPos.z));

        return distHorizontal <= playerSpotRange && 
            distFromLaserStart <= maxRange && distFromLaserStart >= minRange;
    }
    bool atTargetPosition()
    {
        // MoveTowards lands exactly on targetPoint once within one step, so this 0.1 tolerance is
        // reached.
        return getDistToTarget(targetPoint) <= behaviourTime;
    }
    /// <summary>
    /// True when the aim point is horizontally closer to laserStart than minRange.
    /// </summary>
    bool underMinDistance()
    {
        float distFromLaserStart = Vector2.Distance(new Vector2(laserStart.position.x, laserStart.position.z),
                                                    new Vector2(currentPoint.x, currentPoint.z));
        return distFromLaserStart < minRange;
    }
    void behaviour_lookout()
    {
        //if we reached our destination, go to next point
        if (atTargetPosition()) setNextTarget();

        //otherwise move towards target
        currentPoint = Vector3.MoveTowards(currentPoint, targetPoint, behaviourTime * lookoutMoveSpeed);
    }
    /// <summary>
    /// Each tick the target is the player's current position and the aim point moves chaseMoveSpeed
    /// times 0.1 toward it, 1 unit at the default speed.
    /// </summary>
    void behaviour_chase()
    {
        /*  firing done here  */
        targetPoint = Gval.player.position;

        currentPoint = Vector3.MoveTowards(currentPoint, targetPoint, behaviourTime * chaseMoveSpeed);

        if (!simplifiedTargeting)
        {
            // Normal mode fires in two steps: once within distUntilShoot, the shot is armed for
            // shootDelay seconds later and the tick ends; on a later tick past that time it fires
            // whatever the distance, disarms and adds recoil.
            if (timeReadyToShoot != 0)
            {
                //if we are currently waiting for our shot to fire
                if (timeReadyToShoot <= Time.time)
                {
                    fire();
                    timeReadyToShoot = 0;

                    //add recoil so player can get hit from a further position
                    currentPoint.y += recoilY;
                }
            }
            else
            {
                if (Vector3.Distance(currentPoint, targetPoint) <= distUntilShoot && timeReadyToShoot == 0)
                {
                    timeReadyToShoot = Time.time + shootDelay;
                    return;
                }
            }
        }
        else
        {
            // Simplified mode fires at once when close enough, the cooldown is over and
            // SpawnController grants permission; the next cooldown is random between 1 and 3
            // seconds for the default of 2.
            if(Vector3.Distance(currentPoint, targetPoint) <= distUntilShoot &&
                currentsimplifiedTargetingFiringTime <= 0 && SpawnController.requestFiringPermission())
            {
                fire();
                currentsimplifiedTargetingFiringTime = UnityEngine.Random.Range(simplifiedTargetingFiringTime - 1,
                                                                                simplifiedTargetingFiringTime + 1);
            }
        }
    }
    /// <summary>
    /// Finds the lookout point closest to pos and returns a random spot on a disc around it with
    /// radius lookoutPointRadius times that point's x scale, up to 6 units for radius 3 and scale
    /// 2. Angle and distance are drawn uniformly, so spots gather toward the centre; height stays
    /// at the point's.
    /// </summary>
    Vector3 closestLookoutPointPos(Vector3 pos)
    {
        float closest = Mathf.Infinity;
        int closestIndex = 0;
        int count = lookoutPoints.childCount;

        for (int i = 0; i < count; ++i)
        {
            float dist = Vector3.Distance(pos, lookoutPoints.GetChild(i).position);
            if(dist < closest)
            {
                closestIndex = i;
                closest = dist;
            }
        }

        Vector3 result = lookoutPoints.GetChild(closestIndex).position;
        float radius = lookoutPointRadius * lookoutPoints.GetChild(closestIndex).localScale.x;
        float angle = UnityEngine.Random.Range(0f, 360f);
        float distFromCenter = UnityEngine.Random.Range(0f, radius);

        result.x += Mathf.Cos(angle * Mathf.Deg2Rad) * distFromCenter;
        result.z += Mathf.Sin(angle * Mathf.Deg2Rad) * distFromCenter;
        return result;
    }
    void fire() //fires projectile at player
    {
        Transform obj = Instantiate(PrefabProjectile);

        //x,y,z scale
        if (randomScale)
        {
            // Integer Random.Range gives 10 to 19, so each axis is scaled by 1.10 to 1.19.
            float scale = UnityEngine.Random.Range(10, 20) / 100f + 1;
            obj.localScale = new Vector3(obj.localScale.x * scale, obj.localScale.y * scale, obj.localScale.z * scale);
        }
        
        obj.position = laserStart.position;

        /********************************
        //  will aim and fire arc, using simple or advanced algorithm

        //  described in ProjectileController class
        ********************************/
        float travelTime;
        Vector3 targetPoint = Vector3.zero;     //contains the world position where we want this arc to land

        //  assign our targetPoint variable using arc velocity script
        if(travelType == ProjectileController.TravelType.Arc_fixedSpeed)
        {
            //first use simple method, see if we get result
            //then pass result position to advanced method, which we have more chance of firing straight at player
            //if targeting closest instead, pass me, where i'm at, so lookout point will not unneccesarily move eg. farther away from player

            if (useAdvancedPredict)
            {
                // With useClosestLookoutPoint, the first call, made with false, only yields a
                // landing point; the projectile is then aimed with true at a random spot near the
                // closest lookout point with zero target velocity. Otherwise one call with true
                // aims at the player's rigidbody position and velocity.
                if (useClosestLookoutPoint)
                {
                    //first shot
                    targetPoint = obj.GetComponent<ProjectileController>().fireProjectile_arcFixedSpeed_predict(
                        Gval.playerController.myRigidbody.position, Gval.playerController.myRigidbody.velocity,
                        out travelTime, false);
                    Vector3 closestLookoutPos = closestLookoutPointPos(targetPoint);

                    //fire projectile towards that point
                    targetPoint = obj.GetComponent<ProjectileController>().fireProjectile_arcFixedSpeed(
                        closestLookoutPos, Vector3.zero, 
                        out travelTime, true);
                }
                else
                {
                    targetPoint = obj.GetComponent<ProjectileController>().fireProjectile_arcFixedSpeed_predict(
                        Gval.playerController.myRigidbody.position, Gval.playerController.myRigidbody.velocity,
                        out travelTime, true);
                }
            }
            else if (useClosestLookoutPoint)
            {
                //first shot
                targetPoint = obj.GetComponent<ProjectileController>().fireProjectile_arcFixedSpeed(
                        Gval.playerController.myRigidbody.position, Gval.playerController.myRigidbody.velocity,
                        out travelTime, false);
                Vector3 closestLookoutPos = closestLookoutPointPos(targetPoint);

                //fire projectile towards that point
                targetPoint = obj.GetComponent<ProjectileController>().fireProjectile_arcFixedSpeed(
                    closestLookoutPos, Vector3.zero,
                    out travelTime, true);
            }
            else
            {
                targetPoint = obj.GetComponent<ProjectileController>().fireProjectile_arcFixedSpeed(
                    Gval.playerController.myRigidbody.position, Gval.playerController.myRigidbody.velocity,
                    out travelTime, true);
            }
        }
        else if(travelType == ProjectileController.TravelType.Arc_fixedAngle)
        {
            // Fixed-angle shots use firingAngle for both calls, and the advanced variant makes its
            // first call through the snapshot method.
            float angle = firingAngle;

            if (useAdvancedPredict)
            {
                if (useClosestLookoutPoint)
                {
                    targetPoint = obj.GetComponent<ProjectileController>().fireProjectile_arcFixedAngle_snapshot(
                        Gval.playerController.myRigidbody.position,
                        Gval.playerController.myRigidbody.velocity,
                        angle, out travelTime, false);

                    Vector3 closestLookoutPoint = closestLookoutPointPos(targetPoint);

                    targetPoint = obj.GetComponent<ProjectileController>().fireProjectile_arcFixedAngle(
                        closestLookoutPoint, Vector3.zero,
                        angle, out travelTime, true);
                }
                else
                {
                    targetPoint = obj.GetComponent<ProjectileController>().fireProjectile_arcFixedAngle_snapshot(
                        Gval.playerController.myRigidbody.position,
                        Gval.playerController.myRigidbody.velocity,
                        angle, out travelTime, true);
                }
            }
            else if (useClosestLookoutPoint)
            {
                targetPoint = obj.GetComponent<ProjectileController>().fireProjectile_arcFixedAngle(
                    Gval.playerController.myRigidbody.position,
                    Gval.playerController.myRigidbody.velocity,
                        angle, out travelTime, false);

                Vector3 closestLookoutPoint = closestLookoutPointPos(targetPoint);

                targetPoint = obj.GetComponent<ProjectileController>().fireProjectile_arcFixedAngle(
                    closestLookoutPoint, Vector3.zero,
                        angle, out travelTime, true);
            }
            else
            {
                targetPoint = obj.GetComponent<ProjectileController>().fireProjectile_arcFixedAngle(
                    Gval.playerController.myRigidbody.position,
                    Gval.playerController.myRigidbody.velocity,
                    angle, out travelTime, true);
            }
        }
        else travelTime = 2f;

		// For any other travel type targetPoint stays at the origin and travelTime is 2; the
		// marker shows the final landing point for travelTime.
		if(groundMarkerEnabled)
            obj.GetComponent<ProjectileController>().addMarkerToGround(targetPoint, travelTime);

    }

    /// <summary>
    /// Back to Lookout: clears any armed shot, draws a new lookout target from the current index
    /// and moves toward it in the same tick.
    /// </summary>
    void behaviour_lostPlayer()
    {
        state = State.Lookout;
        timeReadyToShoot = 0f;
        setNextTarget();

        //move towards target
        currentPoint = Vector3.MoveTowards(currentPoint, targetPoint, behaviourTime * lookoutMoveSpeed);
    }

    /// <summary>
    /// Lookout is the first value, so a new instance starts in Lookout.
    /// </summary>
    private enum State { Lookout, Chase }

}
