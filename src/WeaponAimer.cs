/*
 * Drives an enemy weapon through three steps. checkFiringSolution decides whether a shot is
 * allowed, checking ammo, the firing arc and allies in the line of fire. fireProjectile claims or
 * spawns a projectile and either launches it at once or parks it in the throwing hand, and the
 * animation-driven throwProjectile later launches a held one. calculateAndFire is the shared
 * launch step: it picks the ballistic method by travel type, fires spread copies, spends ammo and
 * re-rolls the prediction mode. firedProjectile is the state shared by these calls and is cleared
 * after every launch, while Update runs a reload timer that refills ammo.
 */
using UnityEngine;

public class WeaponAimer : MonoBehaviour
{
    public Transform weapon;
    [Tooltip("Set if multiple projectiles is fired at once")]
    public Transform[] multifireWeapons;
    public float angleD;
    public GameObject muzzleBlast;
    /// <summary>
    /// One clip is picked at random for each launch; an empty array plays no sound.
    /// </summary>
    public ResLoad.SOUNDEFFCLIPS[] firingSounds;
    /// <summary>
    /// Set at runtime only; SHOOT_SPREAD makes every launch also fire one copy from each
    /// multifireWeapons point.
    /// </summary>
    [System.NonSerialized]
    public Gval.ATTACKTYPE attackType;
    [Tooltip("Set if projectile needs to be held in hand before throw")]
    public bool waitForFiringCommand;
    public Transform throwingHand;
    public Transform projectile;
    /// <summary>
    /// Re-rolled after every launch (a coin flip, or forced false under the charm boost), so the
    /// inspector value only governs the first shot.
    /// </summary>
    public bool useAdvancedPredict;

    [System.NonSerialized]
    public bool hasMuzzleBlast = false;
    private float angle;
    private LayerMask friendlyFireMask;
    private Gval.GLOBALTYPE myType;

    //Reloading
    public int ammo = 555;
    public float reloadTime = 2f;
    public Vector3 bulletFiringOffset = Vector3.zero;
    public float arcAngle = 45f;
    /// <summary>
    /// Maximum horizontal angle in degrees between the weapon's forward and the target; Awake
    /// overwrites it from character info when that is present.
    /// </summary>
    public float firingArch = 70f;

    /// <summary>
    /// Holds the projectile claimed by fireProjectile until it is launched or removed; it stays
    /// non-null while a projectile waits in the hand.
    /// </summary>
    [System.NonSerialized]
    public Transform firedProjectile;
    ProjectileController.TravelType travelType;
    /// <summary>
    /// Awake copies ammo into this field, so the inspector value of ammo is the magazine size that
    /// reloading restores.
    /// </summary>
    public int ammoMax = 555;
    /// <summary>
    /// Counts down from reloadTime while reloading; Awake zeroes it.
    /// </summary>
    public float currentReloadTime = 2f;
    public bool reloading = false;
    [System.NonSerialized]
    public bool canFire = true;
    Animator weaponAnimator;
    bool hasAnimation;
    Enemy enemyScript;
    Transform myTransform;

    void Awake()
    {
        myTransform = transform;

        if (GetComponent<ObjectGlobalInfo>().myCharacterInfo != null)
        {
            firingArch = GetComponent<ObjectGlobalInfo>().myCharacterInfo.weaponFiringArch;
            dispersion = GetComponent<ObjectGlobalInfo>().myCharacterInfo.weaponDispersion;
        }
        
        if (muzzleBlast != null)
            hasMuzzleBlast = true;
        else
            hasMuzzleBlast = false;

        if (hasMuzzleBlast)
            muzzleBlast.SetActive(false);
        if (weapon.GetComponent<Collider>() != null)
            weapon.GetComponent<Collider>().enabled = false;

        // The mask holds only the "Enemy" layer, so the friendly-fire raycast detects allied
        // enemies and nothing else.
        friendlyFireMask = (LayerMask)(1 << LayerMask.NameToLayer("Enemy"));
        currentReloadTime = 0;
        ammoMax = ammo;
        if (weapon.GetComponent<Animator>() != null)
        {
            weaponAnimator = weapon.GetComponent<Animator>();
            hasAnimation = true;
        }

        enemyScript = GetComponent<Enemy>();
        
    }

    void Start()
    {
    }

