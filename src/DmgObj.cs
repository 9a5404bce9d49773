/*
 * Damaging part of an enemy (vehicle body, rolling rock, weapon). When the player touches it the
 * player loses health and is knocked away from it. Owners switch it off (enabled = false) while
 * they are feared or charmed; collision messages still arrive then, so the flag is checked here.
 * A player with an active boost is not hurt: the owner handles that contact itself.
 */
using UnityEngine;

public class DmgObj : MonoBehaviour
{
    public float damage = 10f;
    public Gval.KILLTYPE killType = Gval.KILLTYPE.CRASH;
    public float pushForce = 300f;
    public float spinTime = 0.2f;

    void OnCollisionEnter(Collision collision)
    {
        hitPlayer(collision.transform);
    }

    void OnTriggerEnter(Collider other)
    {
        hitPlayer(other.transform);
    }

    void hitPlayer(Transform other)
    {
        if (!enabled || !other.CompareTag("Player") || Gval.playerController == null)
        {
            return;
        }
        MainCharacterController player = Gval.playerController;
        if (player.killed || player.activeBoost != Gval.GLOBALTYPE.None)
        {
            return;
        }
        player.UpdateHealth(-damage, killType);
        Vector3 dir = Gval.player.position - transform.position;
        dir.y = 0f;
        player.trySendFlying(dir.normalized, pushForce, spinTime);
    }
}
