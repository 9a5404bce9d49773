/*
 * Runs a Unity player character that moves forward under physics forces, turns according to
 * movement flags, and tracks its health, damage, death and revival. Awake copies tuning values
 * from the character info into the force, speed and rotation fields. The startUp coroutine waits
 * for the intro animation and the camera, then sets the Forward flag; from then on FixedUpdate
 * applies turning torque and forward force on every physics step. Collision and trigger callbacks
 * write wall hits, slip surfaces, enemy lock-on and pickups into shared state (moveMode flags,
 * hittingObjects, slipSurfaceContacts, aimTarget), and FixedUpdate reads that state. All damage
 * and healing pass through UpdateHealth, Update calls killPlayer once health reaches zero, and
 * reviveCharacter undoes the death state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime;
using UnityEngine;

public class MainCharacterController : MonoBehaviour
{
    /// <summary>
    /// Sets the animator speed cap as a multiple of the animator's starting speed. Awake multiplies
    /// the two to get maxAnimSpeed, so 1.5 lets the run animation play at up to one and a half
    /// times its initial rate.
    /// </summary>
    public float maxSetAnimSpeed = 1.5f;
    /// <summary>
    /// Scales each point of non-wall damage into an increase of the main camera's fogDiff.
    /// UpdateHealth subtracts this times the (negative) damage, so larger hits raise fogDiff more,
    /// and the result is capped at 1.
    /// </summary>
    private const float fogDiffPerDamage = 0.099999994f;
    /// <summary>
    /// Layers that checkFall's downward ray treats as ground. If nothing on these layers lies under
    /// the character, the fall timer starts counting down.
    /// </summary>
    public LayerMask terrainMask;
    /// <summary>
    /// Movement input is ignored until FixedUpdate has counted this down below zero, which only
    /// happens while the Forward flag is set. This gives a short grace period after the run starts.
    /// </summary>
    [NonSerialized]
    public float pauseStateExitTime = 0.2f;
    public bool invulnerable;
    public Transform ridePoint;
    public Collider shootTarget;
    [NonSerialized]
    public Transform rider;

    /// <summary>
    /// Current turn rate. checkRotation raises it while a turn is held and caps it at
    /// rotationSpeedMax times the time scale; releasing the turn or leaving a slip surface resets
    /// it to rotationSpeedDefault.
    /// </summary>
    [NonSerialized]
    public float rotationSpeed = 135f;
    /// <summary>
    /// Upper bound for rotationSpeed, scaled by GlobalController.timeScale at each check.
    /// reviveCharacter reloads it from the character info's maxRotation.
    /// </summary>
    [NonSerialized]
    public float rotationSpeedMax = 400f;
    [NonSerialized]
    public float rotationSpeedDefault = 135f;
    [NonSerialized]
    public float rotationSpeedAdjust = 1f;
    /// <summary>
    /// Rate at which checkRotation raises rotationSpeed per second of held turning. It is used at a
    /// quarter of its value when the animator has a "turning" parameter.
    /// </summary>
    [NonSerialized]
    public float rotationInc = 400f;
    /// <summary>
    /// Lerp rate that pulls the animator's "turning" value back to the neutral 0.5 when no turn is
    /// held.
    /// </summary>
    [NonSerialized]
    public float returnToForwardRunRotation = 4f;
    [NonSerialized]
    public Gval.KILLTYPE myKillType;
    [NonSerialized]
    public Animator anim;
    [NonSerialized]
    public float actualSpeed;
    /// <summary>
    /// Forward force currently applied in FixedUpdate. It is smoothed toward force,
    /// decelerationForce or slowDownForce instead of jumping, so acceleration ramps in.
    /// </summary>
    [NonSerialized]
    public float targetForce;
    public bool killed;
    [NonSerialized]
    public bool countHits = true;
    [NonSerialized]
    public float force = 10000f;
    [NonSerialized]
    public float forwardForce = 14000f;
    [NonSerialized]
    public float defaultDrag = 1f;
    /// <summary>
    /// Force that targetForce approaches while the character turns: forwardForce times the
    /// character's decelerationForceAmount.
    /// </summary>
    private float decelerationForce = 10000f;
    private float accelerationSpeed = 2f;
    private float decelerationSpeed = 7f;
    private float animSpeed = 1f;
    private float maxAnimSpeed = 1f;
    /// <summary>
    /// Horizontal speed above which FixedUpdate stops adding forward force. The enemy lock-on
    /// raises it to four times the base speed, and resetAttack restores it.
    /// </summary>
    [NonSerialized]
    public float maxSpeed = 15f;
    /// <summary>
    /// Drag value of the slip surface most recently entered, as stored by setSlipValues.
    /// </summary>
    [NonSerialized]
    public float slipDrag = 1f;
    [NonSerialized]
    public ObjectGlobalInfo myGlobInfo;
    private float currentAnimSpeed = 1f;
    [NonSerialized]
    public Rigidbody myRigidbody;

    /// <summary>
    /// Transforms handed to GloFu.blowOffItems on death so they fly off the character.
    /// </summary>
    public Transform[] ragdollItems;

    /// <summary>
    /// Turn input: 1 turns right, -1 turns left, 0 runs straight. It only has an effect when the
    /// matching Right or Left movement flag is also set.
    /// </summary>
    [NonSerialized]
    public int turnDir;

    /// <summary>
    /// Holds the currently active boost type. When it is None, enemies can be locked on, and
    /// tryTriggerBoostEffect only succeeds while it is Boost_tailwhip.
    /// </summary>
    [NonSerialized]
    public int recoveryTurnDir;
    [NonSerialized]
    public Gval.GLOBALTYPE activeBoost;
    [NonSerialized]
    public Gval.GLOBALTYPE activeGeneralBoost;
    /// <summary>
    /// Multiplier on the spin torque during an uncontrolled spin. It is reset to 1 whenever the
    /// spin ends.
    /// </summary>
    public float spinspeed = 1f;
    private float rotationSpeedCameraViewValue = 1f;
    [NonSerialized]
    public Transform myTransform;
    /// <summary>
    /// Seconds left until Update runs the next checkFall. It is reloaded to 0.033 after each check,
    /// so the fall test runs at a fixed rate whatever the frame rate.
    /// </summary>
    private float fallCheckInterval = 0.033f;
    /// <summary>
    /// Selects how wall contacts cause damage; see wallCollision_enter and the TimeBased branch of
    /// FixedUpdate.
    /// </summary>
    private MainCharacterController.WallCollisionMode wallCollisionMode = MainCharacterController.WallCollisionMode.AngleBasedAndTime;
    [NonSerialized]
    public Gval.MovementMode moveMode;
    /// <summary>
    /// Time with no ground under the character that checkFall tolerates before it kills. Each check
    /// that finds ground resets it to 0.05.
    /// </summary>
    private float fallKillTimer = 0.05f;
    /// <summary>
    /// Extra fall time granted while invulnerable. killPlayer counts it down on fall kills and
    /// drops invulnerability once it expires. checkFall resets it when terrain is found, and
    /// killPlayer resets it on a real death.
    /// </summary>
    private float fallKillTimer_invulnerable = 0.5f;

    /// <summary>
    /// Drop in actualSpeed between two physics steps that counts as a crash in TimeBased wall mode.
    /// </summary>
    private float crashSensitivity = 2f;
    private Vector3 hitPoint = Vector3.zero;

    /// <summary>
    /// Minimum seconds between two wall-damage events, checked against timeLastWallDamage.
    /// </summary>
    private float hitTimer = 0.5f;

    [NonSerialized]
    public float boostCharacterEndTimeDelay;

    /// <summary>
    /// Set by stopPlayerWhenGoalsPassed; while it is true, enableScript cannot turn this component
    /// back on.
    /// </summary>
    [NonSerialized]
    public bool playerIsStopped;

    /// <summary>
    /// Character center in local space. centerWorld maps it through the current transform on every
    /// read, so the world value follows movement and rotation.
    /// </summary>
    public Vector3 centerLocal;

    public Vector3 centerWorld
    {
        get
        {
            return myTransform.TransformPoint(centerLocal);
        }
    }

    /// <summary>
    /// Seconds the current turn direction has been held without interruption. It is reset to 0 when
    /// the direction changes or the turn is released.
    /// </summary>
    [NonSerialized]
    public float rotationTime;

    /// <summary>
    /// Rigidbody position from the last physics step that ran with the Forward flag set. Both
    /// actualSpeed and the lock-on distance are measured from it.
    /// </summary>
    private Vector3 previousSpot;

    private bool hasTurningAnimation;

    /// <summary>
    /// Hashed once, so that per-step animator reads and writes of "turning" avoid string lookups.
    /// </summary>
    private static int anim_id_turning = Animator.StringToHash("turning");

    private int layerProjectile;

    private int layerDamObj;

    private int layerRagdoll;

    private Transform myRagdoll;

    /// <summary>
    /// Instance IDs of slip triggers the character is inside. It can hold the same ID more than
    /// once, and Slipping is cleared only when it becomes empty.
    /// </summary>
    [NonSerialized]
    public List<int> slipSurfaceContacts;

    /// <summary>
    /// Force that targetForce is pulled toward while slipping. setSlipValues sets it to force times
    /// the surface's slowDownForceDec.
    /// </summary>
    private float slowDownForce;

    /// <summary>
    /// Enemy the character steers toward after touching its trigger. It is cleared by resetAttack.
    /// </summary>
    private Transform aimTarget;

    private bool attackEnemy;

    /// <summary>
    /// Horizontal distance still allowed toward aimTarget. FixedUpdate subtracts each step's travel
    /// and ends the attack when it reaches zero.
    /// </summary>
    private float aimTarget_distance;

    /// <summary>
    /// Seconds since the last lock-on forward boost, which limits that boost to once per second.
    /// </summary>
    private float attackEnemy_lastJump;

    /// <summary>
    /// Direction and force of the push during an uncontrolled spin. spinForce falls by 500 per
    /// second while the spin runs.
    /// </summary>
    private Vector3 spinDirection;

    private float spinTime;

    private float spinTimeStart;

    private float spinForce;

    private bool hasSideAttackAnimations;

    private bool hasBoostAttackAnimation;

    /// <summary>
    /// turnDir from the previous step that handled turning. Comparing against it is how
    /// rotationTime detects a change of direction.
    /// </summary>
    private int lastRotationValue;

    [NonSerialized]
    public float timeLastHitWall;

    [NonSerialized]
    public float timeLastCollision;

    /// <summary>
    /// Colliders touched through a wall contact in TimeBased mode. Entries are added in
    /// wallCollision_enter and removed in OnCollisionExit.
    /// </summary>
    private List<MainCharacterController.HitInfo> hittingObjects;

    private float lastSpeed;

    [NonSerialized]
    public float timeLastWallDamage;

    /// <summary>
    /// True while startIdleSpeedUp is forcing the animator to speed 20, which keeps Update from
    /// overwriting that speed.
    /// </summary>
    private bool speedingStartAnimation;

    private int currLevelIndex;

    /// <summary>
    /// Runs after every Awake, so myTransform, anim and myGlobInfo are already assigned here. It
    /// probes the animator for optional parameters; the turning, side-attack and boost-attack code
    /// paths elsewhere are enabled only when the matching parameter exists.
    /// </summary>
    private void Start()
    {
        GloFu.playAudioInSpot(this.myTransform.position, ResLoad.instance.returnAudioFile(this.myGlobInfo.myCharacterInfo.startSound), 0.75f);
        // Started by name, so it has to match the coroutine method startUp exactly.
        base.StartCoroutine("startUp");
        this.timeLastHitWall = ScoreCounter.instance.clockedTime;
        this.timeLastCollision = ScoreCounter.instance.clockedTime;
        this.layerProjectile = LayerMask.NameToLayer("Projectile");
        this.layerDamObj = LayerMask.NameToLayer("damobj");
        this.layerRagdoll = LayerMask.NameToLayer("Ragdoll");
        // Seeds previousSpot so that the first physics step measures zero distance and not the
        // distance from the world origin.
        this.previousSpot = this.myRigidbody.position;
        foreach (AnimatorControllerParameter item in this.anim.parameters)
        {
            if (item.name == "turning")
            {
                this.hasTurningAnimation = true;
            }
            else if (item.name == "hbleft")
            {
                this.hasSideAttackAnimations = true;
            }
            else if (item.name == "boostatt")
            {
                this.hasBoostAttackAnimation = true;
            }
        }
        // 0.5 is the neutral value of "turning": values above it lean right and values below it
        // lean left.
        if (this.hasTurningAnimation)
        {
            this.anim.SetFloat(MainCharacterController.anim_id_turning, 0.5f);
        }
    }

    /// <summary>
    /// Caches components and derives every movement value from the character info and the rigidbody
    /// drag. Health comes from the entry at currLevelIndex in characterLevelValues, which must
    /// exist.
    /// </summary>
    private void Awake()
    {
        this.myTransform = base.transform;
        this.anim = this.myTransform.GetComponent<Animator>();
        this.anim.SetBool("idle", false);
        this.myRigidbody = base.GetComponent<Rigidbody>();
        this.myGlobInfo = base.GetComponent<ObjectGlobalInfo>();
        this.currLevelIndex = this.myGlobInfo.myCharacterInfo.currLevelIndex;
        this.myGlobInfo.Health = this.myGlobInfo.myCharacterInfo.characterLevelValues[this.currLevelIndex].Health;
        this.animSpeed = this.anim.speed;
        // With an animator speed of 1 and maxSetAnimSpeed 1.5, this gives 1.5.
        this.maxAnimSpeed = this.animSpeed * this.maxSetAnimSpeed;
        this.maxSpeed = this.myGlobInfo.myCharacterInfo.speed;
        this.hittingObjects = new List<MainCharacterController.HitInfo>(10);
        this.slipSurfaceContacts = new List<int>(10);
        this.forwardForce = this.myGlobInfo.myCharacterInfo.speed * this.myRigidbody.drag * 300f;
        this.slowDownForce = this.forwardForce;
        // A decelerationForceAmount of 0.5 would make turns pull forward force down to half of
        // straight running.
        this.decelerationForce = this.forwardForce * this.myGlobInfo.myCharacterInfo.decelerationForceAmount;
        this.force = this.forwardForce;
        this.targetForce = 0f;
        this.rotationSpeed = this.myGlobInfo.myCharacterInfo.rotationSpeed;
        this.rotationSpeedDefault = this.rotationSpeed;
        this.rotationInc = this.myGlobInfo.myCharacterInfo.rotationSpeedInc;
        this.defaultDrag = this.myRigidbody.drag;
        this.accelerationSpeed = this.myGlobInfo.myCharacterInfo.accelerationSpeed;
        this.decelerationSpeed = this.myGlobInfo.myCharacterInfo.decelerationSpeed;
        this.moveMode = Gval.MovementMode.Nothing;
        this.returnToForwardRunRotation = this.myGlobInfo.myCharacterInfo.returnToForwardRunRotation;
    }

    public void setCharacterCameraBasedTurnValues()
    {
    }

    /// <summary>
    /// Increases rotationSpeed by one physics step's worth of rotationInc, so the turn rate grows
    /// the longer a turn is held. The cap is tested before the increase, so one call can go past
    /// the cap and the next call clamps it. For example, with rotationInc 400, fixedDeltaTime 0.02
    /// and timeScale 1, each call adds 8 without a turning animation and 2 with one.
    /// </summary>
    private void checkRotation()
    {
        if (this.hasTurningAnimation)
        {
            if (this.rotationSpeed > this.rotationSpeedMax * GlobalController.timeScale)
            {
                this.rotationSpeed = this.rotationSpeedMax * GlobalController.timeScale;
                return;
            }
            this.rotationSpeed += Time.fixedDeltaTime * this.rotationInc * GlobalController.timeScale * 0.25f * this.rotationSpeedCameraViewValue;
            return;
        }
        else
        {
            if (this.rotationSpeed > this.rotationSpeedMax * GlobalController.timeScale)
            {
                this.rotationSpeed = this.rotationSpeedMax * GlobalController.timeScale;
                return;
            }
            this.rotationSpeed += Time.fixedDeltaTime * GlobalController.timeScale * this.rotationInc * this.rotationSpeedCameraViewValue;
            return;
        }
    }

    /// <summary>
    /// Casts down from 2 units above the character to look for ground within 5 units. Each check
    /// without ground subtracts the current frame's deltaTime from fallKillTimer, not the 0.033
    /// interval. Once the timer runs out, a second ray of 8 units against the Water layer decides
    /// between a water death and a fall death. If the ground found is not tagged Terrain, the
    /// character loses 2 health on each check.
    /// </summary>
    private void checkFall()
    {
        Ray ray = new Ray(new Vector3(this.myTransform.position.x, this.myTransform.position.y + 2f, this.myTransform.position.z), Vector3.down);
        RaycastHit raycastHit;
        Vector3 vector3 = this.myTransform.position;
        vector3.y += 2f;
        if (!Physics.Raycast(ray, out raycastHit, 5f, this.terrainMask))
        {
            this.fallKillTimer -= Time.deltaTime;
            if (this.fallKillTimer < 0f)
            {
                ray = new Ray(new Vector3(this.myTransform.position.x, this.myTransform.position.y + 2f, this.myTransform.position.z), Vector3.down);
                int waterLayer = LayerMask.NameToLayer("Water");
                if (!Physics.Raycast(ray, out raycastHit, 8f, 1 << waterLayer))
                {
                    this.killPlayer(Gval.KILLTYPE.FALL);
                    return;
                }
                this.killPlayer(Gval.KILLTYPE.FALLWATER);
                return;
            }
        }
        else
        {
            // Standing on terrain recharges the invulnerable grace time that killPlayer uses for
            // falls.
            if (raycastHit.transform.CompareTag("Terrain"))
            {
                this.fallKillTimer_invulnerable = 0.5f;
            }
            else
            {
                this.UpdateHealth(-2f, Gval.KILLTYPE.NONE);
            }
            // Any ground restarts the fall countdown, so only an unbroken gap lasting the whole
            // timer kills.
            this.fallKillTimer = 0.05f;
        }
    }

    /// <summary>
    /// Ends an enemy lock-on and restores normal movement. It sets the Left and Right flags again
    /// and recomputes maxSpeed, forwardForce and force, which undoes the 4x lock-on speed. For
    /// daily event type 3 it calls the main controller's setSpeedRunValues in place of these speed
    /// values.
    /// </summary>
    public void resetAttack()
    {
        this.aimTarget = null;
        this.moveFlagSet(Gval.MovementMode.Left);
        this.moveFlagSet(Gval.MovementMode.Right);
        if (ChallengeUpdater.instance != null && ChallengeUpdater.instance.currentClientDailyEvent != null)
        {
            if (ChallengeUpdater.instance.currentClientDailyEvent.dailyEventType == 3)
            {
                Gval.mainContScript.setSpeedRunValues();
            }
            else
            {
                this.maxSpeed = this.myGlobInfo.myCharacterInfo.speed;
                this.forwardForce = this.myGlobInfo.myCharacterInfo.speed * this.myRigidbody.drag * 300f;
                this.force = this.forwardForce;
            }
        }
        else
        {
            this.maxSpeed = this.myGlobInfo.myCharacterInfo.speed;
            this.forwardForce = this.myGlobInfo.myCharacterInfo.speed * this.myRigidbody.drag * 300f;
            this.force = this.forwardForce;
        }
        this.attackEnemy = false;
    }

    /// <summary>
    /// Main physics step. In order it handles the enemy lock-on, the uncontrolled spin, leftover
    /// turning from the animator, input turning and forward force while Forward is set, the
    /// TimeBased wall test, and finally pins the height to 0 unless Flying is set. The distances
    /// here are horizontal only (x and z).
    /// </summary>
    private void FixedUpdate()
    {
        Vector3 position = this.myRigidbody.position;
        float x = position.x - this.previousSpot.x;
        float z = position.z - this.previousSpot.z;
        float stepDistance = Mathf.Sqrt(x * x + z * z);
        // Uses Time.deltaTime; inside FixedUpdate this returns the fixed step.
        this.attackEnemy_lastJump += Time.deltaTime;
        if (this.attackEnemy)
        {
            // The lock-on only continues while the character is neither spinning nor slipping, the
            // target still exists and no boost is active. In every other case resetAttack ends it.
            if (!this.moveFlagCheck(Gval.MovementMode.UncontrolledSpin) && !this.moveFlagCheck(Gval.MovementMode.Slipping) && this.aimTarget != null && this.activeBoost == Gval.GLOBALTYPE.None)
            {
                // The allowed distance shrinks by the distance actually travelled, so the chase
                // stops after roughly the distance measured when the enemy was touched.
                this.aimTarget_distance -= stepDistance;
                bool targetActive = true;
                ObjectGlobalInfo component = this.aimTarget.GetComponent<ObjectGlobalInfo>();
                if (component != null && !component.active)
                {
                    targetActive = false;
                }
                if (this.aimTarget_distance <= 0f || !targetActive)
                {
                    this.resetAttack();
                }
                else
                {
                    Vector3 vector3 = this.myTransform.forward;
                    float angleToTarget = Vector2.Angle(new Vector2(vector3.x, vector3.z), new Vector2(this.aimTarget.position.x - position.x, this.aimTarget.position.z - position.z));
                    // Steering and the speed increase apply only while the target is less than 90
                    // degrees off the facing direction, so a target behind the character is not
                    // chased.
                    if (angleToTarget < 90f)
                    {
                        this.maxSpeed = this.myGlobInfo.myCharacterInfo.speed * 4f;
                        // Adds an extra forward push at most once per second, and only when the
                        // target is within 30 degrees ahead.
                        if (this.attackEnemy_lastJump > 1f && angleToTarget < 30f)
                        {
                            this.attackEnemy_lastJump = 0f;
                            this.myRigidbody.AddRelativeForce(0f, 0f, this.myGlobInfo.myCharacterInfo.speed * this.myRigidbody.drag * 300f * this.myGlobInfo.myCharacterInfo.attackBounceForce, ForceMode.Force);
                        }
                        Quaternion targetRotation = Quaternion.LookRotation(this.aimTarget.position - position);
                        // The lerp factor grows with the angle, so wide angles turn faster. For
                        // example, a 60 degree angle at fixedDeltaTime 0.02 gives 0.6 of the way
                        // per step.
                        Quaternion turnedRotation = Quaternion.Lerp(this.myRigidbody.rotation, targetRotation, Time.fixedDeltaTime * angleToTarget * 0.5f);
                        this.myRigidbody.MoveRotation(turnedRotation);
                    }
                }
            }
            else
            {
                this.resetAttack();
            }
        }
        // Runs the spin until spinTime seconds have passed since trySendFlying. A collision with
        // Terrain, Tree or Boss in OnCollisionEnter ends it early as well.
        if (this.moveFlagCheck(Gval.MovementMode.UncontrolledSpin))
        {
            if (Time.time-this.spinTimeStart < this.spinTime)
            {
                this.spinForce = this.spinForce - Time.deltaTime * 500f;
                this.myRigidbody.AddRelativeTorque(Vector3.up * this.spinspeed * Time.fixedDeltaTime * GlobalController.timeScale * 8000f * this.rotationSpeedAdjust * (0.01f + this.myRigidbody.drag));
                // Keeps only the yaw, so torque and collisions cannot tip the character over.
                this.myRigidbody.MoveRotation(Quaternion.Euler(new Vector3(0f, this.myRigidbody.rotation.eulerAngles.y, 0f)));
                this.myRigidbody.AddForce(this.spinDirection * this.spinForce, ForceMode.Force);
            }
            else
            {
                this.spinspeed = 1f;
                this.moveFlagClear(Gval.MovementMode.UncontrolledSpin);
                this.moveFlagSet(Gval.MovementMode.Forward);
                this.moveFlagSet(Gval.MovementMode.Left);
                this.moveFlagSet(Gval.MovementMode.Right);
            }
        }
        // Turn amount for this step. Later torque calls multiply it by fixed gains (6000, 8000 or
        // 20000), and the global PlayerMovementSpeed modifier can scale it further.
        float turnStep = this.rotationSpeed * Time.fixedDeltaTime * GlobalController.timeScale * this.rotationSpeedAdjust * this.rotationSpeedCameraViewValue;
        GloFu.modifyGlobalAttributeRef(Gval.AttributeModifierType.PlayerMovementSpeed, ref turnStep);
        // Keeps turning after input stops while the animator's "turning" value is still outside
        // the 0.4–0.6 dead zone, so a turn eases out and does not stop abruptly.
        if (this.hasTurningAnimation && this.turnDir == 0)
        {
            float turning = this.anim.GetFloat(MainCharacterController.anim_id_turning);
            if (turning > 0.6f)
            {
                this.myRigidbody.AddRelativeTorque(Vector3.up * (turnStep * 8000f));
                this.checkRotation();
            }
            else if (turning < 0.4f)
            {
                this.myRigidbody.AddRelativeTorque(-Vector3.up * (turnStep * 8000f));
                this.checkRotation();
            }
        }
        if (this.moveFlagCheck(Gval.MovementMode.Forward))
        {
            this.pauseStateExitTime -= Time.deltaTime;
            // Speed is measured from actual displacement rather than rigidbody velocity, so it
            // includes movement caused by MovePosition and collisions.
            this.actualSpeed = (position - this.previousSpot).magnitude / Time.fixedDeltaTime;
            // A slip surface pulls targetForce toward slowDownForce at eight times the
            // acceleration rate. Invulnerability skips this, and off a slip surface the drag left
            // behind by slipping relaxes back to its default.
            if (this.moveFlagCheck(Gval.MovementMode.Slipping) && !this.invulnerable)
            {
                this.targetForce = Mathf.Lerp(this.targetForce, this.slowDownForce, Time.fixedDeltaTime * GlobalController.timeScale * this.accelerationSpeed * 8f);
            }
            else if (!this.invulnerable)
            {
                this.myRigidbody.drag = Mathf.Lerp(this.myRigidbody.drag, this.defaultDrag, Time.fixedDeltaTime * 2f);
            }
            else
            {
                this.myRigidbody.drag = Mathf.Lerp(this.myRigidbody.drag, this.defaultDrag, Time.fixedDeltaTime * 4f);
            }
            if (!this.killed)
            {
                // Turn input is only read once the pause grace time has run out.
                if (this.pauseStateExitTime < 0f)
                {
                    // Turning right pushes the animator's "turning" value toward 1 and scales
                    // torque by its current value, so the turn strength builds up with the
                    // animation. The turn rate grows only after the value passes 0.9.
                    if (this.turnDir == 1 && this.moveFlagCheck(Gval.MovementMode.Right))
                    {
                        if (this.hasTurningAnimation)
                        {
                            float turningRight = this.anim.GetFloat(MainCharacterController.anim_id_turning);
                            if (turningRight > 0.9f)
                            {
                                this.checkRotation();
                            }
                            this.anim.SetFloat(MainCharacterController.anim_id_turning, Mathf.Lerp(turningRight, 1f, Time.fixedDeltaTime * 1.5f));
                            this.myRigidbody.AddRelativeTorque(Vector3.up * (turnStep * 20000f * turningRight));
                        }
                        else
                        {
                            this.checkRotation();
                            this.myRigidbody.AddRelativeTorque(Vector3.up * (turnStep * 6000f));
                        }
                        if (this.lastRotationValue != 1)
                        {
                            this.rotationTime = 0f;
                        }
                        else
                        {
                            this.rotationTime += Time.deltaTime;
                        }
                    }
                    else if (this.turnDir != -1 || !this.moveFlagCheck(Gval.MovementMode.Left))
                    {
                        this.rotationTime = 0f;
                        if (this.hasTurningAnimation)
                        {
                            this.anim.SetFloat(MainCharacterController.anim_id_turning, Mathf.Lerp(this.anim.GetFloat(MainCharacterController.anim_id_turning), 0.5f, Time.fixedDeltaTime * this.returnToForwardRunRotation));
                        }
                        this.rotationSpeed = this.rotationSpeedDefault;
                    }
                    else
                    {
                        // Mirrors the right turn: "turning" moves toward 0, and 1 minus its value
                        // gives the turn strength.
                        if (this.hasTurningAnimation)
                        {
                            float turningLeft = 1f - this.anim.GetFloat(MainCharacterController.anim_id_turning);
                            if (turningLeft > 0.9f)
                            {
                                this.checkRotation();
                            }
                            this.anim.SetFloat(MainCharacterController.anim_id_turning, Mathf.Lerp(this.anim.GetFloat(MainCharacterController.anim_id_turning), 0f, Time.fixedDeltaTime * 1.5f));
                            this.myRigidbody.AddRelativeTorque(-Vector3.up * (turnStep * 20000f * turningLeft));
                        }
                        else
                        {
                            this.checkRotation();
                            this.myRigidbody.AddRelativeTorque(-Vector3.up * (turnStep * 6000f));
                        }
                        if (this.lastRotationValue != -1)
                        {
                            this.rotationTime = 0f;
                        }
                        else
                        {
                            this.rotationTime += Time.deltaTime;
                        }
                    }
                    this.lastRotationValue = this.turnDir;
                }
                // Adds forward force only while below the modified maxSpeed scaled by the time
                // scale. Above the cap, drag alone slows the character.
                if (this.actualSpeed < GloFu.modifyGlobalAttribute(Gval.AttributeModifierType.PlayerMovementSpeed, this.maxSpeed) * GlobalController.timeScale)
                {
                    // Straight running ramps toward force at accelerationSpeed. Turning ramps
                    // toward decelerationForce at decelerationSpeed. While slipping neither
                    // applies, and the value set earlier toward slowDownForce is kept.
                    if (this.turnDir == 0 && !this.moveFlagCheck(Gval.MovementMode.Slipping))
                    {
                        this.targetForce = Mathf.Lerp(this.targetForce, GloFu.modifyGlobalAttribute(Gval.AttributeModifierType.PlayerMovementSpeed, this.force), Time.fixedDeltaTime * GlobalController.timeScale * this.accelerationSpeed);
                    }
                    else if (!this.moveFlagCheck(Gval.MovementMode.Slipping))
                    {
                        this.targetForce = Mathf.Lerp(this.targetForce, GloFu.modifyGlobalAttribute(Gval.AttributeModifierType.PlayerMovementSpeed, this.decelerationForce), Time.fixedDeltaTime * GlobalController.timeScale * this.decelerationSpeed);
                    }
                    this.myRigidbody.AddRelativeForce(Vector3.forward * this.targetForce, ForceMode.Force);
                }
            }
            // In TimeBased mode a wall hit is a sudden speed loss larger than crashSensitivity
            // while touching at least one collider outside the Ragdoll layer. Damage is a fixed 10
            // and is limited to once per hitTimer.
            if (this.wallCollisionMode == MainCharacterController.WallCollisionMode.TimeBased)
            {
                int hitCount = this.hittingObjects.Count;
                if (this.lastSpeed - this.actualSpeed > this.crashSensitivity && !this.killed && hitCount > 0)
                {
                    bool hitsNonRagdoll = false;
                    for (int i = 0; i < hitCount; i++)
                    {
                        if (this.hittingObjects[i].layer != this.layerRagdoll)
                        {
                            hitsNonRagdoll = true;
                            break;
                        }
                    }
                    if (hitsNonRagdoll)
                    {
                        float sinceWallDamage = Time.time - this.timeLastWallDamage;
                        // The time of the last wall hit updates even while the damage cooldown
                        // blocks the damage itself.
                        this.timeLastHitWall = ScoreCounter.instance.clockedTime;
                        if (sinceWallDamage > this.hitTimer)
                        {
                            this.timeLastWallDamage = Time.time;
                            GloFu.playEffect(ResLoad.EspecialEffects.se_hit, this.hitPoint, 0.5f, 0.5f);
                            this.UpdateHealth(-10f, Gval.KILLTYPE.WALL);
                            ScoreCounter.instance.updateTimePool(ScoreCounter.TimeAddition.WallDamage, 10f);
                        }
                    }
                }
            }
            // Clears spin left by collisions and the turning torque, and strips pitch and roll, so
            // the heading changes only through the torque added on the next step.
            this.myRigidbody.angularVelocity = Vector3.zero;
            this.myRigidbody.MoveRotation(Quaternion.Euler(new Vector3(0f, this.myRigidbody.rotation.eulerAngles.y, 0f)));
            this.lastSpeed = this.actualSpeed;
            this.previousSpot = position;
        }
        else if (this.invulnerable)
        {
            this.myRigidbody.drag = Mathf.Lerp(this.myRigidbody.drag, this.defaultDrag, Time.fixedDeltaTime * 3f);
        }
        // Movement is kept on the y = 0 plane; only Flying allows height changes.
        if (!this.moveFlagCheck(Gval.MovementMode.Flying))
        {
            this.myRigidbody.MovePosition(new Vector3(position.x, 0f, position.z));
        }
    }

    /// <summary>
    /// Applies a slip surface's values, but only while the Slipping flag is set; without it the
    /// method only restores rotationSpeed. Callers therefore set or clear the flag first. During a
    /// spin the drag value scales spinForce and leaves the rigidbody drag alone. For example, with
    /// rotationInc 2 the turn rate doubles, and with slowDownForceDec 0.5 the slip force becomes
    /// half of force.
    /// </summary>
    private void setSlipValues(float slipDrag, float rotationInc, float slowDownForceDec)
    {
        if (!this.moveFlagCheck(Gval.MovementMode.Slipping))
        {
            this.rotationSpeed = this.rotationSpeedDefault;
            return;
        }
        if (!this.moveFlagCheck(Gval.MovementMode.UncontrolledSpin))
        {
            this.myRigidbody.drag = slipDrag;
        }
        else
        {
            this.spinForce = this.spinForce * slipDrag;
        }
        this.slipDrag = slipDrag;
        this.rotationSpeed = this.rotationSpeedDefault * rotationInc;
        this.slowDownForce = this.force * slowDownForceDec;
    }

    /// <summary>
    /// Frame-rate work: triggers death once health reaches zero, matches the animation speed to the
    /// running speed, and runs the fall check on its own timer.
    /// </summary>
    private void Update()
    {
        if ((double)this.myGlobInfo.Health <= 0 && !this.killed)
        {
            this.killPlayer(Gval.KILLTYPE.CRASH);
        }
        if (!this.killed)
        {
            // Animation speed rises by 1/8 for each unit of speed. For example, with a base of 1
            // and actualSpeed 2 it becomes 1.25, and it reaches a cap of 1.5 at speed 4.
            this.currentAnimSpeed = this.actualSpeed / 8f + this.animSpeed;
            if (this.currentAnimSpeed > this.maxAnimSpeed)
            {
                this.currentAnimSpeed = this.maxAnimSpeed;
            }
            if (!this.speedingStartAnimation)
            {
                this.anim.speed = this.currentAnimSpeed;
            }
        }
        if (!this.moveFlagCheck(Gval.MovementMode.Flying))
        {
            this.fallCheckInterval -= Time.deltaTime;
            if (this.fallCheckInterval < 0f)
            {
                this.fallCheckInterval = 0.033f;
                this.checkFall();
            }
        }
    }

    /// <summary>
    /// Keeps the shoot target upright by clearing its pitch and roll after all movement for the
    /// frame is done.
    /// </summary>
    private void LateUpdate()
    {
        this.shootTarget.transform.eulerAngles = new Vector3(0f, this.shootTarget.transform.eulerAngles.y, 0f);
    }

    /// <summary>
    /// Freezes the character for good at the end of a run. Setting playerIsStopped makes
    /// enableScript refuse to re-enable the component. The general boost is ended, the shoot target
    /// is disabled, and this component is switched off, which stops Update and FixedUpdate.
    /// </summary>
    public void stopPlayerWhenGoalsPassed()
    {
        this.playerIsStopped = true;
        this.myRigidbody.angularVelocity = Vector3.zero;
        this.myRigidbody.velocity = Vector3.zero;
        this.moveFlagSet(Gval.MovementMode.Nothing);
        this.anim.SetFloat("walkspeed", 0f);
        this.anim.SetBool("idle", true);
        base.GetComponent<Boost>().generalEndTime = 0f;
        this.shootTarget.enabled = false;
        base.enabled = false;
    }

    /// <summary>
    /// boostSetup 0 sets up the character boost, 1 the general boost, and 2 both.
    /// </summary>
    public void setBoostIcon(int boostSetup, bool activeImmediately)
    {
        if (boostSetup == 0 || boostSetup == 2)
        {
            GlobalController.currentCharacterBoost = this.myGlobInfo.myCharacterInfo.characterBoost.boosts[0];
            GlobalController.currentCharacterBoost.boostButtonType = Gval.BOOSTTYPE.NORMALBOOST;
            GlobalController.instance.SetBoostStartUpValues(Gval.BOOSTTYPE.NORMALBOOST, activeImmediately);
            Gval.mainCamScript.setPowerUpIndicators(ref GlobalController.currentCharacterBoost);
            Gval.mainCamScript.setBoostFrameActive(true);
        }
        if (boostSetup == 1 || boostSetup == 2)
        {
            // The general boost button is enabled only outside multiplayer battle, when a general
            // boost is chosen, has uses left, and the main controller still allows general boosts
            // this game. In every other case its frame is hidden.
            if (GlobalController.currentGeneralBoost != null && GlobalController.currentGameMode != GlobalController.GAMEMODE.GAMEMODE_MULTIPLAYER_BATTLE)
            {
                GlobalController.currentGeneralBoost.boostButtonType = Gval.BOOSTTYPE.GENERALBOOST;
                if (GlobalController.currentGeneralBoost.usesLeft > 0 && Gval.mainContScript.gamePlayGeneralBoostCount > 0)
                {
                    GlobalController.instance.SetBoostStartUpValues(Gval.BOOSTTYPE.GENERALBOOST, activeImmediately);
                    Gval.mainCamScript.setPowerUpIndicators(ref GlobalController.currentGeneralBoost);
                    return;
                }
                Gval.mainCamScript.setGeneralBoostFrameActive(false);
                return;
            }
            else
            {
                Gval.mainCamScript.setGeneralBoostFrameActive(false);
                return;
            }
        }
    }

    /// <summary>
    /// Holds movement until the intro is over. It waits while the animator is in "sidle" or the
    /// camera is not ready, then until the "run" state is reached. Only then does it notify the
    /// guide, hide the indicators and set the movement flags. A restart triggers "skipsidle" to
    /// jump past the idle.
    /// </summary>
    private IEnumerator startUp()
    {
        this.anim.SetFloat("walkspeed", 1f);
        if (GlobalController.pressedRestart)
        {
            this.anim.SetBool("idle", false);
            this.anim.SetTrigger("skipsidle");
        }
        while (this.anim.GetCurrentAnimatorStateInfo(0).IsName("sidle") || !Gval.mainCamScript.startUpDone)
        {
            yield return null;
        }
        while (!this.anim.GetCurrentAnimatorStateInfo(0).IsName("run"))
        {
            yield return null;
        }
        Gval.mainCamScript.icons.startHidingGoalIndicators();
        foxGuide.instance.foxGuideEventReceived(Loc.ID.fox_guide_levelstarted, string.Empty);
        Gval.mainContScript.characterIsMoving = true;
        foxGuide.instance.foxGuideEventReceived(Loc.ID.fox_guide_event_goaliconsinposition, string.Empty);
        Gval.mainCamScript.characterIsMovingDestroyArrowIndicators();
        // Steering flags are granted only on non-boss levels and MECHAS boss levels; other boss
        // levels run forward with no Left or Right flag.
        if (Gval.levelController.bossLevelType == LevelController.BOSSLEVEL.NONE || Gval.levelController.bossLevelType == LevelController.BOSSLEVEL.MECHAS)
        {
            this.moveFlagSet(Gval.MovementMode.Left);
            this.moveFlagSet(Gval.MovementMode.Right);
        }
        // Setting Forward is the step that lets FixedUpdate start moving the character.
        this.moveFlagSet(Gval.MovementMode.Forward);
        ScoreCounter.instance.updateTimePool(ScoreCounter.TimeAddition.KnockoutNoBoost, 0f);
    }

    /// <summary>
    /// Positive dec heals and negative dec damages. Damage is scaled by the main controller's
    /// dmgReceiveReduce and then by the level's DamageResistance percent, for example -10 with
    /// resistance 20 gives -8. It becomes 0 when invulnerable or shielded. The final change is
    /// truncated to an int and health is capped at the level maximum, so -2.7 removes only 2.
    /// </summary>
    public void UpdateHealth(float dec, Gval.KILLTYPE killType)
    {
        if (dec > 0f)
        {
            // An accessory can raise the amount healed before it is shown and applied.
            GloFu.returnAccessoryEffectValue(Gval.ACCESSORYEFFECTTYPE.INCREASE_HP_COLLECT, ref dec);
            GloFu.playAudioInSpot(this.myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_hpget), 0.5f);
            // Heals up to 10 use the red effect and larger heals use the yellow one; the amount is
            // passed as an int.
            if (dec <= 10f)
            {
                GloFu.PlayEffectAsset(this.myTransform.position, ResLoad.instance.effAssets.HealthGetEffect_Red, this.myTransform, (int)dec);
            }
            else
            {
                GloFu.PlayEffectAsset(this.myTransform.position, ResLoad.instance.effAssets.HealthGetEffect_Yellow, this.myTransform, (int)dec);
            }
        }
        else if (dec < 0f)
        {
            dec = dec * Gval.mainContScript.dmgReceiveReduce;
            dec = dec * (1f - this.myGlobInfo.myCharacterInfo.characterLevelValues[this.currLevelIndex].DamageResistance / 100f);
            if (this.invulnerable)
            {
                dec = 0f;
            }
            else
            {
                GloFu.returnAccessoryEffectValue(Gval.ACCESSORYEFFECTTYPE.REDUCE_DAMAGE, ref dec);
            }
            if (this.activeGeneralBoost == Gval.GLOBALTYPE.Boost_general_shield)
            {
                dec = 0f;
            }
            else if (this.countHits)
            {
                ScoreCounter.instance.updateChallengeScores(Gval.CHALLENGETYPE.TakeHitsTotal, Gval.playerController.myGlobInfo.globalType, Gval.playerController.myGlobInfo.globalType, Gval.GLOBALTYPE.None);
                if (killType == Gval.KILLTYPE.WALL)
                {
                    GloFu.playAudioInSpot(this.myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_char_hit_inmovable_obj), 0.7f);
                    ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.CrashIntoThings, Gval.GLOBALTYPE.None, 1f, false);
                    ScoreCounter.instance.analytic.damage_walls = ScoreCounter.instance.analytic.damage_walls - dec;
                    ScoreCounter.instance.analytic.num_wallCollisions = ScoreCounter.instance.analytic.num_wallCollisions + 1;
                }
                else if (killType == Gval.KILLTYPE.PUSHOBJECT)
                {
                    ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.CrashIntoThings, Gval.GLOBALTYPE.None, 1f, false);
                    ScoreCounter.instance.analytic.damage_pushObject = ScoreCounter.instance.analytic.damage_pushObject - dec;
                    ScoreCounter.instance.analytic.num_pushObjectHits = ScoreCounter.instance.analytic.num_pushObjectHits + 1;
                }
                else if (killType == Gval.KILLTYPE.PROJECTILE)
                {
                    if (UnityEngine.Random.Range(0, 2) != 0)
                    {
                        GloFu.playAudioInSpot(this.myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_char_gethit_02), 1f);
                    }
                    else
                    {
                        GloFu.playAudioInSpot(this.myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_char_gethit_01), 1f);
                    }
                    // Checks whether the hit will leave the character alive before the health is
                    // actually changed.
                    if (this.myGlobInfo.Health + dec > 0f)
                    {
                        ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.TakeHitsAndLive, Gval.GLOBALTYPE.None, 1f, false);
                    }
                    ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.TakeHitsTotal, Gval.GLOBALTYPE.None, 1f, false);
                    ScoreCounter.instance.analytic.damage_projectile = ScoreCounter.instance.analytic.damage_projectile - dec;
                }
            }
            // This tests health before the damage is applied and only clamps a value that is
            // already negative. Wall hits never change the fog.
            if (this.myGlobInfo.Health < 0f)
            {
                this.myGlobInfo.Health = 0f;
            }
            else if (killType != Gval.KILLTYPE.WALL)
            {
                Gval.mainCamScript.fogDiff = Gval.mainCamScript.fogDiff - MainCharacterController.fogDiffPerDamage * dec;
                if (Gval.mainCamScript.fogDiff > 1f)
                {
                    Gval.mainCamScript.fogDiff = 1f;
                }
            }
        }
        // Zero damage (from invulnerability or a shield) still reaches here and refreshes the HP
        // display.
        this.myGlobInfo.Health = this.myGlobInfo.Health + (int)dec;
        if (this.myGlobInfo.Health > this.myGlobInfo.myCharacterInfo.characterLevelValues[this.currLevelIndex].Health)
        {
            this.myGlobInfo.Health = this.myGlobInfo.myCharacterInfo.characterLevelValues[this.currLevelIndex].Health;
        }
        // The display takes a fraction of the level's maximum health, where 1 means full.
        Gval.mainCamScript.icons.setPlayerHp(myGlobInfo.Health / this.myGlobInfo.myCharacterInfo.characterLevelValues[this.currLevelIndex].Health);
    }

    /// <summary>
    /// Handles death for a given cause. A vulnerable character always goes through the shared death
    /// steps; the cause then decides whether physics is frozen and which ragdoll force is used.
    /// Only TORNADO returns the ragdoll transform; every other path returns null. While
    /// invulnerable, falls only use up a grace timer, and DEFENCE_FAILED freezes the body without
    /// marking the character killed.
    /// </summary>
    public Transform killPlayer(Gval.KILLTYPE killType)
    {
        if (!this.invulnerable)
        {
            ScoreCounter.instance.onlineBattleData.addEvent(Gval.BATTLEEVENTTYPE.BattleEvent_Death, Gval.GLOBALTYPE.None, 1f);
            GloFu.playAudioInSpot(this.myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_char_death), 0.7f);
            // Removes whatever is mounted on the ride point.
            if (this.ridePoint.childCount > 0)
            {
                UnityEngine.Object.Destroy(this.ridePoint.GetChild(0).gameObject);
            }
            this.fallKillTimer_invulnerable = 0.5f;
            GloFu.blowOffItems(this.ragdollItems, false);
            AccessoryEquipper accessoryEquipper = base.GetComponent<AccessoryEquipper>();
            if (accessoryEquipper != null)
            {
                accessoryEquipper.releaseAllAsRagdoll(10f);
            }
            if (killType == Gval.KILLTYPE.FALL || killType == Gval.KILLTYPE.FALLWATER)
            {
                // Health is added to the water-damage statistic before it is set to zero.
                ScoreCounter.instance.analytic.damage_water = ScoreCounter.instance.analytic.damage_water + this.myGlobInfo.Health;
                ScoreCounter.instance.updateAchievement(Gval.CHALLENGETYPE.GoForSwim, 1f, false);
            }
            this.myGlobInfo.Health = 0f;
            Gval.mainCamScript.icons.setPlayerHp(myGlobInfo.Health / this.myGlobInfo.myCharacterInfo.characterLevelValues[this.currLevelIndex].Health);
            this.killed = true;
            // killed is set before spawning is requested, so Update will not run the kill a second
            // time on later frames.
            Gval.mainContScript.setSpawning(true);
            this.myKillType = killType;
            ScoreCounter.instance.resetCombo();
            GloFu.stopActions = true;
            ScoreCounter.instance.clockPaused = true;
            // The negative clock time marks this heatmap snapshot as a death.
            ScoreCounter.instance.heatmapSender.addSnapNow(-ScoreCounter.instance.clockedTime);
            base.GetComponent<Boost>().forceStopBoost();
            // A crash freezes the body and turns it into a ragdoll pushed straight down.
            if (killType == Gval.KILLTYPE.CRASH)
            {
                this.myTransform.GetComponent<Collider>().enabled = false;
                this.myRigidbody.velocity = Vector3.zero;
                this.myRigidbody.angularVelocity = Vector3.zero;
                this.myRigidbody.isKinematic = true;
                this.moveMode = Gval.MovementMode.Nothing;
                ScoreCounter.instance.updateAchievement(Gval.CHALLENGETYPE.GetStunned, 1f, false);
                this.myRagdoll = ObjectToRagdoll.TurnObjectToRagdoll(this.myTransform, Vector3.down);
                return null;
            }
            if (killType == Gval.KILLTYPE.FALL)
            {
                this.myTransform.GetComponent<Collider>().enabled = false;
                GloFu.playAudioInSpot(this.myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_fall_cliff), 0.5f);
                // A fall keeps the horizontal momentum and adds a strong downward push. For
                // example, mass 1 and velocity x 3, z 4 give a force of (60, -340, 80).
                this.myRagdoll = ObjectToRagdoll.TurnObjectToRagdoll(this.myTransform, this.myRigidbody.mass * 20f * new Vector3(this.myRigidbody.velocity.x, -17f, this.myRigidbody.velocity.z));
                return null;
            }
            if (killType == Gval.KILLTYPE.FALLWATER)
            {
                this.myTransform.GetComponent<Collider>().enabled = false;
                this.myRagdoll = ObjectToRagdoll.TurnObjectToRagdoll(this.myTransform, this.myRigidbody.mass * 20f * new Vector3(this.myRigidbody.velocity.x, -17f, this.myRigidbody.velocity.z));
                return null;
            }
            if (killType == Gval.KILLTYPE.TORNADO)
            {
                this.myTransform.GetComponent<Collider>().enabled = false;
                this.myRigidbody.velocity = Vector3.zero;
                this.myRigidbody.angularVelocity = Vector3.zero;
                this.myRigidbody.isKinematic = true;
                this.moveMode = Gval.MovementMode.Nothing;
                this.myRagdoll = ObjectToRagdoll.TurnObjectToRagdoll(this.myTransform, Vector3.down);
                return this.myRagdoll;
            }
            else if (killType == Gval.KILLTYPE.DEFENCE_FAILED)
            {
                this.myTransform.GetComponent<Collider>().enabled = false;
                this.myRigidbody.velocity = Vector3.zero;
                this.myRigidbody.angularVelocity = Vector3.zero;
                this.myRigidbody.isKinematic = true;
                this.moveMode = Gval.MovementMode.Nothing;
                return null;
            }
        }
        else if (killType == Gval.KILLTYPE.FALL)
        {
            // Each invulnerable fall report removes one frame of grace. Once the grace is used up
            // invulnerability ends, and the next failed checkFall kills for real.
            this.fallKillTimer_invulnerable = this.fallKillTimer_invulnerable - Time.deltaTime;
            if (this.fallKillTimer_invulnerable < 0f)
            {
                this.invulnerable = false;
                return null;
            }
        }
        else if (killType == Gval.KILLTYPE.FALLWATER)
        {
            this.fallKillTimer_invulnerable = this.fallKillTimer_invulnerable - Time.deltaTime;
            if (this.fallKillTimer_invulnerable < 0f)
            {
                this.invulnerable = false;
                return null;
            }
        }
        else if (killType == Gval.KILLTYPE.DEFENCE_FAILED)
        {
            this.myTransform.GetComponent<Collider>().enabled = false;
            this.myRigidbody.velocity = Vector3.zero;
            this.myRigidbody.angularVelocity = Vector3.zero;
            this.myRigidbody.isKinematic = true;
            this.moveMode = Gval.MovementMode.Nothing;
            return null;
        }
        return null;
    }

    /// <summary>
    /// Plays the idle intro at 20 times speed after a revive, then gives animation speed control
    /// back to Update.
    /// </summary>
    private IEnumerator startIdleSpeedUp()
    {
        this.speedingStartAnimation = true;
        this.anim.speed = 20f;
        while (this.anim.GetCurrentAnimatorStateInfo(0).IsName("sidle"))
        {
            yield return null;
        }
        this.speedingStartAnimation = false;
        this.anim.speed = 1f;
    }

    /// <summary>
    /// Returns a dead character to play at the level controller's position and rotation, turned 25
    /// degrees. Enemies around the spot are cleared first, then boost, accessory, animation,
    /// health, movement flags and speed values are restored. Physics is unfrozen, any ragdoll from
    /// the death is hidden, and resetAttack runs last to settle the final speed values.
    /// </summary>
    public void reviveCharacter()
    {
        Gval.player.position = Gval.levelController.transform.position;
        this.reviveCharacterAreaDamage();
        this.myTransform.gameObject.SetActive(true);
        this.myTransform.rotation = Gval.levelController.transform.rotation * Quaternion.Euler(0f, 25f, 0f);
        base.GetComponent<Boost>().StopAllCoroutines();
        base.GetComponent<Boost>().characterBoostEnded(false);
        this.setBoostIcon(2, false);
        AccessoryEquipper accessoryEquipper = base.GetComponent<AccessoryEquipper>();
        if (accessoryEquipper != null)
        {
            accessoryEquipper.equip(GlobalController.currentAccessory, false);
        }
        this.anim.SetFloat("walkspeed", 1f);
        this.anim.SetBool("idle", false);
        if (this.anim.GetCurrentAnimatorStateInfo(0).IsName("sidle"))
        {
            base.StartCoroutine("startIdleSpeedUp");
        }
        base.enabled = true;
        this.myGlobInfo.Health = this.myGlobInfo.myCharacterInfo.characterLevelValues[this.currLevelIndex].Health;
        this.killed = false;
        this.moveFlagSet(Gval.MovementMode.Forward);
        this.moveFlagSet(Gval.MovementMode.Left);
        this.moveFlagSet(Gval.MovementMode.Right);
        this.turnDir = 0;
        this.invulnerable = false;
        base.GetComponent<Boost>().StopAllCoroutines();
        Gval.mainCamScript.icons.setPlayerHp(1f);
        Gval.playerController.maxSpeed = this.myGlobInfo.myCharacterInfo.speed;
        this.rotationSpeed = this.myGlobInfo.myCharacterInfo.rotationSpeed;
        this.rotationSpeedDefault = this.rotationSpeed;
        // This is where rotationSpeedMax is loaded from the character info; Awake keeps the
        // field's initial value.
        this.rotationSpeedMax = this.myGlobInfo.myCharacterInfo.maxRotation;
        this.forwardForce = this.myGlobInfo.myCharacterInfo.speed * this.myRigidbody.drag * 300f;
        this.force = this.forwardForce;
        this.myTransform.GetComponent<Collider>().enabled = true;
        this.myRigidbody.velocity = Vector3.zero;
        this.myRigidbody.angularVelocity = Vector3.zero;
        this.myRigidbody.isKinematic = false;
        if (this.myRagdoll != null)
        {
            this.myRagdoll.gameObject.SetActive(false);
        }
        this.resetAttack();
    }

    /// <summary>
    /// Knocks a caught enemy out along the direction from the player to that enemy.
    /// </summary>
    private void callbackKill(ObjectGlobalInfo ogi)
    {
        Vector3 vector3 = ogi.myTransform.position - this.myTransform.position;
        vector3.Normalize();
        ogi.knockout(true, ogi.getRagdollExtraForce(), vector3, 10f, Gval.DEATHEFFECTTYPE.PLAYERHIT);
    }

    /// <summary>
    /// Clears enemies within 20 units of the revive spot, and in defence mode also within 20 units
    /// of each active effect caster.
    /// </summary>
    public void reviveCharacterAreaDamage()
    {
        GloFu.playAudioInSpot(this.myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_smackdown), 1f);
        UnityEngine.Object.Instantiate(ResLoad.instance.effAssets.reviveAreaEffect, this.myTransform.position, Quaternion.Euler(-90f, 0f, 0f));
        GloFu.killEnemiesWithBoost_circle(this.myTransform.position, 20f, false, Gval.GLOBALTYPE.None, new GloFu.KillEnemiesCallback(this.callbackKill));
        if (GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_DEFENCE)
        {
            int count = Gval.mainContScript.activeEffectCasters.Count;
            for (int i = 0; i < count; i++)
            {
                GloFu.killEnemiesWithBoost_circle(Gval.mainContScript.activeEffectCasters[i].transform.position, 20f, false, Gval.GLOBALTYPE.None, new GloFu.KillEnemiesCallback(this.callbackKill));
            }
        }
    }

    /// <summary>
    /// Releases everything stuck to the shoot target. Each child gets a rigidbody and a solid
    /// collider, moves to the Ragdoll layer, loses its tag, is scheduled for destruction after 3
    /// seconds, and is unparented. In the loop header, i-- and i++ cancel out, so i stays 0 while
    /// remaining counts down. Each pass handles child 0, and SetParent(null) removes it so the next
    /// child moves to index 0; SetParent therefore has to come last.
    /// </summary>
    private void checkAndLetLooseStickyItems()
    {
        if (this.shootTarget.transform.childCount > 0)
        {
            int remaining = this.shootTarget.transform.childCount;
            for (int i = 0; i < remaining; i--, remaining--, i++)
            {
                this.shootTarget.transform.GetChild(i).gameObject.AddComponent<Rigidbody>();
                Collider component = this.shootTarget.transform.GetChild(i).GetComponent<Collider>();
                component.enabled = true;
                component.isTrigger = false;
                this.shootTarget.transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("Ragdoll");
                this.shootTarget.transform.GetChild(i).tag = "Untagged";
                UnityEngine.Object.Destroy(this.shootTarget.transform.GetChild(i).gameObject, 3f);
                this.shootTarget.transform.GetChild(i).SetParent(null);
            }
        }
    }

    /// <summary>
    /// Deals 2 damage while a "killcheck" collider stays pressed against something that is not a
    /// projectile, at a contact point higher than 0.1, which leaves out floor contacts. It applies
    /// at most once per call and is limited by the hitTimer cooldown. The collision time is
    /// recorded even when the character is dead.
    /// </summary>
    private void OnCollisionStay(Collision collisionInfo)
    {
        this.timeLastCollision = ScoreCounter.instance.clockedTime;
        if (this.killed)
        {
            return;
        }
        float sinceWallDamage = Time.time - this.timeLastWallDamage;
        if (sinceWallDamage < this.hitTimer)
        {
            return;
        }
        ContactPoint[] contactPointArray = collisionInfo.contacts;
        int i = 0;
        while (i < contactPointArray.Length)
        {
            ContactPoint contactPoint = contactPointArray[i];
            if (!contactPoint.thisCollider.CompareTag("killcheck") || contactPoint.otherCollider.gameObject.layer == this.layerProjectile || contactPoint.point.y <= 0.1f)
            {
                i++;
            }
            else
            {
                this.timeLastHitWall = ScoreCounter.instance.clockedTime;
                this.timeLastWallDamage = Time.time;
                this.UpdateHealth(-2f, Gval.KILLTYPE.WALL);
                ScoreCounter.instance.updateTimePool(ScoreCounter.TimeAddition.WallDamage, 10f);
                this.hitPoint = contactPoint.point;
                GloFu.playEffect(ResLoad.EspecialEffects.se_hit, this.hitPoint, 0.5f, 0.5f);
                return;
            }
        }
    }

    /// <summary>
    /// Removes every entry for the collider that was left. Iterating backwards keeps RemoveAt from
    /// skipping the element that follows.
    /// </summary>
    private void OnCollisionExit(Collision collisionInfo)
    {
        int hitCount = this.hittingObjects.Count;
        for (int i = hitCount - 1; i >= 0; i--)
        {
            if (this.hittingObjects[i].instanceId != collisionInfo.collider.GetInstanceID())
            {
                continue;
            }
            this.hittingObjects.RemoveAt(i);
        }
    }

    /// <summary>
    /// Removes every contact entry for the exited slip trigger, including duplicates. Slipping is
    /// cleared before setSlipValues runs, so that call only restores the turn rate, and FixedUpdate
    /// then eases drag back.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (other.transform.CompareTag("slips"))
        {
            int contactCount = this.slipSurfaceContacts.Count;
            for (int i = 0; i < contactCount; i++)
            {
                if (this.slipSurfaceContacts[i] == other.transform.GetInstanceID())
                {
                    this.slipSurfaceContacts.RemoveAt(i);
                    i--;
                    contactCount--;
                }
            }
            if (this.slipSurfaceContacts.Count < 1)
            {
                this.moveFlagClear(Gval.MovementMode.Slipping);
                this.setSlipValues(0f, 0f, 0f);
            }
        }
    }

    /// <summary>
    /// Sorts a new collision by what was hit. The first qualifying "killcheck" contact is handed to
    /// wallCollision_enter and the method returns, so rock and consumable handling only run for
    /// contacts that are not wall hits.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        this.timeLastCollision = ScoreCounter.instance.clockedTime;
        // Any collision knocks loose the items stuck to the character.
        this.checkAndLetLooseStickyItems();
        if (collision.gameObject.layer == Gval.layer_enemy)
        {
            // Contact with an enemy counts as a wall hit for the time of the last wall hit.
            this.timeLastHitWall = this.timeLastCollision;
        }
        if (this.moveFlagCheck(Gval.MovementMode.UncontrolledSpin))
        {
            if (collision.transform.CompareTag("Terrain") || collision.transform.CompareTag("Tree") || collision.transform.CompareTag("Boss"))
            {
                this.spinspeed = 1f;
                this.moveFlagClear(Gval.MovementMode.UncontrolledSpin);
                this.moveFlagSet(Gval.MovementMode.Forward);
                this.moveFlagSet(Gval.MovementMode.Left);
                this.moveFlagSet(Gval.MovementMode.Right);
            }
        }
        ContactPoint[] contactPointArray = collision.contacts;
        int i = 0;
        while (i < contactPointArray.Length)
        {
            ContactPoint contactPoint = contactPointArray[i];
            if (!contactPoint.thisCollider.CompareTag("killcheck") || contactPoint.otherCollider.gameObject.layer == this.layerProjectile || contactPoint.otherCollider.gameObject.layer == this.layerDamObj)
            {
                i++;
            }
            else
            {
                this.wallCollision_enter(contactPoint, collision);
                return;
            }
        }
        // Thrown rocks are detached and unfrozen, and their velocity is redirected through
        // GloFu.autoAimToTarget. On boss levels that have a boss object the rock is also
        // registered as thrown by the player.
        if (LayerMask.LayerToName(collision.gameObject.layer) == "ThrowRock")
        {
            collision.transform.SetParent(null);
            collision.transform.GetComponent<Rigidbody>().isKinematic = false;
            if (Gval.levelController.bossLevelType == LevelController.BOSSLEVEL.NONE || Gval.levelController.bossLevelType == LevelController.BOSSLEVEL.MECHAS)
            {
                collision.rigidbody.velocity = GloFu.autoAimToTarget(collision.rigidbody.velocity, "Hunter", 45f, this.myTransform);
            }
            else if (Gval.levelController.bossLevelType != LevelController.BOSSLEVEL.NONE && Gval.levelController.theBoss != null)
            {
                Gval.levelController.ObjectsThrownByPlayerList.Add(new LevelController.ObjectsThrownByPlayer(2f, collision.transform));
                collision.rigidbody.velocity = GloFu.autoAimToTarget(collision.rigidbody.velocity, Gval.levelController.theBoss, "Hunter", 45f, this.myTransform, collision.rigidbody.mass / 3f);
            }
            GloFu.playAudioInSpot(this.myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_char_hit_movable_obj), 0.7f);
            ScoreCounter.instance.analytic.num_throwRockCollisions = ScoreCounter.instance.analytic.num_throwRockCollisions + 1;
        }
        else if (LayerMask.LayerToName(collision.gameObject.layer) == "Consumable")
        {
            ObjectGlobalInfo component = collision.transform.GetComponent<ObjectGlobalInfo>();
            if (component == null)
            {
                return;
            }
            if (component.globalType == Gval.GLOBALTYPE.ThrowCons)
            {
                this.UpdateHealth(component.Health, Gval.KILLTYPE.HEALTHADD);
                ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.GainHP, Gval.GLOBALTYPE.None, 1f, false);
                ScoreCounter.instance.analytic.num_hpCollected += 1;
                UnityEngine.Object.Destroy(collision.gameObject);
            }
            else if (component.globalType == Gval.GLOBALTYPE.Koin)
            {
                collision.transform.GetComponent<Koin>().consumeKoin();
            }
        }
        else if (collision.transform.CompareTag("Fence"))
        {
            GloFu.playAudioInSpot(this.myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_fence_crash), 0.3f);
        }
        else if (collision.transform.CompareTag("WSign"))
        {
            GloFu.playAudioInSpot(this.myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_fence_crash), 0.3f);
        }
    }

    /// <summary>
    /// Reacts to triggers. Enemies start a lock-on chase and an attack animation, consumables heal
    /// or give coins, and slip surfaces switch on slipping.
    /// </summary>
    private void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.layer == Gval.layer_enemy)
        {
            // Lock-on only starts without an active boost and for enemies that are not entering
            // the arena or invulnerable. The chase distance is the current horizontal gap minus
            // 0.5.
            if (this.activeBoost == Gval.GLOBALTYPE.None)
            {
                Enemy component = collider.transform.GetComponent<Enemy>();
                if (component != null && !component.enterArenaFromHide && !component.enterArenaFromOpen && !component.invulnerability)
                {
                    this.aimTarget = collider.transform;
                    this.aimTarget_distance = Vector2.Distance(new Vector2(this.aimTarget.position.x, this.aimTarget.position.z), new Vector2(this.myTransform.position.x, this.myTransform.position.z));
                    this.aimTarget_distance -= 0.5f;
                    this.attackEnemy = true;
                }
            }
            bool boostAttack = false;
            // The boost attack animation is used when the character has one, a general boost is
            // chosen, and either boost is in its ACTIVE timed state. Otherwise a side-hit or plain
            // hit trigger plays.
            if (this.hasBoostAttackAnimation && GlobalController.currentGeneralBoost != null && (GlobalController.currentCharacterBoost.timedBoostState == BoostInfoAsset.TIMED_BOOST_STATE.ACTIVE || GlobalController.currentGeneralBoost.timedBoostState == BoostInfoAsset.TIMED_BOOST_STATE.ACTIVE))
            {
                this.anim.SetTrigger("boostatt");
                boostAttack = true;
            }
            if (!boostAttack)
            {
                if (this.hasSideAttackAnimations)
                {
                    if (this.turnDir == -1)
                    {
                        this.anim.SetTrigger("hbleft");
                    }
                    else if (this.turnDir != 1)
                    {
                        this.anim.SetTrigger("hbright");
                    }
                    else
                    {
                        this.anim.SetTrigger("hbright");
                    }
                }
                else
                {
                    this.anim.SetTrigger("hb");
                }
            }
            GloFu.playAudioInSpot(this.myTransform.position, this.myGlobInfo.myCharacterInfo.attackSounds, 2f);
            return;
        }
        if (collider.gameObject.layer == Gval.layer_consumable)
        {
            ObjectGlobalInfo objectGlobalInfo = collider.gameObject.GetComponent<ObjectGlobalInfo>();
            if (objectGlobalInfo != null && objectGlobalInfo.globalType == Gval.GLOBALTYPE.ThrowCons)
            {
                this.UpdateHealth(objectGlobalInfo.Health, Gval.KILLTYPE.HEALTHADD);
                ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.GainHP, Gval.GLOBALTYPE.None, 1f, false);
                ScoreCounter.instance.analytic.num_hpCollected += 1;
                UnityEngine.Object.Destroy(collider.gameObject);
            }
            else if (objectGlobalInfo != null && objectGlobalInfo.globalType == Gval.GLOBALTYPE.HealthMushroom)
            {
                // Eating a mushroom resets its spawn point's timer to the current level's
                // consumableSpawnTime, using LevelID - 1 as the index.
                HPSpawnPoint component1 = collider.transform.parent.GetComponent<HPSpawnPoint>();
                if (component1 != null)
                {
                    component1.spawnTime = Gval.levelController.myThemInfo.levels[Gval.levelController.LevelID - 1].consumableSpawnTime;
                }
                this.UpdateHealth(objectGlobalInfo.Health, Gval.KILLTYPE.HEALTHADD);
                ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.GainHP, Gval.GLOBALTYPE.None, 1f, false);
                ScoreCounter.instance.analytic.num_hpCollected += 1;
                UnityEngine.Object.Destroy(collider.gameObject);
            }
            else if (objectGlobalInfo != null && objectGlobalInfo.globalType == Gval.GLOBALTYPE.Koin)
            {
                collider.transform.GetComponent<Koin>().consumeKoin();
            }
            return;
        }
        // The contact is recorded and Slipping is set before setSlipValues, because that method
        // only applies surface values while the flag is set.
        if (collider.transform.CompareTag("slips"))
        {
            this.slipSurfaceContacts.Add(collider.transform.GetInstanceID());
            GeneralConfigsAsset.SlipSurfaceConfig component2 = collider.transform.GetComponent<slipSurface>().mySlipValues;
            this.moveFlagSet(Gval.MovementMode.Slipping);
            this.setSlipValues(component2.drag, component2.rotationSpeedInc, component2.slowDownForceDec);
            return;
        }
    }

    /// <summary>
    /// Lets an object set off the tailwhip boost. It only works while that boost is active, and
    /// each use takes one from the boost's usage count.
    /// </summary>
    public bool tryTriggerBoostEffect(ObjectGlobalInfo triggerer)
    {
        if (this.activeBoost != Gval.GLOBALTYPE.Boost_tailwhip)
        {
            return false;
        }
        base.GetComponent<Boost>().boostUsageCount--;
        this.anim.SetTrigger("boost");
        return true;
    }

    /// <summary>
    /// Clears stale wall contacts whenever the component is turned back on, since OnCollisionExit
    /// events do not arrive while it is disabled. Menu scenes skip this.
    /// </summary>
    private void OnEnable()
    {
        if (GloFu.isMenuScene)
        {
            return;
        }
        if (this.hittingObjects != null)
        {
            this.hittingObjects.Clear();
        }
    }

    /// <summary>
    /// Angle in degrees between the current velocity and the direction to targetPos, from 0 to 180.
    /// </summary>
    private float angleToTarget(Vector3 targetPos)
    {
        return Vector3.Angle(this.myRigidbody.velocity, targetPos - this.myTransform.position);
    }

    /// <summary>
    /// Records or scores a wall contact depending on the mode. TimeBased only stores the contact
    /// for FixedUpdate's speed-drop test. The angle modes take the horizontal relative velocity
    /// along the contact normal, clamp positive values to the range 1–15, and turn them into 0 to 2
    /// damage. The time of the last wall hit updates in every mode.
    /// </summary>
    private void wallCollision_enter(ContactPoint contact, Collision collision)
    {
        switch (this.wallCollisionMode)
        {
            case MainCharacterController.WallCollisionMode.TimeBased:
                {
                    this.hitPoint = contact.point;
                    this.hittingObjects.Add(new MainCharacterController.HitInfo(contact.otherCollider.GetInstanceID(), contact.otherCollider.gameObject.layer, Time.time));
                    break;
                }
            case MainCharacterController.WallCollisionMode.AngleBased:
            case MainCharacterController.WallCollisionMode.AngleBasedAndTime:
                {
                    Vector3 vector3 = collision.relativeVelocity;
                    vector3.y = 0f;
                    float impactSpeed = Vector3.Dot(vector3, new Vector3(contact.normal.x, 0f, contact.normal.z));
                    if (impactSpeed > 15f)
                    {
                        impactSpeed = 15f;
                    }
                    if (impactSpeed > 0)
                    {
                        bool damages = true;
                        if (impactSpeed < 1f)
                        {
                            impactSpeed = 1f;
                        }
                        if (this.wallCollisionMode == MainCharacterController.WallCollisionMode.AngleBasedAndTime)
                        {
                            float sinceWallDamage = Time.time - this.timeLastWallDamage;
                            if (sinceWallDamage < this.hitTimer)
                            {
                                damages = false;
                            }
                        }
                        if (damages)
                        {
                            this.timeLastWallDamage = Time.time;
                            // Damage is round(impactSpeed * 10 / 15 * 0.25) with Unity's even
                            // rounding. For example, 15 gives 2.5, which rounds to 2; 6 gives 1;
                            // and 1 gives 0, which still starts the cooldown and adds to the time
                            // pool.
                            float impact = Mathf.Lerp(0f, 10f, impactSpeed / 15f);
                            int damage = (int)Mathf.Round(impact * 0.25f);
                            this.UpdateHealth(-damage, Gval.KILLTYPE.WALL);
                            ScoreCounter.instance.updateTimePool(ScoreCounter.TimeAddition.WallDamage, impactSpeed);
                            GloFu.playEffect(ResLoad.EspecialEffects.se_hit, contact.point, 0.5f, 0.5f);
                        }
                    }
                    break;
                }
        }
        this.timeLastHitWall = ScoreCounter.instance.clockedTime;
    }

    /// <summary>
    /// Thin wrappers over Gval's flag helpers, all acting on moveMode. Setting Flying also plays
    /// the jump sound.
    /// </summary>
    public void moveFlagSet(Gval.MovementMode flag)
    {
        if (flag == Gval.MovementMode.Flying)
        {
            GloFu.playAudioInSpot(this.myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_jump), 1f);
        }
        Gval.moveFlagSet(ref this.moveMode, flag);
    }

    public void moveFlagClear(Gval.MovementMode flag)
    {
        Gval.moveFlagClear(ref this.moveMode, flag);
    }

    public bool moveFlagCheck(Gval.MovementMode flag)
    {
        return Gval.moveFlagCheck(this.moveMode, flag);
    }

    /// <summary>
    /// Throws the character into an uncontrolled spin. Steering and forward flags are removed so
    /// FixedUpdate only applies spin torque and the decaying push along direction until spinTime
    /// runs out. The force is multiplied by the current drag.
    /// </summary>
    public void trySendFlying(Vector3 direction, float force, float spinTime)
    {
        this.moveFlagSet(Gval.MovementMode.UncontrolledSpin);
        this.moveFlagClear(Gval.MovementMode.Forward);
        this.moveFlagClear(Gval.MovementMode.Left);
        this.moveFlagClear(Gval.MovementMode.Right);
        this.spinTime = spinTime;
        this.spinDirection = direction;
        this.spinTimeStart = Time.time;
        this.spinForce = force * this.myRigidbody.drag;
    }

    /// <summary>
    /// Horizontal position as (x, z), matching the plane that FixedUpdate keeps the character on.
    /// </summary>
    public Vector2 posVec2()
    {
        Vector3 position = this.myTransform.position;
        return new Vector2(position.x, position.z);
    }

    /// <summary>
    /// Lets other code pause or resume this component, except after stopPlayerWhenGoalsPassed.
    /// </summary>
    public void enableScript(bool enable)
    {
        if (!this.playerIsStopped)
        {
            base.enabled = enable;
        }
    }

    /// <summary>
    /// One touched collider in TimeBased wall mode, with its instance ID for removal on exit, its
    /// layer for the ragdoll filter, and the time the contact began.
    /// </summary>
    private struct HitInfo
    {
        public int instanceId;

        public int layer;

        public float timeCollisionEnter;

        public HitInfo(int instanceId, int layer, float time)
        {
            this.instanceId = instanceId;
            this.layer = layer;
            this.timeCollisionEnter = time;
        }
    }

    /// <summary>
    /// TimeBased damages on sudden speed loss during contact, AngleBased damages from impact speed
    /// along the wall normal, and AngleBasedAndTime adds the hitTimer cooldown to the angle mode.
    /// </summary>
    private enum WallCollisionMode
    {
        TimeBased,
        AngleBased,
        AngleBasedAndTime
    }
}
