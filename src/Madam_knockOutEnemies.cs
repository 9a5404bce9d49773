/*
 * When a collider carrying an ObjectGlobalInfo that reports itself killable enters this trigger,
 * it is knocked out, with the direction from it toward this trigger passed along.
 */
using UnityEngine;

public class Madam_knockOutEnemies : MonoBehaviour {

	void OnTriggerEnter (Collider other)
    {
        ObjectGlobalInfo ogi = other.transform.GetComponent<ObjectGlobalInfo>();
        if (ogi != null)
        {
            if (ogi.isKillable())
                ogi.knockout(true, ogi.getRagdollExtraForce(), transform.position - other.transform.position, 1f, Gval.DEATHEFFECTTYPE.PLAYERHIT);
        }
    }
}
