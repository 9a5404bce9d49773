/*
 * Enemy spawning of ordinary levels, on the in-game MainController object (Gval.randomEventManager).
 * Every enemy type of the level's enemy config is spawned each spawnTime seconds while
 * spawnAnimals is on, at a random enemy spawn spot away from the player (or at the start of a
 * random route when the config uses routes). Levels with a RandomWavesSpawner leave spawning to it.
 * spawnObject places one enemy, reusing a pooled instance when there is a free one.
 * projectileSpeedIncrease scales the speed of every enemy shot.
 */
using UnityEngine;

public class RandomEventManager : MonoBehaviour
{
    public bool spawnAnimals = true;
    public float projectileSpeedIncrease = 1f;
    public int maxActiveEnemies = 12;
    public float minSpawnDistance = 10f;

    ThemeInfo.EnemyConfig[] enemyConfigs;
    float[] spawnTimers;

    void Start()
    {
        LevelController lc = Gval.levelController;
        if (lc == null || lc.GetComponent<RandomWavesSpawner>() != null)
        {
            spawnAnimals = false;
            return;
        }
        enemyConfigs = lc.myThemInfo.levels[lc.LevelID - 1].enemies;
        spawnTimers = new float[enemyConfigs != null ? enemyConfigs.Length : 0];
    }

    void Update()
    {
        if (!spawnAnimals || enemyConfigs == null || !Gval.mainContScript.doneStartWait
            || Gval.playerController.killed || GloFu.stopActions)
        {
            return;
        }
        for (int i = 0; i < enemyConfigs.Length; i++)
        {
            if (enemyConfigs[i].prefab == null || enemyConfigs[i].spawnTime <= 0f)
            {
                continue;
            }
            spawnTimers[i] += Time.deltaTime;
            if (spawnTimers[i] < enemyConfigs[i].spawnTime)
            {
                continue;
            }
            spawnTimers[i] = 0f;
            if (ResLoad.instance.activeEnemies.Count < maxActiveEnemies)
            {
                spawnFromConfig(enemyConfigs[i]);
            }
        }
    }

    /// <summary>
    /// Spawns one enemy of the given config at a spawn spot (or route start) facing the player.
    /// </summary>
    public Transform spawnFromConfig(ThemeInfo.EnemyConfig config)
    {
        ObjectGlobalInfo ogi = config.prefab.GetComponent<ObjectGlobalInfo>();
        Gval.GLOBALTYPE type = ogi.myCharacterInfo != null ? ogi.myCharacterInfo.myType : ogi.globalType;
        LevelController lc = Gval.levelController;
        if (config.useRoute && lc.routes != null && lc.routes.Length > 0)
        {
            LevelController.Route route = lc.routes[Random.Range(0, lc.routes.Length)];
            Vector3 start = route.points[0].position;
            Vector3 look = route.points.Length > 1 ? route.points[1].position - start : Vector3.forward;
            look.y = 0f;
            return spawnObject(type, config.prefab, route.points[0], Quaternion.LookRotation(look));
        }
        Transform spot = pickSpawnSpot();
        if (spot == null)
        {
            return null;
        }
        Vector3 toPlayer = Gval.player.position - spot.position;
        toPlayer.y = 0f;
        Quaternion rot = toPlayer.sqrMagnitude > 0.01f ? Quaternion.LookRotation(toPlayer) : spot.rotation;
        return spawnObject(type, config.prefab, spot, rot);
    }

    Transform pickSpawnSpot()
    {
        GameObject[] spots = Gval.spawnPointsEnemy;
        if (spots == null || spots.Length == 0)
        {
            return null;
        }
        int start = Random.Range(0, spots.Length);
        for (int i = 0; i < spots.Length; i++)
        {
            Transform t = spots[(start + i) % spots.Length].transform;
            if (Vector3.Distance(t.position, Gval.player.position) >= minSpawnDistance)
            {
                return t;
            }
        }
        return spots[start].transform;
    }

    public Transform spawnObject(Gval.GLOBALTYPE type, Transform prefab, Transform spot, Quaternion rotation)
    {
        Transform enemy = ResLoad.instance.returnUnusedObject(type);
        if (enemy != null)
        {
            enemy.position = spot.position;
            enemy.rotation = rotation;
            enemy.GetComponent<ObjectGlobalInfo>().reActivate();
            return enemy;
        }
        if (prefab == null)
        {
            return null;
        }
        return Instantiate(prefab, spot.position, rotation);
    }
}
