/*
 * A short-lived sprite that turns toward the active camera when it spawns. It rises at 2.25 units
 * per second, begins fading after 0.65 s and is destroyed 2 s after Awake.
 */
using UnityEngine;

public class Game_floating_sprite : MonoBehaviour {

	private Transform myTransform;
	private SpriteRenderer mySpriteRenderer;
	
	private Color targetColor;

	private float startFadingTime = 0.65f;
	
	
	
	// ------------------------------------------------------------------------------
	void Awake()
	{
		mySpriteRenderer = GetComponent<SpriteRenderer>();
		myTransform = transform;

		// The up hint used by LookAt flips sign with the main camera's facing flag.
		if( Gval.mainCamScript.cameraIsFacingUp == true )
			myTransform.LookAt( GlobalController.activeCamera.position, Vector3.forward );
		else myTransform.LookAt( GlobalController.activeCamera.position, -Vector3.forward );

		// Keeps the sprite's own RGB values and targets an alpha of zero.
		targetColor = new Color( mySpriteRenderer.color.r, mySpriteRenderer.color.g, mySpriteRenderer.color.b, 0f );

		Destroy( gameObject, 2f );
	}
	
	
	
	// ------------------------------------------------------------------------------
	void Update()
	{
		startFadingTime -= Time.deltaTime;
		myTransform.Translate( Vector3.up*Time.deltaTime*2.25f );
		if( startFadingTime < 0f )
			mySpriteRenderer.color = Color.Lerp( mySpriteRenderer.color, targetColor, Time.deltaTime*3.5f );
	}

}
