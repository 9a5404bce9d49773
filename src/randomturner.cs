/*
 * Turns the object at random moments by a random yaw relative to its starting rotation. A
 * coroutine ticks every checkInterval seconds. After the cooldown it rolls a chance that grows
 * with the time waited, and on success picks left, right or no turn. Update then slerps toward the
 * chosen rotation until within one degree.
 */
using UnityEngine;
using System.Collections;

public class randomturner : MonoBehaviour {

    bool turn;
    public int maxTurnAngle = 25;
    public int minTurnAngle = 5;
    public float coolDownTime = 3f;
    float turnIntervalMax = 3f;
    float currentCoolDownTime = 3f;
    float currentTurnInterval;
    float checkInterval = 1f;
    Transform myTransform;
    Quaternion rot;
    Quaternion origRot;

    enum TURNDIR
    {
        NONE = 0,
        LEFT = 1,
        RIGHT = 2,
    }

	// Use this for initialization
	void Start ()
    {
        myTransform = transform;
        origRot = myTransform.rotation;
        rot = origRot;
        StartCoroutine("turnRandomizer");
        // StartCoroutine runs the first loop pass right away, so that first decrement applies to
        // the field's initial 3 and not to coolDownTime.
        currentCoolDownTime = coolDownTime;
    }
	
	// Update is called once per frame
	void Update () 
    {
        if (turn)
        {
            // The Slerp factor is deltaTime*1, giving a slow ease; turn clears within one degree
            // of the target.
            myTransform.rotation = Quaternion.Slerp(myTransform.rotation, rot, Time.deltaTime * 1f);
            if (Quaternion.Angle(myTransform.rotation, rot) < 1f)
            {
                turn = false;
            }
        }
	}

    IEnumerator turnRandomizer()
    {
        while (true)
        {
            // The cooldown drops by checkInterval rather than deltaTime, because each pass waits
            // checkInterval seconds.
            currentCoolDownTime -= checkInterval;
            if (currentCoolDownTime < 0)
            {
                // The roll is 0 to 300 truncated to an int. currentTurnInterval starts at 0, so
                // the first roll after the cooldown never passes; after one second about one roll
                // in three passes, and after three nearly every roll passes.
                int rand = (int)Random.Range(0, turnIntervalMax * 100f);
                if (rand < currentTurnInterval * 100f)
                {
                    turnObject();
                    currentTurnInterval = 0f;
                    currentCoolDownTime = coolDownTime;
                }
                currentTurnInterval += checkInterval;
            }

            yield return new WaitForSeconds(checkInterval);
        }
    }

    public void turnObject()
    {
        // The int Range(0,3) gives 0, 1 or 2, so a third of successful rolls pick NONE, yet the
        // cooldown still restarts.
        int dir = Random.Range(0,3);
        TURNDIR t = (TURNDIR)dir;
        switch (t)
        {
            case TURNDIR.NONE:
                break;
            case TURNDIR.LEFT:
                int LeftAngle = Random.Range(minTurnAngle, maxTurnAngle + 1);
                // +1 makes maxTurnAngle inclusive. The angle applies to origRot, so turns never
                // drift further than maxTurnAngle from the start.
                rot = origRot * Quaternion.Euler(new Vector3(0, -LeftAngle, 0));
                turn = true;
                break;
            case TURNDIR.RIGHT:
                int RightAngle = Random.Range(minTurnAngle, maxTurnAngle + 1);
                rot = origRot * Quaternion.Euler(new Vector3(0, RightAngle, 0));
                turn = true;
                break;
            default:
                break;
        }
    }
}
