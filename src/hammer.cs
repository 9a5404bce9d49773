/*
 * Runs a hammer that follows a rider, looks for active enemies near it, turns toward one and
 * triggers an attack once it is aligned. Targeting is a small state machine: with no target, it
 * scans enemies within 4 units while the cooldown has run out and the animator is in "idle". With
 * a target, it turns until within 5 degrees and then calls hitTarget, which resets the cooldown
 * and clears the target. The object destroys itself when duration runs out or the player is
 * killed.
 */
using UnityEngine;

public class hammer : MonoBehaviour {

    Transform myTransform;
    Quaternion targetRotation;
    Animator anim;
    /// <summary>
    /// The lifetime in seconds. It is public and non-serialized, so its default of 1 holds unless
    /// the spawning code sets it.
    /// </summary>
    [System.NonSerialized]public float duration = 1;

    Transform target;
    Transform rider;

    /// <summary>
    /// Starts at 1.5 seconds, and hitTarget resets it to 2. A new target is accepted only after it
    /// drops below zero.
    /// </summary>
    float coolDownTime = 1.5f;

	// Use this for initialization
	void Start () {
        myTransform = transform;
        anim = GetComponent<Animator>();
        target = null;
    }
	
    public void setTargetRider(Transform rider)
    {
        this.rider = rider;
    }
	// Update is called once per frame
	void Update () {
        duration -= Time.deltaTime;
        if (duration < 0)
        {
            Destroy(this.gameObject);
        }

        if (rider != null)
        {
            myTransform.position = rider.position;
        }

        coolDownTime -= Time.deltaTime;
        if (target != null)
        {
            float dist = Vector3.Distance(target.position, myTransform.position);
            // A target is dropped beyond 4.1 units, a little past the 4.0 pickup radius, so an
            // enemy caught just inside the radius is not lost at once.
            if (dist > 4.1f)
            {
                target = null;
            }
            else
            {

                Vector3 pos = target.position;
                // Flattens the target point to the hammer's height so the rotation stays
                // horizontal.
                pos.y = myTransform.position.y;
                Vector3 targetDir = pos - myTransform.position;
                targetRotation = Quaternion.LookRotation(targetDir);



                // The blend factor is deltaTime times 30, which is about 0.5 per frame at 60 fps,
                // so the remaining turn roughly halves each frame until it is under 5 degrees.
                myTransform.rotation = Quaternion.Lerp(myTransform.rotation, targetRotation, Time.deltaTime * 30);
                float difference = Quaternion.Angle(myTransform.rotation, targetRotation);
                if (difference < 5)
                {
                    hitTarget();
                }
            }
        }
        else
        {
            //try find a target.
            int ene = ResLoad.instance.activeEnemies.Count;
            // The scan keeps going after a match, so when several enemies qualify, the last one
            // accepted by aimTarget becomes the target.
            for (int i = 0; i < ene; i++)
            {
                if (Vector3.Distance(ResLoad.instance.activeEnemies[i].transform.position, myTransform.position) < 4.0f)
                {
                    if (coolDownTime < 0)
                    {
                        if (anim.GetCurrentAnimatorStateInfo(0).IsName("idle"))
                        {
                            aimTarget(ResLoad.instance.activeEnemies[i].transform);
                        }
                    }
                }
            }
        }

        if (Gval.playerController.killed)
        {
            Destroy(this.gameObject);
        }
    }

    void aimTarget(Transform target)
    {
        // The angle is measured from the player's position and facing, not the hammer's. Only
        // enemies more than 10 degrees off the player's forward direction are taken. Vector3.Angle
        // is already 0 to 180, so Abs does not change it.
        Vector3 dir = target.position - Gval.player.position;
        float angle = Vector3.Angle(dir, Gval.player.forward);
        if (Mathf.Abs(angle) > 10.0f)
        {
            this.target = target;
        }
    }

    void hitTarget()
    {
        coolDownTime = 2;
        anim.SetTrigger("attack");
        // Clearing the target returns Update to scanning, which is gated by the new 2-second
        // cooldown and the idle animator state.
        target = null;
    }

}
