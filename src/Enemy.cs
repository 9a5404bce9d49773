/*
 * Standard AI enemy (hunters and other foot soldiers), usually pooled. It walks with its AIMover:
 * straight at the target while it can see it, along a computed route while it can't, and stops
 * within shooting distance (melee types run all the way). Within weaponReach it attacks every
 * firingInterval seconds: ranged types through the WeaponAimer (thrown weapons are launched by
 * the "shoot" animation), melee types swing, berserk/charge types start their EnemyBoost. The
 * target is the player, or while charmed the nearest other enemy. Enemies that come out of hiding
 * first walk to the nearest camp point and cannot be attacked until they are there.
 * Crashing into the player, thrown rocks, traps, vehicles and projectiles knock it out into a
 * ragdoll, which returns it to the pool; ObjectGlobalInfo calls the pool hooks.
 */
using System.Collections;
using UnityEngine;

public class Enemy : MonoBehaviour, ObjectGlobalInfo.IKillableEnemy, ObjectGlobalInfo.IBoostEffectEnemy
{
    /// <summary>
    /// These are the layers the line-of-sight ray can hit. A hit on anything whose root differs
    /// from the target's root counts as a blocked view.
    /// </summary>
    public LayerMask targetingMask;
    public Transform[] ragdollItems;
    /// <summary>
    /// This only guards against knockouts from player contact in OnCollisionEnter. Rocks, arrows,
    /// vehicles, traps and projectiles still knock the enemy out.
    /// </summary>
    public bool invulnerability;

    [System.NonSerialized]
    public AIMover aiMover;
    [System.NonSerialized]
    public Animator anim;
    [System.NonSerialized]
    public Rigidbody myRigidbody;
    [System.NonSerialized]
    public ObjectGlobalInfo objGloInf;
    /// <summary>
    /// seeDistance, firingInterval and the two enter-arena flags are reloaded from the character
    /// info by resetValues on every pool reactivation.
    /// </summary>
    [System.NonSerialized]
    public float seeDistance = 30f;
    [System.NonSerialized]
    public float firingInterval = 1f;
    /// <summary>
    /// This holds the distance to the current target, measured every frame in mainRoutine. It goes
    /// back to 555 on each reset, before the first measurement.
    /// </summary>
    [System.NonSerialized]
    public float targetDistance = 555f;
    [System.NonSerialized]
    public Gval.GLOBALTYPE activeBoostEffect;
    [System.NonSerialized]
    public bool enterArenaFromHide;
    [System.NonSerialized]
    public bool enterArenaFromOpen;

    Transform myTransform;
    WeaponAimer myAimer;
    EnemyBoost enemyBoost;
    Gval.ATTACKTYPE attackType;
    /// <summary>
    /// reactionTime and weaponReach are read once in Awake and are not reloaded on pool reuse.
    /// </summary>
    float reactionTime = 1f;
    float weaponReach = 30f;
    float firingTimer;
    float boostEffectLeft;
    Transform charmTarget;
    /// <summary>
    /// This is saved the first time a boost recolors the model, so endBoostEffect can restore the
    /// model's own shader even after several boosts.
    /// </summary>
    Shader originalShader;
    bool seeTarget;
    bool killed;
    /// <summary>
    /// This becomes true after Unity's Start. Reactivation calls ObjectStart only once Start has
    /// run, so an object reactivated before its first Start does not begin mainRoutine twice.
    /// </summary>
    bool started;
    Gval.CURRENTACTION myAction;

    /// <summary>
    /// A single cached wait object is shared by all enemies for the startup polling, so no new one
    /// is allocated on each poll.
    /// </summary>
    static WaitForSeconds wait_500ms = new WaitForSeconds(0.5f);

    void Awake()
    {
        myTransform = transform;
        aiMover = GetComponent<AIMover>();
        anim = GetComponentInChildren<Animator>();
        myRigidbody = GetComponent<Rigidbody>();
        objGloInf = GetComponent<ObjectGlobalInfo>();
        myAimer = GetComponent<WeaponAimer>();
        enemyBoost = GetComponent<EnemyBoost>();

        // Awake requires an ObjectGlobalInfo with character info on the same object. The attack
        // type is handed to the aimer so it fires in the matching mode.
        CharacterInfoAsset info = objGloInf.myCharacterInfo;
        reactionTime = info.reactionTime;
        weaponReach = info.weaponReach;
        attackType = info.attackType;
        if (myAimer != null)
        {
            myAimer.attackType = attackType;
        }
        resetValues();
    }

