/*
 * Rigidbody locomotion of AI walkers and drivers (enemies, vehicles, bosses, helpers). An owner
 * gives one order at a time: follow a route to a position (computed by the sibling PathFinding,
 * over frames with startPathFindRoutine or at once with instantPathFindAndMoveToPosition), or
 * steer straight at a Transform (changeDirectTargetStatus; with chase the moving target is
 * followed until the order is changed, without it the mover drives to where the target was).
 * The mover turns toward the current point and pushes itself forward with a force of
 * getMoveSpeed(). Reaching the end of an order is reported through myAIMoverRespond with the
 * response given for that order (SUCCESS when none was given); dropping well below the height at
 * which the order was given reports FELL. When the mover is blocked for a while it backs up and
 * turns (avoid). While gravityYLevel is off, the vertical velocity of a mover without gravity is
 * cancelled so it stays on its ground level. A route that cannot be found is driven in a straight
 * line to its end.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIMover : MonoBehaviour
{
    public delegate void MyPathCallbackDelegate(List<Vector3> path, bool success);

    /// <summary>
    /// Receives every report: the arrival response, FELL, and the response passed to reset. While
    /// it is null, the reports are dropped.
    /// </summary>
    [System.NonSerialized]
    public Gval.movementRespond myAIMoverRespond;
    /// <summary>
    /// Base push force. Awake sets it from the character info; without that info it stays zero
    /// unless the owner sets it. getMoveSpeed applies the global enemy speed modifier on top.
    /// </summary>
    [System.NonSerialized]
    public float speed;
    [System.NonSerialized]
    public bool backUpFeatureEnabled = true;
    [System.NonSerialized]
    public bool hasDirectTarget;
    /// <summary>
    /// True only while a back-up runs. checkStuck sets it, and backUp or stopMovement clear it.
    /// </summary>
    [System.NonSerialized]
    public bool avoid;
    /// <summary>
    /// Gates all forward driving. New orders clear it until a target or route exists; arrival, FELL
    /// and stopMovement also clear it.
    /// </summary>
    [System.NonSerialized]
    public bool moveForward;
    [System.NonSerialized]
    public bool gravityYLevel;

    /// <summary>
    /// Horizontal distance (height ignored) at which a route point or target counts as reached.
    /// </summary>
    public float arriveDistance = 1f;
    /// <summary>
    /// Drop below groundY that triggers FELL. With 3, a mover ordered at height 10 reports once it
    /// is below 7.
    /// </summary>
    public float fallDistance = 3f;
    public float stuckTimeBeforeBackUp = 1f;
    public float backUpTime = 0.8f;

    Transform myTransform;
    Rigidbody myRigidbody;
    PathFinding pathFinding;
    /// <summary>
    /// Degrees per second when yawing in backUp (at half rate), and the blend rate of steering in
    /// FixedUpdate.
    /// </summary>
    float rotationSpeed = 175f;

    Gval.CURRENTMOVEACTION currentMoveAction = Gval.CURRENTMOVEACTION.NONE;
    Gval.MOVEMENTRESPONSE pendingResponse = Gval.MOVEMENTRESPONSE.NONE;
    List<Vector3> path = new List<Vector3>();
    /// <summary>
    /// Index of the route point being steered at. It only grows, and reaching the last point ends
    /// the order.
    /// </summary>
    int pathIndex;
    /// <summary>
    /// Requested destination, driven to as a one-point route when no route comes back.
    /// </summary>
    Vector3 pathEnd;
    Transform directTarget;
    /// <summary>
    /// Captured when the order is given and refreshed each step only while chasing.
    /// </summary>
    Vector3 directTargetPos;
    bool chaseTarget;

    /// <summary>
    /// Height at the last enable or order; the fall check measures from it.
    /// </summary>
    float groundY;
    bool fellReported;
    float stuckTime;
    float avoidTimeLeft;
    float avoidTurnDir = 1f;

    void Awake()
    {
        myTransform = transform;
        myRigidbody = GetComponent<Rigidbody>();
        pathFinding = GetComponent<PathFinding>();
        ObjectGlobalInfo objGloInf = GetComponent<ObjectGlobalInfo>();
        if (objGloInf != null && objGloInf.myCharacterInfo != null)
        {
            CharacterInfoAsset info = objGloInf.myCharacterInfo;
            speed = info.speed;
            rotationSpeed = info.rotationSpeed;
            backUpFeatureEnabled = info.canBackUp;
            if (info.randomTurnSpeed)
            {
                // Spreads the turn rate by ±25 %, so 175 becomes a value between 131.25 and
                // 218.75.
                rotationSpeed *= Random.Range(0.75f, 1.25f);
            }
            if (info.randomWalkSpeed > 0f)
            {
                speed += Random.Range(0f, info.randomWalkSpeed);
            }
        }
    }

    void OnEnable()
    {
        // Re-enabling measures falls from the current height and allows FELL to be reported again.
        groundY = transform.position.y;
        fellReported = false;
    }

    public float getMoveSpeed()
    {
        return GloFu.modifyGlobalAttribute(Gval.AttributeModifierType.EnemyMovementSpeed, speed);
    }

    void FixedUpdate()
    {
        if (!gravityYLevel)
        {
            // Only a mover without gravity has its vertical velocity zeroed; one with gravity can
            // drop and trigger FELL.
            if (!myRigidbody.useGravity && myRigidbody.velocity.y != 0f)
            {
                Vector3 v = myRigidbody.velocity;
                v.y = 0f;
                myRigidbody.velocity = v;
            }
            // FELL is sent once and stops driving but leaves the order in place. The return also
            // skips any back-up in this step.
            if (!fellReported && myTransform.position.y < groundY - fallDistance)
            {
                fellReported = true;
                moveForward = false;
                respond(Gval.MOVEMENTRESPONSE.FELL);
                return;
            }
        }

        // A running back-up takes over the step even while moveForward is off, suspending steering
        // and the stuck check.
        if (avoidTimeLeft > 0f)
        {
            backUp();
            return;
        }
        if (!moveForward)
        {
            return;
        }

        Vector3 target;
        if (currentMoveAction == Gval.CURRENTMOVEACTION.FOLLOWPATH && path.Count > 0)
        {
            target = path[pathIndex];
        }
        else if (currentMoveAction == Gval.CURRENTMOVEACTION.DIRECTTARGET)
        {
            if (chaseTarget && directTarget != null)
            {
                // Unity's == counts a destroyed target as null, so the last stored position stays
                // the goal.
                directTargetPos = directTarget.position;
            }
            target = directTargetPos;
        }
        else
        {
            moveForward = false;
            return;
        }

        Vector3 toTarget = target - myRigidbody.position;
        // Height is ignored so that a point on a slope or ledge can still be reached and the turn
        // stays level.
        toTarget.y = 0f;
        if (toTarget.magnitude < arriveDistance)
        {
            // An intermediate point advances the index without pushing this step. The last point,
            // or a non-chasing direct target, ends the order. A chasing mover just idles inside
            // arriveDistance.
            if (currentMoveAction == Gval.CURRENTMOVEACTION.FOLLOWPATH && pathIndex < path.Count - 1)
            {
                pathIndex++;
            }
            else if (!(currentMoveAction == Gval.CURRENTMOVEACTION.DIRECTTARGET && chaseTarget))
            {
                arrived();
            }
            return;
        }

        Quaternion look = Quaternion.LookRotation(toTarget);
        // Closes a fixed fraction of the remaining turn each step: with a 0.02 s step and
        // rotationSpeed 175, that is 0.02*175*0.05 = 0.175.
        myRigidbody.rotation = Quaternion.Slerp(myRigidbody.rotation, look, Time.fixedDeltaTime * rotationSpeed * 0.05f);
        float angle = Quaternion.Angle(myRigidbody.rotation, look);
        // The push shrinks with heading error: full at 0°, half at 60°, none from 120°. The mover
        // therefore turns mostly in place before driving off.
        myRigidbody.AddRelativeForce(Vector3.forward * getMoveSpeed() * Mathf.Clamp01(1f - angle / 120f), ForceMode.Force);

        checkStuck();
    }

    void checkStuck()
    {
        if (!backUpFeatureEnabled)
        {
            return;
        }
        Vector3 v = myRigidbody.velocity;
        v.y = 0f;
        // Any horizontal speed above 0.3 resets the timer. With stuckTimeBeforeBackUp 1 and 0.02 s
        // steps, a back-up starts after just over 50 slow pushing steps, including slow turning in
        // place.
        if (v.magnitude > 0.3f)
        {
            stuckTime = 0f;
            return;
        }
        stuckTime += Time.fixedDeltaTime;
        if (stuckTime > stuckTimeBeforeBackUp)
        {
            stuckTime = 0f;
            avoid = true;
            avoidTimeLeft = backUpTime;
            avoidTurnDir = Random.value < 0.5f ? -1f : 1f;
        }
    }

    void backUp()
    {
        avoidTimeLeft -= Time.fixedDeltaTime;
        // With rotationSpeed 175 and backUpTime 0.8, it yaws 87.5°/s for 0.8 s, about 70° in all,
        // while pushing backward at 70 % force.
        myRigidbody.rotation = myRigidbody.rotation * Quaternion.Euler(0f, avoidTurnDir * rotationSpeed * 0.5f * Time.fixedDeltaTime, 0f);
        myRigidbody.AddRelativeForce(Vector3.back * getMoveSpeed() * 0.7f, ForceMode.Force);
        if (avoidTimeLeft <= 0f)
        {
            avoid = false;
        }
    }

    void arrived()
    {
        Gval.MOVEMENTRESPONSE resp = pendingResponse == Gval.MOVEMENTRESPONSE.NONE ? Gval.MOVEMENTRESPONSE.SUCCESS : pendingResponse;
        if (currentMoveAction == Gval.CURRENTMOVEACTION.DIRECTTARGET)
        {
            hasDirectTarget = false;
            directTarget = null;
        }
        currentMoveAction = Gval.CURRENTMOVEACTION.NONE;
        pendingResponse = Gval.MOVEMENTRESPONSE.NONE;
        moveForward = false;
        path.Clear();
        // Sent last, after all order state is cleared, so a new order given from the callback is
        // not undone here.
        respond(resp);
    }

    void respond(Gval.MOVEMENTRESPONSE resp)
    {
        if (myAIMoverRespond != null)
        {
            myAIMoverRespond(resp);
        }
    }

    void beginOrder(Gval.CURRENTMOVEACTION action, Gval.MOVEMENTRESPONSE respondWith)
    {
        if (pathFinding != null)
        {
            // Stopped searches cannot deliver an earlier order's route into this one.
            pathFinding.StopAllCoroutines();
        }
        currentMoveAction = action;
        pendingResponse = respondWith;
        path.Clear();
        pathIndex = 0;
        moveForward = false;
        groundY = myTransform.position.y;
        fellReported = false;
        stuckTime = 0f;
    }

    public void startPathFindRoutine(Vector3 target, Gval.MOVEMENTRESPONSE respondWith)
    {
        beginOrder(Gval.CURRENTMOVEACTION.FOLLOWPATH, respondWith);
        hasDirectTarget = false;
        pathEnd = target;
        // A coroutine cannot start on an inactive object, so without a pathfinder or while
        // inactive the mover drives straight to target.
        if (pathFinding == null || !gameObject.activeInHierarchy)
        {
            pathFound(null, false);
            return;
        }
        pathFinding.StartCoroutine(pathFinding.pathFindingCoroutine(myTransform.position, target, myTransform, 0, pathFound));
    }

    public void instantPathFindAndMoveToPosition(Vector3 target, Gval.MOVEMENTRESPONSE respondWith)
    {
        beginOrder(Gval.CURRENTMOVEACTION.FOLLOWPATH, respondWith);
        hasDirectTarget = false;
        pathEnd = target;
        List<Vector3> found = pathFinding != null ? pathFinding.pathFindingCoroutine(myTransform.position, target, myTransform, 0) : null;
        // A result counts as a route only with two or more points; null, empty or single-point
        // results fall back to pathEnd.
        pathFound(found, found != null && found.Count > 1);
    }

    void pathFound(List<Vector3> newPath, bool success)
    {
        // Discards results arriving after the order became a direct target or was cleared.
        if (currentMoveAction != Gval.CURRENTMOVEACTION.FOLLOWPATH)
        {
            return;
        }
        path.Clear();
        if (success)
        {
            path.AddRange(newPath);
        }
        else
        {
            path.Add(pathEnd);
        }
        pathIndex = 0;
        moveForward = true;
    }

    public void changeDirectTargetStatus(bool hasTarget, Transform target = null, bool chase = false)
    {
        // A direct order carries no response, so arrival reports SUCCESS. hasTarget with a null
        // target acts as a cancel.
        if (hasTarget && target != null)
        {
            beginOrder(Gval.CURRENTMOVEACTION.DIRECTTARGET, Gval.MOVEMENTRESPONSE.NONE);
            directTarget = target;
            directTargetPos = target.position;
            chaseTarget = chase;
            hasDirectTarget = true;
            moveForward = true;
            return;
        }
        hasDirectTarget = false;
        directTarget = null;
        // Cancelling leaves a route order untouched.
        if (currentMoveAction == Gval.CURRENTMOVEACTION.DIRECTTARGET)
        {
            currentMoveAction = Gval.CURRENTMOVEACTION.NONE;
            moveForward = false;
        }
    }

    public void stopMovement(bool stopVelocity, bool clearTargets)
    {
        // Without clearTargets, the order, route and index remain, so setting moveForward again
        // continues where it stopped.
        moveForward = false;
        avoid = false;
        avoidTimeLeft = 0f;
        if (stopVelocity)
        {
            myRigidbody.velocity = Vector3.zero;
            myRigidbody.angularVelocity = Vector3.zero;
        }
        if (clearTargets)
        {
            if (pathFinding != null)
            {
                pathFinding.StopAllCoroutines();
            }
            currentMoveAction = Gval.CURRENTMOVEACTION.NONE;
            hasDirectTarget = false;
            directTarget = null;
            path.Clear();
        }
    }

    public void reset(bool stayStill, Gval.MOVEMENTRESPONSE resp = Gval.MOVEMENTRESPONSE.NONE)
    {
        stopMovement(stayStill, true);
        pendingResponse = Gval.MOVEMENTRESPONSE.NONE;
        // resp is sent directly, not through arrived, and only when it is not NONE.
        if (resp != Gval.MOVEMENTRESPONSE.NONE)
        {
            respond(resp);
        }
    }

    public Vector3 GetEscapeDirection(Transform threat)
    {
        // Returns a point 10 units away horizontally, at the mover's height. Mover (0,0,0), threat
        // (3,5,4): away is (-3,0,-4), normalised (-0.6,0,-0.8), giving (-6,0,-8). A threat within
        // 0.1 units horizontally gives a point straight behind.
        Vector3 away = myTransform.position - threat.position;
        away.y = 0f;
        if (away.sqrMagnitude < 0.01f)
        {
            away = -myTransform.forward;
        }
        return myTransform.position + away.normalized * 10f;
    }
}
