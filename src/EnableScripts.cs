/*
 * Waits about one second after start, then on a collision enables the MonoBehaviours on this
 * object and its parents and removes itself.
 */
using UnityEngine;

public class EnableScripts : MonoBehaviour {
    [System.NonSerialized]
    public float enableTime = 1f;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // The value keeps falling below zero, since the collision check only needs zero or less.
        enableTime -= Time.deltaTime;
	}

    void OnCollisionEnter(Collision collision) {
        if (enableTime <= 0f) {
            enableScripts();
        }
    }

    void enableScripts() {
        MonoBehaviour[] components = transform.GetComponentsInParent<MonoBehaviour>();
        for (int i = 0, length = components.Length; i < length; i++) {
            components[i].enabled = true;
        }

        // Destroys just this component, not the GameObject.
        Destroy(this);
    }
}