    /// <summary>
    /// This brings back every per-life value: target, boost state, enter-arena flags and current
    /// action. It runs from Awake and on each pool reactivation.
    /// </summary>
    void resetValues()
    {
        CharacterInfoAsset info = objGloInf.myCharacterInfo;
        seeDistance = info.seeDistance;
        firingInterval = info.firingInterval;
        enterArenaFromHide = info.enterArenaFromHide;
        enterArenaFromOpen = info.enterArenaFromOpen;
        activeBoostEffect = Gval.GLOBALTYPE.None;
        boostEffectLeft = 0f;
        charmTarget = null;
        seeTarget = false;
        killed = false;
        targetDistance = 555f;
        myAction = Gval.CURRENTACTION.NONE;
    }

    void Start()
    {
        started = true;
        ObjectStart();
    }

    void ObjectStart()
    {
        // ObjectStart runs from Start and again on every reactivation, so this check keeps the
        // enemy from appearing twice in the active list.
        if (!ResLoad.instance.activeEnemies.Contains(objGloInf))
        {
            ResLoad.instance.updateActiveEnemiesList(objGloInf, true);
        }
        aiMover.myAIMoverRespond = movementResponse;
        aiMover.enabled = true;
        // Stopping all coroutines first guarantees that only one mainRoutine loop runs per enemy.
        StopAllCoroutines();
        StartCoroutine(mainRoutine());
    }

    void OnEnable()
    {
        // The enemy listens for commander messages only while enabled, so pooled enemies that are
        // inactive ignore fear commands.
        MainController.HandleEnemyCommanderMessage += HandleEnemyCommanderMessage;
    }

    void OnDisable()
    {
        MainController.HandleEnemyCommanderMessage -= HandleEnemyCommanderMessage;
    }

    void OnDestroy()
    {
        if (ResLoad.instance != null)
        {
            ResLoad.instance.activeEnemies.Remove(objGloInf);
        }
    }

    public void ObjectGlobalInfo_reactivate()
    {
        gameObject.SetActive(true);
        enabled = true;
        resetValues();
        // A reused enemy gets full health, zero velocity and its base speed before its AI
        // restarts.
        objGloInf.Health = objGloInf.myCharacterInfo.health;
        myRigidbody.velocity = Vector3.zero;
        myRigidbody.angularVelocity = Vector3.zero;
        aiMover.speed = objGloInf.myCharacterInfo.speed;
        aiMover.reset(true);
        if (started)
        {
            ObjectStart();
        }
    }

    public void ObjectGlobalInfo_returnToPool()
    {
        StopAllCoroutines();
        ResLoad.instance.activeEnemies.Remove(objGloInf);
        aiMover.reset(true);
        if (myAimer != null)
        {
            myAimer.removeAnyHoldOnProjectiles();
        }
        // The enemy is parked off-screen, along the vertical axis at the value from
        // getOutSideScreenSpot, and then deactivated.
        myTransform.position = Vector3.up * ResLoad.instance.getOutSideScreenSpot();
        gameObject.SetActive(false);
    }

    IEnumerator mainRoutine()
    {
        // The routine waits, polling every half second, until the level's start wait is over. It
        // then waits a random delay of up to reactionTime, so enemies don't all act on the same
        // frame.
        while (!Gval.mainContScript.doneStartWait)
        {
            yield return wait_500ms;
        }
        yield return new WaitForSeconds(Random.Range(0f, reactionTime));

        // An entering enemy walks straight to the nearest camp point and gives up after 10
        // seconds. The flags are then cleared whether or not it arrived, which makes it vulnerable
        // to player contact again.
        if (enterArenaFromHide || enterArenaFromOpen)
        {
            Transform camp = nearestCampPoint();
            if (camp != null)
            {
                aiMover.changeDirectTargetStatus(true, camp, false);
                float timeOut = 10f;
                while (aiMover.hasDirectTarget && timeOut > 0f)
                {
                    timeOut -= Time.deltaTime;
                    yield return null;
                }
            }
            enterArenaFromHide = false;
            enterArenaFromOpen = false;
            aiMover.changeDirectTargetStatus(false);
        }

        float thinkTimer = 0f;
        while (true)
        {
            Transform target = getTarget();
            if (target != null)
            {
                // The distance is refreshed every frame, because Update uses it for the
                // weapon-reach check.
                targetDistance = Vector3.Distance(target.position, myTransform.position);
            }
            thinkTimer -= Time.deltaTime;
            // Decisions are made once every reactionTime seconds. With reactionTime 1, think runs
            // about once per second, while Update keeps aiming and firing every frame.
            if (thinkTimer <= 0f)
            {
                thinkTimer = reactionTime;
                if (enabled && target != null && !killed && !Gval.playerController.killed && !isFeared()
                    && !Gval.levelController.bossFightOnHold)
                {
                    think(target);
                }
            }
            yield return null;
        }
    }