    void Update()
    {
        // Example: with reloadTime 2 at 60 fps the countdown takes about 120 frames, and then ammo
        // jumps back to ammoMax in one step.
        if (reloading)
        {
            currentReloadTime -= Time.deltaTime;
            if (currentReloadTime <= 0)
            {
                ammo = (ammoMax);
                reloading = false;
            }
        }
    }

    public void reload()
    {
        // Calling reload while a reload is already running restarts the countdown from the full
        // reloadTime.
        currentReloadTime = reloadTime;
        reloading = true;
        if (hasAnimation)
            weaponAnimator.SetTrigger("reload");
    }
    public void showMuzzleBlast()
    {
        //Show muzzle blast
        if (hasMuzzleBlast)
            GloFu.playOneInstanceEffect(ResLoad.EspecialEffects.ToonBang02PS, muzzleBlast.transform.position, muzzleBlast.transform.forward);
    }

    public FIRINGSTATUS checkFiringSolution(Vector3 targetPosition, Vector3 targetVelocity, Transform shooter)
    {
        //Check if this is players firing if so firingstraight at players position not ahead of it

        //Out off ammo?
        if (ammo <= 0)
        {
            return FIRINGSTATUS.OUTOFAMMO;
        }

        //Get angle towards target, 
        Vector3 towardsEnemyVector = targetPosition - new Vector3(myTransform.position.x, targetPosition.y, myTransform.position.z);
        // towardsEnemyVector uses the target's height at both ends, so only the horizontal bearing
        // counts; a target directly to the side gives 90, which fails the default arch of 70.
        angle = Vector3.Angle(towardsEnemyVector, myTransform.forward);

        if (Mathf.Abs(angle) > firingArch)
        {
            return FIRINGSTATUS.NOANGLE;
        }

        bool friendlyFirePossibleAndTargetsPlayer = false;

        // When the shooter's instance ID matches the player's shootTarget, the friendly-fire ray
        // check below is skipped.
        if (Gval.playerController.shootTarget != null && shooter.GetInstanceID() == Gval.playerController.shootTarget.GetInstanceID())
        {
            friendlyFirePossibleAndTargetsPlayer = true;
        }

        //Check friendlyfire, add more difficulty by variating accuracy
        Vector3 firingPosition = targetPosition;

        //Advanced prediction method
        if (useAdvancedPredict)
        {
            //Advanced Firing method from targetVelocity
            float shotSpeed = projectile.GetComponent<ProjectileController>().speed;
            // travelTime starts as distance over projectile speed, for example 20 units at speed
            // 40 gives 0.5, and is passed by ref to the predictor.
            float travelTime = Vector3.Distance(targetPosition, myTransform.position) / shotSpeed;
            firingPosition = GloFu.return_fireProjectile_linear_predict_position(targetPosition, targetVelocity, myTransform, shotSpeed, ref travelTime);
        }
        else
        {
            //Simple prediction method
            Vector3 shotPosition = weapon.TransformPoint(Vector3.forward + bulletFiringOffset);

            firingPosition =
            GloFu.FirstOrderIntercept
           (shotPosition,
             Vector3.zero,
            projectile.GetComponent<ProjectileController>().speed,
             targetPosition,
             targetVelocity
             );
        }

        //Friendly firing
        if (GlobalController.friendlyFire && (!friendlyFirePossibleAndTargetsPlayer))
        {
            // The friendly-fire ray points at the predicted aim point rather than at the target's
            // current position.
            towardsEnemyVector = firingPosition - myTransform.position;
            RaycastHit hit;
            // The ray starts at the weapon's x and z but at the target's height, and it runs 15
            // units, so only allies within that distance can block the shot.
            Ray ray = new Ray(new Vector3(weapon.position.x, targetPosition.y, weapon.position.z), towardsEnemyVector);
            if (Physics.Raycast(ray, out hit, 15f, friendlyFireMask))
            {
                // Example: with EnemyFriendlyFireChance 30, rolls from 31 to 99 (69 of the 100
                // outcomes) block the shot, and rolls from 0 to 30 fire anyway.
                if (UnityEngine.Random.Range(0, 100) > Gval.levelController.EnemyFriendlyFireChance)
                    return FIRINGSTATUS.FRIENDLYLOS;
            }
        }
        // firingPosition only steers the friendly-fire ray; the launch works out its own aim in
        // calculateAndFire.
        return FIRINGSTATUS.ABLETOFIRE;
    }
    /// <summary>
    /// Base spread for flat shots; Awake overwrites it from character info, and each shot
    /// multiplies it by dispersionAdjust and by the boost factor.
    /// </summary>
    float dispersion = 10;
    [System.NonSerialized]
    public float dispersionAdjust = 1f;

