/*
 * Opens or closes one or two doors when a collider on the chosen layer enters. On some boss levels
 * it also frees sideways movement and ends the boss-fight hold.
 */
using UnityEngine;

public class reportTrigger : MonoBehaviour
{
	public Transform myParent, mySecondParent;
	public LayerMask layerToReact;
	public bool closeOnlyByTrigger, closeBySpeedAndLength;

	void OnTriggerEnter( Collider other )
	{
		if( ((1 << other.gameObject.layer) & layerToReact.value) != 0 ) {
			if( !closeBySpeedAndLength ) {
				if( myParent != null ) {
					myParent.GetComponent<opendoor>().openOrCloseDoor( closeOnlyByTrigger );
				}
				if( mySecondParent != null ) {
					mySecondParent.GetComponent<opendoor>().openOrCloseDoor( closeOnlyByTrigger );
				}
				// && binds tighter than ||, so closeOnlyByTrigger is required for both the
				// excavator and madam cases.
				if( Gval.levelController.bossLevelType == LevelController.BOSSLEVEL.EXCAVATOR && closeOnlyByTrigger || Gval.levelController.bossLevelType == LevelController.BOSSLEVEL.MADAM && closeOnlyByTrigger ) {
					Gval.playerController.moveFlagSet( Gval.MovementMode.Left );
					Gval.playerController.moveFlagSet( Gval.MovementMode.Right );
					Gval.levelController.bossFightOnHold = false;
				} else if( Gval.levelController.bossLevelType == LevelController.BOSSLEVEL.SUBMARINE && closeOnlyByTrigger ) {
					Gval.playerController.moveFlagSet( Gval.MovementMode.Left );
					Gval.playerController.moveFlagSet( Gval.MovementMode.Right );
					Gval.levelController.bossFightOnHold = false;
					Gval.levelController.extraTransforms[0].GetComponent<GateArcticBoss>().CloseGate();
				}
			} else {
				MovingObject myMovingObject = other.GetComponent<MovingObject>();
				if( myMovingObject != null ) {
					// Passes length over speed, e.g. 6 / 3 = 2, together with the collider's ID.
					// myParent must be set in this mode.
					myParent.GetComponent<opendoor>().openOrCloseDoor( myMovingObject.objectLengthCalculated / myMovingObject.speed, other.GetInstanceID() );
				}
			}
		}
	}
}
