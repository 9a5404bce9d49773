/*
 * Watches a physics prop every 30 frames and respawns it once it has spent respawnTime seconds
 * outside a height band or too far from where it started. Awake records the start position,
 * rotation and scale. Update runs the checks and calls respawn. respawn clones the object at its
 * start pose, adds enlargeObject to the clone with the start scale as its target, and counts the
 * clone on the level controller. It then marks this copy respawned and disables this component, so
 * each copy respawns at most once.
 */
using UnityEngine;

public class PersistentPhysicsObject : MonoBehaviour
{
	[System.NonSerialized]
	byte			frames = 0;
	[System.NonSerialized]
	Vector3			startPos;
	[System.NonSerialized]
	Vector3			startScale;
	[System.NonSerialized]
	Quaternion		startRot;

	[System.NonSerialized]
	public Transform	myTransform;
	public float		respawnTime = 10;
	public float		distanceNeeded = 10;
	[System.NonSerialized]
	public byte			respawned;
	[System.NonSerialized]
	public ObjectGlobalInfo	ogi;

	float			timeCheckRespawn;
	
	void Awake()
	{
		ogi = GetComponent<ObjectGlobalInfo>();
		ogi.myPoolType = Gval.POOLTYPE.Managed;

		// A random start of 0 to 4 spreads the 30-frame checks of many props over different
		// frames.
		frames = (byte)Random.Range(0, 5);
		myTransform = transform;
		startPos = myTransform.position;
		startRot = myTransform.rotation;
		startScale = myTransform.localScale;
		timeCheckRespawn = Time.time;
	}
	
	void Update()
	{
		frames++;
		if (frames >= 30)
		{
			frames = 0;

			// respawn if the object is far outside the level edges
			Vector3 v = myTransform.position;
			if (v.y < -1 || v.y > 2.5f)
			{
				if ((Time.time - timeCheckRespawn) >= respawnTime)
				{
					respawn();

					// add a destroy if still invisible after a second
					DestroyAfterTime	dat = gameObject.AddComponent<DestroyAfterTime>();
					dat.time = 1;
					dat.needsToBeInvisible = true;
				}
			}
			else
			{
				float		dist = Vector3.Distance(v, startPos);
				
				// respawn if the object has moved too far away
				if (dist >= distanceNeeded)
				{
					if ((Time.time - timeCheckRespawn) >= respawnTime)
					{
						respawn();
					}
				}
				else
				{
					// Back in range, so the timer restarts and respawnTime counts only unbroken
					// time spent away.
					timeCheckRespawn = Time.time;
				}
			}
		}
	}
	
	void respawn()
	{
		if (respawned > 0)
			return;

		if(Gval.levelController == null || !Gval.levelController.canRespawnRock())
		{
			respawned = 1;
			return;
		}
		
		Transform newObj = Instantiate(myTransform, startPos, startRot);
		newObj.SetParent(myTransform.parent, true);
		
		enlargeObject	eo = newObj.gameObject.AddComponent<enlargeObject>();
		eo.destroyWhenDone = true;
		eo.targetScale = startScale;
		
		newObj.name = myTransform.name;
		
		respawned = 1;
		Gval.levelController.countRocksSpawned += 1;

		ogi.myPoolType = Gval.POOLTYPE.None;
		enabled = false;
	}
}
