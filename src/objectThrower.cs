/*
 * While scriptActive is set, every objectSpawnInterval seconds it picks a random rangedPosition
 * among the children of barrelTargetPositions. It then has WeaponAimer fire at a random point
 * inside that position's arch.
 */
using UnityEngine;

public class objectThrower : MonoBehaviour {

    public Transform objectToThrow;
    Transform myTransform;

    public float objectSpawnInterval = 1;
    float defaultObjectSpawnInteval = 1;

    public Transform barrelTargetPositions;

    WeaponAimer weaponAimerScript;

    rangedPosition[] rangedPositions;

    public float dispersionAngleMax = 30;

    [System.NonSerialized]public bool scriptActive = true;

	// Use this for initialization
	void Awake () {
        myTransform = transform;
        weaponAimerScript = GetComponent<WeaponAimer>();
        // The inspector value is saved here as the reset value, because objectSpawnInterval itself
        // is counted down.
        defaultObjectSpawnInteval = objectSpawnInterval;
        rangedPositions = barrelTargetPositions.GetComponentsInChildren<rangedPosition>();
    }
	
	// Update is called once per frame
	void Update () {
        if (scriptActive)
        {
            objectSpawnInterval -= Time.deltaTime;
            if (objectSpawnInterval < 0)
            {
                // The integer form of Random.Range excludes its upper bound, so each index from 0
                // to Length minus 1 can be picked.
                int rand = UnityEngine.Random.Range(0, rangedPositions.Length);
                weaponAimerScript.fireProjectile(rangedPositions[rand].getRandomPositionInsideArch(), Vector3.zero, myTransform, 0);
                objectSpawnInterval = defaultObjectSpawnInteval;
            }
        }
	}
}
