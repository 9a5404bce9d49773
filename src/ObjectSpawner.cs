/*
 * Spawns a random prefab from objectsToSpawn at a random spawn point every spawnDelay seconds and
 * turns it to face endPos when set. The countdown starts at zero, so the first spawn happens on
 * the first frame.
 */
using UnityEngine;

public class ObjectSpawner : MonoBehaviour {

    public Transform[] spawnPoints;
    public Transform[] objectsToSpawn;
    public int minObjectsToSpawn;
    public int maxObjectsToSpawn;
    public Transform endPos;
    private float timeUntilNextSpawn;
    public float spawnDelay = 2.5f;
    

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        timeUntilNextSpawn -= Time.deltaTime;
        if(timeUntilNextSpawn <= 0)
        {
            spawn();
            timeUntilNextSpawn = spawnDelay;
        }

	}

    void spawn()
    {
        // Integer Random.Range excludes its maximum, so each index is in range; an empty array
        // makes the indexing throw.
        int randomSelect = Random.Range(0, objectsToSpawn.Length);
        Vector3 spawnPos = spawnPoints[Random.Range(0, spawnPoints.Length)].position;
        Transform t = Object.Instantiate(objectsToSpawn[randomSelect], spawnPos, Quaternion.identity);
        if (endPos != null)
        {
            t.LookAt(endPos);
        }

    }

}
