/*
 * Runs a boss's behaviour as a state machine keyed on currentBehaviour. Every state change goes
 * through the currentBehaviourProperty setter, which resets the AIMover, audio and spin collider
 * and then sets up physics and animation for the new state. Update reacts to the state every
 * frame: it detects landings, handles damage, keeps the boss pinned to the altar while the gatling
 * gun works, and runs the fatigue timer. FixedUpdate applies the spin and chase forces. The
 * mainRoutine coroutine wakes every reactionTime seconds to raycast toward the player, hand
 * targets to the AIMover and drain chase stamina. Public methods that nothing in this class calls,
 * such as jumpToAltar, shoot, standingAgain and gatlingGunFiringResult, are entry points for other
 * components.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace CS.Boss
{

/// <summary>
/// Awake reads AudioSource, Rigidbody, AIMover, ObjectGlobalInfo and Animator from this GameObject
/// and uses objGloInf and gatlingGun straight away, so these must be present for the boss to
/// initialise.
/// </summary>
public class MadamMainControl : MonoBehaviour {


    /// <summary>
    /// Starts at 555 so the CHASE firing check in FixedUpdate cannot pass until mainRoutine has
    /// measured a real distance, as long as seeDistance stays below 555.
    /// </summary>
    [System.NonSerialized]
    public float playerDistance = 555;
    /// <summary>
    /// Awake overwrites the inspector value with objGloInf.myCharacterInfo.seeDistance.
    /// </summary>
    public float seeDistance = 30f;
    /// <summary>
    /// Written by mainRoutine: true when the CHASE sight ray reaches the player unblocked, false
    /// when something on targetingMask is in the way.
    /// </summary>
    public bool debugSeeTarget;
    public enum MADAMBEHAVIOURTYPE
    {
        NONE,            // DO NRTHING YET
        RAILGUN,         // LOOK AT PLAYER. FIRES RAILGUN. THEN RETURN TO NONE
        SPIN,            // CONTINUE SPINNING TO FORMULATED DESTINATION
        TAKE_DMG,        // PLAYS AN ANIMATION. THEN RETURN TO NONE.
        FATIGUE,         // RETURNS TO IDLE AFTER RECOVERY FROM FATIGUE
        CHASE,           // CHASE PLAYER AND SHOOT AT DISTANCE
        JUMPOFFPLATFORM, // ACTION WHEN BOSS IS DETERMINED TO JUMP OFF THE PLATFORM. TARGETS BETWEEN THE PLAYER AND ALTAR
        JUMPONPLATFORM,  // ACTION WHEN BOSS IS DETERMINED TO JUMP ON THE PLATFORM
        FIRE_GATLING_GUN,// ACTION FOR BOSS TO SHOOT GATLING GUN
        RELOADING        // RELOADING AFTER FIRING GUN
    }

    /// <summary>
    /// Assigned in Awake; public but not serialized, so other scripts can reach the body at runtime
    /// without it showing in the inspector.
    /// </summary>
    [System.NonSerialized]
    public Rigidbody _rigidbody;

    /// <summary>
    /// Layers the jump-off raycast in jumpToAltar can hit when it decides whether the boss can land
    /// right on the player.
    /// </summary>
    public LayerMask jumpTargetMask;
    /// <summary>
    /// The altar's transform serves as the jump-on target, the point the boss is pinned to while on
    /// top, and the facing it gets when it lands there.
    /// </summary>
    public Transform idleAltarPosition;
    public MadamLevelControl madamLevelControl;
    public Transform railgun;
    public Transform gatlingGun;
    /// <summary>
    /// Active only while in SPIN: the setter turns it off on every state change and turns it back
    /// on only for SPIN.
    /// </summary>
    public GameObject spinCollider;
    public Transform obstacleRaycaster;
    public Transform weapon;
    public Transform projectile;
    /// <summary>
    /// Indices 0 and 1 are read directly, so at least two items are needed; they are hidden on the
    /// altar, shown again on the ground, and blown off on death.
    /// </summary>
    public Transform[] ragdollItems;

    [System.NonSerialized]
    public bool markToBeDestroyed = false;

    private Animator anim;
    private Transform _transform;
    private AudioSource _audioSource;
    [System.NonSerialized]
    public AIMover _aiMover;
    [System.NonSerialized]
    public ObjectGlobalInfo objGloInf;
    /// <summary>
    /// In the CHASE sight test, any hit on these layers closer than the player counts as an
    /// obstruction and sends the boss to path-finding.
    /// </summary>
    public LayerMask targetingMask; // MASK FOR SIGHT RAYS
    public Gval.KILLTYPE myKillType;
    public ParticleSystem landingBuff;
    /// <summary>
    /// With the default 0 the player is never hurt by a landing, because distance &lt; 0 cannot be
    /// true; give it a positive radius to enable the 20-point crash damage.
    /// </summary>
    public float landingEffectRadius = 0;

    /// <summary>
    /// Set true once mainRoutine first picks a behaviour from NONE, and cleared by reset().
    /// </summary>
    public bool mainRoutineEnabled = false;
    /// <summary>
    /// Recomputed each mainRoutine tick: the centre of the player's shootTarget collider if there
    /// is one, otherwise 0.5 units above the player's position.
    /// </summary>
    private Vector3 targetPos;
    //BOOLS
    private bool killed = false;
    private bool stopped = false;

    //INTERVALS
    private float reactionTime = 0.5f;
    /// <summary>
    /// Cached so the coroutine does not allocate a new WaitForSeconds every tick; built in Awake
    /// after reactionTime is read from the character info.
    /// </summary>
    private WaitForSeconds wait_reactionTime;
    /// <summary>
    /// A countdown: Update takes deltaTime off it, a shot is allowed once it is below zero, and
    /// each shot resets it to the character info interval.
    /// </summary>
    private float firingInterval = 1f;
    /// <summary>
    /// Used only by the fixed-speed arc helpers, not by the 45-degree jumps that jumpToAltar
    /// performs.
    /// </summary>
    private float jumpSpeed = 10f;
    /// <summary>
    /// Drained in three ways: 1 per mainRoutine tick in CHASE, 4 per second in SPIN (FixedUpdate),
    /// and 2 when SPIN is entered. For example, with a 0.5 s reaction time a full 36 lasts about 18
    /// s of chasing, or (36-2)/4 = 8.5 s of spinning. At 0 or below the boss becomes FATIGUE, and
    /// it is refilled to 36 after recovery or damage.
    /// </summary>
    public float stamina = 36f;                 // MAX STAMINA BOSS HAS
    [System.NonSerialized]
    public float OriginalHealth = 100;         // CHARACTER INFO HEALTH
    /// <summary>
    /// Seconds FATIGUE lasts before the boss returns to NONE.
    /// </summary>
    private float recoveryTime = 10;            // TIME TAKEN TO REST AFTER FATIGUE
    /// <summary>
    /// Shared timer: the FATIGUE recovery clock, also added to while idling on the altar. Entering
    /// FATIGUE, the gatling callback, and recovery from fatigue or damage reset it.
    /// </summary>
    private float timePassed = 0;
    /// <summary>
    /// Index of the next NavMesh corner to steer toward; it starts at 1 because corner 0 of a
    /// calculated path is the starting position.
    /// </summary>
    private int pathIndex = 1;
    private float nextActionCheckInterval = 4f;

    //RAYCASTERS
    private Ray ray;
    /// <summary>
    /// Class-level hit is filled by the jump-off raycast and drawn in Update; mainRoutine declares
    /// its own local hit that hides this one.
    /// </summary>
    private RaycastHit hit;
    private Ray ray2;
    private RaycastHit hit2;

    //NAVMESH
    private NavMeshPath path;

    //SPINNING BEHAVIOR
    private Quaternion endTurn;
    private Quaternion startTurn;
    private float currentRotation;

    //CURRENT ACTION BEHAVIOR
    private bool firingPersonalWeapon = false;
    private GatlingGun gatlingGunScript;
    /// <summary>
    /// Remembers which kind of target was last handed to the AIMover, so the path-finding request
    /// is made once rather than on every tick while the player stays hidden.
    /// </summary>
    public Gval.CURRENTACTION myAction;

    //CURRENT AI BEHAVIOUR
    public MADAMBEHAVIOURTYPE currentBehaviour = MADAMBEHAVIOURTYPE.NONE;
    /// <summary>
    /// True from an altar landing until a ground landing (or RAILGUN at ground height) clears it.
    /// While true, FixedUpdate applies no movement and Update pins the boss to the altar.
    /// </summary>
    private bool topOfAltar = false;
    /// <summary>
    /// Static, so a single cached 0.5 s wait is shared by every instance for the start-delay
    /// polling.
    /// </summary>
    private static WaitForSeconds wait_500ms = new WaitForSeconds(0.5f);


    //JUMPING BEHAVIOUR VARIABLES
    private Quaternion jumpRotation;
    /// <summary>
    /// Ground landing point picked by jumpToAltar and measured against by checkIfObjectHasLanded.
    /// </summary>
    private Vector3 jumpOffPosition;
    /// <summary>
    /// Created when FATIGUE is entered and parented to the head; destroyed when fatigue ends, when
    /// damage is taken, or when a paused fight forces a jump.
    /// </summary>
    private Transform sweatEffect = null;
    private bool takingDmg = true;
    /// <summary>
    /// Starts at 0.01 when TAKE_DMG is entered, so the get-up request in Update fires on the first
    /// frame whose deltaTime pushes it below zero.
    /// </summary>
    private float takingDmgTime = 0.01f;

    //AIMING VARIABLES
    private float dispersion = 10;              // CHARACTER INFO WEAPON DISPERSION
    /// <summary>
    /// Distance to the landing target on the previous frame. The 555 sentinel makes the first
    /// checked frame read as approaching, and a landing is declared once the distance stops
    /// shrinking.
    /// </summary>
    float lastFrameDistance = 555f;
    /// <summary>
    /// Grace period in seconds after takeoff before any landing test runs, so the first frames of a
    /// jump are not read as a landing.
    /// </summary>
    float startCheckObjectLanded = 1f;    // CHECKS IF OBJECT HAS LANDED ON THE PLATFORM
    /// <summary>
    /// Timeout in seconds after which a jump is treated as landed, whatever the distance.
    /// </summary>
    float maximumJumpTime = 8f;
    /// <summary>
    /// A negative value forces CalculateNavmeshPath to request a new path on its next call.
    /// </summary>
    float navMeshUpdateInterval = -1f;
    float checkOutOfBoundsInterval = 2f;
    /// <summary>
    /// Spawn position captured in Awake; checkOutOfBounds teleports the boss back here.
    /// </summary>
    Vector3 startPosition = Vector3.zero;

    /// <summary>
    /// Components must be fetched before objGloInf.myCharacterInfo is read below. The static event
    /// subscription is paired with an unsubscribe in OnDestroy.
    /// </summary>
    void Awake()
    {
        _transform = transform;
        _audioSource = GetComponent<AudioSource>();
        _rigidbody = GetComponent<Rigidbody>();
        _aiMover = GetComponent<AIMover>();
        objGloInf = GetComponent<ObjectGlobalInfo>();
        jumpRotation = _transform.rotation;
        path = new NavMeshPath();
        _rigidbody = GetComponent<Rigidbody>();

        anim = GetComponent<Animator>();

        reactionTime = objGloInf.myCharacterInfo.reactionTime;
        wait_reactionTime = new WaitForSeconds(reactionTime);
        seeDistance = objGloInf.myCharacterInfo.seeDistance;
        dispersion = objGloInf.myCharacterInfo.weaponDispersion;
        firingInterval = objGloInf.myCharacterInfo.firingInterval;
        // Subscribes to a static event; without the matching removal in OnDestroy, the event would
        // keep calling into a destroyed boss.
        MainController.HandleEnemyCommanderMessage += new MainController.EnemyCommander(HandleEnemyCommanderMessage);
        // Raises Unity's cap on angular velocity to 20 rad/s, so faster physics-driven rotation is
        // not clipped to the lower default.
        _rigidbody.maxAngularVelocity = 20;
        gatlingGunScript = gatlingGun.GetComponent<GatlingGun>();
        OriginalHealth = objGloInf.myCharacterInfo.health;
        startPosition = _transform.position;

    }// AWAKE

    // Messages
    public delegate void movementRespond(Gval.MOVEMENTRESPONSE resp);

    /// <summary>
    /// Start runs after every Awake, so the components and health are ready here. UpdateHealth(0)
    /// changes nothing but pushes the current health ratio to the boss HP bar.
    /// </summary>
    void Start () {
        
        currentBehaviour = MADAMBEHAVIOURTYPE.NONE;
        UpdateHealth(0);
        ObjectStart();
    }

    /// <summary>
    /// Starts the coroutine by name; reset() stops it through StopAllCoroutines.
    /// </summary>
    void ObjectStart()
    {
            StartCoroutine("mainRoutine");
        
    }

    /// <summary>
    /// Every 2 seconds, casts a ray down from 2 units above the boss for up to 10 units on
    /// Gval.terrainMask. If nothing is hit, or the thing hit is not tagged Terrain, the boss is
    /// teleported back to startPosition. For example, a boss knocked beyond the arena edge finds no
    /// ground within 10 units and is put back at spawn.
    /// </summary>
    void checkOutOfBounds()
    {
        checkOutOfBoundsInterval -= Time.deltaTime;
        if (checkOutOfBoundsInterval < 0)
        {

            Ray ray = new Ray(new Vector3(_transform.position.x, _transform.position.y + 2, _transform.position.z), Vector3.down);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 10, Gval.terrainMask))
            {
                if (!hit.transform.CompareTag("Terrain"))
                {
                    _transform.position = startPosition;
                }
            }
            else
            {
                _transform.position = startPosition;
            }
            checkOutOfBoundsInterval = 2;
        }
    }




    /// <summary>
    /// Per-frame logic. While the fight runs, only the first matching branch of the else-if chain
    /// executes, so the order of the checks sets priority: jump-off landing, then damage, then
    /// altar idle, then exhaustion, then jump-on landing, then fatigue. While the fight is on hold,
    /// landings and reloads still finish, and any other state is sent back to the altar.
    /// </summary>
    void Update()
    {
        checkOutOfBounds();
        
        float walkSpeed = _rigidbody.velocity.magnitude;
        float deltaTime = Time.deltaTime;
        firingInterval -= deltaTime;
        anim.SetFloat("walkspeed", walkSpeed);
        // Debug-only line toward the last point hit by the class-level raycast.
        Debug.DrawLine(_transform.position, hit.point, Color.cyan);
        if (!Gval.levelController.bossFightOnHold)
        {
            nextActionCheckInterval -= Time.deltaTime;

            if ( currentBehaviour == MADAMBEHAVIOURTYPE.JUMPOFFPLATFORM )
            {
                // Runs the ground-landing test every frame until a landing is detected, which then
                // picks the next behaviour.
                checkIfObjectHasLanded();
                //do standard check
            }
            else if( currentBehaviour == MADAMBEHAVIOURTYPE.TAKE_DMG)
            {
                //on take dmg, stop movement and animate take damage animation
                if (takingDmgTime < 0 && takingDmg )
                {
                    // Requests the get-up animation once; standingAgain, when called, moves the
                    // boss on to JUMPONPLATFORM and refills stamina.
                    if (anim.GetBool("getup") == false)
                    {
                        //after taking dmg, get up and find something to do
                        anim.SetBool("getup", true);
                    }
                }
                else if( !takingDmg)
                {
                    // Same recovery as standingAgain: refill stamina and head back to the altar.
                    stamina = 36f;
                    timePassed = 0;
                    currentBehaviourProperty = MADAMBEHAVIOURTYPE.JUMPONPLATFORM;
                }
                takingDmgTime -= Time.deltaTime;
            }
            else if (topOfAltar && currentBehaviour != MADAMBEHAVIOURTYPE.CHASE )
            {
                // Re-pins the boss to the altar every frame so physics cannot move it while it
                // fires or reloads from there.
                _transform.position = idleAltarPosition.position;

                timePassed += deltaTime;//calculate time passed.

                //do IDLE ATTACK ACTIONS
                if (currentBehaviour == MADAMBEHAVIOURTYPE.FIRE_GATLING_GUN)
                {
                    // The body copies the gatling gun's rotation, so the boss turns wherever the
                    // gun aims.
                    _rigidbody.rotation = gatlingGun.rotation;
                }
                else if (currentBehaviour == MADAMBEHAVIOURTYPE.RELOADING)
                {
                    _rigidbody.rotation = gatlingGun.rotation;
                    // After a RELOADING callback, the boss waits here until the gun reports it is
                    // ready, then resumes firing.
                    if (gatlingGunScript.readyToFire)
                    {
                        currentBehaviourProperty = MADAMBEHAVIOURTYPE.FIRE_GATLING_GUN;
                    }
                }

            }
            else if ((currentBehaviour == MADAMBEHAVIOURTYPE.SPIN || currentBehaviour == MADAMBEHAVIOURTYPE.CHASE) && stamina <= 0) //SPINNING ROUTINE
            {
                // The setter also turns the spin collider off, so FATIGUE starts without the spin
                // hitbox.
                spinCollider.SetActive(false);
                currentBehaviourProperty = MADAMBEHAVIOURTYPE.FATIGUE;// DETERMINES KEY BEHAVIOUR
            }
            //-------------------


            //JUMP------------------------
            //if player gets too close the boss jumps and fires at the player from top of the alters
            else if ((currentBehaviour == MADAMBEHAVIOURTYPE.JUMPONPLATFORM || currentBehaviour == MADAMBEHAVIOURTYPE.RAILGUN) && !topOfAltar)
            {
                // Jump-on landing test while the fight runs. It mirrors
                // checkIfObjectHasLandedOnAltar but adds camera shake and impact audio, and it
                // does not freeze Y or snap the boss onto the altar.
                maximumJumpTime -= Time.deltaTime;
                float distanceToSelf = Vector3.Distance(_transform.position, idleAltarPosition.position);
                if (distanceToSelf > 4)
                {
                    // Far from the altar the boss tumbles 8 degrees per frame; within 4 units it
                    // eases toward jumpRotation instead.
                    _transform.Rotate(Vector3.up * 8, Space.Self);
                }
                else
                {
                    _transform.rotation = Quaternion.Lerp(_transform.rotation, jumpRotation, Time.deltaTime * 15);
                }
                if (startCheckObjectLanded < 0)
                {
                    // Landing is declared on any of three conditions: within 0.12 units of the
                    // target, the distance grew since last frame (for example 0.5 then 0.6 gives
                    // 0.5 - 0.6 < 0, so the target was passed), or the 8 s timeout ran out.
                    if (distanceToSelf < 0.12f || lastFrameDistance - distanceToSelf < 0 || maximumJumpTime < 0)
                    {
                        if (GlobalController.activeCameraShaker != null)
                        {
                            GlobalController.activeCameraShaker.shakeCamera(0.30f, 1.5f, 4, 4, true, _transform);
                        }
                        // Refills the gatling gun and re-enables the collider that jumpToAltar
                        // disabled for the flight, then hands control to FIRE_GATLING_GUN.
                        gatlingGunScript.reloadGatlingGun(true);
                        _transform.GetComponent<Collider>().enabled = true;
                        
                       topOfAltar = true;
                       ragdollItems[0].gameObject.SetActive(false);
                       ragdollItems[1].gameObject.SetActive(false);
                       anim.SetTrigger("land");
                       GloFu.playAudioInSpot(_transform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_smackdown),1);
                        currentBehaviourProperty = MADAMBEHAVIOURTYPE.FIRE_GATLING_GUN;
                    }
                    lastFrameDistance = distanceToSelf;//record last distance
                }
                else
                {
                    startCheckObjectLanded -= Time.deltaTime;
                }
            }
            //---------------

            //JUMPS BACK ON FIELD
            else if (currentBehaviour == MADAMBEHAVIOURTYPE.RAILGUN && _transform.position.y < 0.1f)
            {
                // In RAILGUN at ground height, the boss is treated as off the altar again.
                topOfAltar = false;
            }


            //IF IN FATIGUE MODE. SIMPLY RESTS THE OBJECT FOR 10 SECONDS. CONTINUES WANDERING AFTER WORDS 
            else if (currentBehaviour == MADAMBEHAVIOURTYPE.FATIGUE) 
            {
                // Fatigue keeps the boss still and on the ground, counts up to recoveryTime, and
                // then refills stamina and returns to NONE, where mainRoutine picks a new
                // behaviour.
                _rigidbody.velocity = Vector3.zero;
                if (_transform.position.y > 0.1f)
                {
                    _transform.position = new Vector3(
                    _transform.position.x,
                    0,
                    _transform.position.z);
                }
                if (timePassed >= recoveryTime)
                {
                    stamina = 36;
                    timePassed = 0;
                    currentBehaviourProperty = MADAMBEHAVIOURTYPE.NONE;
                    if (sweatEffect != null )
                    {
                        Destroy(sweatEffect.gameObject);
                    }
                }
                else
                {
                    // Re-fires the fatigue trigger whenever animator layer 1 is not already in its
                    // rest state.
                    if (anim.GetCurrentAnimatorStateInfo(1).IsName("rest") == false)
                    {
                        anim.SetTrigger("fatigue");
                    }
                    timePassed += deltaTime;
                    // The sweat emitter's particle cap shrinks with the time left, truncated to a
                    // whole number: 3.4 s remaining gives a cap of 3.
                    sweatEffect.GetComponent<ParticleSystem>().maxParticles = (int)( recoveryTime - timePassed ) ;
                }
            }
        }
        else
        {
            //stop all else until boss fight resumes
            if (currentBehaviour == MADAMBEHAVIOURTYPE.JUMPOFFPLATFORM)
            {
                // While paused, a jump in progress still finishes, using the altar-specific
                // checker for jump-on.
                checkIfObjectHasLanded();
                //do standard check
            }
            else if (currentBehaviour == MADAMBEHAVIOURTYPE.JUMPONPLATFORM)
            {
                checkIfObjectHasLandedOnAltar();
            }
            else if (currentBehaviour == MADAMBEHAVIOURTYPE.RELOADING)
            {
                _rigidbody.rotation = gatlingGun.rotation;
                if (gatlingGunScript.readyToFire)
                {
                    currentBehaviourProperty = MADAMBEHAVIOURTYPE.FIRE_GATLING_GUN;
                }
            }
            // Every state except jumping, firing and reloading is dropped on pause and replaced by
            // a jump back onto the altar.
            if (currentBehaviour != MADAMBEHAVIOURTYPE.JUMPOFFPLATFORM && 
                currentBehaviour != MADAMBEHAVIOURTYPE.JUMPONPLATFORM && 
                currentBehaviour != MADAMBEHAVIOURTYPE.FIRE_GATLING_GUN && 
                currentBehaviour != MADAMBEHAVIOURTYPE.RELOADING) 
            {
                if (sweatEffect != null)
                {
                    Destroy(sweatEffect.gameObject);
                }
                currentBehaviourProperty = MADAMBEHAVIOURTYPE.JUMPONPLATFORM;

            }
        }
        // After a fall kill, gravity and a strong downward push each frame pull the body down.
        if (killed && myKillType == Gval.KILLTYPE.FALL)
        {
            _rigidbody.useGravity = true;
            _rigidbody.AddForce(Vector3.down * 10000);
        }

    }//UPDATE

    //CHECKS IF BOSS HAS LANDED ON THE PLATFORM ONTO THE ALTAR
    void checkIfObjectHasLandedOnAltar()
    {
        //ALT METHOD OF CHECKING IF OBJECT HAS LANDED
        maximumJumpTime -= Time.deltaTime;
        // Used while the fight is on hold: measures against the altar, tumbles 15 degrees per
        // frame beyond 4 units, and applies the same three landing conditions as the jump-on
        // branch of Update.
        float distanceToSelf = Vector3.Distance(_transform.position, idleAltarPosition.position);
        if (distanceToSelf > 4)
        {
            _transform.Rotate(Vector3.up * 15, Space.Self);
        } 
        else
        {
             _transform.rotation =Quaternion.Lerp(_transform.rotation, jumpRotation, Time.deltaTime * 10);
        }
        if (startCheckObjectLanded < 0)
        {
            if (distanceToSelf < 0.12f || lastFrameDistance - distanceToSelf < 0 || maximumJumpTime < 0)
            {
                // Freezing Y and zeroing velocity before snapping to the altar's position and
                // rotation stops leftover jump momentum from carrying the boss off.
                _rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
                gatlingGunScript.reloadGatlingGun(true);
                _transform.GetComponent<Collider>().enabled = true;
                
                topOfAltar = true;
                ragdollItems[0].gameObject.SetActive(false);
                ragdollItems[1].gameObject.SetActive(false);
                currentBehaviourProperty = MADAMBEHAVIOURTYPE.FIRE_GATLING_GUN;
                _rigidbody.velocity = Vector3.zero;
                _transform.position = idleAltarPosition.position;
                _transform.rotation = idleAltarPosition.rotation;
                
                anim.SetTrigger("land");
                

            }
            lastFrameDistance = distanceToSelf;
        }
        else
        {
            startCheckObjectLanded -= Time.deltaTime;
        }
       
    }//CHECK IFOBJECT HAS LANDED ON ALTAR

    //CHECKS IF BOSS HAS LANDED OFF THE ALTAR ONTO THE GROUND
    void checkIfObjectHasLanded()
    {
        //ALT METHOD OF CHECKING IF OBJECT HAS LANDED
        maximumJumpTime -= Time.deltaTime;
        // Measures against jumpOffPosition, the ground point chosen by jumpToAltar.
        float distanceToSelf = Vector3.Distance(_transform.position, jumpOffPosition);
        if (distanceToSelf > 4)
        {
            _transform.Rotate(Vector3.up * 15, Space.Self);
        }
        else
        {
              _transform.rotation =Quaternion.Lerp(_transform.rotation, jumpRotation, Time.deltaTime * 10);
        }
        if (startCheckObjectLanded < 0)
        {
            if (distanceToSelf < 0.12f || lastFrameDistance - distanceToSelf < 0 || maximumJumpTime < 0)
            {
                // Restores ground movement physics: no gravity, heavy drag, Y position frozen, and
                // only yaw rotation allowed. These match what the CHASE setter applies.
                _rigidbody.useGravity = false;
                _rigidbody.drag = 8;
                _rigidbody.angularDrag = 5;
                _rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
                
                if( GlobalController.activeCameraShaker != null)
                {
                    GlobalController.activeCameraShaker.shakeCamera(0.30f, 2.5f, 5, 5, true, _transform);
                }
                
                _transform.GetComponent<Collider>().enabled = true;
                topOfAltar = false;
                // The landing effect is spawned rotated -90 degrees on X at the boss's position.
                Instantiate(landingBuff, _transform.position, Quaternion.Euler(-90, 0, 0));
                ragdollItems[0].gameObject.SetActive(true);
                ragdollItems[1].gameObject.SetActive(true);
                //EFFECT THE PLAYER IF THE BOSS LANDED TOO CLOSE
                if (Vector3.Distance(_transform.position, Gval.player.position) < landingEffectRadius)
                {
                    // Crash damage of 20 applies only when the player is within
                    // landingEffectRadius of the landing point.
                    Gval.playerController.UpdateHealth(-20, Gval.KILLTYPE.CRASH);
                }
                anim.SetTrigger("land");
                GloFu.playAudioInSpot(_transform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_smackdown), 1);
                // Picks CHASE or SPIN from the current health, then knocks back enemies in a
                // 7-unit circle.
                DetermineNextBehaviour();

                knockDownEnemies();               
            }
            lastFrameDistance = distanceToSelf;
        }
        else
        {
            startCheckObjectLanded -= Time.deltaTime;
        }
    }//CHECK IF_BOSS_HAS_LANDED

    //BEHAVIOUR DETERMINANT. AI LIMITED
    void DetermineNextBehaviour()
    {

            //MADAM HAS 2 BEHAVIOURS.
            //IN ATLEAST 50 PERCENT LOW HEALTH. SHE STOPS FIRING AND BECOMES A SPINNER
            //IN HIGH HEALTH SHE JUST RUNS AROUND FIRING AT THE PLAYER.
            if (objGloInf.Health > (OriginalHealth / 2))
            {
                // Health above half of OriginalHealth chases; at or below half it spins. With
                // OriginalHealth 100, health 60 gives CHASE and health 50 gives SPIN. The two
                // conditions cover every value, so a new behaviour is always set.
                currentBehaviourProperty = MADAMBEHAVIOURTYPE.CHASE;
            }
            else if (objGloInf.Health <= (OriginalHealth / 2))
            {
                currentBehaviourProperty = MADAMBEHAVIOURTYPE.SPIN;
            }
            
    }//DETERMINE NEXT BEHAVIOUR. DECIDES BETWEEN CHASE OR ATTACK CIRCLE MODE
    
    //CALLBACK FUNCTION OF KNOCKDOWN ENEMY
    private void callbackKill(ObjectGlobalInfo ogi)
    {
        // Knockback strength grows with distance from the boss and is capped at 10: an enemy 2.5
        // units away gets 2.5/5*10 = 5, while one 7 units away would get 14, clamped to 10.
        float distToMyObj = Vector3.Distance(_transform.position, ogi.myTransform.position);
        Vector3 killDirection = (ogi.myTransform.position - _transform.position).normalized;
        float newForce = Mathf.Clamp(distToMyObj / 5 * 10 , 0, 10);
        
        ogi.knockout(true, ogi.getRagdollExtraForce(), killDirection, newForce, Gval.DEATHEFFECTTYPE.PLAYERHIT);
    }//CALLBACK KILL ENEMIES

    //KNOCKDOWN ENEMY
   void knockDownEnemies()
    {
        //KNOCKDOWN CALLBACK ENEMY
        GloFu.killEnemiesWithBoost_circle(_transform.position, 7, false, Gval.GLOBALTYPE.None,callbackKill );
    }//KNOCK DOWN ENEMIS


   /// <summary>
   /// Movement forces are applied in the physics step, and none while the fight is paused or the
   /// boss is on the altar.
   /// </summary>
   void FixedUpdate()
    {

        if (!Gval.levelController.bossFightOnHold && !topOfAltar)
        {
            //not jumping or fatigue
            if (currentBehaviour == MADAMBEHAVIOURTYPE.SPIN)
            {
                // Spins at 1000 degrees per second around Y; with a 0.02 s fixed step that is 20
                // degrees per step. Inside FixedUpdate, Time.deltaTime equals the fixed step, so
                // stamina drains by 4 per second.
                _rigidbody.rotation = _rigidbody.rotation * Quaternion.Euler(0, 1000 * Time.fixedDeltaTime, 0);
                stamina -= Time.deltaTime * 4;
                //Calls the CalculateNavmeshPath() function
                CalculateNavmeshPath();
                
                if (path.corners.Length > pathIndex)
                {
                    // The pull toward the next path corner scales with the remaining offset times
                    // 0.4 times the character speed, so the boss slows as it reaches each corner.
                    _rigidbody.AddForce((new Vector3(path.corners[pathIndex].x, 0, path.corners[pathIndex].z) - transform.position) * objGloInf.myCharacterInfo.speed * 0.4f, ForceMode.Force);
                }
            }
            else if (topOfAltar == false && currentBehaviour == MADAMBEHAVIOURTYPE.CHASE)
            {
                //move towards player.
                if (firingPersonalWeapon == false)
                {
                    // Pushes forward along the boss's facing unless a shot is in progress; shoot()
                    // clears firingPersonalWeapon when it fires.
                    _rigidbody.AddRelativeForce(Vector3.forward * objGloInf.myCharacterInfo.speed, ForceMode.Force);
                }
                else
                {
                    _rigidbody.AddRelativeForce(Vector3.zero, ForceMode.Force);
                }

                // The same firing test runs in mainRoutine; both share firingInterval, so only one
                // of them triggers a given shot.
                if (playerDistance < seeDistance)
                {
                    if (firingInterval < 0 )
                    {
                        anim.SetTrigger("shoot");
                        firingInterval = objGloInf.myCharacterInfo.firingInterval;
                        firingPersonalWeapon = true;
                    }

                }//distance to player is close enough
            }//CHASE MODE IN PLAY

        }//NOT PAUSED NOR ON ALTAR

    }//FIXED UPDATE

    /// <summary>
    /// Advances pathIndex when the boss is within 1 unit of the current corner on the XZ plane.
    /// Passing the last corner forces an immediate recompute; otherwise a new path to the player is
    /// requested every 0.5 s. The -1 area mask allows every NavMesh area, and every new path
    /// restarts at corner 1.
    /// </summary>
    void CalculateNavmeshPath()
    {
        //"path" is an array of directions which if followed gets you to the destination
        navMeshUpdateInterval -= Time.deltaTime;
        if (path.corners.Length > pathIndex)
        {
            if (Vector2.Distance(new Vector2(_transform.position.x, _transform.position.z), new Vector2(path.corners[pathIndex].x, path.corners[pathIndex].z)) < 1)
            {
                pathIndex += 1;

                if (pathIndex > path.corners.Length - 1)
                {
                    navMeshUpdateInterval = -1f;
                }
            }
        }


        if( navMeshUpdateInterval < 0 && Gval.player != null )
        {
            NavMesh.CalculatePath(_transform.position, Gval.player.position, -1, path);
            navMeshUpdateInterval = 0.5f;
            pathIndex = 1;
        }
    }//CALCULATE NAVMESH PATH

    /// <summary>
    /// Polls every 0.5 s until the main controller finishes its start delay, then loops once per
    /// reactionTime. A tick does nothing while the player or boss is dead, while the fight is on
    /// hold, or while a jump is in progress.
    /// </summary>
    IEnumerator mainRoutine()
    {
        //WAIT UNTIL START DELAY WAIT IS COMPLETE
        while (Gval.mainController.GetComponent<MainController>().doneStartWait == false)
        {
            yield return wait_500ms;
        }

        while (true)
        {
            if (Gval.playerController.killed == false && killed == false && stopped == false)
            {
                if (Gval.levelController.bossFightOnHold == false && ( currentBehaviour != MADAMBEHAVIOURTYPE.JUMPONPLATFORM && currentBehaviour != MADAMBEHAVIOURTYPE.JUMPOFFPLATFORM ) )
                {
                    targetPos = Gval.playerController.shootTarget != null ? Gval.playerController.shootTarget.bounds.center :
                        Gval.player.position + Vector3.up * 0.5f;

                    // The direction is flattened to the target's height, so the sight ray runs
                    // horizontally from the boss toward the player.
                    Vector3 dir = new Vector3(Gval.player.position.x, targetPos .y, Gval.player.position.z) - new Vector3(_transform.position.x, targetPos.y, _transform.position.z);
                    ray = new Ray(new Vector3(_transform.position.x, targetPos.y, _transform.position.z), dir);

                    if (currentBehaviour == MADAMBEHAVIOURTYPE.CHASE)
                    {
                        debugSeeTarget = false;
                    }

                    // From NONE with stamina left, health decides between CHASE and SPIN; after
                    // fatigue this is how the boss resumes.
                    if (currentBehaviour == MADAMBEHAVIOURTYPE.NONE && stamina > 0)
                    {
                        DetermineNextBehaviour();
                        mainRoutineEnabled = true;

                    }
                    else if (topOfAltar == false && currentBehaviour == MADAMBEHAVIOURTYPE.CHASE)
                    {
                        playerDistance = Vector3.Distance(Gval.player.position, _transform.position);
                        RaycastHit hit;
                        // Any hit within the player's distance means something blocks the view.
                        // The boss then switches the AIMover to path-finding toward targetPos,
                        // once, guarded by myAction.
                        if (Physics.Raycast(ray, out hit, playerDistance, targetingMask))
                        {
                            debugSeeTarget = false;
                            if (myAction != Gval.CURRENTACTION.GOTPATHTARGET)
                            {
                                _aiMover.stopMovement(false, false);
                                _aiMover.startPathFindRoutine(targetPos, Gval.MOVEMENTRESPONSE.PATHTARGETING);
                                _aiMover.changeDirectTargetStatus(false, null, false);
                                myAction = Gval.CURRENTACTION.GOTPATHTARGET;
                            }

                        }
                        else
                        {
                            debugSeeTarget = true;
                            //no obstruction
                            //GIVE TARGET POSITION TO TARGET
                            if (_aiMover.hasDirectTarget == false && _aiMover.avoid == false)
                            {
                                _aiMover.stopMovement(false, false);
                                _aiMover.changeDirectTargetStatus(true, Gval.player, true);
                                myAction = Gval.CURRENTACTION.GOTDIRECTTARGET;
                            }

                        }

                        //FIRING ON SIGHT.
                        if (playerDistance < seeDistance)
                        {
                            if (firingInterval < 0)
                            {
                                anim.SetTrigger("shoot");
                                firingInterval = objGloInf.myCharacterInfo.firingInterval;
                                firingPersonalWeapon = true;
                            }
                        }//PLAYER ON SIGHT

                        //ELIMINATE STAMINA. ON END OF STAMINA.
                        stamina--;
                        if (stamina <= 0)
                        {
                            currentBehaviourProperty = MADAMBEHAVIOURTYPE.FATIGUE;
                        }



                    }//ON TOP OF THE PLATFORM || NORMAL CHASING BEHAVIOUR
                    else if (killed)
                    {
                        reset();
                    }
                }
            }//KILLED
            yield return wait_reactionTime;
        }//ROUTINE
    }//MAIN ROUTINE



    //AI UTIL ANIMATION CALLBACKS-------------------------------------
    //STARTS TO STAND UP FROM TAKE DMG FACEDOWN
    public void standingAgain()
    {
        //PROPER ANIMATION CALLBACKS ANCHORS TO START
        anim.SetLayerWeight(2, 0);
        // Clears the weight on animator layer 2 that the TAKE_DMG setter raised to 1, then sends
        // the boss back to the altar with full stamina.
        currentBehaviourProperty = MADAMBEHAVIOURTYPE.JUMPONPLATFORM;
        stamina = 36f;
        timePassed = 0;
    }//AFTER STANDING UP.RESUMES NORMAL BEHAVIOUR
    //CALLBACK ANIMATION EVENT TO SHOOT PROJECTILE
    public void shoot()
    {
        //ANIM CALLBACK WEAPON
        
        GloFu.playAudioInSpot(weapon.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_fireweapon_generalshot_01), 1);

        // The player direction is flattened to the player's height before it is compared with the
        // boss's forward vector, and a projectile spawns only if the angle is inside
        // weaponFiringArch degrees.
        Vector3 forwardVec = Gval.player.position - new Vector3(_transform.position.x, Gval.player.position.y, _transform.position.z);
        float angle = Vector3.Angle(forwardVec, _transform.forward);
        if (angle < objGloInf.myCharacterInfo.weaponFiringArch)
        {
            
            //SPAWED PROJECTILE
            Transform proj = Instantiate(projectile , weapon.position, Quaternion.identity);
            //ADD AIM
            Vector3 shootTargetPos = Gval.playerController.shootTarget != null ? Gval.playerController.shootTarget.bounds.center : Gval.player.position + Vector3.up * 0.5f;
            Vector3 aim = shootTargetPos - weapon.position;
            proj.GetComponent<ProjectileController>().fireProjectile(aim, dispersion);
            

            // A large backward force gives the boss visible recoil from each shot.
            _rigidbody.AddRelativeForce(Vector3.back * 200000, ForceMode.Force);
            if (stamina <= 0)
            {
                currentBehaviourProperty = MADAMBEHAVIOURTYPE.FATIGUE;
            }
        }// CHECK IF PLAYER IS WITHIN SHOOTING VIEW
        
        // Cleared whether or not a projectile spawned, so the chase push in FixedUpdate resumes.
        firingPersonalWeapon = false;

    }//SHOOT CALLBACK

    /// <summary>
    /// Called with the gatling gun's firing outcome. RELOADING is written straight to the field,
    /// bypassing the setter, so movement and audio are not reset; Update then waits for
    /// readyToFire. OUTOFAMMO starts the jump off the altar. Any other mode only plays recoil.
    /// </summary>
    public void gatlingGunFiringResult( GatlingGun.FIRINGMODE mode )
    {

        timePassed = 0;
        if (mode == GatlingGun.FIRINGMODE.RELOADING)
        {
            currentBehaviour = MADAMBEHAVIOURTYPE.RELOADING;
        }
        else if (mode == GatlingGun.FIRINGMODE.OUTOFAMMO)
        {
            currentBehaviourProperty = MADAMBEHAVIOURTYPE.JUMPOFFPLATFORM;
        }
        else
        {
            anim.SetTrigger("gatling_recoil");
        }

    }//DETERMINES BYTE DECISION AFTER FIRING FROM THE GATLING GUN

    public void endOfTakeDmg()
    {
        //TO STANDING AGAIN
    }//ARRIVE AT STANDING AGAIN

    /// <summary>
    /// Launches the jump that the setter prepared, by state: JUMPONPLATFORM lands on the altar,
    /// JUMPOFFPLATFORM lands toward the player. Both launch on a 45-degree ballistic arc, restore
    /// the pre-launch rotation, disable the collider for the flight, level the pitch, and reset the
    /// landing-distance sentinel.
    /// </summary>
    public void jumpToAltar()
    {
        _rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;

        //RISING FROM GROUND
        if (currentBehaviour == MADAMBEHAVIOURTYPE.JUMPONPLATFORM)
        {
            _rigidbody.drag = 0;
            _rigidbody.angularDrag = 0;

            // Zeroing velocity first means the launch VelocityChange is not added on top of
            // whatever motion the boss already had.
            _rigidbody.velocity = Vector3.zero;
            float flightTime;
            Quaternion originalRotation = _transform.rotation;
            fireProjectile_arcFixedAngle(
                 /*new targetPos*/ idleAltarPosition.position,
            /* velocity of target */Vector3.zero,
            /*firing angle*/    45.0f,
            /*out flightTime*/  out flightTime,
            //applyForce
            true);

            _transform.rotation = originalRotation;
            _transform.GetComponent<Collider>().enabled = false;
            _transform.localEulerAngles = new Vector3(0, _transform.localEulerAngles.y, _transform.localEulerAngles.z);
            lastFrameDistance = 555;
            jumpRotation = Quaternion.LookRotation( idleAltarPosition.forward);

        }
        //FALLING FROM CIELING
        else if (currentBehaviour == MADAMBEHAVIOURTYPE.JUMPOFFPLATFORM)
        {
            _rigidbody.drag = 0;
            _rigidbody.angularDrag = 0;
            _rigidbody.velocity = Vector3.zero;//keep movement from compounding
            float flightTime;
            Quaternion originalRotation = _transform.rotation;

            Vector3 myPos = new Vector3(_transform.position.x, 2.5f, _transform.position.z);
            Vector3 tpos = Gval.playerController.shootTarget != null ? Gval.playerController.shootTarget.bounds.center : Gval.player.position + Vector3.up * 0.5f;
            Ray ray = new Ray(myPos, tpos - myPos);
            Debug.DrawRay(myPos, (tpos - myPos) * 10, Color.red, 5);
            bool can_jump_on_platform_edge = false;
            // A ray from 2.5 units above the boss's XZ position toward the player's target point.
            // If the first thing it hits within 25 units is the player or a killcheck object, the
            // boss may land right on the player.
            if (Physics.Raycast(ray, out hit, 25, jumpTargetMask))
            {
                if (hit.transform.CompareTag("Player") || hit.transform.CompareTag("killcheck"))
                {
                    can_jump_on_platform_edge = true;
                }
            }
            if (can_jump_on_platform_edge)
            {

                jumpOffPosition = Gval.player.position;
            }
            else
            {
                // Otherwise the boss lands 15 units toward the player: with the player 30 units
                // away at the same height, it lands halfway between them.
                jumpOffPosition = _transform.position + (Gval.player.position - _transform.position).normalized * 15;
            }

            fireProjectile_arcFixedAngle(
                 /*new targetPos*/ jumpOffPosition,
             /* velocity of target */Vector3.zero,
             /*firing angle*/    45.0f,
             /*out flightTime*/  out flightTime,
             //applyForce
             true);
            _transform.rotation = originalRotation;
            _transform.GetComponent<Collider>().enabled = false;
            _transform.localEulerAngles = new Vector3(0, _transform.localEulerAngles.y, _transform.localEulerAngles.z);
            lastFrameDistance = 555;
            // Landing facing points along the line from the player toward the boss's launch spot,
            // projected to y 0.
            jumpRotation = Quaternion.LookRotation(new Vector3( _transform.position.x, 0, _transform.position.z) - Gval.player.position);

            Debug.DrawLine(jumpOffPosition, jumpOffPosition + Vector3.up * 10, Color.blue, 10);

        }

    }//CALL MISCILLANOUS ANIMATIONS TO MAKE BOSS JUMP ON TOP OF PLATFORM or FALL TO THE GROUND
    // RESETTODEFAULT
    public void reset()
    {
        // Stops every coroutine on this component, including mainRoutine, so the boss stops
        // deciding until something restarts it.
        StopAllCoroutines();
        mainRoutineEnabled = false;
    } 
    //MOVEMENT RESPONSE
    public void movementResponse( Gval.MOVEMENTRESPONSE resp )
    {
        // A FELL response from the AIMover turns the boss into a ragdoll with half the usual extra
        // force, unless it is already dead.
        if( resp == Gval.MOVEMENTRESPONSE.FELL && killed == false )
        {
            knockOutObject(true,objGloInf.myCharacterInfo.RagdollExtraForce / 2, Vector3.down,1, true,false,Gval.DEATHEFFECTTYPE.NONE);
        }
    }//RESPONSE AFTER MOVING BASED ON AIMOVER
    //update health
    public void UpdateHealth(int dec)
    {
        // dec is added, so negative values damage. Death logic runs only on the first drop to 0 or
        // below, guarded by killed; the HP bar updates on every call.
        objGloInf.Health += dec;
        if (objGloInf.Health <= 0 && killed == false)
        {
            if (Gval.levelController.GetComponent<RandomWavesSpawner>() != null)
            {
                Gval.levelController.GetComponent<RandomWavesSpawner>().spawnAnimals = false;
            }

            Vector3 specialEffectPosition = _transform.position;

            killed = true;
            // Trailing children named "arrow(Clone)" are detached before the ragdoll swap, so they
            // are not destroyed along with this object.
            while(_transform.GetChild(_transform.childCount-1).name == "arrow(Clone)"){
                _transform.GetChild(_transform.childCount-1).parent = null;//remove the arrow from the parent hierarchy,converting it to independent object,this would prevent it from destroying with this object itself
            }
            Transform newRagDoll = ObjectToRagdoll.TurnObjectToRagdollNoDisable(_transform, null, Vector3.down, true);//ORIG
            // The level's boss reference is switched to the ragdoll's spine, so level code follows
            // the body after death.
            Gval.levelController.theBoss = newRagDoll.GetComponent<ObjectGlobalInfo>().spine;
            GloFu.blowOffItems(ragdollItems, false);
            GloFu.playAudioInSpot(_transform.position, objGloInf.myCharacterInfo.deathClips, 1);
            GloFu.stopActions = true;
            GloFu.challengeCompletionAndKeyUpdate(_transform, specialEffectPosition, Gval.CHALLENGETYPE.DefeatDesertBoss);
        }

        // The HP bar gets current health divided by the character info health, for example 30 /
        // 100 = 0.3.
        Gval.mainCamScript.icons.setBossHp(objGloInf.Health / objGloInf.myCharacterInfo.health);

    }//UPDATE HEALTH
    //knockoutobject
    public void knockOutObject(bool playeffect, float extraRagdollForce, Vector3 forceDirection, float collisionForce, bool playAudio, bool showCombo, Gval.DEATHEFFECTTYPE dType)
    {
        // Caps the collision force at 600.
        if (collisionForce > 600)
        {
            collisionForce = 600;
        }
        if (playeffect)
        {
            GloFu.playAnimatorEffect( dType, -1, "none", 
            new Vector3( _transform.position.x , 1 , _transform.position.z ));
        }
        if (objGloInf.myCharacterInfo.deathClips.Length > 0)
        {
            GloFu.playAudioInSpot(_transform.position, ResLoad.instance.returnAudioFile(objGloInf.myCharacterInfo.deathClips[0]), 1);
        }
        // Ragdoll force is forceDirection times (1 + extraRagdollForce times a random value
        // between half of collisionForce and all of it). With collisionForce 1 and extra force 10
        // the factor falls between 6 and 11. A random death cry is picked from the whole array.
        ObjectToRagdoll.TurnObjectToRagdoll(_transform, forceDirection * (1 + extraRagdollForce * Random.Range(collisionForce - collisionForce / 2, collisionForce)), objGloInf.myCharacterInfo.deathCries[Random.Range(0, objGloInf.myCharacterInfo.deathCries.Length)], null);
    }//KNOCK OUT THE OBJECT

    private void OnDestroy()
    {
        // Removes the boss from the active-enemies list and drops the static event handler added
        // in Awake.
        ResLoad.instance.updateActiveEnemiesList(objGloInf, false);
        MainController.HandleEnemyCommanderMessage -= new MainController.EnemyCommander(HandleEnemyCommanderMessage);
    }

    public void HandleEnemyCommanderMessage(Gval.ENEMYCOMMAND command, float effect)
    {
        // Inactive bosses ignore commands; FEAR only counts toward the score's boost tally and
        // does not change behaviour.
        if( objGloInf.active == false )
        {
            return;
        }
        switch (command)
        {
            case Gval.ENEMYCOMMAND.FEAR:
                ScoreCounter.instance.boostEnemiesAffected += 1;
                break;
        }//COMMANDS BASED FROM ENEMY COMMAND OBJECT

    }//ENEMY BASED COMMANDS


    
    /// <summary>
    /// Only Player-tagged contacts are handled. Because the setter acts only when the state
    /// actually changes, repeat collisions while already in TAKE_DMG do not apply the setter's 10
    /// damage again.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        //bounces off the player
        if (collision.transform.CompareTag("Player") )
        {
            ObjectGlobalInfo objGloInfo = collision.transform.GetComponent<ObjectGlobalInfo>();
            // A ghost or horseshoe contact damages the boss at once, whatever its current state.
            if (objGloInfo != null && (objGloInfo.globalType == Gval.GLOBALTYPE.PlayerGhost || objGloInfo.globalType == Gval.GLOBALTYPE.Horseshoe))
            {
                currentBehaviourProperty = MADAMBEHAVIOURTYPE.TAKE_DMG;
            }
            else if (currentBehaviour == MADAMBEHAVIOURTYPE.SPIN && !Gval.playerController.invulnerable)
            {
                // A spinning boss hurts a vulnerable player for 10, unless the player is already
                // in an uncontrolled spin, and then tries to send them flying away from the boss.
                if (Gval.playerController.moveFlagCheck(Gval.MovementMode.UncontrolledSpin) == false)
                {
                    Gval.playerController.UpdateHealth(-10, Gval.KILLTYPE.PUSHOBJECT);
                }
                Gval.playerController.trySendFlying((Gval.player.position - _transform.position).normalized, 5000, 0.5f);

                
            }
            else if (Gval.playerController.invulnerable && currentBehaviour != MADAMBEHAVIOURTYPE.TAKE_DMG)
            {
                //effect player if invulnerable
                Vector3 forceToApply = (_transform.position - Gval.player.position).normalized * 5000;
                // An invulnerable player knocks the boss back with an impulse, stuns it into
                // TAKE_DMG, and gets pushed back in turn.
                _rigidbody.AddForce(forceToApply, ForceMode.Impulse);
                //get damaged and stun supressed enemy
                currentBehaviourProperty = MADAMBEHAVIOURTYPE.TAKE_DMG;
                spinCollider.SetActive(false); //unsetactive spin collider
                _rigidbody.angularDrag = 5;
                PushPlayer();
            }
            else
            {

                // Any other player contact, such as during CHASE, also knocks the boss back,
                // damages it through TAKE_DMG, and pushes the player.
                Vector3 forceToApply = (_transform.position - Gval.player.position).normalized * 5000;

                _rigidbody.AddForce(forceToApply, ForceMode.Impulse);
                
                currentBehaviourProperty = MADAMBEHAVIOURTYPE.TAKE_DMG;
                PushPlayer();
            }
        }
    }//ON PLAYER COLLISION

    void PushPlayer()
    {
        //push back and cook the player
        float vel = Gval.playerController.myRigidbody.velocity.magnitude;
        // The player's speed is capped at 1.5 before it is scaled. The impulse is mass times speed
        // times 10 times drag: mass 1, speed 3 capped to 1.5, and drag 2 give 30. Setting the
        // Boost component's generalEndTime to 0 happens first.
        if (vel > 1.5f)
        {
            vel = 1.5f;
        }
        Gval.playerController.GetComponent<Boost>().generalEndTime = 0;
        Gval.playerController.myRigidbody.AddForce((Gval.player.position - _transform.position).normalized * Gval.playerController.myRigidbody.mass * vel * 10 * Gval.playerController.myRigidbody.drag, ForceMode.Impulse);
    }//PUSH PALYER after hitting one

    /// <summary>
    /// Runs after physics and animation each frame. It zeroes velocity during fatigue, flattens the
    /// boss to y 0 on the ground in NONE or CHASE, pins it to the altar in NONE, and snaps any
    /// height below 0.1, including negative values, to exactly 0.
    /// </summary>
    void LateUpdate()
    {
        if (currentBehaviour == MADAMBEHAVIOURTYPE.FATIGUE)
        {
            // IN FATIGUE MODE.
            _rigidbody.velocity = Vector3.zero;
        }
        else
        {
            if ((currentBehaviour == MADAMBEHAVIOURTYPE.NONE && topOfAltar == false) ||
            currentBehaviour == MADAMBEHAVIOURTYPE.CHASE)
            {
                _transform.position = new Vector3(
                _transform.position.x,
                0,
                _transform.position.z);
            }
            else if (currentBehaviour == MADAMBEHAVIOURTYPE.NONE && topOfAltar == true)
            {
                _transform.position = idleAltarPosition.position;
            }
            if (_transform.position.y < 0.1f)
            {
                _transform.position = new Vector3(
                    _transform.position.x,
                    0,
                    _transform.position.z);
            }

        }
    }//late updates
    

    //FIREPROJECTILE THAT FIRES THE BOSS AT HIS TARGET
    public Vector3 fireProjectile_arcFixedAngle( Vector3 target , Vector3 targetVelocity  ,  float angle
                                                ,out float flightTime                                 ,bool applyForce )
    {
        // Distance measured by grabbing X and Z components of target vectors
        float d = Vector2.Distance(new Vector2(_transform.position.x , _transform.position.z) , new Vector2( target.x , target.z) ) ;
        // Rearrange formula to solve for velocity at given angle and distance using angle Theta
        float v = Mathf.Sqrt(-0.5f * Physics.gravity.y * d * d / (d * Mathf.Tan(angle * Mathf.Deg2Rad) - target.y + _transform.position.y));
        // Time to target would be distance / velocity
        float time = (d / v);

        // Lead the target calculation
        Vector3 targetLeadPosition = target + targetVelocity * time;

        // The lead loop refines the aim for a moving target over 4 passes; callers in this class
        // pass Vector3.zero, so the lead equals the target.
        if (targetVelocity != Vector3.zero)
        {
            for (int i = 0; i < 4; i++)
            {
                d = Vector2.Distance(new Vector2(_transform.position.x, _transform.position.z), new Vector2(targetLeadPosition.x, targetLeadPosition.z));
                v = Mathf.Sqrt(-0.5f * Physics.gravity.y * d * d / (d * Mathf.Tan(angle * Mathf.Deg2Rad) - targetLeadPosition.y + _transform.position.y));
                time = (d / v);
                targetLeadPosition = target + targetVelocity * time;
            }
        }

        //CAPTURE
        flightTime = time;
        //CALCULATE FORCE TO APPLY
        float forwardForce = Mathf.Tan(angle * Mathf.Deg2Rad) * v;
        // Launch speed is the length of the horizontal and vertical components, applied as a
        // velocity change along local Z after the pitch below.
        float force = Mathf.Sqrt(v * v + forwardForce * forwardForce);

        
      
        // Rotate projectile to face target
        _transform.LookAt(targetLeadPosition);
        
        // A negative X rotation tilts the nose up by angle degrees, keeping the yaw LookAt chose
        // and zeroing roll.
        _transform.rotation = Quaternion.Euler(-angle, _transform.rotation.eulerAngles.y, 0);
        

        if (applyForce)       
        {
            // Apply calculated force value
            if (!float.IsNaN(force))
            {               
                // When the target lies above the angle's line (h greater than d·tanθ), the square
                // root is of a negative value, force is NaN, and no launch happens.
                _rigidbody.AddRelativeForce(0, 0, force, ForceMode.VelocityChange);
            }
        }

        return targetLeadPosition;

    }//CALCULATE THINGS BASED ON OUR FIRING ANGLE

    //FIRE PROJECTILE BASED ON DISTANCE FIXED SPEED
    public Vector3 fireProjectile_arcFixedSpeed( Vector3 target , Vector3 targetVelocity ,out float flightTime, bool applyForce )
    {        
        // Calculate how long it would take projectile to reach target currently
        float distance = (Vector2.Distance(new Vector2(_transform.position.x , _transform.position.z) , new Vector2(target.x, target.z) )) / jumpSpeed;

        // Lead the target buy displacing its position by its velocity multiplied by estimated time to target
        Vector3 targetLeadPosition = target + targetVelocity * distance;


		//GET ANGLE HORIZONTALLY ABOUT VERTICAL WITH FIXED JUMP SPEED. IF FIRING DIRECTLY WITH ENEMY'S ANTIGRAV
		//PUSH FORCE, YOU SIMPLY ADD SPEED TO BOSS' Z AXIS SPEED PROPERTY
        float angle = arcFixedSpeed_angleLow( jumpSpeed, _transform.position , targetLeadPosition );
		
		
		//TIMETRAVEL BASED FROM OPPOSITE AND ADJACENT. OPPOSITE IS THE DISTANCE FROM THE DIRECTION/HEIGHT. ADJACENT IS DISTANCE OF PROJECTILE FROM SELF
        float flighttime = arcTravelTime( jumpSpeed,  angle , _transform.position, targetLeadPosition);


        // Lead The target further if target has a velocity
	    if( targetVelocity != Vector3.zero )
	    {
		    for( int i = 0 ; i < 3 ; i ++ )
		    {		
			    targetLeadPosition = target + targetVelocity * flighttime;
			    angle = arcFixedSpeed_angleLow(jumpSpeed , _transform.position , targetLeadPosition);
			    flighttime = arcTravelTime(  jumpSpeed , angle , _transform.position, target);
		     }
	    }
        //CAPTURE THE COMPUTED FINAL LEAD POSITION. ANGLE AND TRAVELTIME. TO BE USED TO MOVE THE MISSILE
		//THE NEW LEAD POSITION IS WHERE THE BOSS WOULD FIRE AT.
          
        Vector3 newLeadPosition = targetLeadPosition;
        float newAngle = angle;
        flightTime = flighttime;
		
		//BASED ON THE PROVIDED ANGLE FROM THE CALCULATION OF AN ARC IF THERE IS ONE. OTHERWISE APPLY FOWARD FORCE AND FORGET ABOUT IT
        if( float.IsNaN( angle ) || angle < -40 * Mathf.Deg2Rad || angle > 90 * Mathf.Deg2Rad )
        {
			
			//REPEAT ORIGINAL CALCULATION BUT CHANGING FROM LOW TO HIGH
            Vector3 slightLeadPosition = target + targetVelocity * distance * 4;
            float slightAngle = arcFixedSpeed_angleHigh(jumpSpeed , _transform.position , slightLeadPosition );
            float slightFlightTime = arcTravelTime(jumpSpeed , slightAngle , _transform.position , target );
            if( targetVelocity != Vector3.zero )
	        {
		        for( int i = 0 ; i < 5 ; i ++ )
		        {
			        slightLeadPosition = target + targetVelocity * slightFlightTime;
			        slightAngle = arcFixedSpeed_angleHigh(jumpSpeed , _transform.position , slightLeadPosition );
			        slightFlightTime = arcTravelTime(jumpSpeed , slightAngle , _transform.position , target );
		        }
	        }

            //VERIFY THAT NEW FORMULA IS GOOD. THEN REPOSITION SAID CALCULATION
            if (!float.IsNaN(slightAngle) && slightAngle > -40 * Mathf.Deg2Rad && slightAngle < 90 * Mathf.Deg2Rad)
            {
                newLeadPosition = slightLeadPosition;
                newAngle = slightAngle;
                flightTime = slightFlightTime;
            }
			else
			{
                newLeadPosition = target;
                newAngle = 40 * Mathf.Deg2Rad;
                flightTime = 0;
			}
			
        }//OUTSIDE OF THE REQUIRED ARC BOUNDS
		

        // Rotate projectile to face target
        _transform.LookAt(newLeadPosition);

        // newAngle is in radians and is converted to degrees for the Euler pitch.
        _transform.rotation = Quaternion.Euler(-(newAngle * Mathf.Rad2Deg), _transform.rotation.eulerAngles.y, 0);

        // Apply calculated force value
        if ( applyForce )
        {          
                _rigidbody.AddRelativeForce(0, 0, jumpSpeed, ForceMode.VelocityChange);
        }
        return newLeadPosition;


    }//FIRE PROJECTILE BASED ON DISTANCE FIXED SPEED


    // arcFixedSpeed_angleHigh
    private float arcFixedSpeed_angleHigh( float speed, Vector3 start, Vector3 target)
    {
        float g = -Physics.gravity.y;
        float v = speed;
        float d = Vector2.Distance(new Vector2(start.x, start.z), new Vector2(target.x, target.z));
        float h = target.y - start.y;

        //if G + V* (V^2 - 2*G*H)^0.5 <= 0 there's no arc abnormal
        float angle = Mathf.Atan((v * v + Mathf.Sqrt(v * v * v * v - g * (g * d * d + 2 * v * v * h))) / (g * d));

        return angle;
    }//HIGHANGLE

    //arcFixedSpped_angleLow
    public float arcFixedSpeed_angleLow(float speed, Vector3 start, Vector3 target)
    {

        float g = -Physics.gravity.y;
        float v = speed;
        float d = Vector2.Distance(new Vector2(start.x, start.z), new Vector2(target.x, target.z));
        float h = target.y - start.y;

        // if G + V* (V^2 - 2*G*H)^0.5 <= 0 there's no arc abnormal
        float angle = Mathf.Atan((v * v - Mathf.Sqrt(v * v * v * v - g * (g * d * d + 2 * v * v * h))) / (g * d));

        return angle;

    }//LOW PROJECTILE ARC

    //ArcTravel time
    public float arcTravelTime(float speed ,float angle , Vector3 start , Vector3 target)
    {
        float g = -Physics.gravity.y;


        float time = (speed * Mathf.Sin(angle) + Mathf.Sqrt(speed * Mathf.Sin(angle) * speed * Mathf.Sin(angle) + 2 * g * (start.y - target.y))) / g;
        return time;
    }//ARC TRAVEL TIME

    //CalculateInterceptPath
    public Vector3 calcIntercept_ArcFixedSpeed_low(Vector3 myStart , Vector3 targetPos , Vector3 targetVel , float mySpeed , int maxIters , out float flightTime , out float angle )
    {
        //INITIAL CALCULATION
        float distance = (Vector2.Distance(new Vector2(myStart.x, myStart.z), new Vector2(targetPos.x, targetPos.z))) /mySpeed;
        Vector3 targetLeadPosition = targetPos + targetVel * distance;
        float _angle = arcFixedSpeed_angleLow( mySpeed, myStart , targetLeadPosition);
        float flighttime = arcTravelTime( mySpeed, _angle, myStart,targetLeadPosition);

        //SECONDARY CALCULATION
        
        if (targetVel != Vector3.zero)
        {
            for (int i = 0; i < maxIters; i++)
            {
                targetLeadPosition = targetPos + targetVel * flighttime;
		        _angle = arcFixedSpeed_angleLow(mySpeed , myStart , targetLeadPosition);
		        flighttime = arcTravelTime( mySpeed , _angle , myStart, targetPos);
            }
        }


        angle = _angle;
        flightTime = flighttime;
        return targetLeadPosition;
    }//CALCULATE INTERCEPT PTH IF MOVING

    //BEHAVIOUR SWITCH. SETS UP PHYSICS, AUDIO AND ANIMATION FOR THE NEW BEHAVIOUR
    public MADAMBEHAVIOURTYPE currentBehaviourProperty
    {
        get
        {
            return currentBehaviour;
        }
        set
        {
            if (value != currentBehaviour)
            {
                currentBehaviour = value;
                // Common reset for every new state: stop the AIMover, silence and clear the
                // looping audio, and turn off the spin hitbox.
                _aiMover.stopMovement(true, true);
                _audioSource.Stop();
                _audioSource.clip = null;
                spinCollider.SetActive(false);
                if (currentBehaviour == MADAMBEHAVIOURTYPE.TAKE_DMG)
                {
                    // Damage entry: clears the player's targetForce, removes the sweat effect,
                    // disables the AIMover, scores a knockout, raises animator layer 2, and takes
                    // 10 health, which can kill the boss through UpdateHealth.
                    Gval.playerController.targetForce = 0;
                    if (sweatEffect != null)
                    {
                        Destroy(sweatEffect.gameObject);
                    }
                    GloFu.playAudioInSpot(_transform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_boss_madam_gethit), 1);
                    _aiMover.enabled = false;
                    ScoreCounter.instance.updateTimePool(ScoreCounter.TimeAddition.KnockoutNoBoost, 0);
                    takingDmg = true;
                    takingDmgTime = 0.01f;
                    anim.SetLayerWeight(2, 1);
                    UpdateHealth(-10);
                    anim.SetTrigger("take_dmg");
                }
                else if (currentBehaviour == MADAMBEHAVIOURTYPE.JUMPOFFPLATFORM)
                {
                    GloFu.playAudioInSpot(_transform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_jump), 1);
                    _aiMover.enabled = false;
                    // Jump-off entry: stops the gatling gun, enables gravity with no drag, and
                    // resets the landing sentinel, the 1 s grace period and the 8 s timeout, so
                    // the landing checks in Update start fresh.
                    gatlingGunScript.setFiringMode(false);
                    _rigidbody.useGravity = true;
                    _rigidbody.drag = 0;
                    _rigidbody.angularDrag = 0;
                    anim.SetTrigger("jump");
                    lastFrameDistance = 555;
                    startCheckObjectLanded = 1f;
                    maximumJumpTime = 8f;
                }
                else if (currentBehaviour == MADAMBEHAVIOURTYPE.JUMPONPLATFORM)
                {
                    // Jump-on entry: the same jump preparation without touching the gatling gun.
                    GloFu.playAudioInSpot(_transform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_jump), 1);
                    _aiMover.enabled = false;
                    _rigidbody.useGravity = true;
                    _rigidbody.drag = 0;
                    _rigidbody.angularDrag = 0;
                    anim.SetTrigger("jump");
                    lastFrameDistance = 555;
                    startCheckObjectLanded = 1f;
                    maximumJumpTime = 8f;
                }
                else if (currentBehaviour == MADAMBEHAVIOURTYPE.CHASE)
                {
                    // Ground chase setup: the AIMover steers, gravity is off, drag is heavy, and Y
                    // position plus X/Z rotation are frozen so the boss only slides and turns.
                    _aiMover.enabled = true;
                    _rigidbody.useGravity = false;
                    _rigidbody.drag = 8;
                    _rigidbody.angularDrag = 5;
                    _rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
                }
                else if (currentBehaviour == MADAMBEHAVIOURTYPE.FIRE_GATLING_GUN)
                {
                    gatlingGunScript.setFiringMode(true);
                }
                else if (currentBehaviour == MADAMBEHAVIOURTYPE.SPIN)
                {
                    // Spin setup: enables the hitbox, forces an immediate path recompute from
                    // corner 1, plays the spin loop, and leaves angular drag at 0. Entering the
                    // spin costs 2 stamina.
                    spinCollider.SetActive(true);
                    navMeshUpdateInterval = -1f;
                    pathIndex = 1;
                    _audioSource.clip = ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_boss_madam_spin);
                    _audioSource.Play();
                    _aiMover.enabled = false;
                    _rigidbody.useGravity = false;
                    _rigidbody.drag = 8;
                    _rigidbody.angularDrag = 0;
                    anim.SetTrigger("start_spin");
                    stamina -= 2;
                }
                else if (currentBehaviour == MADAMBEHAVIOURTYPE.FATIGUE)
                {
                    // Fatigue setup restarts the recovery clock and attaches a sweat effect to the
                    // head, which Update later shrinks and destroys.
                    timePassed = 0;
                    _audioSource.clip = ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_boss_madam_fatigue);
                    _audioSource.Play();
                    _aiMover.enabled = false;
                    _rigidbody.useGravity = false;
                    _rigidbody.drag = 8;
                    _rigidbody.angularDrag = 5;
                    anim.SetFloat("walkspeed", 0);
                    anim.SetTrigger("fatigue");
                    sweatEffect = Instantiate(ResLoad.instance.effAssets.bossSweatEffect, objGloInf.head.position, Quaternion.Euler(-90, 0, 0));
                    sweatEffect.SetParent(objGloInf.head);
                }
                else if (currentBehaviour == MADAMBEHAVIOURTYPE.NONE)
                {
                    // NONE restores the grounded physics settings and leaves the next choice to
                    // mainRoutine.
                    _rigidbody.useGravity = false;
                    _rigidbody.drag = 8;
                    _rigidbody.angularDrag = 5;
                    spinCollider.SetActive(false);
                }
            }
        }
    }//CURRENT BEHAVIOUR PROPERTY
}
}//NAME SPACE