    public void fireProjectile(Vector3 targetPosition, Vector3 targetVelocity, Transform shooter, int extraweaponId)
    {
        //Show muzzle blast
        showMuzzleBlast();
        // An extraweaponId of 0 fires from the main weapon, and a value n greater than 0 uses
        // multifireWeapons[n - 1], so n must not exceed that array's length.
        Vector3 firingPosition = weapon.TransformPoint(Vector3.forward + bulletFiringOffset);
        if (extraweaponId > 0)
            firingPosition = multifireWeapons[extraweaponId - 1].TransformPoint(Vector3.forward + bulletFiringOffset);


        //Instantiate projectile
        bool useDefaultMethod = projectile.GetComponent<ProjectileController>().sticky;
        //Try to get projectile from pool
        if (!useDefaultMethod)
        {
            // Only non-sticky projectiles reach this block. Whatever is still held is released
            // first, and removeAnyHoldOnProjectiles also nulls firedProjectile. Sticky ones skip
            // the pool and come from Instantiate, unless firedProjectile is still set.
            if (throwingHand != null && throwingHand.childCount > 0)
            {
                removeAnyHoldOnProjectiles();
            }

            firedProjectile = ResLoad.instance.returnUnusedProjectile(projectile.GetComponent<ObjectGlobalInfo>().globalType);
            if (firedProjectile != null)
            {
                firedProjectile.position = firingPosition;
            }
        }

        //If there was no projectile to claim, instantiate a new one to fire
        if (firedProjectile == null)
            firedProjectile = Instantiate(projectile, firingPosition, Quaternion.identity);
        //Deffine shoot type
        ProjectileController firedProjectileScript = firedProjectile.GetComponent<ProjectileController>();

        firedProjectileScript.shootType = useAdvancedPredict ? ProjectileController.ShootType.Predict : ProjectileController.ShootType.Basic;
        firedProjectileScript.shotBy = shooter;
        // The multiplier is applied to the claimed instance's current speed, not to the prefab's
        // value.
        firedProjectileScript.speed *= Gval.randomEventManager.projectileSpeedIncrease;

        if (!waitForFiringCommand)
            calculateAndFire(firedProjectile, targetPosition, targetVelocity);
        else
        {
            // Without a throwingHand, the projectile stays at the muzzle point unlaunched until
            // throwProjectile runs; with a hand, collisions are turned off while it is carried.
            if (throwingHand != null)
            {
                firedProjectile.GetComponent<Rigidbody>().detectCollisions = false;
                firedProjectile.position = throwingHand.position;
                firedProjectile.SetParent(throwingHand);
            }
        }

        if (hasAnimation)
            weaponAnimator.SetTrigger("attack");
    }

