/*
 * Grows the object from its starting scale toward a random multiple of it, between the min and max
 * settings, chosen once in Start.
 */
using UnityEngine;

public class oilSlick : MonoBehaviour {

    Transform myTransform;
    Vector3 endScale;

    public float enlargeSizeMultipliedMax = 15;
    public float enlargeSizeMultipliedMin = 5;
    public float enlargeSpeed = 1;

	// Use this for initialization
	void Start () {
        myTransform = transform;
        endScale = myTransform.localScale * UnityEngine.Random.Range(enlargeSizeMultipliedMin, enlargeSizeMultipliedMax);
	}
	
	// Update is called once per frame
	void Update () {
        // Each frame covers a fraction of the remaining gap, so growth slows as it nears endScale.
        // At enlargeSpeed 1 and 60 fps, that is about one sixtieth of the gap per frame.
        myTransform.localScale = Vector3.Lerp(myTransform.localScale, endScale, Time.deltaTime * enlargeSpeed);
	}
}
