/*
 * Detects that a prop has tipped over or been shoved away, and credits a KnockDownStructure goal
 * only if a player touched it within the last five seconds. Collisions with the player record the
 * touch time. Update runs the check only every few dozen frames, and a shared start counter
 * offsets each instance so the checks are spread across frames. Once the prop is knocked down it
 * stops checking; when configured, it also removes its rigidbody and collider and disables itself
 * after coming to rest.
 */
using UnityEngine;

public class ChallengeObject : MonoBehaviour {

    /// <summary>
    /// Shared by all instances and never reset here. It sets each new object's starting frame count,
    /// so every object checks every 50 frames but at a different offset.
    /// </summary>
    public static int instanceNum = 0;

    const float rotNeededToFall = 45;
    const float distNeededToFall = 2;
    const float maxTimeSincePlayerTouch = 5f;

    [Tooltip("Disables collider and rigidbody after objects has stopped moving (etc.Fences)")]
    public bool disableCollRigAfterStop = false;

    Vector3 startPos;
    int frames;
    int framesUntilCheck = 50;
    Transform myTransform;
    Rigidbody myRigidbody;
    bool knockedDownChal;
    ObjectGlobalInfo myGlobalInfo;
    public Gval.CHALLENGETYPE chalType;
    /// <summary>
    /// Infinity means there has been no player touch yet. Time.time minus infinity is negative
    /// infinity, which passes the five-second test, so a separate infinity check is needed before
    /// crediting.
    /// </summary>
    float timeLastHitPlayer = float.PositiveInfinity;
    // Use this for initialization
    void Start() {
        myTransform = transform;
        startPos = myTransform.position;
        myGlobalInfo = GetComponent<ObjectGlobalInfo>();

        myRigidbody = GetComponent<Rigidbody>();
        if (myRigidbody == null) {
            disableCollRigAfterStop = false;
        }
        instanceNum++;

        frames = instanceNum % framesUntilCheck;
    }

    // Update is called once per frame
    void Update() {
        frames++;
        if (frames < framesUntilCheck) {
            return;
        }
        frames = 0;

        switch (chalType) {
            case Gval.CHALLENGETYPE.KnockDownStructure:
                update_knockDownStructure();
                break;
            default:
                break;
        }

    }
    void checkFallenDown() {
        // forward.y is the sine of the tilt, here scaled by 90. A 30 degree tilt gives 0.5 * 90 =
        // 45, which already counts as fallen.
        float fleft = Mathf.Abs(myTransform.forward.y * 90);
        if (fleft >= rotNeededToFall) {
            knockedDownChal = true;
            //if time elapased since hit from player etc...
            if ((Time.time - timeLastHitPlayer) <= maxTimeSincePlayerTouch) {
                if (timeLastHitPlayer != float.PositiveInfinity) {
                    updateChallenge();
                }
            }
            return;
        }
        float dist = Vector3.Distance(startPos, myTransform.position);
        if (dist >= distNeededToFall) {
            knockedDownChal = true;
            //if time elapased since hit from player etc...
            if ((Time.time - timeLastHitPlayer) <= maxTimeSincePlayerTouch) {
                if (timeLastHitPlayer != float.PositiveInfinity) {
                    updateChallenge();
                }
            }
            return;
        }

    }
    void updateChallenge() {
        Gval.GLOBALTYPE _gType = Gval.GLOBALTYPE.None;
        if (myGlobalInfo != null) {
            _gType = myGlobalInfo.globalType;
        }

        ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.KnockDownStructure, Gval.playerController.myGlobInfo.globalType, 1, false, _gType, Gval.GLOBALTYPE.None);
    }
    void OnCollisionEnter(Collision collision) {
        switch (chalType) {
            case Gval.CHALLENGETYPE.KnockDownStructure:
                if (collision.transform.CompareTag("Player")) {
                    timeLastHitPlayer = Time.time;
                }
                break;
            default:
                break;
        }

    }
    void CheckIfObjectHasStoppedMoving() {
        // A squared speed below 0.1 means a speed under about 0.32 units per second.
        if (myRigidbody.velocity.sqrMagnitude < 0.1f) {
            disableCollRigAfterStop = false;
            Rigidbody rigidbods = GetComponent<Rigidbody>();
            if (rigidbods != null) {
                Destroy(rigidbods);
            }
            Collider col = GetComponent<Collider>();
            if (col != null) {
                Destroy(col);
            }
            this.enabled = false;
        }
    }

    void update_knockDownStructure() {
        if (disableCollRigAfterStop) {
            if (knockedDownChal) {
                CheckIfObjectHasStoppedMoving();
            }
        }

        if (knockedDownChal) {
            return;
        }
        checkFallenDown();
    }
}