    void think(Transform target)
    {
        // For ranged attackers, keepDistance is 60% of weaponReach; with weaponReach 30 the enemy
        // stops at 18 units. Melee, charge and berserk types close to within 1 unit.
        seeTarget = targetDistance < seeDistance && lineOfSight(target);
        if (seeTarget)
        {
            bool melee = attackType == Gval.ATTACKTYPE.HIT || attackType == Gval.ATTACKTYPE.CHARGE || attackType == Gval.ATTACKTYPE.BERSERK;
            float keepDistance = melee ? 1f : weaponReach * 0.6f;
            if (targetDistance > keepDistance)
            {
                // A direct chase starts only if none is running and the mover is not avoiding an
                // obstacle, so it is not restarted on every think.
                if (!aiMover.hasDirectTarget && !aiMover.avoid)
                {
                    aiMover.stopMovement(false, false);
                    aiMover.changeDirectTargetStatus(true, target, true);
                    myAction = Gval.CURRENTACTION.GOTDIRECTTARGET;
                }
            }
            else if (aiMover.moveForward)
            {
                aiMover.stopMovement(false, true);
                myAction = Gval.CURRENTACTION.NONE;
            }
        }
        else if (myAction != Gval.CURRENTACTION.GOTPATHTARGET || !aiMover.moveForward)
        {
            aiMover.changeDirectTargetStatus(false);
            aiMover.startPathFindRoutine(target.position, Gval.MOVEMENTRESPONSE.PATHTARGETING);
            myAction = Gval.CURRENTACTION.GOTPATHTARGET;
        }
    }

    void Update()
    {
        if (anim != null)
        {
            Vector3 v = myRigidbody.velocity;
            v.y = 0f;
            anim.SetFloat("walkspeed", v.magnitude);
        }
        // The boost timer counts down even while the enemy can't attack. When it expires, the fear
        // or charm state ends.
        if (boostEffectLeft > 0f)
        {
            boostEffectLeft -= Time.deltaTime;
            if (boostEffectLeft <= 0f)
            {
                endBoostEffect();
            }
        }
        // Attacks need seeTarget, which is only refreshed by think. Between thinks, the result of
        // the last line-of-sight check is used.
        if (killed || isFeared() || !seeTarget || Gval.levelController.bossFightOnHold || Gval.playerController.killed)
        {
            return;
        }

        Transform target = getTarget();
        // The enemy turns toward the target only while it stands still. It turns at a rate of 5
        // per second toward the target direction and ignores a near-zero horizontal offset.
        if (target != null && !aiMover.moveForward)
        {
            Vector3 dir = target.position - myTransform.position;
            dir.y = 0f;
            if (dir.sqrMagnitude > 0.01f)
            {
                myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(dir), Time.deltaTime * 5f);
            }
        }

