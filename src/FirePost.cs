/*
 * Every 15 s, spawns spawn_prefab 2.5 units in front of this object and 1.5 units above it, then
 * pushes it forward. The first spawn comes 15 s after start, and the prefab must have a Rigidbody.
 */
using UnityEngine;

public class FirePost : MonoBehaviour {
	public Transform spawn_prefab;
	float spawnInterval = 15;
	float currentSpawnInterval;	
	Transform myTransform;
	Vector3 vectorOne = Vector3.one;

	void Awake ()
    {
		myTransform = transform;
	}
	
	void Start ()
    {
	
	}
	
	void Update ()
    {
		currentSpawnInterval += Time.deltaTime;
		if(currentSpawnInterval > spawnInterval)
        {
			currentSpawnInterval = 0;
			Transform spawnTransform = Instantiate(spawn_prefab, transform.position + transform.forward*2.5f + transform.up*1.5f, Quaternion.identity);
			// A force of 1200 along this object's forward direction, applied once.
			spawnTransform.GetComponent<Rigidbody>().AddForce(myTransform.forward * 1200);
		}
	}
}
