/*
 * Tells the parent rolling rock to avoid an obstacle when a Hunter-tagged collider enters, and
 * releases it three seconds after the last such entry.
 */
using UnityEngine;

public class ogreColTriggerSend : MonoBehaviour
{
	private rollingRock parentRollingRockScript;
	private float stopTime = 3f;
	private bool moving = true;

	void Start()
	{
		parentRollingRockScript = transform.parent.GetComponent<rollingRock>();
	}

	void Update()
	{
		if( !moving ) {
			stopTime -= Time.deltaTime;
			if( stopTime < 0 ) {
				parentRollingRockScript.avoidObstacle( false );
				moving = true;
			}
		}
	}

	void OnTriggerEnter( Collider collider )
	{
		if( collider.transform.CompareTag( "Hunter" ) ) {
			// Each new entry restarts the full wait.
			stopTime = 3;
			parentRollingRockScript.avoidObstacle( true );
			moving = false;
		}
	}
}