    /// <summary>
    /// Both callers pass firedProjectile, which this method also reads directly to get the
    /// controller and then clears at the end.
    /// </summary>
    void calculateAndFire(Transform instantiatedProjectile, Vector3 targetPos, Vector3 targetVelocity)
    {
        //Play firing sound
        if (firingSounds.Length > 0)
        {
            ResLoad.SOUNDEFFCLIPS chosenSound = firingSounds[UnityEngine.Random.Range(0, firingSounds.Length)];
            GloFu.playAudioInSpot(instantiatedProjectile.position, chosenSound, 0.6f, false);
        }

        //Get reference of projectile controller script attached to the instantiated projectile
        ProjectileController projectileScript = firedProjectile.GetComponent<ProjectileController>();

        ProjectileController.TravelType travelType = projectileScript.travelType;
        //Fire projectiles depending on their travel types (flat, arcing fixed speed, arcing fixed angle)
        if (travelType == ProjectileController.TravelType.Linear)
        {
            //Try to spread fire projectiles, aim FirstOrderIntercept for better accuracy
            if (useAdvancedPredict)
            {
                float calcSpeed;
                // Example: dispersion 10 with dispersionAdjust 1.5 gives a spread of 15; under the
                // charm boost the factor is 0, so the shot has no spread.
                float appliedDispersion = (dispersion * dispersionAdjust) * returnBoostAffectedDispersionValue();
                projectileScript.fireProjectile_linear_predict(targetPos, targetVelocity, out calcSpeed, true, appliedDispersion);
            }
            else
            {
                Vector3 FOIPosition = GloFu.FirstOrderIntercept(
                   instantiatedProjectile.position,
                           Vector3.zero,
                           projectile.GetComponent<ProjectileController>().speed,
                           targetPos,
                           targetVelocity
                           );

                float appliedDispersion = (dispersion * dispersionAdjust) * returnBoostAffectedDispersionValue();

                // The direction passed is the unnormalized vector from the projectile's position
                // to the intercept point.
                projectileScript.fireProjectile(FOIPosition - new Vector3(instantiatedProjectile.position.x, instantiatedProjectile.position.y, instantiatedProjectile.position.z), appliedDispersion);
            }
        }
        //Fire arcing projectiles
        else if (travelType == ProjectileController.TravelType.Arc_fixedSpeed)
        {
            //variables for arcing integrity
            float calcSpeed;

            if (useAdvancedPredict)
            {
                projectileScript.fireProjectile_arcFixedSpeed_predict(targetPos, targetVelocity, out calcSpeed, true);
            }
            else
            {
                projectileScript.fireProjectile_arcFixedSpeed(targetPos, targetVelocity, out calcSpeed, true);
            }
        }
        else if (travelType == ProjectileController.TravelType.Arc_fixedAngle)
        {
            float calcSpeed;

            if (useAdvancedPredict)
            {
                projectileScript.fireProjectile_arcFixedAngle_snapshot(targetPos, targetVelocity, arcAngle, out calcSpeed, true);
            }
            else
            {
                projectileScript.fireProjectile_arcFixedAngle(targetPos, targetVelocity, arcAngle, out calcSpeed, true);
            }
        }

        //Support for multifiring weapons attacktype is multishot
        if (attackType == Gval.ATTACKTYPE.SHOOT_SPREAD)
        {
            // Each copy is a clone of the launched projectile placed at a multifire point. It
            // takes the main rotation turned by that point's local yaw (local y of 15 sends it 15
            // degrees further right) and is fired along its forward with no spread.
            int chosenSpread = multifireWeapons.Length;

            for (int i = 0; i < chosenSpread; i++)
            {
                Transform spreadFirePositionTransform = multifireWeapons[i];
                Transform instantiatedProjectile2 = Instantiate(instantiatedProjectile, spreadFirePositionTransform.position, Quaternion.identity);
                ProjectileController projectileScript2 = instantiatedProjectile2.GetComponent<ProjectileController>();
                Quaternion rotationModifier = instantiatedProjectile.rotation * Quaternion.Euler(0, spreadFirePositionTransform.localEulerAngles.y, 0);
                instantiatedProjectile2.rotation = rotationModifier;
                projectileScript2.fireProjectile(instantiatedProjectile2.forward, 0);
            }
        }
        //reduce ammo by one
        ammo--;
        // Only one ammo is spent per launch, however many spread copies fly; clearing
        // firedProjectile here makes lightUp and throwProjectile ignore the projectile from now
        // on.
        firedProjectile = null;

        // statics, number of thrown / shot projectiles
        ScoreCounter.instance.analytic.num_projectilesShot++;

        // The charm boost pins the next shot to simple prediction; otherwise Range(0, 2) returns 0
        // or 1, a coin flip for the next shot's mode.
        if (enemyScript != null && enemyScript.activeBoostEffect == Gval.GLOBALTYPE.Boost_general_charm)
        {
            useAdvancedPredict = false;
            return;
        }

        // This mode takes effect on the next call to checkFiringSolution and fireProjectile.
        if (UnityEngine.Random.Range(0, 2) == 1)
        {
            useAdvancedPredict = true;
        }
        else
        {
            useAdvancedPredict = false;
        }
    }

    float returnBoostAffectedDispersionValue()
    {
        // A factor of 0 removes all spread while the charm boost is active; otherwise spread is
        // applied in full.
        if (enemyScript != null && enemyScript.activeBoostEffect == Gval.GLOBALTYPE.Boost_general_charm)
        {
            return 0f;
        }

        return 1f;
    }

