/*
 * Animates a camera-facing spark while ignition is enabled, stepping its scale through scaleArray
 * every 0.08 seconds, multiplied by the ignition size.
 */
using UnityEngine;

public class ignite : MonoBehaviour
{
	public Transform sparkObject;
	public bool igniteEnabled;
	public Vector3[] scaleArray;
	public float fixedIgnitionSizeMultiplier;
	[System.NonSerialized]
	public float ingitionSize;

	private int index;
	private float flickerTime = 0.08f;
	private Vector3 originalScale;
	private Transform followObject;

	void Start()
	{
		sparkObject.localScale = Vector3.zero;
		// A positive fixed multiplier overrides any ignition size set from outside.
		if( fixedIgnitionSizeMultiplier > 0f ) {
			ingitionSize = fixedIgnitionSizeMultiplier;
		}
	}

	public void reset() {
		// The spark keeps its last scale after this; only the animation stops.
		igniteEnabled = false;
	}

	void Update()
	{
		if( igniteEnabled ) {
			flickerTime -= Time.deltaTime;
			if( flickerTime < 0 ) {
				flickerTime = 0.08f;
				sparkObject.localScale = scaleArray[index] * ingitionSize;
				index++;
				if( index > scaleArray.Length - 1 ) {
					index = 0;
				}
			}
			sparkObject.LookAt( Gval.mainCamera.position );
		}
	}
}
