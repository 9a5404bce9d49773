/*
 * Ammo carried by the helper beaver in the excavator boss fight. setForLaunch is called when the
 * beaver faces the boss: the ammo leaves the beaver on a 45 degree ballistic arc that lands on
 * the boss (the boss takes damage from the ThrowRock hit). cdest is called when the beaver drops
 * the ammo instead: it will not be launched any more and is removed a few seconds later.
 */
using UnityEngine;

public class catapult : MonoBehaviour
{
    public float lifeTimeAfterLaunch = 8f;
    public float lifeTimeAfterDrop = 5f;

    bool launched;
    bool dropped;

    public void setForLaunch()
    {
        if (launched || dropped)
        {
            return;
        }
        launched = true;

        Transform target = Gval.levelController != null ? Gval.levelController.theBoss : null;
        transform.SetParent(null, true);
        Collider col = GetComponent<Collider>();
        if (col != null)
        {
            col.isTrigger = false;
        }
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb != null)
        {
            rb.isKinematic = false;
            rb.useGravity = true;
            if (target != null)
            {
                rb.velocity = launchVelocity(transform.position, target.position);
            }
        }
        Destroy(gameObject, lifeTimeAfterLaunch);
    }

    public void cdest()
    {
        if (dropped)
        {
            return;
        }
        dropped = true;
        Destroy(gameObject, lifeTimeAfterDrop);
    }

    // 45 degree shot: horizontal distance d and height difference h give
    // v^2 = g * d^2 / (d - h), split evenly between horizontal and vertical speed.
    static Vector3 launchVelocity(Vector3 from, Vector3 to)
    {
        Vector3 flat = new Vector3(to.x - from.x, 0f, to.z - from.z);
        float d = flat.magnitude;
        float h = to.y - from.y;
        float g = Mathf.Abs(Physics.gravity.y);
        if (d < 0.1f || d - h <= 0.1f)
        {
            return (to - from).normalized * 10f;
        }
        float v = Mathf.Sqrt(g * d * d / (d - h));
        float component = v * 0.70710678f;
        return flat / d * component + Vector3.up * component;
    }
}
