/*
 * Runs the middle stage. init closes the gate and starts mainRoutine. At low speed, mainRoutine
 * moves the submarine along the route while the minigun goes down, then fires an eight-shot
 * big-gun volley. It then speeds the boss up until Update has carried it past every route point.
 * From then on the coroutine drives the boss itself: it starts the broadside guns, patrols back
 * and forth along route 1 and fires a four-shot volley every 7.5 seconds. Thrown rocks only hurt
 * the boss in this stage's health band once bossReachedStageDestination is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CS.Boss;

public class StageHandler_ArcticBoss_StageTwo : StageController
{
    private float bossMoveSpeed = 10f;
    private float rotationSpeed = 5f;
    // Use this for initialization
    void Start () {
	
	}

    // Update is called once per frame
    void Update()
    {
        if (!StageActive)
            return;
        if (bossIsMoving && !bossReachedStageDestination)
        {
            // A point within one unit counts as reached. Once past the last point, Update stops
            // moving the boss for good and leaves movement to the loop in mainRoutine.
            if (Vector3.Distance(currentRoutePoint.position, Gval.levelController.theBoss.position) < 1f)
            {
                routePointIndex++;
                if (routePointIndex > Gval.levelController.routes[levelControllerRouteIndex].points.Length - 1)
                {
                    bossReachedStageDestination = true;
                    return;
                }
                currentRoutePoint = Gval.levelController.routes[levelControllerRouteIndex].points[routePointIndex];
            }
            Vector3 dir = (currentRoutePoint.position - theBossRigidBody.position).normalized;
            theBossRigidBody.MovePosition(theBossRigidBody.position + dir * Time.deltaTime * bossMoveSpeed);
           theBossRigidBody.rotation = Quaternion.Lerp(theBossRigidBody.rotation, currentRoutePoint.rotation, Time.deltaTime * rotationSpeed);         
        }

    }

    public override void init()
    {
        GateArcticBoss lockScript = extraTransforms[2].GetComponent<GateArcticBoss>();
        lockScript.init(extraTransforms[3], GateBase.GATEPOSITION.CLOSED);
        extraTransforms[0].gameObject.SetActive(true);
        StageActive = true;
        theBossRigidBody = Gval.levelController.theBoss.GetComponent<Rigidbody>();
        StartCoroutine("mainRoutine");
    }

    public override void done()
    {
        // reset stops the submarine's weapon coroutines and lowers its big gun and broadside guns;
        // Destroy(this) ends mainRoutine's endless patrol.
        extraTransforms[8].GetComponent<ExplodingGate>().setToExplode = true;
        extraTransforms[0].gameObject.SetActive(false);
        StageActive = false;
        string[] arr = { "lowerBigGun", "HideBroadSideGuns" };
        Gval.levelController.theBoss.GetComponent<SubmarineBoss>().reset(arr);
        Destroy(this);
        Destroy(extraTransforms[1].gameObject);
    }
    public override void move()
    {
        currentRoutePoint = Gval.levelController.routes[levelControllerRouteIndex].points[routePointIndex];

        bossIsMoving = true;
    }
    public override void receiveCharacterPositionChangeEvent(int stageId)
    {
        // Stage id 2 collapses this stage's ice floats and removes extraTransforms[7].
        if (stageId == 2)
        {
            collapseIceFloats(5,6);
            Destroy(extraTransforms[7].gameObject);
        }
    }
    IEnumerator mainRoutine()
    {
        SubmarineBoss SubmarineBossScript = Gval.levelController.theBoss.GetComponent<SubmarineBoss>();
        bossMoveSpeed = 1f;
        rotationSpeed = 1f;  
        move();
        // minigunInPos is only cleared at the end of lowerMiniGun, which stage one's done starts
        // through reset, so the big gun rises only after the minigun is fully stowed.
        while (SubmarineBossScript.minigunInPos)
        {
            yield return null;
        }
        rangedPosition[] dropPoints = extraTransforms[1].GetComponentsInChildren<rangedPosition>();
        SubmarineBossScript.StartCoroutine(SubmarineBossScript.fireBigGunCoroutine(8, 0.25f, dropPoints));
        // isFiring clears only when lowerBigGun has put the cannon and hatch back down.
        while (SubmarineBossScript.isFiring)
        {
            yield return null;
        }
            bossMoveSpeed = 20f;
            rotationSpeed = 4f;
         
        // Update is still moving the boss along the route here, now at speed 20.
        while (!bossReachedStageDestination)
        {
            yield return new WaitForSeconds(0.5f);
        }

        SubmarineBossScript.StartCoroutine("fireBroadsideGuns");

        int routeIndex = 1;
        int indexDirection = 1;
        Vector3 dir = (Gval.levelController.routes[1].points[routeIndex].position - theBossRigidBody.position).normalized;
        float speed = 4f;
        float targetSpeed = 4f;
        // 555 is larger than any real distance, so the first frame toward a new point is never
        // read as moving away from it.
        float previousDistance = 555f;
        float biggunFiringInterval = 7.5f;
        // Patrol loop: it never exits on its own and ends only when done destroys this component.
        while (true)
        {
                biggunFiringInterval -= Time.deltaTime;
                if(biggunFiringInterval < 0f)
                {
                    dropPoints = extraTransforms[4].GetComponentsInChildren<rangedPosition>();
                    SubmarineBossScript.StartCoroutine(SubmarineBossScript.fireBigGunCoroutine(4, 0.5f, dropPoints));
                    // Moving a random child last reorders the drop points, so the next volley
                    // collects them in a different order.
                    extraTransforms[4].transform.GetChild(Random.Range(0, extraTransforms[4].transform.childCount - 1))
                        .SetAsLastSibling();
                    biggunFiringInterval = 7.5f;
                }
            speed = Mathf.Lerp(speed, targetSpeed, Time.deltaTime * 5f);
            theBossRigidBody.MovePosition(theBossRigidBody.position + dir * Time.deltaTime * speed);
            theBossRigidBody.rotation = Quaternion.Slerp(theBossRigidBody.rotation,Gval.levelController.routes[1].points[routeIndex].rotation,Time.deltaTime * 2f);
            float dist = Vector3.Distance(Gval.levelController.routes[1].points[routeIndex].position, Gval.levelController.theBoss.transform.position);
            bool missingPoint = false;
            // Within 4 units the target speed falls with distance: at 3 units it is 3 - 1 * 0.75 =
            // 2.25, and at 2 units 2 - 2 * 0.75 = 0.5. A distance larger than last frame's means
            // the boss has overshot, so the point is treated as reached.
            if (dist < 4f)
            {
                if (previousDistance - dist < 0f)
                {
                    missingPoint = true;
                }
                targetSpeed = dist - (4f - dist) * 0.75f;
            }
            if (dist < 0.5f || missingPoint)
            {
                // At either end the step flips and the index moves back two. With points 0 to 4,
                // index 5 becomes 3 and index -1 becomes 1, so the boss ping-pongs without
                // repeating an end point.
                routeIndex = routeIndex + indexDirection;
                if(routeIndex > Gval.levelController.routes[1].points.Length-1 || routeIndex < 0)
                {
                    indexDirection = indexDirection * -1;
                    routeIndex = routeIndex + indexDirection*2;
                }
                    
                // The heading is computed once per segment, when a new point is chosen, and is not
                // corrected until that point is reached.
                dir = (Gval.levelController.routes[1].points[routeIndex].position - Gval.levelController.theBoss.transform.position).normalized;
                dist = Vector3.Distance(Gval.levelController.routes[1].points[routeIndex].position, Gval.levelController.theBoss.transform.position);
                previousDistance = 555f;
                targetSpeed = 4f;
            }
            else
            {
                previousDistance = dist;
            }
            yield return null;
        }
    }
}
