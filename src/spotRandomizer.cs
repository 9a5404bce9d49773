/*
 * Teleports this object to a random spot after one second, then again after random delays between
 * randSpotMin and randSpotMax seconds.
 */
using UnityEngine;

public class spotRandomizer : MonoBehaviour
{
	public Transform[] spots;
	public float randSpotMax = 6, randSpotMin = 2;
	private int max;
	private Transform myTransform;
	private float currentTeleportTime = 1;
	
	void Start()
	{
		myTransform = transform;
		max = spots.Length;
	}
	
	void Update()
	{
		currentTeleportTime -= Time.deltaTime;
		if( currentTeleportTime < 0 ) {
			// spots must be non-empty.
			myTransform.position = spots[Random.Range( 0, max)].position;
			currentTeleportTime = Random.Range( randSpotMin, randSpotMax );
		}
	}
}
