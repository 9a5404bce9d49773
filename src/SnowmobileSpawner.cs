/*
 * Spawns a snowmobile on the first frame and then every spawnDelay seconds. Each one is placed at
 * the first point of a randomly chosen level route, facing that route's second point.
 */
using UnityEngine;

public class SnowmobileSpawner : MonoBehaviour
{
    private float timeUntilNextSpawn;

    public Transform SnowmobilePrefab;
    public float spawnDelay = 10f;

    private LevelController lc;

    void Start()
    {
        // Requires an object tagged LC that carries a LevelController.
        lc = GameObject.FindGameObjectWithTag("LC").GetComponent<LevelController>();
    }

    void Update()
    {
        timeUntilNextSpawn -= Time.deltaTime;

        if (timeUntilNextSpawn <= 0)
        {
            spawn();
            timeUntilNextSpawn = spawnDelay;
        }
    }

    private void spawn()
    {
        // Integer Range excludes the upper bound, so every index is a valid route.
        int randomRoute = UnityEngine.Random.Range(0, lc.routes.Length);

        Vector3 startPos = lc.routes[randomRoute].points[0].position;
        Vector3 endPos = lc.routes[randomRoute].points[1].position;

        Transform newSnowmobile = Instantiate(SnowmobilePrefab, startPos, Quaternion.identity);

        newSnowmobile.LookAt(endPos);
     }
}
