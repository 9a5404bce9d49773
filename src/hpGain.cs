/*
 * Flies a health sprite from where it spawned to the HUD heart icon, growing from 40% to full
 * scale. It then bumps the heart and removes itself.
 */
using UnityEngine;

public class hpGain : MonoBehaviour
{
	[System.NonSerialized]
	public Transform myTransform;
	[System.NonSerialized]
	public SpriteRenderer myRenderer;
	[System.NonSerialized]
	public Transform target;

	private Vector3 targetScale, targetLocalPos, localPos;

	void Awake()
	{
		myTransform = transform;
		myRenderer = GetComponent<SpriteRenderer>();
	}

	void Start()
	{
		if( target == null ) {
			target = Gval.mainCamScript.icons.face.transform;
		}
		myTransform.SetParent( target.parent );
		myTransform.localRotation = Quaternion.identity;
		Vector3 facePosViewPort = Gval.mainCamScript.myCamera.WorldToViewportPoint( myTransform.position );
		Vector3 heartPosViewPort = Gval.mainCamScript.myCamera.WorldToViewportPoint( target.position );
		// Keeping the spawn's screen position but taking a depth just past the heart's makes the
		// reparented sprite start where the player saw it, on the HUD plane.
		Vector3 flightPosViewPort = new Vector3( facePosViewPort.x, facePosViewPort.y, heartPosViewPort.z + 0.1f );
		myTransform.position = Gval.mainCamScript.myCamera.ViewportToWorldPoint( flightPosViewPort );
		targetScale = myTransform.localScale;
		myTransform.localScale *= 0.4f;
		targetLocalPos = target.localPosition;
		localPos = myTransform.localPosition;
	}

	void Update()
	{
		localPos = Vector3.Lerp( localPos, targetLocalPos, Time.deltaTime * 6.0f );
		myTransform.localPosition = localPos;
		myTransform.localScale = Vector3.Lerp( myTransform.localScale, targetScale, Time.deltaTime * 6.0f );
		// Only the x distance is tested. At 60 fps each frame closes about a tenth of the
		// remaining gap.
		if( Mathf.Abs( localPos.x - targetLocalPos.x ) < 0.01f ) {
			GloFu.scaleHeartBump( target );
			Destroy( gameObject );
		}
	}
}
