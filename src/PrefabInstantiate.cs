/*
 * A set number of frames after being enabled, loads a prefab from Resources and parents it at this
 * object's origin. Disabling destroys that instance, so the next enable loads a fresh one.
 */
using UnityEngine;

public class PrefabInstantiate : MonoBehaviour
{
	Transform				objectToInstantiate;
	[System.NonSerialized]
	public Transform		instance = null;
	int						instantiateObjectsOnFrame = 1;
	int						currentFrameAfterEnable = 0;
	bool					disabled = false;
	
	void OnEnable()
	{
		disabled = false;
		instantiateObjectsOnFrame = 1;
	}
	
	void OnDisable()
	{
		if(instance != null)
			Destroy(instance.gameObject);
		instance = null;
		objectToInstantiate = null;
		disabled = true;
		currentFrameAfterEnable = 0;
	}
	
	void Update()
	{
		if(disabled)
			return;

		currentFrameAfterEnable++;
		// With instantiateObjectsOnFrame at 1, this happens on the first Update after enabling.
		if(currentFrameAfterEnable >= instantiateObjectsOnFrame && instance == null)
		{
			instance = Instantiate(Resources.Load<Transform>("Prefabs/Menu/WorldMapInstantiatePrefabs"), transform.position, Quaternion.identity);
			instance.SetParent(transform, false);
			instance.localPosition = Vector3.zero;
		}
	}
}