    /// <summary>
    /// Acts only while a projectile is claimed, and that projectile must carry an ignite component.
    /// </summary>
    public void lightUp()
    {
        //Enables ignite on a projectile after a delay (prevents the projectile to ignite when in hand)
        if (firedProjectile != null)
            firedProjectile.GetComponent<ignite>().igniteEnabled = true;
    }

    public void weaponFired()
    {
        if(enemyScript != null)
            enemyScript.anim.SetLayerWeight(2, 0);//Disable layer 2 down (reload layer)
    }

    //Called by animation event throwProjectile
    public void throwProjectile()
    {
        // Does nothing when no projectile is claimed, for example after removeAnyHoldOnProjectiles
        // has run.
        if (firedProjectile != null)
        {
            //Unparent firing projectile from throwing hand
            if (throwingHand != null)
            {
                (firedProjectile.GetComponent<Rigidbody>()).isKinematic = false;
                // After unparenting, the scale is forced to Vector3.one whatever the hand's scale
                // was.
                firedProjectile.SetParent(null);
                firedProjectile.localScale = Vector3.one;
            }
            //Calculate target position
            Vector3 targetPosition;
            Vector3 targetVelocity = Vector3.zero;
            //AIaim
            if (enemyScript != null)
            {
                // An AI shooter takes its target from Enemy; arcing shots then aim at height 0.1
                // instead of the target's own height.
                targetPosition = enemyScript.getTargetPos(out targetVelocity);
                //Mute vertical position
                if (firedProjectile.GetComponent<ProjectileController>().travelType != ProjectileController.TravelType.Linear)
                {
                    targetPosition.y = 0.1f;//Projectiles go somewhat off hold, adjust firing otherwise
                }
            }
            //Target player
            else
            {
                //Default firing position and velocity
                targetPosition = Gval.player.position;
                // Without an Enemy component the player is the target; flat shots aim at the
                // centre of the shootTarget bounds, or half a unit above the player when there is
                // none.
                targetVelocity = Gval.playerController.myRigidbody.velocity;

                //Shoot custom target if set
                if (firedProjectile.GetComponent<ProjectileController>().travelType == ProjectileController.TravelType.Linear)
                    targetPosition = (Gval.playerController.shootTarget != null) ? Gval.playerController.shootTarget.bounds.center : Gval.player.position + Vector3.up * 0.5f;
            }

            calculateAndFire(firedProjectile, targetPosition, targetVelocity);
        }
    }

    /// <summary>
    /// Releases the claimed projectile and every child of throwingHand, sending each back to the
    /// pool or destroying it; with nothing held, both parts fall through.
    /// </summary>
    public void removeAnyHoldOnProjectiles()
    {
        if (firedProjectile != null)
        {
            firedProjectile.SetParent(null, true);

            ObjectGlobalInfo projectileInfo = firedProjectile.GetComponent<ObjectGlobalInfo>();
            projectileInfo.destroyOrReturnToPool();
            firedProjectile = null;
        }

        //Remove projectiles on hand if attack animation is interrupted
        if (throwingHand != null)
        {
            int loops = throwingHand.childCount;
            // The loop runs backwards because each SetParent(null) takes a child off the hand and
            // shifts the indices after it.
            for (int i = loops - 1; i >= 0; i--)
            {
                Transform bulletOnHand = throwingHand.GetChild(i);
                bulletOnHand.SetParent(null, true);

                //Rigidbody fix using animation, adding it back
                Rigidbody bulletOnHandPhysics = bulletOnHand.GetComponent<Rigidbody>();
                if (bulletOnHandPhysics != null)
                    bulletOnHandPhysics.isKinematic = false;

                //Return the object back to pool if possible and destroy if not
                ObjectGlobalInfo projectileInfo = bulletOnHand.GetComponent<ObjectGlobalInfo>();
                if (projectileInfo != null)
                {
                    projectileInfo.destroyOrReturnToPool();
                }
                else
                {
                    Destroy(bulletOnHand.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// checkFiringSolution never returns FIRED; it returns the first failed check in the order
    /// ammo, angle, friendly fire, and ABLETOFIRE when all checks pass.
    /// </summary>
    public enum FIRINGSTATUS { FIRED, OUTOFAMMO, FRIENDLYLOS, NOANGLE, ABLETOFIRE }
}
