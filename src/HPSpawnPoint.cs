using UnityEngine;


public class HPSpawnPoint : MonoBehaviour
{
    //copy from MultispawnPoint
    public float spawnTime = 0;
}
