/*
 * Spawns a train prefab every spawnDelay seconds on a route picked at random from the
 * LevelController found by the "LC" tag.
 */
using UnityEngine;

public class TrainSpawner : MonoBehaviour {

    public float spawnDelay = 2.5f;
    private float timeUntilNextSpawn = 0f;

    public Transform TrainPrefab;

    LevelController lc;

	// Use this for initialization
	void Start () {
        lc = GameObject.FindGameObjectWithTag("LC").GetComponent<LevelController>();
	}
	
	// Update is called once per frame
	void Update () {
        // The timer starts at 0, so the first train spawns on the first frame.
        timeUntilNextSpawn -= Time.deltaTime;
        if (timeUntilNextSpawn <= 0f)
        {
            spawn();
            timeUntilNextSpawn = spawnDelay;
        }
	}

    /// <summary>
    /// Each train starts at its route's first point and faces the second, so routes need at least
    /// two points. The route's trigger is handed over only when the object reports
    /// destroyTriggered.
    /// </summary>
    void spawn()
    {
        int routeChosen = UnityEngine.Random.Range(0, lc.routes.Length);


        var p1 = lc.routes[routeChosen].points[0].position;
        var p2 = lc.routes[routeChosen].points[1].position;
        var t = Instantiate(TrainPrefab, p1, Quaternion.identity);
        var mo = t.GetComponent<MovingObject>();
        if (mo.destroyTriggered)
        {
            mo.trigger = lc.routes[routeChosen].trigger;
        }
        t.LookAt(p2);
    }
}
