/*
 * Once the start wait is done, alternately pushes forward and backward through the static
 * HandleRandomForceSender event. Each push starts at randForce and loses 1/200 of its value per
 * frame until it falls to 1 or less. Then a five-second cooldown runs, the direction flips, and
 * the next push begins.
 */
using UnityEngine;

public class randomforce : MonoBehaviour {
    public float randForce = 100f;
    float currentRandForce;
    float coolDownTime = 5f;
    int randDir;

    public delegate void RandomForceSender(Vector3 f, float force);
    public static event RandomForceSender HandleRandomForceSender;

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (Gval.mainContScript.doneStartWait)
        {
            if (currentRandForce > 1)
            {
                addForce();
            }
            else
            {
                coolDownTime -= Time.deltaTime;
                if (coolDownTime < 0)
                {
                    currentRandForce = randForce;
                    // currentRandForce starts at 0, so the first push comes after five seconds and
                    // flips randDir to 1 first, making it a backward push.
                    if (randDir == 0)
                    {
                        randDir = 1;
                    }
                    else
                    {
                        randDir = 0;
                    }
                }
            }
        }
	}

    void addForce()
    {
        // Reset on every frame of a push, so the five seconds count from the end of the push.
        coolDownTime = 5f;
        // Example: 100 becomes 99.5, then 99.0025; falling from 100 to 1 takes about 919 frames.
        currentRandForce -= currentRandForce / 200f;
        if (randDir == 0)
        {
            HandleRandomForceSender(Vector3.forward, currentRandForce);
        }
        else if (randDir == 1)
        {
            HandleRandomForceSender(-Vector3.forward, currentRandForce);
        }
        else if (randDir == 2)
        {
            HandleRandomForceSender(Vector3.right, currentRandForce);
        }
        else if (randDir == 3)
        {
            HandleRandomForceSender(-Vector3.right, currentRandForce);
        }
    }
}
