using UnityEngine;

public class MapCloudsMover : MonoBehaviour {

	public Transform[] clouds;
	private int max;

	void Awake() {
		max = clouds.Length;
	}

	// Use this for initialization
	void Start () {

		
	}
	
	// Update is called once per frame
	void Update () {

		for (int i = 0; i < max; i++) { 
		
		clouds [i].transform.Translate (Vector3.forward * 0.01f, Space.World);
			if(clouds[i].position.z > 600f) {
				clouds[i].position = new Vector3(clouds[i].position.x,clouds[i].position.y,-100f);
			}
		}
	}
}
