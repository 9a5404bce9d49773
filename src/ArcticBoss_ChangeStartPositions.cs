/*
 * On first contact by a Player- or killcheck-tagged collider, sends stageId to the level
 * controller and removes itself, so it fires only once.
 */
using UnityEngine;

public class ArcticBoss_ChangeStartPositions : MonoBehaviour {

    [Tooltip("Positive number stage id. Negative -1 special case to trigger Stage 3 wave spawning.")]
	public int stageId = 0;

	void OnTriggerEnter (Collider other)
	{
		if (other.CompareTag("Player") || other.CompareTag("killcheck"))
		{
			Gval.levelController.SendMessage ("receiveCharacterPositionChangeEvent", stageId);
			Destroy (gameObject);
		}
	}
}
