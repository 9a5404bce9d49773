/*
 * Runs the first stage of the submarine boss fight. init opens the gate, shows the stage's object
 * group and starts mainRoutine. That coroutine waits until the main controller's start wait is
 * over, then enables the object thrower and starts the boss's minigun with endless set, so the gun
 * fires until the boss is reset. The boss calls done when its health passes the first limit: the
 * exploding gate blows, reset lowers the minigun, and the group and this component are destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CS.Boss;

public class StageHandler_ArcticBoss_StageOne : StageController
{
        // Use this for initialization
        void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public override void init()
    {
        extraTransforms[2].GetComponent<GateArcticBoss>().init(extraTransforms[3], GateBase.GATEPOSITION.OPEN);
        extraTransforms[0].gameObject.SetActive(true);
        StageActive = true;
        // The thrower stays off until mainRoutine sees the start wait finish.
        extraTransforms[1].GetComponent<objectThrower>().scriptActive = false;
        StartCoroutine("mainRoutine");

    }
    public override void done()
    {
        extraTransforms[4].GetComponent<ExplodingGate>().setToExplode = true;
        StageActive = false;
        string[] arr = { "lowerMiniGun" };
        Gval.levelController.theBoss.GetComponent<SubmarineBoss>().reset(arr);
        Destroy(extraTransforms[0].gameObject);
        Destroy(this);
    }
    public override void move()
    {
        bossIsMoving = true;
    }
    public override void receiveCharacterPositionChangeEvent(int stageId)
    {
        if (stageId == 1)
        {
        }
    }
    IEnumerator mainRoutine()
    {
        while (!Gval.mainController.GetComponent<MainController>().doneStartWait)
        {
            yield return new WaitForSeconds(0.5f);
        }
        extraTransforms[1].GetComponent<objectThrower>().scriptActive = true;
        Gval.levelController.theBoss.GetComponent<SubmarineBoss>().StartCoroutine("fireMiniGunCoroutine",true);

        // Idles only to keep the coroutine alive; done's Destroy(this) ends it.
        while (true)
        {
            yield return new WaitForSeconds(1f);
        }
    }
}
