/*
 * Drives a small sparkle that appears at whichever bling point the player comes within 6 units of.
 * It grows back to its original scale while spinning, then shrinks away.
 */
using UnityEngine;

public class blingbling : MonoBehaviour
{
	public Transform[] blingPoints;
	private Vector3 originalScale, targetScale;
	private Transform myTransform;
	private bool bligblingEnabled, enlarge = true;
	private Vector3 rotation = new Vector3( 0, 0, 3 );
	private float scalingSpeed = 2f;
	private float blingingCheck = 2f;

	void Start()
	{
		myTransform = transform;
		originalScale = myTransform.localScale;
		myTransform.localScale = Vector3.zero;
		targetScale = originalScale;
	}

	void Update()
	{
		blingingCheck -= Time.deltaTime;
		// While idle, the points are scanned every frame. While a sparkle plays, they are
		// rescanned only every 2 seconds, which can move it mid-animation.
		if( (blingingCheck < 0) || (!bligblingEnabled) ) {
			for (int i = blingPoints.Length, scanAn = 0; scanAn < i; scanAn++) {
				if (Vector3.Distance (blingPoints [scanAn].position, Gval.player.position) < 6) {
					bligblingEnabled = true;
					myTransform.position = blingPoints [scanAn].position;
					myTransform.LookAt( Gval.mainCamera.position );
					break;
				}
			}
			blingingCheck = 2f;
		}
		if (bligblingEnabled) {
			if (enlarge) {
				scalingSpeed = 2f;
				if (Vector3.Distance (myTransform.localScale, targetScale) < .1f) {
					enlarge = false;
				}
			} else {
				targetScale = Vector3.zero;
				// Shrinking runs at 3 instead of 2, so the sparkle fades out faster than it grew.
				scalingSpeed = 3f;
				if (Vector3.Distance (myTransform.localScale, Vector3.zero) < .1f) {
					enlarge = true;
					bligblingEnabled = false;
					targetScale = originalScale;
				}
			}
			myTransform.localScale = Vector3.Lerp (myTransform.localScale, targetScale, Time.deltaTime * scalingSpeed);
			myTransform.Rotate( rotation, Space.Self );
		}
	}
}
