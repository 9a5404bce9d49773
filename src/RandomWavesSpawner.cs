/*
 * Wave spawning on the LevelController object of levels that use waves (boss levels, the arctic
 * boss's third stage switches it on and off). While enabled and spawnAnimals is on, every
 * waveInterval seconds a wave of enemiesPerWave random enemies of the level's enemy config is
 * spawned through the RandomEventManager, up to maxActiveEnemies at once.
 */
using UnityEngine;

public class RandomWavesSpawner : MonoBehaviour
{
    public bool spawnAnimals = true;
    public float waveInterval = 8f;
    public int enemiesPerWave = 3;
    public int maxActiveEnemies = 10;

    float waveTimer;

    void Update()
    {
        if (!spawnAnimals || Gval.mainContScript == null || !Gval.mainContScript.doneStartWait
            || Gval.playerController.killed || GloFu.stopActions || Gval.randomEventManager == null)
        {
            return;
        }
        waveTimer += Time.deltaTime;
        if (waveTimer < waveInterval)
        {
            return;
        }
        waveTimer = 0f;

        LevelController lc = Gval.levelController;
        ThemeInfo.EnemyConfig[] configs = lc.myThemInfo.levels[lc.LevelID - 1].enemies;
        if (configs == null || configs.Length == 0)
        {
            return;
        }
        for (int i = 0; i < enemiesPerWave && ResLoad.instance.activeEnemies.Count < maxActiveEnemies; i++)
        {
            ThemeInfo.EnemyConfig config = configs[Random.Range(0, configs.Length)];
            if (config.prefab != null)
            {
                Gval.randomEventManager.spawnFromConfig(config);
            }
        }
    }
}
