/*
 * Destroys its GameObject once lifetimeSeconds have passed since Start, checking only once per
 * second, so removal can come up to about a second late.
 */
using UnityEngine;
using System.Collections;

public class TimedEvent : MonoBehaviour {

    public float lifetimeSeconds;
    private float timeCreated;

	// Use this for initialization
	void Start () {
        timeCreated = Time.time;
        StartCoroutine(checkLifetime());
	}

    IEnumerator checkLifetime()
    {
        while (true)
        {
            if((Time.time - timeCreated) >= lifetimeSeconds) 
            {
                Destroy(gameObject);
            }

            yield return new WaitForSeconds(1.0f);
        }
    }
}
