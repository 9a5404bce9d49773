/*
 * One broadside cannon of the submarine boss. FireCannon launches a shell from the muzzle along
 * the cannon's forward axis; the boss plays the muzzle bang itself.
 */
using UnityEngine;

public class fireCannon : MonoBehaviour
{
    public Transform projectile;
    public float muzzleOffset = 2f;
    public float shellSpeed = 30f;

    public void FireCannon()
    {
        if (projectile == null)
        {
            return;
        }
        Transform shell = Instantiate(projectile, transform.position + transform.forward * muzzleOffset, transform.rotation);
        ProjectileController pc = shell.GetComponent<ProjectileController>();
        if (pc != null)
        {
            pc.shotBy = transform;
            pc.fireProjectile(transform.forward, 0f);
            return;
        }
        Rigidbody rb = shell.GetComponent<Rigidbody>();
        if (rb != null)
        {
            rb.velocity = transform.forward * shellSpeed;
        }
        Destroy(shell.gameObject, 10f);
    }
}
