/*
 * Sits on the root of a tank. The tank is driven by its AIMover; this scrolls the tread textures
 * with the forward speed. When a helicopter box grabs the tank (dontMove), driving stops and the
 * body becomes kinematic so it can be carried away.
 */
using UnityEngine;

public class TankAnimator : MonoBehaviour
{
    public bool dontMove;
    public offsetmove[] treads;
    public float treadSpeedFactor = 0.25f;

    Rigidbody body;
    AIMover mover;

    void Awake()
    {
        body = GetComponentInChildren<Rigidbody>();
        mover = GetComponentInChildren<AIMover>();
    }

    void Update()
    {
        float treadSpeed = 0f;
        if (dontMove)
        {
            if (mover != null && mover.enabled)
            {
                mover.reset(true);
                mover.enabled = false;
            }
            if (body != null && !body.isKinematic)
            {
                body.velocity = Vector3.zero;
                body.isKinematic = true;
            }
        }
        else if (body != null)
        {
            treadSpeed = Vector3.Dot(body.velocity, transform.forward) * treadSpeedFactor;
        }
        for (int i = 0; i < treads.Length; i++)
        {
            if (treads[i] != null)
            {
                treads[i].speed = treadSpeed;
            }
        }
    }
}
