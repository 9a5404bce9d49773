/*
 * Drives one slime enemy through a small state machine. It grows in over three seconds, then
 * follows a slot beside its leading parent, and when the player comes within seeDistance it winds
 * up and leaps at the player's predicted position. Update runs the states on _state and uses
 * _timeInState, which resets at each transition, to time the spawn growth and the one-second
 * wind-up. FixedUpdate moves the body while patrolling and plays a squash-and-stretch bounce on
 * the whole transform. Collisions decide whether the slime dies to a boost, damages and shoves the
 * player, or is knocked out by a thrown rock. OnDestroy removes it from the active enemy list and
 * notifies the parent.
 */
using UnityEngine;

public class Slime_entity : MonoBehaviour, ObjectGlobalInfo.IKillableEnemy, ObjectGlobalInfo.IBoostEffectEnemy
{
    [System.NonSerialized]
    public ObjectGlobalInfo objGloInf;
    /// <summary>
    /// Patrol speed in world units per second, applied in FixedUpdate.
    /// </summary>
    public float moveSpeed = 2f;

    /// <summary>
    /// Yaw offset in degrees that turns the parent's forward toward this slime's slot around the
    /// parent.
    /// </summary>
    public float myPositionAngleFromParent;
    public Transform myLeadingParent;
    public float distanceFromParent = 2f;

    /// <summary>
    /// Seconds until patrol recomputes its direction; Update drains it every frame and patrol
    /// resets it to 1.
    /// </summary>
    private float updatePositionInterval;

    private Vector3 targetPosition;

    private Rigidbody myRigidbody;
    private Transform myTransform;
    private Transform myModel;
    /// <summary>
    /// Vector from the body to its slot at the last refresh; movement and stretch use only its
    /// direction.
    /// </summary>
    private Vector3 patrol_moveDir;
    private const float movement_animationSpeed = 1f;
    /// <summary>
    /// Also serves as the squash height of the patrol bounce and as the turning point of the
    /// wind-up scale curve.
    /// </summary>
    private const float movement_stretchMultiplier = .75f;
    /// <summary>
    /// Squashed scale the model passes through halfway into spawning.
    /// </summary>
    private Vector3 flatScale = new Vector3(2f, .5f, 1.5f);

    [Range(1f, 50f)]
    public float seeDistance = 15f;

    [Range(5f, 40f)]
    public float jumpSpeed = 20f;

    [Range(.01f, 5f)]
    public float reactionTime = 1f;

    [Range(2f, 100f)]
    public float damage = 20f;

    /// <summary>
    /// Seconds since the last state change; startPatrol and playerInRange reset it to 0.
    /// </summary>
    private float _timeInState;
    /// <summary>
    /// Seconds since the last reaction check; when it reaches reactionTime, tryReact runs and the
    /// timer restarts.
    /// </summary>
    private float _lastReaction;

    public SlimeController.State _state;

    [System.NonSerialized]
    private Gval.GLOBALTYPE activeBoostEffect;

    public Transform slimeDeathEffect;


    #region Unity Lifecycle

    /// <summary>
    /// Bounce progress from 0 to 1, advanced by movement_animationDir each physics step while
    /// patrolling.
    /// </summary>
    private float movement_animationPos;
    /// <summary>
    /// +1 while stretching out and -1 while returning to rest.
    /// </summary>
    private float movement_animationDir;
    /// <summary>
    /// Stretched scale the bounce lerps toward; it is recomputed each time progress hits 0.
    /// </summary>
    private Vector3 movement_scaleTarget;

    #region IKillableEnemy implementation

    private static Vector3 scale1 = Vector3.one;

    /// <summary>
    /// Turns the kill point into a unit direction from the slime toward it and passes that to the
    /// ObjectGlobalInfo knockout, together with that component's ragdoll extra force.
    /// </summary>
    Transform ObjectGlobalInfo.IKillableEnemy.killWithBoost(Vector3 worldPosKill, float velocity, bool generalBoost, Gval.DEATHEFFECTTYPE deathEffectTYpe, Gval.GLOBALTYPE globalType)
    {
        Vector3 forceDirection = worldPosKill - myTransform.position; forceDirection.Normalize();
        return this.objGloInf.knockout(true, objGloInf.getRagdollExtraForce(), forceDirection, velocity, deathEffectTYpe);
    }

    /// <summary>
    /// Optionally spawns the death effect and removes it after 2 seconds, counts one toward the
    /// slime-totem challenge for the player's global type, then destroys or pools this object and
    /// returns null.
    /// </summary>
    Transform ObjectGlobalInfo.IKillableEnemy.knockout(bool playeffect, float extraRagdollForce, Vector3 forceDirection, float collisionForce, Gval.DEATHEFFECTTYPE dType)
    {
        if (playeffect)
        {
            Transform des = Instantiate(slimeDeathEffect, myTransform.position, Quaternion.identity);
            Destroy(des.gameObject, 2f);
        }
        ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.DestroyBufftotem_Slime, Gval.playerController.myGlobInfo.globalType, 1f, false, Gval.GLOBALTYPE.TotemSlime_spawn, Gval.GLOBALTYPE.None);

