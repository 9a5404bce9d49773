/*
 * Moves forward along its own z axis at speed every frame and destroys itself after destroy_time
 * seconds; speed is not serialized, so it stays 10 unless code sets it.
 */
using UnityEngine;

public class TranslateProjectile : MonoBehaviour {
    Transform myTransform;

    [System.NonSerialized]
    public float speed = 10f;
    public float destroy_time = 2f;

    // Use this for initialization
    void Awake () {
        myTransform = transform;
    }

    void Start()
    {
       
    }
	
	// Update is called once per frame
	void Update () {
        myTransform.Translate(Vector3.forward * Time.deltaTime * speed, Space.Self);
        destroy_time -= Time.deltaTime;
        if (destroy_time < 0f)
        {
            Destroy(gameObject);
        }
	}
}
