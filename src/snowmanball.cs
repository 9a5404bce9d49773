/*
 * When the player touches this ball, counts one snowman ball toward the challenge and removes the
 * ball.
 */
using UnityEngine;

public class snowmanball : MonoBehaviour
{
	void OnCollisionEnter( Collision collision )
	{
		if( collision.transform.CompareTag( "Player" ) ) {
			ScoreCounter.instance.updateChallenge( Gval.CHALLENGETYPE.CollectSnowmanBalls, Gval.playerController.myGlobInfo.globalType, 1, false, Gval.GLOBALTYPE.SnowmanBall, Gval.GLOBALTYPE.None );
			Destroy( gameObject );
		}
	}
}
