/*
 * Runs the last stage. The submarine fires one big-gun volley and is then driven straight down.
 * Once it is within one unit of its route point vertically, it is destroyed and extraTransforms[1]
 * becomes the level's boss. mainRoutine then waits for the player to die and come back, which
 * starts random enemy waves and collapses ice floats. After 15 further enemy knockouts it switches
 * on the new boss's pathfinding, mover and boss scripts and stops the waves. Update does nothing
 * until init sets StageActive and caches the boss rigidbody.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CS.Boss;

public class StageHandler_ArcticBoss_StageThree : StageController
{
    private bool startEnemySpawn;
    private float bossMoveSpeed = 10f;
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
            // Only the vertical gap is checked because movement here changes y alone; after the
            // swap, the rest of mainRoutine acts on extraTransforms[1] rather than the submarine.
            if (Mathf.Abs(currentRoutePoint.position.y - Gval.levelController.theBoss.position.y) < 1f)
            {
                Destroy(Gval.levelController.theBoss.gameObject);
                Gval.levelController.theBoss = extraTransforms[1];
                bossIsMoving = false;
                bossReachedStageDestination = true;
            }
            else
            {
                Vector3 dir = (currentRoutePoint.position - theBossRigidBody.position).normalized;
                // Only the y part of the direction is kept, so the boss sinks or rises at
                // bossMoveSpeed, which move sets to 4.5, without drifting sideways.
                theBossRigidBody.MovePosition(theBossRigidBody.position + new Vector3(0f,dir.y,0f) * Time.deltaTime * bossMoveSpeed);
            }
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
        extraTransforms[0].gameObject.SetActive(false);
        StageActive = false;
        Destroy(this);
    }
    public override void move()
    {
        bossMoveSpeed = 4.5f;
        currentRoutePoint = Gval.levelController.routes[levelControllerRouteIndex].points[routePointIndex];
        bossIsMoving = true;
    }
    public override void receiveCharacterPositionChangeEvent(int stageId)
    {
        if (stageId == 3 || stageId == -1)
        {
            if (stageId == 3)
            {
            }
            else if(stageId == -1) // Started again after death
            {
                // The -1 id comes from mainRoutine after a respawn. Setting startEnemySpawn ends
                // mainRoutine's first wait loop.
                GetComponent<RandomWavesSpawner>().enabled = true;
                startEnemySpawn = true;
                collapseIceFloats(4,5);
            }
        }
    }
    IEnumerator mainRoutine()
    {

        rangedPosition[] dropPoints = extraTransforms[6].GetComponentsInChildren<rangedPosition>();
        SubmarineBoss SubmarineBossScript = Gval.levelController.theBoss.GetComponent<SubmarineBoss>();
        SubmarineBossScript.StartCoroutine(SubmarineBossScript.fireBigGunCoroutine(8,0.25f,dropPoints));
        move();
        bool continueAfterDeathCheckRunning = false;
        while (!startEnemySpawn)
        {
            // The flag latches the first frame the player is seen killed; the first later frame
            // with the player alive again takes the restart path.
            if(Gval.playerController.killed && !continueAfterDeathCheckRunning)
            {
                continueAfterDeathCheckRunning = true;
            }
            else if(continueAfterDeathCheckRunning && !Gval.playerController.killed)
            {
                receiveCharacterPositionChangeEvent(-1);
            }
            yield return null;
        }
        // Knockouts are counted from the total at this moment, so ones scored before the waves
        // began don't count toward the 15.
        int startKnockOutCount = ScoreCounter.instance.enemyKOs;
        int currentKnockOutCount = 0;
        while (currentKnockOutCount < 15)
        {
            currentKnockOutCount = ScoreCounter.instance.enemyKOs - startKnockOutCount;
            yield return null;
        }
        Transform welshman = Gval.levelController.theBoss;
        welshman.GetComponent<PathFinding>().enabled = true;
        welshman.GetComponent<AIMover>().enabled = true;
        welshman.GetComponent<GentlemanBoss>().enabled = true;
        welshman.GetComponent<GentlemanBoss>().bossRunning = true;
        // The new boss is snapped to height 0 before it starts running.
        Gval.levelController.theBoss.position = new Vector3(Gval.levelController.theBoss.position.x, 0f, Gval.levelController.theBoss.position.z);        
            GetComponent<RandomWavesSpawner>().enabled = false;        
        yield return null;
    }
}