        firingTimer += Time.deltaTime;
        // The interval is divided by the FireRate modifier applied to a base of 1. With
        // firingInterval 1 and a returned 2, the enemy fires every 0.5 seconds.
        float interval = firingInterval / GloFu.modifyGlobalAttribute(Gval.AttributeModifierType.FireRate, 1f);
        if (targetDistance < weaponReach && firingTimer >= interval)
        {
            firingTimer = 0f;
            attack();
        }
    }

    /// <summary>
    /// HIT types only play the "shoot" animation. Charge and berserk types start their EnemyBoost,
    /// or fall back to the animation when they have none. All other types fire through the aimer.
    /// </summary>
    void attack()
    {
        switch (attackType)
        {
            case Gval.ATTACKTYPE.HIT:
                if (anim != null)
                {
                    anim.SetTrigger("shoot");
                }
                break;
            case Gval.ATTACKTYPE.BERSERK:
            case Gval.ATTACKTYPE.CHARGE:
                if (enemyBoost != null)
                {
                    enemyBoost.enableBoost(attackType);
                }
                else if (anim != null)
                {
                    anim.SetTrigger("shoot");
                }
                break;
            default:
                fireWeapon();
                break;
        }
    }

    void fireWeapon()
    {
        if (myAimer == null)
        {
            return;
        }
        Vector3 targetVelocity;
        Vector3 targetPos = getTargetPos(out targetVelocity);
        WeaponAimer.FIRINGSTATUS status = myAimer.checkFiringSolution(targetPos, targetVelocity, myTransform);
        if (status == WeaponAimer.FIRINGSTATUS.ABLETOFIRE)
        {
            myAimer.fireProjectile(targetPos, targetVelocity, myTransform, 0);
            // The shoot animation plays unless the type is SHOOT_NOANIMATION. The exception is
            // when the aimer waits for a firing command, in which case the animation still plays.
            if (anim != null && (myAimer.waitForFiringCommand || attackType != Gval.ATTACKTYPE.SHOOT_NOANIMATION))
            {
                anim.SetTrigger("shoot");
            }
        }
        else if (status == WeaponAimer.FIRINGSTATUS.OUTOFAMMO && !myAimer.reloading)
        {
            myAimer.reload();
            if (anim != null)
            {
                anim.SetLayerWeight(2, 1f);
            }
        }
    }

    /// <summary>
    /// Any active boost except charm counts as fear. This stops thinking and attacking until the
    /// timer runs out.
    /// </summary>
    bool isFeared()
    {
        return boostEffectLeft > 0f && activeBoostEffect != Gval.GLOBALTYPE.Boost_general_charm;
    }

    Transform getTarget()
    {
        if (activeBoostEffect == Gval.GLOBALTYPE.Boost_general_charm)
        {
            // The charm target is kept until it is destroyed or deactivated, and only then looked
            // up again. If no other target is found, the player is used.
            if (charmTarget == null || !charmTarget.gameObject.activeInHierarchy)
            {
                charmTarget = GloFu.returnNearestTarget(myTransform, 0);
            }
            if (charmTarget != null)
            {
                return charmTarget;
            }
        }
        return Gval.player;
    }

    public Vector3 getTargetPos(out Vector3 targetVelocity)
    {
        Transform target = getTarget();
        // For a non-player target, the enemy aims half a unit above its position and leads it by
        // its rigidbody velocity. For the player, it aims at the shootTarget bounds center when
        // one is set.
        if (target != null && target != Gval.player)
        {
            Rigidbody rb = target.GetComponent<Rigidbody>();
            targetVelocity = rb != null ? rb.velocity : Vector3.zero;
            return target.position + Vector3.up * 0.5f;
        }
        targetVelocity = Gval.playerController.myRigidbody.velocity;
        return Gval.playerController.shootTarget != null ? Gval.playerController.shootTarget.bounds.center : Gval.player.position + Vector3.up * 0.5f;
    }

    bool lineOfSight(Transform target)
    {
        Vector3 eye = myTransform.position + Vector3.up * 0.5f;
        Vector3 dir = target.position + Vector3.up * 0.5f - eye;
        RaycastHit hit;
        // If the ray hits nothing on targetingMask, the view counts as clear. Otherwise the first
        // hit must belong to the target's own hierarchy.
        if (!Physics.Raycast(new Ray(eye, dir), out hit, dir.magnitude, targetingMask))
        {
            return true;
        }
        return hit.transform.root == target.root;
    }

    Transform nearestCampPoint()
    {
        Transform[] camps = Gval.levelController.campPointsInOrder;
        Transform best = null;
        float minDist = float.MaxValue;
        for (int i = 0; camps != null && i < camps.Length; i++)
        {
            float dist = Vector3.Distance(camps[i].position, myTransform.position);
            // Camp points within 1 unit are skipped, so an enemy already at a camp picks another
            // one. The result is null when there are no camp points.
            if (dist < minDist && dist > 1f)
            {
                minDist = dist;
                best = camps[i];
            }
        }
        return best;
    }

    public void movementResponse(Gval.MOVEMENTRESPONSE resp)
    {
        // Falling knocks the enemy out downward without an effect. Any other response clears the
        // current action, so the next think plans again.
        if (resp == Gval.MOVEMENTRESPONSE.FELL && !killed)
        {
            objGloInf.knockout(false, 0f, Vector3.down, 1f, Gval.DEATHEFFECTTYPE.NONE);
            return;
        }
        myAction = Gval.CURRENTACTION.NONE;
    }

    public void HandleEnemyCommanderMessage(Gval.ENEMYCOMMAND command, float effect)
    {
        // Only FEAR commands are handled, and never for an enemy that is already knocked out.
        if (command != Gval.ENEMYCOMMAND.FEAR || killed)
        {
            return;
        }
        ScoreCounter.instance.boostEnemiesAffected++;
        startBoostEffect(Gval.GLOBALTYPE.Boost_fear, effect, new Color(1f, 0.376f, 0.376f));
        aiMover.reset(true);
    }

    /// <summary>
    /// General fear and charm are handled here and return true. Any other boost returns false and
    /// changes nothing.
    /// </summary>
    bool ObjectGlobalInfo.IBoostEffectEnemy.handleBoostEffect(Gval.GLOBALTYPE boost, Transform sender, float effect, float extraValue)
    {
        switch (boost)
        {
            case Gval.GLOBALTYPE.Boost_general_fear:
                ScoreCounter.instance.boostGeneralEnemiesAffected++;
                startBoostEffect(boost, effect, new Color(1f, 0.376f, 0.376f));
                aiMover.reset(true);
                return true;
            case Gval.GLOBALTYPE.Boost_general_charm:
                ScoreCounter.instance.boostGeneralEnemiesAffected++;
                startBoostEffect(boost, effect, new Color(0.62f, 1f, 1f));
                charmTarget = null;
                myAction = Gval.CURRENTACTION.NONE;
                aiMover.stopMovement(false, true);
                return true;
        }
        return false;
    }

    Gval.GLOBALTYPE ObjectGlobalInfo.IBoostEffectEnemy.getActiveBoostEffect()
    {
        return activeBoostEffect;
    }

    /// <summary>
    /// A new boost overwrites the previous one and restarts the timer with the new duration. The
    /// outline color shows which boost is active.
    /// </summary>
    void startBoostEffect(Gval.GLOBALTYPE boost, float duration, Color outline)
    {
        activeBoostEffect = boost;
        boostEffectLeft = duration;
        if (objGloInf.myModel != null)
        {
            if (originalShader == null)
            {
                originalShader = objGloInf.myModel.material.shader;
            }
            ResLoad.instance.changeOutlineShader(objGloInf.myModel.material, outline);
        }
    }

    /// <summary>
    /// This restores the saved shader, clears the charm target and action, and stops movement, so
    /// the next think starts fresh.
    /// </summary>
    void endBoostEffect()
    {
        boostEffectLeft = 0f;
        activeBoostEffect = Gval.GLOBALTYPE.None;
        charmTarget = null;
        myAction = Gval.CURRENTACTION.NONE;
        if (objGloInf.myModel != null && originalShader != null)
        {
            objGloInf.myModel.material.shader = originalShader;
        }
        aiMover.stopMovement(false, true);
    }

    /// <summary>
    /// Squashed flat (slam boosts): the hit counts for the challenges of boostType when
    /// updateChallenges is set, and the enemy is knocked out, pressed down into the ground.
    /// </summary>
    public void flattenObject(Gval.GLOBALTYPE boostType, bool updateChallenges = true)
    {
        // Knocked-out or inactive enemies ignore the squash, so one slam can't count twice.
        if (killed || !objGloInf.active)
        {
            return;
        }
        if (updateChallenges)
        {
            ScoreCounter.instance.updateChallengeScores(Gval.CHALLENGETYPE.HitEnemies, Gval.playerController.myGlobInfo.globalType, objGloInf.globalType, boostType);
        }
        GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_squirt), 0.5f);
        objGloInf.knockout(true, 0f, Vector3.down, 1f, Gval.DEATHEFFECTTYPE.PLAYERHIT);
    }

    Transform ObjectGlobalInfo.IKillableEnemy.killWithBoost(Vector3 worldPosKill, float velocity, bool generalBoost, Gval.DEATHEFFECTTYPE deathEffectTYpe, Gval.GLOBALTYPE globalType)
    {
        if (killed)
        {
            return null;
        }
        ScoreCounter.instance.updateChallengeScores(Gval.CHALLENGETYPE.HitEnemies, Gval.playerController.myGlobInfo.globalType, objGloInf.globalType, globalType);
        // The force points away from the kill position. The -1 tells knockout to take the object's
        // own extra ragdoll force.
        return objGloInf.knockout(true, -1f, (myTransform.position - worldPosKill).normalized, velocity, deathEffectTYpe);
    }

    Transform ObjectGlobalInfo.IKillableEnemy.knockout(bool playeffect, float extraRagdollForce, Vector3 forceDirection, float collisionForce, Gval.DEATHEFFECTTYPE dType)
    {
        if (killed)
        {
            return null;
        }
        // killed is set before anything else, so later knockouts, collisions or boosts on the same
        // enemy return early.
        killed = true;
        StopAllCoroutines();
        ResLoad.instance.activeEnemies.Remove(objGloInf);
        aiMover.reset(true);
        if (myAimer != null)
        {
            myAimer.removeAnyHoldOnProjectiles();
        }
        if (playeffect)
        {
            GloFu.playOneInstanceEffect(ResLoad.EspecialEffects.ToonBonk01PS, new Vector3(myTransform.position.x, 1f, myTransform.position.z), Vector3.up);
        }
        GloFu.blowOffItems(ragdollItems, false);

        CharacterInfoAsset info = objGloInf.myCharacterInfo;
        if (info.deathClips.Length > 0)
        {
            GloFu.playAudioInSpot(myTransform.position, info.deathClips, 1f);
        }
        if (extraRagdollForce < 0f)
        {
            extraRagdollForce = objGloInf.getRagdollExtraForce();
        }
        // The collision force is capped at 600. With extraRagdollForce 2 and collisionForce 400,
        // the force magnitude is 1 + 2 × a random value from 200 to 400, which gives 401 to 801.
        if (collisionForce > 600f)
        {
            collisionForce = 600f;
        }
        Vector3 force = forceDirection.normalized * (1f + extraRagdollForce * Random.Range(collisionForce / 2f, collisionForce));
        string cry = info.deathCries != null && info.deathCries.Length > 0 ? info.deathCries[Random.Range(0, info.deathCries.Length)] : null;
        return ObjectToRagdoll.TurnObjectToRagdoll(myTransform, force, cry, null);
    }

    void OnCollisionEnter(Collision collision)
    {
        if (killed || !objGloInf.active)
        {
            return;
        }
        Transform other = collision.transform;
        // The push direction runs from the other body's position to the first contact point.
        Vector3 forceDir = collision.contacts[0].point - other.position;
        float otherSpeed = collision.rigidbody != null ? collision.rigidbody.velocity.magnitude : collision.relativeVelocity.magnitude;
        ObjectGlobalInfo hitByInfo = collision.gameObject.GetComponent<ObjectGlobalInfo>();
        Gval.GLOBALTYPE hitBy = hitByInfo != null ? hitByInfo.globalType : Gval.GLOBALTYPE.None;

        if (other.CompareTag("Player"))
        {
            // Enemies still walking into the arena, and invulnerable ones, ignore contact with the
            // player.
            if (enterArenaFromHide || enterArenaFromOpen || invulnerability)
            {
                return;
            }
            Gval.playerController.tryTriggerBoostEffect(objGloInf);
            // The active boost is read after tryTriggerBoostEffect. Boosted knockouts count for
            // the boost challenge and the boost time bonus; plain ones count for the normal bonus.
            Gval.GLOBALTYPE boost = GlobalController.activeBoost;
            if (boost != Gval.GLOBALTYPE.None)
            {
                ScoreCounter.instance.boostEnemiesKOd++;
                ScoreCounter.instance.analytic.num_knockoutBoost++;
                ScoreCounter.instance.updateTimePool(ScoreCounter.TimeAddition.KnockoutBoost, 0f);
                ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.KnockoutEnemiesWithBoost, Gval.playerController.myGlobInfo.globalType, 1, false, objGloInf.globalType, boost);
            }
            else
            {
                ScoreCounter.instance.analytic.num_knockoutNormal++;
                ScoreCounter.instance.updateTimePool(ScoreCounter.TimeAddition.KnockoutNoBoost, 0f);
            }
            ScoreCounter.instance.updateChallengeScores(Gval.CHALLENGETYPE.HitEnemies, Gval.playerController.myGlobInfo.globalType, objGloInf.globalType, boost != Gval.GLOBALTYPE.None ? boost : hitBy);
            GloFu.throwOutItems(ScoreCounter.instance.currentCombo, myTransform.position, ResLoad.instance.PrefabKoin);
            objGloInf.knockout(true, objGloInf.getRagdollExtraForce(), forceDir, otherSpeed, Gval.DEATHEFFECTTYPE.PLAYERHIT);
        }
        else if (other.CompareTag("ThrowRock") || other.CompareTag("Arrow"))
        {
            // A rock or arrow knocks the enemy out only when GloFu.returnColDmgBasedOnSpeedAndMass
            // with threshold 50 returns true for this collision.
            if (!GloFu.returnColDmgBasedOnSpeedAndMass(collision, 50f))
            {
                return;
            }
            ScoreCounter.instance.analytic.num_knockoutRock++;
            ScoreCounter.instance.updateTimePool(ScoreCounter.TimeAddition.KnockoutNoBoost, 0f);
            ScoreCounter.instance.updateChallengeScores(Gval.CHALLENGETYPE.HitEnemies, Gval.playerController.myGlobInfo.globalType, objGloInf.globalType, hitBy);
            ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.KnockOutEnemiesWithItem, Gval.playerController.myGlobInfo.globalType, 1, false, objGloInf.globalType, hitBy);
            GloFu.throwOutItems(ScoreCounter.instance.currentCombo, myTransform.position, ResLoad.instance.PrefabKoin);
            objGloInf.knockout(true, objGloInf.getRagdollExtraForce(), forceDir, otherSpeed, Gval.DEATHEFFECTTYPE.THROWROCK);
        }
        else if (other.CompareTag("Vehicle"))
        {
            ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.KnockoutEnemiesWithEnvironment, Gval.playerController.myGlobInfo.globalType, 1, false, objGloInf.globalType, hitBy);
            objGloInf.knockout(true, objGloInf.getRagdollExtraForce(), forceDir, otherSpeed, Gval.DEATHEFFECTTYPE.NONE);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (killed || !objGloInf.active)
        {
            return;
        }
        ObjectGlobalInfo otherInfo = other.GetComponent<ObjectGlobalInfo>();
        if (otherInfo != null && otherInfo.globalType == Gval.GLOBALTYPE.PlayerGhost)
        {
            objGloInf.killWithBoost(Gval.GLOBALTYPE.PlayerGhost, other.transform.position, 10f, false, Gval.DEATHEFFECTTYPE.THROWROCK);
        }
        else if (other.CompareTag("Trap"))
        {
            objGloInf.killWithBoost(Gval.GLOBALTYPE.Turd, other.transform.position, 10f, false, Gval.DEATHEFFECTTYPE.NONE);
        }
        else if (other.gameObject.layer == LayerMask.NameToLayer("Projectile"))
        {
            ProjectileController projectile = other.GetComponent<ProjectileController>();
            // The enemy's own projectiles are ignored. A projectile shot by an object tagged
            // killcheck also counts for HitEnemies. Every other hit counts as friendly fire and
            // knocks out with half the extra force.
            if (projectile == null || projectile.shotBy == myTransform)
            {
                return;
            }
            Gval.GLOBALTYPE projectileType = otherInfo != null ? otherInfo.globalType : Gval.GLOBALTYPE.None;
            if (projectile.shotBy != null && projectile.shotBy.CompareTag("killcheck"))
            {
                ScoreCounter.instance.updateChallengeScores(Gval.CHALLENGETYPE.HitEnemies, Gval.playerController.myGlobInfo.globalType, objGloInf.globalType, projectileType);
            }
            ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.EnemyFriendlyFire, Gval.playerController.myGlobInfo.globalType, 1, false, objGloInf.globalType, projectileType);
            objGloInf.knockout(true, objGloInf.getRagdollExtraForce() / 2f, other.transform.forward, 10f, Gval.DEATHEFFECTTYPE.NONE);
        }
    }
}