        objGloInf.destroyOrReturnToPool();
        return null;
    }

    Gval.GLOBALTYPE ObjectGlobalInfo.IBoostEffectEnemy.getActiveBoostEffect()
    {
        return activeBoostEffect;
    }

    bool ObjectGlobalInfo.IBoostEffectEnemy.handleBoostEffect(Gval.GLOBALTYPE boost, Transform sender, float effect, float extraValue)
    {
        // Declines every boost effect by returning false.
        return false;
    }

    #endregion

    void Awake()
    {
        myRigidbody = GetComponent<Rigidbody>();
        myTransform = transform;
        _state = SlimeController.State.Spawning;
        myModel = myTransform.GetChild(0);
        objGloInf = GetComponent<ObjectGlobalInfo>();

        // Registration here is undone in deactivated when the slime is destroyed.
        ResLoad.instance.updateActiveEnemiesList(objGloInf, true);
        // Gives the model a random yaw from 0 to 359 degrees, since integer Range excludes its
        // upper bound.
        myTransform.GetChild(0).rotation *= Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0);

        // Starts the reaction timer at a random value from 0 to reactionTime in tenths, so slimes
        // spawned together check for the player in different frames; with reactionTime 1 this
        // gives 0 to 0.9.
        _lastReaction = UnityEngine.Random.Range(0f, reactionTime * 10f) / 10f;
    }

    void Start()
    {
        // The slot is the parent's forward turned by myPositionAngleFromParent about Y, placed
        // distanceFromParent from the parent; for example, angle 90 and distance 2 put it 2 units
        // to the parent's right. This requires myLeadingParent to be set.
        Vector3 __dir = Quaternion.Euler(0, myPositionAngleFromParent, 0) * myLeadingParent.forward;
        Vector3 __target = myLeadingParent.position + __dir * distanceFromParent;
        patrol_moveDir = __target - myRigidbody.position;
        // Jumps straight to the slot; patrol_moveDir was taken from the rigidbody position before
        // this move.
        myTransform.position = __target;
    }

    void Update()
    {
        // The reaction check runs before the state switch, so a change it makes is handled in the
        // same frame.
        checkNeedToReact();
        updatePositionInterval -= Time.deltaTime;
        switch (_state)
        {
            case SlimeController.State.None:
                break;
            case SlimeController.State.Idle:
                // Idle lasts one frame: attack sets it after a jump, and this case switches to
                // Patrolling.
                startPatrol();
                break;
            case SlimeController.State.Spawning:
                spawning();
                break;

            case SlimeController.State.Patrolling:
                patrol();
                break;

            case SlimeController.State.Attacking:
                // The first second in Attacking plays the wind-up; the first frame after that
                // triggers the jump.
                if (_timeInState < 1)
                {
                    prepareAttackAnimation();
                }
                else
                {
                    attack();
                }
                break;

            default:
                break;
        }

        _timeInState += Time.deltaTime;
    }

    private void spawning()
    {
        // Progress over 3 seconds: the first half lerps from zero to flatScale and the second half
        // from flatScale to full size. For example, _timeInState 2.25 gives val 0.75, which is a
        // scale halfway from flatScale to one.
        float val = _timeInState / 3f;
        if (val >= 1)
        {
            val = 1;
            // The collider and physics are switched on only here, once growth is complete.
            startPatrol();
            GetComponent<Collider>().enabled = true;
            myRigidbody.isKinematic = false;
        }
        if (val < 0.5f)
        {
            myModel.localScale = Vector3.Lerp(Vector3.zero, flatScale, val * 2f);
        }
        else
        {
            myModel.localScale = Vector3.Lerp(flatScale, Vector3.one, (val - .5f) * 2f);
        }
    }

    #region Idle

    private void startPatrol()
    {
        _state = SlimeController.State.Patrolling;
        _timeInState = 0;
    }

    private void patrol()
    {
        // The direction is refreshed once per second; between refreshes the slime keeps moving
        // along the old direction even if the parent moves.
        if (updatePositionInterval < 0)
        {
            Vector3 __dir = Quaternion.Euler(0, myPositionAngleFromParent, 0) * myLeadingParent.forward;
            Vector3 __target = myLeadingParent.position + __dir * distanceFromParent;
            patrol_moveDir = __target - myRigidbody.position;
            Debug.DrawRay(__target, Vector3.up * 5f, Color.red, 2f);
            updatePositionInterval = 1f;
        }
    }

    #endregion

    #region Reaction to player // attack

    /// <summary>
    /// This does not apply to idle or spawning state!
    /// </summary>
    private void checkNeedToReact()
    {
        // Relies on enum order: any state whose value is at or below Spawning skips the reaction
        // timer.
        if ((int)_state <= (int)SlimeController.State.Spawning)
            return;

        _lastReaction += Time.deltaTime;
        if (_lastReaction >= reactionTime)
        {
            _lastReaction = 0;
            tryReact();
        }
    }

    private void tryReact()
    {
        // Nothing happens while there is no player.
        if (Gval.player == null)
            return;

        Vector3 playerPos = Gval.player.position;
        float dist = Vector3.Distance(playerPos, myTransform.position);

        // The range check uses full 3D distance, so height difference counts.
        if (dist <= seeDistance)
        {
            playerInRange();
        }
    }

    #region Prepare Attack

    private void prepareAttackAnimation()
    {
        // PingPong at eight times speed swings the model between -37.5 and +37.5 degrees about its
        // local Z.
        float pingpongVal = Mathf.PingPong(_timeInState * 8f, 1f);
        float val = _timeInState / 1f; // preparation-duration
        Quaternion afterRot = Quaternion.AngleAxis((pingpongVal - .5f) * 75f, Vector3.forward);
        myModel.localRotation = afterRot;
        float scale;
        // Scale shrinks linearly from 1 to 0.75 over the first 0.75 s, then grows back to 1 at 1
        // s; for example, val 0.375 gives 1 - 0.5/4 = 0.875.
        if (val < movement_stretchMultiplier)
        {
            scale = 1f - (val/movement_stretchMultiplier)/4f;
        }
        else
        {
            scale = movement_stretchMultiplier + (val - movement_stretchMultiplier);
        }
        myModel.localScale = new Vector3(scale, scale, scale);
    }

    private void playerInRange()
    {
        // Sends the bounce back toward rest on every sighting, even when the slime is already
        // attacking.
        movement_animationDir = -1;
        // Returning here keeps repeated sightings from restarting the wind-up.
        if (_state == SlimeController.State.Attacking)
            return;

        _state = SlimeController.State.Attacking;
        _timeInState = 0;
    }

    private void attack()
    {
        // Leaves Attacking first so the jump happens once.
        _state = SlimeController.State.Idle;
        _timeInState = 0;

        if (Gval.player == null)
            return;

        float tele, compensationAngle;
        // Predicts where the player will be from their velocity and the fixed jump speed; only the
        // target point and the compensation angle are used afterward.
        Vector3 target = ProjectileController.calcIntercept_ArcFixedSpeed(myTransform.position,
                                                                           Gval.player.position,
                                                                           Gval.playerController.myRigidbody.velocity, 
                                                                           jumpSpeed, 
                                                                           2,
                                                                           true,
                                                                           out tele,
                                                                           out compensationAngle);

        // Caps the lift angle at 25 degrees.
        if (compensationAngle * Mathf.Rad2Deg > 25)
            compensationAngle = 25 * Mathf.Deg2Rad;

        // The direction is flattened, then tilted about the world X axis by the compensation
        // angle.
        Vector3 attackDir = target - myTransform.position;
        attackDir.y = 0;
        attackDir.Normalize();

        Quaternion compensation = Quaternion.AngleAxis(Mathf.Rad2Deg * compensationAngle, Vector3.right);
        attackDir = compensation * attackDir;

        // Clears the wind-up squash and wobble before launch.
        myModel.localScale = Vector3.one;
        myModel.localRotation = Quaternion.identity;

        // Clears existing motion so that VelocityChange launches the slime at exactly jumpSpeed.
        myRigidbody.velocity = Vector3.zero;
        myRigidbody.angularVelocity = Vector3.zero;

        myRigidbody.AddForce(attackDir * jumpSpeed, ForceMode.VelocityChange);
    }

    #endregion

    #endregion

    void FixedUpdate()
    {
        // Applied to the root transform on every physics step in every state; outside patrol the
        // progress stops advancing, so the scale holds.
        Vector3 pos = Vector3.Lerp(scale1, movement_scaleTarget, movement_animationPos);
        myTransform.localScale = pos;

        if (_state == SlimeController.State.Patrolling)
        {
            Vector3 newPos = myRigidbody.position;
            // Moves at moveSpeed along the last computed direction; for example, speed 2 with a
            // 0.02 s step moves 0.04 units.
            newPos += patrol_moveDir.normalized * moveSpeed * Time.fixedDeltaTime;
            myRigidbody.MovePosition(newPos);

            // With direction ±1, one full stretch or return takes 1 second.
            movement_animationPos += movement_animationDir * Time.fixedDeltaTime;
            // At 0 the bounce turns around and picks a new stretch: height 0.75, and each
            // horizontal axis widened by how much the movement lies along it. For example, heading
            // along +X gives (1.75, 0.75, 1).
            if (movement_animationPos <= 0)
            {
                movement_animationPos = 0;
                movement_animationDir = 1;
                movement_scaleTarget.y = movement_stretchMultiplier;
                movement_scaleTarget.x = 1 + Mathf.Abs(patrol_moveDir.normalized.x) * movement_stretchMultiplier;
                movement_scaleTarget.z = 1 + Mathf.Abs(patrol_moveDir.normalized.z) * movement_stretchMultiplier;
            }
            else if (movement_animationPos >= 1f)
            {
                movement_animationDir = -1;
                movement_animationPos = 1;
            }
        }
    }

    #endregion

    private void OnCollisionEnter(Collision col)
    {
        ObjectGlobalInfo ogi = col.gameObject.GetComponent<ObjectGlobalInfo>();
        // Boost-flagged objects kill the slime through the boost path, which ends the handling.
        if (ogi != null && ogi.checkFlag(Gval.GLOBALTYPE_FLAG.Boost))
        {
            // hit by some kind of Boost
            bool isGeneralBoost = ogi.checkFlag(Gval.GLOBALTYPE_FLAG.GeneralBoost);
            objGloInf.killWithBoost(ogi.globalType, ogi.myTransform.position, col.relativeVelocity.magnitude, isGeneralBoost, Gval.DEATHEFFECTTYPE.PLAYERHIT);
            return;
        }
        if (col.gameObject.CompareTag("killcheck") || col.gameObject.CompareTag("Player"))
        {
            // Read before tryTriggerBoostEffect, so the choice uses the boost the player had at
            // contact.
            bool playerHadBoost = Gval.playerController.activeBoost != Gval.GLOBALTYPE.None;
            Gval.playerController.tryTriggerBoostEffect(this.objGloInf);

            if (playerHadBoost)
            {
                // player had an active boost
                objGloInf.killWithBoost(GlobalController.currentCharacterBoost.myGlobalType, col.transform.position, col.relativeVelocity.magnitude, false, Gval.DEATHEFFECTTYPE.PLAYERHIT);
                return;
            }

            // Horizontal push direction, pointing from the slime toward the collider.
            Vector3 forceDirection = col.transform.position - myTransform.position;
            forceDirection.y = 0;
            forceDirection.Normalize();

            Transform __root = col.transform.root;
            Rigidbody _rigidbody = col.rigidbody;

            // Falls back to the root's Rigidbody when the contact has none; if neither exists, the
            // player takes no damage and the slime survives.
            if (_rigidbody == null)
            {
                _rigidbody = col.transform.root.GetComponent<Rigidbody>();
            }

            if (_rigidbody != null)
            {
                // Mass defaults to 200 and is replaced by the ragdollMass of the first ragdoll
                // registered for the character's global type; the force is 20,000,000 / mass, for
                // example 100,000 at mass 200.
                float mass = 200f;
                MainCharacterController mcc = ((MainCharacterController)__root.GetComponent(typeof(MainCharacterController)));
                UnityEngine.Transform[] values = null;

                if (ResLoad.instance.ragdollsDict.TryGetValue(mcc.myGlobInfo.globalType, out values)
                    && values != null && values.Length > 0 && values[0] != null)
                {
                    UnityEngine.Transform testerr = values[0];
                    var testerrinf = testerr.GetComponent<ObjectGlobalInfo>();
                    if (testerrinf != null)
                    {
                        mass = testerrinf.ragdollMass;
                    }
                }
                _rigidbody.AddForce(forceDirection * (20000000f / mass), ForceMode.Force);
                // The player takes damage, then the slime knocks itself out.
                mcc.UpdateHealth(-damage, Gval.KILLTYPE.PUSHOBJECT);


                this.objGloInf.knockout(true, 0f, col.relativeVelocity.normalized, col.relativeVelocity.magnitude, Gval.DEATHEFFECTTYPE.PLAYERHIT);
            }
        }

        // A thrown rock knocks the slime out directly.
        if (col.transform.CompareTag("ThrowRock"))
        {
            this.objGloInf.knockout(true, 0f, col.relativeVelocity.normalized, col.relativeVelocity.magnitude, Gval.DEATHEFFECTTYPE.PLAYERHIT);
            return;
        }
    }

    void OnDestroy()
    {
        // Notifies the parent's SlimeController if the parent still exists, and removes this slime
        // from the active enemy list.
        deactivated();
        GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_squirt), .15f);
    }

    void deactivated()
    {
        if (myLeadingParent != null)
        {
            myLeadingParent.GetComponent<SlimeController>().childerHasDied();
        }
        ResLoad.instance.updateActiveEnemiesList(objGloInf, false);
    }
}
