/*
 * At Start, times two ways of turning toward the player, 30,000 iterations each, using
 * realtimeSinceStartup. The first uses a dot-product Rotate about y; the second slerps toward a
 * LookRotation.
 */
using UnityEngine;

public class perfTesting : MonoBehaviour {

	// Use this for initialization
	void Start () 
    {
        rotationPerfing();
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    void rotationPerfing()
    {
        //test1
        float a = Time.realtimeSinceStartup;
        for (int i = 0; i < 30000; i++)
        {
            Vector3 vectorTowardsTarget = (Gval.player.position - new Vector3(transform.position.x, 0.0f, transform.position.z)).normalized;
            // The dot with transform.right is the sideways component: positive turns one way,
            // negative the other, and zero when the player is straight ahead or behind.
            float dot = Vector3.Dot(vectorTowardsTarget, transform.right);
            transform.Rotate(dot * Vector3.up * Time.deltaTime * 5f * 0.5f, Space.Self);
        }
        float end = Time.realtimeSinceStartup - a;

        //test 2
        a = Time.realtimeSinceStartup;
        for (int i = 0; i < 30000; i++)
        {
            Vector3 targ = new Vector3(Gval.player.position.x, transform.position.y, Gval.player.position.z) - transform.position;
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(targ), Time.deltaTime * 5f * 0.5f);
        }
        end = Time.realtimeSinceStartup - a;
    }
}
