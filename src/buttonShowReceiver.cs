/*
 * Holds no behaviour; both Unity callbacks are empty.
 */
using UnityEngine;

public class buttonShowReceiver : MonoBehaviour {
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {	
	}
}
