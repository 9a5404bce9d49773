/*
 * Steers a spinning projectile from target to target, each time picking the nearer of the nearest
 * Big_mecha target and the result of a second nearest-target lookup. This repeats until
 * targetMaxCount picks are used or nothing is found. Then it homes in on the player and is
 * destroyed on arrival, which notifies the player's Boost component.
 */
using UnityEngine;

public class SnowMonkeyBanana : MonoBehaviour
{
    private Transform model;
    private Rigidbody myRigidBody;
    private Transform myTransform;

    public Transform currentTarget;

    /// <summary>
    /// Once true, retargeting stops and the player stays the target.
    /// </summary>
    private bool returningToPlayer;
    /// <summary>
    /// Remaining target picks; each setClosestTarget call spends one, so 5 allows five picks and
    /// the sixth call sends the projectile back.
    /// </summary>
    public int targetMaxCount = 5;

    private void Awake()
    {
        myTransform = transform;
        model = myTransform.GetChild(0);
        myRigidBody = GetComponent<Rigidbody>();
    }

    private void Update()
    {
        // Spins the model at 700 degrees per second; the body's heading is steered separately in
        // FixedUpdate.
        model.Rotate(new Vector3(0, Time.deltaTime * 700, 0), Space.Self);
        if (!returningToPlayer)
        {
            // Retargets when the current target is gone or its object is inactive.
            if (currentTarget == null || !currentTarget.gameObject.activeSelf)
            {
                setClosestTarget();
            }
        }
    }

    private void FixedUpdate()
    {
        if (currentTarget != null)
        {
            Vector3 targetDir = currentTarget.position - myTransform.position;

            Quaternion newRot = Quaternion.LookRotation(targetDir);
            // Turns at most 300 degrees per second toward the target while moving 35 units per
            // second along its facing, so it curves rather than snapping onto the target.
            Quaternion interpRot = Quaternion.RotateTowards(myRigidBody.rotation, newRot, Time.deltaTime * 300);

            myRigidBody.MoveRotation(interpRot);
            myRigidBody.MovePosition(myTransform.position + (myTransform.forward * Time.deltaTime * 35));

            if (returningToPlayer)
            {
                // If the player has died, the return ends at once.
                if (Gval.playerController.killed)
                {
                    destroyBanana();
                    return;
                }
                // swallow!
                if (Vector3.Distance(Gval.player.position, myTransform.position) < 1f)
                {
                    // Coming within 1 unit of the player counts as caught.
                    destroyBanana();
                }
            }
        }
    }

    private void setClosestTarget()
    {
        currentTarget = null;

        if (targetMaxCount <= 0)
        {
            returnToPlayer();
            return;
        }

        // very generic thing to find targets
        const Gval.GLOBALTYPE arrTargetsGroup = Gval.GLOBALTYPE.Big_mecha;
        Transform nearestMecha = GloFu.returnNearestTarget(transform, 0, arrTargetsGroup);
        Transform nearestCube = GloFu.returnNearestTarget(transform, 1);

        if (nearestMecha != null && nearestCube != null)
        {
            // Ties go to the second lookup's result.
            if (Vector3.Distance(nearestMecha.position, transform.position) < Vector3.Distance(nearestCube.position, transform.position))
            {
                currentTarget = nearestMecha;
            }
            else
            {
                currentTarget = nearestCube;
            }
        }
        else if (nearestMecha != null)
        {
            currentTarget = nearestMecha;
        }
        else if (nearestCube != null)
        {
            currentTarget = nearestCube;
        }

        // A pick is spent even when nothing is found.
        targetMaxCount--;

        if (currentTarget == null)
        {
            returnToPlayer();
        }
    }

    private void destroyBanana()
    {
        Gval.playerController.GetComponent<Boost>().bumerangReturnedEvent();
        currentTarget = null;
        Destroy(gameObject);
    }

    private void returnToPlayer()
    {
        // Set before the killed check, so no further retargeting happens either way.
        returningToPlayer = true;
        if (!Gval.playerController.killed)
        {
            currentTarget = Gval.player;
        }
        else
        {
            destroyBanana();
        }

    }
}
