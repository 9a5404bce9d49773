/*
 * Turns a structure into loose debris when an invulnerable player touches it, through either a
 * collision or a trigger. On the break, the debris bodies become non-kinematic and start
 * colliding, and the main collider object is destroyed. A linked laser is flagged as hit, and a
 * KnockDownStructure step is reported with the player's and this object's global types. A
 * coroutine disables the laser once it has moved more than 2 units from where it started.
 */
using UnityEngine;
using System.Collections;

public class BreakableObject : MonoBehaviour {

    public Rigidbody[] rigidBodies;
    public Transform mainColliderHolder;
    public WatchtowerLaser laser;
    Vector3 laserOrigPos;
    private ObjectGlobalInfo myGlobalInfo;

    void Start() {
        // Disable all collisions of debris
        for (int i = 0, ic = rigidBodies.Length; i < ic; ++i) {
            // The debris takes no part in physics contacts until the break turns detection back
            // on.
            rigidBodies[i].detectCollisions = false;
        }
        if (laser != null) {
            laserOrigPos = laser.transform.position;
            StartCoroutine("checkLaserPosition");
        }
        myGlobalInfo = GetComponent<ObjectGlobalInfo>();

    }

    /// <summary>
    /// Set after the first break so that later contacts, such as a trigger following the collision,
    /// neither report the goal again nor touch the already destroyed main collider.
    /// </summary>
    bool knockedDown;
    void OnCollisionEnter(Collision collision) {
        if (knockedDown) {
            return;
        }
        if (collision.transform.CompareTag("Player")) {
            if (Gval.playerController.invulnerable) {
                for (int a = rigidBodies.Length, i = 0; i < a; i++) {
                    rigidBodies[i].isKinematic = false;
                    rigidBodies[i].detectCollisions = true;
                }
                //whistle off laser
                if (laser != null) {
                    laser.imhit = true;
                }
                //remove main collider, leaving just the debris
                Destroy(mainColliderHolder.gameObject);
                // Only the collision path pushes the player on. The force is ten times the
                // character's speed, along the player's own forward direction.
                Gval.playerController.myRigidbody.AddRelativeForce(Vector3.forward * Gval.playerController.myGlobInfo.myCharacterInfo.speed * 10);
                Gval.GLOBALTYPE _gType = Gval.GLOBALTYPE.None;
                if (myGlobalInfo != null) {
                    _gType = myGlobalInfo.globalType;
                }
                ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.KnockDownStructure, Gval.playerController.myGlobInfo.globalType, 1, false, _gType, Gval.GLOBALTYPE.None);


                knockedDown = true;
            }
        }
    }
    void OnTriggerEnter(Collider collider) {
        if (knockedDown) {
            return;
        }
        if (collider.transform.CompareTag("Player")) {
            if (Gval.playerController.invulnerable) {
                for (int a = rigidBodies.Length, i = 0; i < a; i++) {
                    rigidBodies[i].isKinematic = false;
                    rigidBodies[i].detectCollisions = true;
                }
                //whistle off laser
                if (laser != null) {
                    laser.imhit = true;
                }
                //remove main collider, leaving just the debris
                Destroy(mainColliderHolder.gameObject);
                Gval.GLOBALTYPE _gType = Gval.GLOBALTYPE.None;
                if (myGlobalInfo != null) {
                    _gType = myGlobalInfo.globalType;
                }
                ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.KnockDownStructure, Gval.playerController.myGlobInfo.globalType, 1, false, _gType, Gval.GLOBALTYPE.None);
                knockedDown = true;
            }
        }
    }

    public IEnumerator checkLaserPosition() {
        // Checks once per second. The loop ends as soon as the laser is disabled, whether by this
        // check or elsewhere.
        while (laser.enabled) {
            if (Vector3.Distance(laserOrigPos, laser.transform.position) > 2) {
                laser.enabled = false;
            }
            yield return new WaitForSeconds(1f);
        }
    }
}
