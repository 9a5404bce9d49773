/*
 * Pushes a set of rigidbodies with gusts of wind. Each gust lasts 1 to 3 whole seconds and is
 * followed by a pause of 0 to 4 seconds through Invoke, and about half the gusts roll a new
 * horizontal direction and strength. A coroutine waits for the main controller's start flag, then
 * adds force every physics step while a gust is on.
 */
using UnityEngine;
using System.Collections;

public class WindToObjects : MonoBehaviour
{
    public Rigidbody[] objects;
    public Vector3 direction;
    public bool randomize;
    public int windForceMin;
    public int windForceMax;
    float windForce = 100;
    bool windIsBlowing = false;
    float windLeft = 0;

    void Awake()
    {

    }
	
	void Start()
    {
        startWind();
        StartCoroutine(windRoutine());
	}

    void Update()
    {
        if (windLeft >= 0)
        {
            windLeft -= Time.deltaTime;
            if (windLeft <= 0)
            {
                stopWind();
            }
        }
    }

    void randomizeWind()
    {
        direction = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f));
        // The integer Range excludes windForceMax: with min 50 and max 100 the force is a whole
        // number from 50 to 99.
        windForce = UnityEngine.Random.Range(windForceMin, windForceMax);
    }

    bool randomBool()
    {
        if (UnityEngine.Random.value >= 0.5)
        {
            return true;
        } 
        return false;
    }

    void calcNextWindBlow()
    {
        int calculatedWaitTime = UnityEngine.Random.Range(0, 5);
        Invoke("startWind", calculatedWaitTime);
    }

    void startWind()
    {
        if (randomBool())
        {
            randomizeWind();
        }

        windIsBlowing = true;
        // Setting windLeft above zero restarts Update's countdown, which calls stopWind when it
        // runs out.
        windLeft = UnityEngine.Random.Range(1, 4);
    }

    void stopWind()
    {
        windIsBlowing = false;
        calcNextWindBlow();
    }


    IEnumerator windRoutine()
    {
        while (!Gval.mainController.GetComponent<MainController>().doneStartWait)
        {
            yield return new WaitForSeconds(0.5f);
        }

        while (true)
        {
            while (windIsBlowing)
            {
                for (int i = 0; i < objects.Length; i++)
                {
                    objects[i].AddForce(direction*windForce);
                }
                yield return new WaitForFixedUpdate();
            }
            // Between gusts the coroutine checks only once a second, so force can start up to a
            // second after startWind.
            yield return new WaitForSeconds(1f);
        }
    }
}
