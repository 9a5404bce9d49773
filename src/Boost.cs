/*
 * Drives every special power-up the player can fire. activateBoostFeature chooses a coroutine by
 * boost type. Each coroutine changes player, physics, time-scale or gravity state, spawns its
 * effect objects, and then calls a shared end routine that puts that state back. Character boosts
 * finish through characterBoostEnded and general boosts through generalBoostEnded; both also
 * report this activation's enemy counts to ScoreCounter challenges and reset the boost icon.
 * Public event methods such as fearEvent, slamGroundEvent and dropIceMine reach into running
 * coroutines through shared fields like charBoostFlag, animationEnded, boostInstance and
 * boostUsageCount. forceStopBoost cuts any running boost short by stopping every coroutine and
 * calling the end routines directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Boost : MonoBehaviour
{
    /// <summary>
    /// Start stops these particles so they stay idle. boost_spin plays them while spinning, and
    /// spin and pack charge stop them when they finish.
    /// </summary>
    public ParticleSystem boostBuff;
    public LayerMask layerMask;
    /// <summary>
    /// Cached in Start. Nearly every coroutine reads it as the player's position, so no boost may
    /// be activated before Start has run.
    /// </summary>
    private Transform myTransform;
    /// <summary>
    /// Set by boost_spin from the controller's turn direction, with 0 replaced by 1 so it is always
    /// a side. Nothing else in this class reads it.
    /// </summary>
    private int turndir;

    /// <summary>
    /// Set back to false at the start of every character boost. slamGroundEvent sets it true for
    /// characters other than Character_Moose, and boost_slam waits on it to know the slam has
    /// landed.
    /// </summary>
    public bool animationEnded;

    /// <summary>
    /// Holds the looping heartbeat clip that boost_slomo starts. end_boost_slomo stops it and sets
    /// it back to null, so a non-null value means the slow-motion sound is still playing.
    /// </summary>
    [System.NonSerialized]
    public AudioSource audioSource; // used for specific audiosources like slomo
    /// <summary>
    /// Seconds left in the roundhouse kick, spin and aura charge loops, counted down by
    /// Time.deltaTime each frame. Those boosts share this one field, and forceStopBoost zeroes it.
    /// </summary>
    public float generalEndTime;
    //needed for special boosts like roundhousekick 
    [System.NonSerialized]
    public bool charBoostFlag;
    /// <summary>
    /// Divisor for slow motion. The slomo boost runs at Time.timeScale 1/3, and charge, pack charge
    /// and aura charge double it to 1/6. Time.fixedDeltaTime is divided by the same factor, so
    /// physics still steps as often per real second.
    /// </summary>
    public static float slomoTimeScaleEffect = 3f;

    /// <summary>
    /// Remaining uses of the tail whip. boost_tailwhip loads it from the boost's effect value and
    /// loops while it is above zero, but never lowers it itself. forceStopBoost resets it to 0.
    /// </summary>
    [System.NonSerialized]
    public float boostUsageCount;
    //these ore for saving a boost object and handling the destruction in escape cases
    [System.NonSerialized]
    public Transform boostInstance;

    /// <summary>
    /// Caches the transform and silences the buff particles. All later coroutines depend on
    /// myTransform being set here.
    /// </summary>
    void Start()
    {
        myTransform = transform;
        if (boostBuff != null)
            boostBuff.Stop();
    }

    /// <summary>
    /// Clears the per-activation enemy counters that characterBoostEnded later reports to
    /// challenges. It then marks the equipped character boost ACTIVE, so the end routine knows to
    /// move it to NOT_READY. It also clears animationEnded for boost_slam and publishes the boost
    /// type on the player controller.
    /// </summary>
    void characterBoostActivated()
    {
        ScoreCounter.instance.boostEnemiesAffected = 0;
        ScoreCounter.instance.boostEnemiesKOd = 0;
        GlobalController.currentCharacterBoost.timedBoostState = BoostInfoAsset.TIMED_BOOST_STATE.ACTIVE;
        animationEnded = false;
        Gval.playerController.activeBoost = GlobalController.currentCharacterBoost.myGlobalType;
    }

    /// <summary>
    /// Does the same bookkeeping for the general slot, using separate counters, so a character
    /// boost and a general boost can be counted at the same time. Returns without doing anything
    /// when no general boost is equipped.
    /// </summary>
    void generalBoostActivated()
    {
        if (GlobalController.currentGeneralBoost == null)
        {
            return;
        }
        ScoreCounter.instance.boostGeneralEnemiesAffected = 0;
        ScoreCounter.instance.boostGeneralEnemiesKOd = 0;
        GlobalController.currentGeneralBoost.timedBoostState = BoostInfoAsset.TIMED_BOOST_STATE.ACTIVE;
        Gval.playerController.activeGeneralBoost = GlobalController.currentGeneralBoost.myGlobalType;
    }

    /// <summary>
    /// Entry point for firing a boost. It counts the use for analytics, plays the activation sound
    /// and cancels any attack in progress. Then it runs the activation bookkeeping for the right
    /// slot and starts the matching coroutine. Each coroutine reads its numbers (duration, effect,
    /// extraValue, boostModel) from the current BoostSet, so the same code scales with boost level.
    /// Boost types without a case do nothing beyond the sound and the counter.
    /// </summary>
    public void activateBoostFeature(Gval.GLOBALTYPE boostType, float boostDuration)
    {
        ScoreCounter.instance.analytic.num_boostUses++;

        GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_boostactivation), 1f);

        Gval.playerController.resetAttack();
        switch (boostType)
        {
            case Gval.GLOBALTYPE.Boost_fear:
                // Cleared before the fear coroutine starts, so only fearEvent calls made during
                // this activation spawn effects.
                charBoostFlag = false;
                characterBoostActivated();
                StartCoroutine(boost_fear(GlobalController.currentCharacterBoost.curr));
                break;
            case Gval.GLOBALTYPE.Boost_spin:
                characterBoostActivated();
                StartCoroutine(boost_spin(GlobalController.currentCharacterBoost.curr));
                break;
            case Gval.GLOBALTYPE.Boost_charge:
                characterBoostActivated();
                StartCoroutine(boost_charge(GlobalController.currentCharacterBoost.curr));
                break;
            case Gval.GLOBALTYPE.Boost_packCharge:
                characterBoostActivated();
                StartCoroutine(boost_packcharge(GlobalController.currentCharacterBoost.curr));
                break;
            case Gval.GLOBALTYPE.Boost_tailwhip:
                characterBoostActivated();
                // Grace period that boost_tailwhip counts down after the whip itself is over and
                // before characterBoostEnded runs.
                Gval.playerController.boostCharacterEndTimeDelay = 2f;
                StartCoroutine(boost_tailwhip(GlobalController.currentCharacterBoost.curr));
                break;
            case Gval.GLOBALTYPE.Boost_general_slomo:
                // When slow motion is already on, this use only pushes the shared end time back by
                // the boost's effect value, in scaled seconds. It starts no second coroutine, and
                // the running boost_slomo loop simply sees the later slomoEndtime. Charge, pack
                // charge and aura charge also set GlobalController.slomoEnabled, so a slomo fired
                // during their slow phase takes this branch as well.
                if(GlobalController.slomoEnabled == false)
                {
                    generalBoostActivated();
                    StartCoroutine(boost_slomo(GlobalController.currentGeneralBoost.curr));
                }
                else
                {
                    GlobalController.slomoEndtime += GlobalController.currentGeneralBoost.curr.effect;
                }
                break;
            case Gval.GLOBALTYPE.Boost_slam:
                characterBoostActivated();
                StartCoroutine(boost_slam(GlobalController.currentCharacterBoost.curr));
                break;
            // Smash shares the slam coroutine and therefore the same force multiply, flying state
            // and landing wait.
            case Gval.GLOBALTYPE.boost_smash:
                characterBoostActivated();
                StartCoroutine(boost_slam(GlobalController.currentCharacterBoost.curr));
                break;
            case Gval.GLOBALTYPE.Boost_roundhouseKick:
                characterBoostActivated();
                StartCoroutine(boost_roundhousekick(GlobalController.currentCharacterBoost.curr));
                break;
            case Gval.GLOBALTYPE.Boost_turd:
                characterBoostActivated();
                StartCoroutine(boost_turd(GlobalController.currentCharacterBoost.curr));
                break;
            case Gval.GLOBALTYPE.Boost_fartCloud:
                characterBoostActivated();
                StartCoroutine(boost_fartcloud(GlobalController.currentCharacterBoost.curr));
                break;
            case Gval.GLOBALTYPE.Boost_kickBackProjectile:
                characterBoostActivated();
                StartCoroutine(boost_kickbackprojectile(GlobalController.currentCharacterBoost.curr));
                break;
            case Gval.GLOBALTYPE.Boost_ninjaClaw:
                characterBoostActivated();
                StartCoroutine(boost_ninjaClaw(GlobalController.currentCharacterBoost.curr));
                break;
            case Gval.GLOBALTYPE.Boost_auraCharge:
                characterBoostActivated();
                StartCoroutine(boost_aura_charge(GlobalController.currentCharacterBoost.curr));
                break;
            case Gval.GLOBALTYPE.boost_ice_shards:
                characterBoostActivated();
                StartCoroutine(boost_ice_shards());
                break;
            case Gval.GLOBALTYPE.boost_ice_mines:
                characterBoostActivated();
                StartCoroutine(boost_ice_mines(GlobalController.currentCharacterBoost.curr));
                break;
            case Gval.GLOBALTYPE.boost_positivegravitation:
                characterBoostActivated();
                StartCoroutine(boost_positivegravitation(GlobalController.currentCharacterBoost.curr));
                break;
            case Gval.GLOBALTYPE.boost_flamer:
                characterBoostActivated();
                StartCoroutine(boost_flamer(GlobalController.currentCharacterBoost.curr));
                break;
            case Gval.GLOBALTYPE.boost_bambooarrow:
                characterBoostActivated();
                StartCoroutine(boost_bambooarrow(GlobalController.currentCharacterBoost.curr));
                break;
            case Gval.GLOBALTYPE.boost_bumerang:
                characterBoostActivated();
                StartCoroutine(boost_bumerang(GlobalController.currentCharacterBoost.curr));
                break;
            case Gval.GLOBALTYPE.boost_suckknockout:
                characterBoostActivated();
                StartCoroutine(boost_suckknockout(GlobalController.currentCharacterBoost.curr));
                break;
            case Gval.GLOBALTYPE.boost_aimcharge:
                characterBoostActivated();
                StartCoroutine(boost_aimcharge(GlobalController.currentCharacterBoost.curr));
                break;
            case Gval.GLOBALTYPE.boost_tigerclaw:
                characterBoostActivated();
                StartCoroutine(boost_tigerclaw(GlobalController.currentCharacterBoost.curr));
                break;
            case Gval.GLOBALTYPE.Boost_general_squirrelBat:
                generalBoostActivated();
                StartCoroutine(boost_general_squirrelBat(GlobalController.currentGeneralBoost.curr));
                break;
            case Gval.GLOBALTYPE.Boost_general_koinMagnet:
                generalBoostActivated();
                StartCoroutine(boost_general_koinmagnet(GlobalController.currentGeneralBoost.curr));
                break;
            // No coroutine is started for the hammer. The spawned hammer receives the boost
            // duration and is attached as rider on the ride point. Within this class, only
            // forceStopBoost ends this general boost.
            case Gval.GLOBALTYPE.Boost_general_hammerMole:
                generalBoostActivated();
                Transform currentHammer = Object.Instantiate(GlobalController.currentGeneralBoost.curr.boostModel, Gval.playerController.ridePoint.position, Gval.player.rotation);
                currentHammer.GetComponent<hammer>().duration = GlobalController.currentGeneralBoost.curr.duration;
                currentHammer.GetComponent<hammer>().setTargetRider(Gval.playerController.ridePoint);
                Gval.playerController.rider = currentHammer;
                break;
            // Only marks the general boost active. Nothing in this class ends it except
            // forceStopBoost.
            case Gval.GLOBALTYPE.boost_boxingworm:
                generalBoostActivated();
                break;
            case Gval.GLOBALTYPE.Boost_general_charm:
                generalBoostActivated();
                StartCoroutine(boost_general_charm());
                break;
            case Gval.GLOBALTYPE.Boost_general_fear:
                generalBoostActivated();
                StartCoroutine(boost_general_fear());
                break;
            case Gval.GLOBALTYPE.Boost_general_hedgehogSpikes:
                generalBoostActivated();
                StartCoroutine(boost_general_hedgehogSpikes());
                break;
            case Gval.GLOBALTYPE.boost_rejunevation:
                generalBoostActivated();
                // The effect value is truncated to an int and used as the number of heal ticks.
                // The GainHP challenge is updated straight away, before any tick has healed.
                StartCoroutine(boost_general_rejunevation((int)GlobalController.currentGeneralBoost.curr.effect));
                ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.GainHP, Gval.GLOBALTYPE.None, 1f, false); // taken health back
                break;
            case Gval.GLOBALTYPE.Boost_general_shield:
                generalBoostActivated();
                // Radius of the shield ring: three quarters of the player's model depth. For
                // example, a model 2 units long gives 1.5.
                float zOffset = Gval.player.GetComponent<ObjectGlobalInfo>().myModel.bounds.size.z * 0.75f;
                StartCoroutine(boost_general_shield(Gval.player, zOffset));
                break;
            default:

                break;
        }
    }

    /// <summary>
    /// Parameterless form used by the coroutines; it always reports challenges.
    /// </summary>
    void characterBoostEnded()
    {
        characterBoostEnded(true);
    }

    /// <summary>
    /// Shared tear-down for every character boost. It moves the boost to NOT_READY only if it is
    /// still ACTIVE, so coroutines that already set NOT_READY keep their cameraValueInc meter
    /// value. It drops the active type and invulnerability, restores the icon, speed, turning and
    /// drag, and reports challenges when asked. Finally it re-enables enemy spawning and forgets
    /// boostInstance.
    /// </summary>
    public void characterBoostEnded(bool updateChallenge)
    {
        if (GlobalController.currentCharacterBoost.timedBoostState == BoostInfoAsset.TIMED_BOOST_STATE.ACTIVE)
        {
            GlobalController.currentCharacterBoost.cameraValueInc = 0f;
            GlobalController.currentCharacterBoost.timedBoostState = BoostInfoAsset.TIMED_BOOST_STATE.NOT_READY;            
        }
        Gval.playerController.activeBoost = Gval.GLOBALTYPE.None;
        Gval.playerController.invulnerable = false;
        //reload button image
        Gval.mainCamScript.icons.boostFrame.GetComponent<SpriteRenderer>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.Boost_frame);

        // During a SpeedRun daily event, speed and turning come from the event's settings.
        // Otherwise, and when no daily event is loaded, they go back to the character defaults.
        if (ChallengeUpdater.instance != null && ChallengeUpdater.instance.currentClientDailyEvent != null)
        {
            if (ChallengeUpdater.instance.currentClientDailyEvent.dailyEventType == (int)Gval.DAILYEVENTTYPES.DET_SPEEDRUN)
            {
                Gval.mainContScript.setSpeedRunValues();
            }
            else
            {
                Gval.mainContScript.resetCharacterSpeedAndTurningValuesToDefault();
            }
        }
        else
        {
            Gval.mainContScript.resetCharacterSpeedAndTurningValuesToDefault();
        }


        // The drag depends on whether the player is still slipping, so a boost that ends on a
        // slippery surface keeps the slip drag.
        if (!Gval.playerController.moveFlagCheck(Gval.MovementMode.Slipping))
            Gval.playerController.myRigidbody.drag = Gval.playerController.defaultDrag;
        else
            Gval.playerController.myRigidbody.drag = Gval.playerController.slipDrag;

        // Pack charge passes false because boostChallengeCheckUpRoutine reports these same three
        // challenges itself once its ghosts are gone. This avoids counting one activation twice.
        if (updateChallenge)
        {
            ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.KnockoutEnemiesWithBoostOneActivation, Gval.playerController.myGlobInfo.globalType, ScoreCounter.instance.boostEnemiesKOd, true, Gval.GLOBALTYPE.None, GlobalController.currentCharacterBoost.myGlobalType);
            ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.AffectEnemiesWithBoostOneActivation, Gval.playerController.myGlobInfo.globalType, ScoreCounter.instance.boostEnemiesAffected, true, Gval.GLOBALTYPE.None, GlobalController.currentCharacterBoost.myGlobalType);
            ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.AffectEnemiesWithBoost, Gval.playerController.myGlobInfo.globalType, ScoreCounter.instance.boostEnemiesAffected, false, Gval.GLOBALTYPE.None, GlobalController.currentCharacterBoost.myGlobalType);
        }

        // Undoes the setSpawning(false) from boost_fear. It runs after every character boost, not
        // only fear.
        Gval.mainContScript.setSpawning(true);

        // Only drops the reference. The object is destroyed by its coroutine, by a timed Destroy
        // or by forceStopBoost.
        boostInstance = null;
    }

    /// <summary>
    /// Tear-down for the general slot. It resets the icon meter and state unconditionally and adds
    /// this activation's knockouts to the analytics total. It then resets the general icon texture,
    /// reports challenges with the general counters, and clears activeGeneralBoost last.
    /// </summary>
    void generalBoostEnded(bool updateChallenge)
    {
        GlobalController.currentGeneralBoost.cameraValueInc = 0f;
        GlobalController.currentGeneralBoost.timedBoostState = BoostInfoAsset.TIMED_BOOST_STATE.NOT_READY;
        ScoreCounter.instance.analytic.num_knockoutBoost += ScoreCounter.instance.boostGeneralEnemiesKOd;
        Gval.mainCamScript.icons.boostFrameGeneral.GetComponent<Renderer>().material.SetTexture("_TexBase", GloFu.getGeneralBoostImage(ResLoad.EMenuImages.Boost_General_Base));
        if (updateChallenge)
        {
            ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.KnockoutEnemiesWithBoostOneActivation, Gval.playerController.myGlobInfo.globalType, ScoreCounter.instance.boostGeneralEnemiesKOd, true, Gval.GLOBALTYPE.None, GlobalController.currentGeneralBoost.myGlobalType);
            ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.AffectEnemiesWithBoostOneActivation, Gval.playerController.myGlobInfo.globalType, ScoreCounter.instance.boostGeneralEnemiesAffected, true, Gval.GLOBALTYPE.None, GlobalController.currentGeneralBoost.myGlobalType);
            ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.AffectEnemiesWithBoost, Gval.playerController.myGlobInfo.globalType, ScoreCounter.instance.boostGeneralEnemiesAffected, false, Gval.GLOBALTYPE.None, GlobalController.currentGeneralBoost.myGlobalType);
        }
        Gval.playerController.activeGeneralBoost = Gval.GLOBALTYPE.None;
    }

    //fast-end a boost. Needs fast cleanup 

    public void forceStopBoost()
    {
        // Checks the equipped general boost type, not whether slomo is actually running, so time
        // scale, fixed step and music are put back whenever slomo is equipped. end_boost_slomo
        // ends by calling generalBoostEnded, which clears activeGeneralBoost, so the general check
        // further down is then skipped.
        if (GlobalController.currentGeneralBoost != null && GlobalController.currentGeneralBoost.myGlobalType == Gval.GLOBALTYPE.Boost_general_slomo)
        {
            end_boost_slomo(GlobalController.currentCharacterBoost.curr);
        }

        // Stops every coroutine on this component, so running boosts never reach their own restore
        // steps. Only the steps in this method and the slomo branch above are applied.
        StopAllCoroutines();
        boostUsageCount = 0f;
        generalEndTime = 0f;
        // boostInstance holds whichever was set most recently: the fart cloud, the tail whip model
        // or the last ice mine.
        if (boostInstance != null)
        {
            Destroy(boostInstance.gameObject);
            boostInstance = null;
        }
        // Each end routine runs only while its slot is still marked active, so a boost that
        // already finished is not ended a second time.
        if (Gval.playerController.activeBoost != Gval.GLOBALTYPE.None)
            characterBoostEnded();
        if (Gval.playerController.activeGeneralBoost != Gval.GLOBALTYPE.None)
            generalBoostEnded(true);
    }

    /// <summary>
    /// Marks a boost NOT_READY early, while its visuals are still winding down. characterBoostEnded
    /// only resets cameraValueInc for ACTIVE boosts, so a boost moved to NOT_READY here keeps its
    /// current meter value.
    /// </summary>
    void startBoostRecharge(bool generalBoost)
    {
        if (generalBoost)
        {
            if (GlobalController.currentGeneralBoost != null)
            {
                GlobalController.currentGeneralBoost.timedBoostState = BoostInfoAsset.TIMED_BOOST_STATE.NOT_READY;
            }
        }
        else
        {
            GlobalController.currentCharacterBoost.timedBoostState = BoostInfoAsset.TIMED_BOOST_STATE.NOT_READY;
        }
    }

    /// <summary>
    /// Runs for the boost's duration with enemy spawning switched off. Each time fearEvent sets
    /// charBoostFlag, one ground effect is spawned under the player and destroyed after 5 seconds.
    /// The newest effect is moved to follow the player at height 0.1 every frame.
    /// </summary>
    IEnumerator boost_fear(BoostInfoAsset.BoostSet boost)
    {
        Gval.playerController.anim.SetBool("boost", true);
        Gval.playerController.activeBoost = Gval.GLOBALTYPE.Boost_fear;
        Transform effectPrefab = GlobalController.currentCharacterBoost.curr.boostModel;
        float boostDuration = GlobalController.currentCharacterBoost.curr.duration;
        float animElapsed = 0f;
        Transform instance = null;
        Transform instanceexl = null;
        Transform playerHead = Gval.playerController.myGlobInfo.head;
        // Spawning stays off until characterBoostEnded turns it back on.
        Gval.mainContScript.setSpawning(false);

        GloFu.playAudioInSpot(Gval.player.position, Gval.playerController.myGlobInfo.myCharacterInfo.boostAttackSounds, 1f);

        while (animElapsed < boostDuration)
        {
            animElapsed += Time.deltaTime;
            if (instance != null)
            {
                instance.position = new Vector3(Gval.player.position.x, 0.1f, Gval.player.position.z);
                if (instanceexl != null)
                {
                    instanceexl.position = new Vector3(playerHead.position.x, playerHead.position.y + 2f, playerHead.position.z);
                }
            }

            if (charBoostFlag)
            {
                instance = Object.Instantiate(effectPrefab, new Vector3(Gval.player.position.x, .1f, Gval.player.position.z), effectPrefab.rotation);
                Destroy(instance.gameObject, 5f);
                charBoostFlag = false;

            }
            yield return null;
        }
        Gval.playerController.anim.SetBool("boost", false);
        characterBoostEnded();
    }

    /// <summary>
    /// Only starts the animation and waits out the duration. The horseshoes are spawned by
    /// kickBackHorseShoesEvent, which this coroutine does not call.
    /// </summary>
    IEnumerator boost_kickbackprojectile(BoostInfoAsset.BoostSet boost)
    {
        Gval.playerController.anim.SetTrigger("boost");
        yield return new WaitForSeconds(boost.duration);
        characterBoostEnded();
    }

    /// <summary>
    /// Only starts the animation and waits. The mine itself comes from dropTurdEvent.
    /// </summary>
    IEnumerator boost_turd(BoostInfoAsset.BoostSet boost)
    {
        Gval.playerController.anim.SetTrigger("boost");
        yield return new WaitForSeconds(boost.duration);
        characterBoostEnded();
    }

    /// <summary>
    /// Spawns a gas cloud that trails the player for the duration. It then lets the cloud's
    /// particles die out before ending the boost, starting the recharge before that final wait.
    /// </summary>
    IEnumerator boost_fartcloud(BoostInfoAsset.BoostSet boost)
    {
        // Counted down in scaled seconds. Each time it drops below zero, a fart sound plays and it
        // restarts at 0.33, giving about three sounds per second.
        float fartSoundInterval = 0.33f;
        float endTime = boost.duration + Time.time;
        boostInstance = Object.Instantiate(boost.boostModel, myTransform.position, Quaternion.identity);

        while (endTime > Time.time)
        {
            fartSoundInterval -= Time.deltaTime;
            if (fartSoundInterval < 0f)
            {
                fartSoundInterval = 0.33f;
                GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_fart), 0.7f);
            }

            // The cloud follows the player at height 1 and faces opposite to the player's forward.
            boostInstance.position = new Vector3(Gval.player.position.x, 1f, Gval.player.position.z);
            boostInstance.rotation = Quaternion.LookRotation(-Gval.player.forward);
            yield return null;
        }
        // Emission is switched off instead of destroying the cloud at once, so existing particles
        // can finish. With a start lifetime of 2, the object is destroyed, and the boost ends, 2
        // seconds later.
        ParticleSystem ParticleSystemComp = boostInstance.GetChild(0).GetComponent<ParticleSystem>();
        ParticleSystem.EmissionModule pe = ParticleSystemComp.emission;
        pe.enabled = false;
        Destroy(boostInstance.gameObject, ParticleSystemComp.startLifetime); // time for particles to vanish, then vanish from hierarchy.

        startBoostRecharge(false); // start boost recharge after gas finishes.

        yield return new WaitForSeconds(ParticleSystemComp.startLifetime);
        characterBoostEnded();
    }

    /// <summary>
    /// Spins the player through a charge while invulnerable, with the kick graphics following the
    /// player's position and yaw until generalEndTime runs out.
    /// </summary>
    IEnumerator boost_roundhousekick(BoostInfoAsset.BoostSet boost)
    {
        Gval.playerController.anim.SetBool("boost", true);
        Gval.playerController.invulnerable = true;
        // The countdown only starts after the opening half-second wait, so the kick lasts about
        // the duration plus 0.5 seconds.
        generalEndTime = boost.duration;
        yield return new WaitForSeconds(0.5f); // the time while the character turn fishtails, then charges.

        // The controller's default rotation values are written into the live ones both before and
        // after the kick, so turning stays at default values for the whole charge.
        float origRot = Gval.playerController.rotationSpeedDefault;
        float origMaxRot = Gval.playerController.rotationSpeedMax;
        float origMaxRotInc = Gval.playerController.rotationInc;

        Gval.playerController.rotationSpeed = origRot;
        Gval.playerController.rotationSpeedMax = origMaxRot;
        Gval.playerController.rotationInc = origMaxRotInc;
        // instantiating the kick graphics.
        Transform boostModel = Object.Instantiate(boost.boostModel, myTransform.position, Quaternion.identity);

        while (generalEndTime > 0f)
        {
            // The kick graphics are recreated if they are destroyed before the time runs out.
            if (boostModel == null)
            {
                boostModel = Object.Instantiate(boost.boostModel, myTransform.position, Quaternion.identity);
                Destroy(boostModel.gameObject, generalEndTime);

            }
            boostModel.position = new Vector3(myTransform.position.x, myTransform.position.y + 0.3f, myTransform.position.z);
            // Only the player's yaw is copied, so the kick graphic stays level while the player
            // tilts.
            Vector3 eulers = Gval.player.rotation.eulerAngles;
            eulers.x = 0;
            eulers.z = 0;

            boostModel.localRotation = Quaternion.Euler(eulers);
            generalEndTime -= Time.deltaTime;
            yield return null;
        }
        // delete the instance after the charge has ended.
        if (boostModel != null)
            Destroy(boostModel.gameObject);

        Gval.playerController.rotationSpeed = origRot;
        Gval.playerController.rotationSpeedMax = origMaxRot;
        Gval.playerController.rotationInc = origMaxRotInc;

        Gval.playerController.anim.SetBool("boost", false);
        characterBoostEnded();
        yield return null;
    }

    /// <summary>
    /// Swaps the player's texture and attaches a spinning whip model to the tail. It runs until the
    /// whip's uses are spent, then restores the texture and waits out boostCharacterEndTimeDelay
    /// before ending.
    /// </summary>
    IEnumerator boost_tailwhip(BoostInfoAsset.BoostSet boost)
    {
        // The player's first child renderer gets the boost texture. The original is kept and put
        // back after the whip.
        Material pMat = Gval.player.GetChild(0).GetComponent<Renderer>().material;
        Texture baseTexture = pMat.mainTexture;
        pMat.mainTexture = GlobalController.currentCharacterBoost.curr.boostTexture;

        Gval.playerController.activeBoost = Gval.GLOBALTYPE.Boost_tailwhip;

        Transform tailT = Gval.playerController.myGlobInfo.extraTransforms[0];
        Transform boostModel = Object.Instantiate(GlobalController.currentCharacterBoost.curr.boostModel, tailT.position, tailT.rotation);
        // Turned 90 degrees about its own up axis and parented to the tail, so it moves with the
        // animation.
        boostModel.rotation *= Quaternion.Euler(0f, 90f, 0f);
        boostModel.SetParent(tailT);
        boostInstance = boostModel;
        Vector3 boostModelScale = boostModel.localScale;
        // The model starts at zero scale and grows toward its prefab scale with a lerp factor of
        // deltaTime times 5, roughly 8 percent of the gap per frame at 60 frames per second.
        boostModel.localScale = Vector3.zero;

        int max = boostModel.childCount;
        int rotateCW = -1;

        boostUsageCount = GlobalController.currentCharacterBoost.curr.effect;
        // This coroutine never lowers boostUsageCount, so the loop ends only when the value is
        // lowered from outside it or the coroutine is stopped.
        while (boostUsageCount > 0f)
        {
            boostModel.localScale = Vector3.Lerp(boostModel.localScale, boostModelScale, Time.deltaTime * 5f);
            for (int i = 0; i < max; i++)
            {
                // rotateCW flips after every child and once more after the loop, so neighbouring
                // children turn at 600 degrees per second in opposite directions.
                boostModel.GetChild(i).Rotate(0f, 0f, Time.deltaTime * 600f * rotateCW, Space.Self);
                rotateCW *= -1;
            }
            rotateCW *= -1;
            // The meter fill is the share of uses left, minus 0.0001. For example, with effect 5
            // and 3 uses left it is 0.6 − 0.0001 = 0.5999.
            GlobalController.currentCharacterBoost.cameraValueInc = boostUsageCount / GlobalController.currentCharacterBoost.curr.effect - 0.0001f;
            yield return null;
        }
        GlobalController.currentCharacterBoost.cameraValueInc = boostUsageCount / GlobalController.currentCharacterBoost.curr.effect - 0.0001f;

        Destroy(boostModel.gameObject);
        Gval.player.GetChild(0).GetComponent<Renderer>().material.mainTexture = baseTexture;
        // activeBoost is cleared before the end delay. For those remaining seconds the player no
        // longer counts as whipping, even though the boost has not been ended yet.
        Gval.playerController.activeBoost = Gval.GLOBALTYPE.None;

        while (Gval.playerController.boostCharacterEndTimeDelay > 0f)
        {
            Gval.playerController.boostCharacterEndTimeDelay -= Time.deltaTime;
            yield return null;
        }

        characterBoostEnded();
    }

    /// <summary>
    /// A short, invulnerable dash with Y position frozen. A ground slam fires first, then a
    /// slow-motion phase spawns ghost copies, then a single velocity burst is applied along the
    /// player's turning heading before speed and force are rebuilt.
    /// </summary>
    IEnumerator boost_charge(BoostInfoAsset.BoostSet boost)
    {
        Gval.playerController.invulnerable = true;
        RigidbodyConstraints constraintsOld = Gval.playerController.myRigidbody.constraints;
        Gval.playerController.myRigidbody.constraints = Gval.playerController.myRigidbody.constraints | RigidbodyConstraints.FreezePositionY;
        // Only an eighth of the duration, in scaled seconds. During the slow phase, each scaled
        // second takes six real seconds.
        float endTime = Time.time + boost.duration / 8f;
        GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_fastattack), 1f);
        // Fires the slam ground hit at once: enemies within the effect radius are knocked out and,
        // for non-Moose characters, force is divided by extraValue.
        slamGroundEvent();

        // Without a boost model the whole dash is skipped and only the restore steps below run.
        if (boost.boostModel != null)
        {
            Gval.player.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.Continuous;
            GlobalController.slomoEnabled = true;
            // Time runs at 1/6 speed (3 times 2), with the fixed step divided by 6 to match.
            // GlobalController.timeScale is set to 18.
            Time.timeScale = 1f / (slomoTimeScaleEffect * 2);
            GlobalController.timeScale = 1f * (slomoTimeScaleEffect * 2) * 3;
            Time.fixedDeltaTime = GlobalController.fixedDeltaTimeOrig / (slomoTimeScaleEffect * 2);

            float ghostEffectTriggerTime = Time.time + 0.15f;
            float slomoEndTime = Time.time + 0.15f;


            // Ghosts start 0.15 scaled seconds in and repeat every 0.25. The rotation offset goes
            // −10, 0, 10, and the spawn test fails once it reaches 20, so at most three ghosts
            // appear, fanned across 20 degrees.
            float ghostInstantiationInterval = 0.25f;
            bool slomoEnabled = true;
            float ghostRotationValue = -10f;

            int level = GlobalController.currentCharacterBoost.currLevel;
            // Extra turning during the slow phase grows with boost level: level 0 gives 12 and
            // level 2 gives 32. It drops back to 1 when the dash fires.
            Gval.playerController.rotationSpeedAdjust = 2f + (level + 1) * 10f;

            while (Time.time < endTime)
            {
                if (Time.time > ghostEffectTriggerTime && ghostRotationValue < 11f)
                {
                    Transform t = Object.Instantiate(boost.boostModel, myTransform.position, myTransform.rotation);
                    t.GetComponent<ghostEffect>().setBones(Gval.player, t, myTransform.rotation * Quaternion.Euler(0f, ghostRotationValue, 0f));
                    ghostRotationValue += 10;
                    ghostEffectTriggerTime += ghostInstantiationInterval;
                }
                // Multiplied by 20 on every frame of the charge, so it grows very fast. The
                // restore steps reset it from the character info.
                Gval.playerController.returnToForwardRunRotation *= 20f;

                Gval.playerController.moveFlagSet(Gval.MovementMode.Nothing);

                // At 0.15 scaled seconds the dash fires once. The local slomoEnabled guards
                // against repeats, and normal time is restored in the same step.
                if (Time.time > slomoEndTime && slomoEnabled)
                {
                    // Maps the animator's turning value to a heading offset in degrees: 0.5 gives
                    // 0, 0.7 gives (0.5 − 0.7) × −100 = 20, and 0.3 gives −20.
                    float turningValue = (0.5f - Gval.playerController.anim.GetFloat("turning")) * -100f;
                    Vector3 currentHeading = Quaternion.AngleAxis(turningValue, Vector3.up) * myTransform.forward;
                    GloFu.playAudioInSpot(Gval.player.position, Gval.playerController.myGlobInfo.myCharacterInfo.boostAttackSounds, 2f);

                    // VelocityChange adds extraValue units per second of speed along that heading,
                    // regardless of the rigidbody's mass.
                    Gval.playerController.myRigidbody.AddForce(currentHeading * GlobalController.currentCharacterBoost.curr.extraValue, ForceMode.VelocityChange);
                    slomoEnabled = false;
                    GlobalController.timeScale = 1f;
                    Time.timeScale = 1f;
                    GlobalController.slomoEnabled = false;
                    Time.fixedDeltaTime = GlobalController.fixedDeltaTimeOrig;

                    Gval.playerController.rotationSpeedAdjust = 1f;
                }

                yield return null;
            }
        }
        // NOT_READY is set before characterBoostEnded is called, so that call leaves the
        // cameraValueInc meter value as it is.
        Gval.player.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.Discrete;
        Gval.playerController.returnToForwardRunRotation = Gval.playerController.myGlobInfo.myCharacterInfo.returnToForwardRunRotation;
        GlobalController.currentCharacterBoost.timedBoostState = BoostInfoAsset.TIMED_BOOST_STATE.NOT_READY;
        Gval.playerController.myRigidbody.constraints = constraintsOld;
        Gval.playerController.invulnerable = false;

        Gval.playerController.moveFlagSet(Gval.MovementMode.Forward);
        Gval.playerController.maxSpeed = Gval.playerController.myGlobInfo.myCharacterInfo.speed;
        // Force is rebuilt from the character speed. For example, speed 10 with drag 0.5 gives 10
        // × 0.5 × 300 = 1500.
        Gval.playerController.forwardForce = Gval.playerController.myGlobInfo.myCharacterInfo.speed * Gval.playerController.defaultDrag * 300f;
        Gval.playerController.force = Gval.playerController.forwardForce;
        characterBoostEnded();
    }

    /// <summary>
    /// Freezes Y and makes the player invulnerable, then spawns effect ghost copies one by one
    /// under a 1/6 time scale. It restores normal time and movement, waits for the ghosts to
    /// finish, and reports challenges before ending without a second report.
    /// </summary>
    IEnumerator boost_packcharge(BoostInfoAsset.BoostSet boost)
    {
        Gval.playerController.invulnerable = true;
        RigidbodyConstraints constraintsOld = Gval.playerController.myRigidbody.constraints;
        Gval.playerController.myRigidbody.constraints = Gval.playerController.myRigidbody.constraints | RigidbodyConstraints.FreezePositionY;
        Gval.playerController.myRigidbody.angularVelocity = Vector3.zero;

        // Raised once here and restored from the character info afterwards.
        Gval.playerController.returnToForwardRunRotation *= 20f;

        float duration = boost.duration;

        GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_fastattack), 1f);
        Transform[] boostModels = null;
        if (boost.boostModel != null)
        {
            GlobalController.slomoEnabled = true;
            Time.timeScale = 1f / (slomoTimeScaleEffect * 2);
            GlobalController.timeScale = 1f * (slomoTimeScaleEffect * 2) * 3;
            Time.fixedDeltaTime = GlobalController.fixedDeltaTimeOrig / (slomoTimeScaleEffect * 2);
            // Ghosts appear every duration ÷ effect scaled seconds. For example, duration 2 and
            // effect 4 give one every 0.5 scaled seconds, four in all, each about 3 real seconds
            // apart at 1/6 time scale.
            float ghostEffInstTimeInterval = Time.time + duration / GlobalController.currentCharacterBoost.curr.effect;

            Gval.playerController.rotationSpeedAdjust = 60f;

            int ghostCount = (int)GlobalController.currentCharacterBoost.curr.effect;
            // Ghosts fill the array from the last slot down. The array is later polled to see when
            // every ghost has been destroyed.
            boostModels = new Transform[ghostCount];

            while (ghostCount > 0)
            {
                if (Time.time > ghostEffInstTimeInterval)
                {
                    Transform t = Object.Instantiate(boost.boostModel, myTransform.position, myTransform.rotation);
                    ghostEffect ge = t.GetComponent<ghostEffect>();
                    ge.setBones(Gval.player, t, myTransform.rotation);
                    boostModels[ghostCount - 1] = t;
                    ghostCount--;

                    ghostEffInstTimeInterval = Time.time + duration / GlobalController.currentCharacterBoost.curr.effect;
                }
                yield return null;
            }

            GloFu.playAudioInSpot(Gval.player.position, Gval.playerController.myGlobInfo.myCharacterInfo.boostAttackSounds, 2f);

            GlobalController.timeScale = 1f;
            Time.timeScale = 1f;
            GlobalController.slomoEnabled = false;
            Time.fixedDeltaTime = GlobalController.fixedDeltaTimeOrig;

            Gval.playerController.rotationSpeedAdjust = 1f;
        }

        // The recharge starts while the ghosts may still be out; they are waited for below.
        startBoostRecharge(false);

        Gval.playerController.myRigidbody.constraints = constraintsOld;
        Gval.playerController.invulnerable = false;
        Gval.playerController.enableScript(true);
        boostBuff.Stop();

        Gval.playerController.returnToForwardRunRotation = Gval.playerController.myGlobInfo.myCharacterInfo.returnToForwardRunRotation;

        // Waits until all ghosts are gone, or the 10 second limit passes, and reports challenges
        // there. Without a boost model, no challenge update is made for this activation.
        if (boost.boostModel != null)
        {
            yield return StartCoroutine(boostChallengeCheckUpRoutine(boostModels, GlobalController.currentCharacterBoost.myGlobalType));
        }
        characterBoostEnded(false);

    }

    /// <summary>
    /// Makes the player invulnerable and plays the buff while a spin model follows the player's
    /// position and facing for the duration.
    /// </summary>
    IEnumerator boost_spin(BoostInfoAsset.BoostSet boost)
    {
        turndir = Gval.playerController.turnDir;
        if (turndir == 0)
        {
            turndir = 1;
        }

        boostBuff.Play();
        Gval.playerController.invulnerable = true;
        // Counted by generalEndTime; the spin model is also scheduled for destruction after the
        // same duration.
        generalEndTime = boost.duration;
        Vector3 currentHeading = myTransform.forward;
        float rotationAngle = 140f;

        Rigidbody myRigidbody = GetComponent<Rigidbody>();
        Transform boostModel = Object.Instantiate(boost.boostModel, myTransform.position, Quaternion.identity);
        Gval.playerController.anim.SetBool("boost", true);
        Destroy(boostModel.gameObject, boost.duration);

        boostBuff.Play();
        while (generalEndTime > 0f)
        {
            generalEndTime -= Time.deltaTime;

            if (boostModel != null)
            {
                boostModel.position = new Vector3(myTransform.position.x, myTransform.position.y + 0.3f, myTransform.position.z);
                boostModel.localRotation = Quaternion.LookRotation(myTransform.forward);
            }
            else
            {
                // The model is recreated if it disappears before the countdown ends.
                boostModel = Instantiate(boost.boostModel, myTransform.position, Quaternion.identity);
                Destroy(boostModel.gameObject, generalEndTime);
            }
            yield return null;
        }
        boostBuff.Stop();
        if (boostModel != null)
        {
            Destroy(boostModel.gameObject);
        }
        Gval.playerController.anim.SetBool("boost", false);
        Gval.playerController.invulnerable = false;
        characterBoostEnded();

    }

    /// <summary>
    /// After a wind-up wait, fires bamboo projectiles at enemies found in a cone ahead. It then
    /// knocks those enemies out one per frame, leaving a bamboo log where each one fell.
    /// </summary>
    IEnumerator boost_bambooarrow(BoostInfoAsset.BoostSet boost)
    {
        Gval.playerController.activeBoost = Gval.GLOBALTYPE.boost_bambooarrow;

        Gval.playerController.anim.SetBool("boost", true);

        // effect caps the number of projectiles. extraValue is the cone angle in degrees, and the
        // cone reaches 40 units.
        int numToInstanteMax = (int)GlobalController.currentCharacterBoost.curr.effect;


        float coneAngle = GlobalController.currentCharacterBoost.curr.extraValue;

        float maxDistance = 40f;
        float duration = GlobalController.currentCharacterBoost.curr.duration;

        int numInstantiated = 0;
        Transform[] instances = new Transform[numToInstanteMax];

        // Targets are collected only after the wind-up, from the player's position and flattened
        // facing at that moment.
        yield return new WaitForSeconds(boost.duration);
        Vector3 startPos = Gval.player.position;
        startPos.y += 0.5f;
        Vector3 startDir = Gval.player.forward;
        startDir.y = 0f;
        startDir.Normalize();

        List<ObjectGlobalInfo> listKill = new List<ObjectGlobalInfo>(4);
        GloFu.getEnemiesInCone(startPos, startDir, coneAngle, maxDistance, listKill);

        // One projectile per target, up to the cap. Targets beyond the cap are still knocked out
        // below, just without a projectile.
        while (numInstantiated < numToInstanteMax && numInstantiated < listKill.Count)
        {
            // Instantiate at kicking point
            Quaternion rot = Quaternion.LookRotation(listKill[numInstantiated].transform.position - Gval.player.position, Vector3.up);

            Transform instance = Object.Instantiate(boost.boostModel, Gval.player.position + Gval.player.forward * 0.5f + Gval.player.up, rot);
            TranslateProjectile TranslateProjectileComp = instance.GetComponent<TranslateProjectile>();
            // Speed is ten times the distance and destroy_time is speed/10/speed, which is 0.1
            // seconds for any target not at zero distance. So each projectile covers about the
            // distance to its target in its lifetime.
            TranslateProjectileComp.speed = Vector3.Distance(listKill[numInstantiated].transform.position, Gval.player.position) * 10;
            TranslateProjectileComp.destroy_time = TranslateProjectileComp.speed / 10f / TranslateProjectileComp.speed;
            instance.gameObject.SetActive(true);

            ++numInstantiated;
        }

        Transform bambooPrefab = Resources.Load<Transform>("Prefabs/OrientalPrefabs/panda_bamboo_log");
        // Knocks out one target per frame, taking from the end of the list; missing entries and
        // Big_mecha are skipped. Each returned ragdoll is replaced by a bamboo log at its spot and
        // moved to y −100.
        while (true)
        {
            int count = listKill.Count;

            if (count > 0)
            {
                ObjectGlobalInfo ogi = listKill[count - 1];
                listKill.RemoveAt(count - 1);
                if (ogi != null && ogi.globalType != Gval.GLOBALTYPE.Big_mecha)
                {
                    Transform t = ogi.killWithBoost(Gval.GLOBALTYPE.boost_bambooarrow, startPos, 22f, false, Gval.DEATHEFFECTTYPE.NONE);
                    if (t != null)
                    {
                        Instantiate(bambooPrefab, t.position, Quaternion.identity);
                        t.position = new Vector3(0, -100, 0);
                    }
                }
            }

            // The loop ends when the list is empty, which happens at once when no enemy was found.
            if (listKill.Count <= 0)
            {
                break;
            }

            yield return null;
        }

        Gval.playerController.anim.SetBool("boost", false);
        characterBoostEnded();
    }

    /// <summary>
    /// Only throws the banana, with effect as its target cap, and returns after one frame. The
    /// boost stays active; bumerangReturnedEvent is the method here that ends it.
    /// </summary>
    IEnumerator boost_bumerang(BoostInfoAsset.BoostSet boost)
    {
        Gval.playerController.anim.SetTrigger("boost");
        Gval.playerController.activeBoost = Gval.GLOBALTYPE.boost_bumerang;
        Transform instance = Instantiate(boost.boostModel, myTransform.position + Vector3.up + Vector3.forward, Quaternion.identity);
        SnowMonkeyBanana smbScript = instance.GetComponent<SnowMonkeyBanana>();
        smbScript.targetMaxCount = (int)boost.effect;
        yield return null;
    }

    /// <summary>
    /// Knocks out every enemy within the effect radius except Big_mecha, and pulls their ragdolls
    /// in toward the player. A clap animation follows, then nearby ragdolls are flung outward with
    /// extraValue as force scale.
    /// </summary>
    IEnumerator boost_suckknockout(BoostInfoAsset.BoostSet boost)
    {
        Gval.playerController.invulnerable = true;
        List<Rigidbody> enemiesRagdolls = new List<Rigidbody>();
        List<ObjectGlobalInfo> enemies = ResLoad.instance.activeEnemies;
        int max = enemies.Count - 1;

        // Walks activeEnemies from the end, so lower indices stay valid if a knockout removes its
        // enemy from the list.
        for (int i = max; i > -1; i--)
        {
            if (ResLoad.instance.activeEnemies[i].transform != null && Vector3.Distance(ResLoad.instance.activeEnemies[i].transform.position, Gval.player.position) < boost.effect)
            {
                if (ResLoad.instance.activeEnemies[i].globalType != Gval.GLOBALTYPE.Big_mecha)
                {
                    Transform instance = ResLoad.instance.activeEnemies[i].killWithBoost(Gval.GLOBALTYPE.boost_suckknockout, ResLoad.instance.activeEnemies[i].transform.position, 0f, false, Gval.DEATHEFFECTTYPE.NONE);
                    if (instance != null)
                    {
                        enemiesRagdolls.Add(instance.GetComponent<ObjectGlobalInfo>().spine.GetComponent<Rigidbody>());
                    }
                }
            }
        }

        float safetyTimer = 1.2f;

        int maxR = enemiesRagdolls.Count - 1;
        bool closeEnough = false;

        // Pulls every ragdoll toward a point 2 units above the player. Each frame moves it by
        // deltaTime × (distance + 2) × 2.5 of the remaining gap, so far ragdolls move faster; at
        // distance 10 and 60 fps that is about half the gap. The loop ends once any ragdoll is
        // within 3 units, or after 1.2 seconds, which is also what happens with no ragdolls.
        while (!closeEnough && safetyTimer > 0f)
        {
            for (int i = maxR; i > -1; i--)
            {
                Vector3 pos = new Vector3(Gval.player.position.x, Gval.player.position.y + 2, Gval.player.position.z);
                float dist = Vector3.Distance(enemiesRagdolls[i].position, Gval.player.position);
                // Bring them to us
                enemiesRagdolls[i].MovePosition(enemiesRagdolls[i].position + (pos - enemiesRagdolls[i].position) * Time.deltaTime * (dist + 2) * 2.5f);
                if (dist < 3f)
                {
                    closeEnough = true;
                }
            }
            safetyTimer -= Time.deltaTime;
            yield return null;
        }
        // clap animation.
        Gval.playerController.anim.SetTrigger("boost");
        // let them ragdoll fall until our clap point
        yield return new WaitForSeconds(0.2f);

        // Only ragdolls within 6 units are thrown. The direction runs from the player to a point
        // at height 4 over the ragdoll, scaled by extraValue.
        for (int i = maxR; i > -1; i--)
        {
            if (Vector3.Distance(enemiesRagdolls[i].position, Gval.player.position) < 6f)
            {
                enemiesRagdolls[i].AddForce(((new Vector3(enemiesRagdolls[i].position.x, 4f, enemiesRagdolls[i].position.z)) - Gval.player.position) * boost.extraValue);
            }
        }
        yield return null;

        characterBoostEnded();
    }

    /// <summary>
    /// Raises turning by 35 percent over the character base values and stores the raised speed as
    /// the new default. It doubles max speed and multiplies force by 2.3, waits out the duration,
    /// then rebuilds speed and force from the character info.
    /// </summary>
    IEnumerator boost_aimcharge(BoostInfoAsset.BoostSet boost)
    {
        Gval.playerController.invulnerable = true;
        Gval.playerController.rotationSpeed = Gval.playerController.myGlobInfo.myCharacterInfo.rotationSpeed * 1.35f;
        Gval.playerController.rotationSpeedDefault = Gval.playerController.rotationSpeed;
        Gval.playerController.rotationSpeedMax = Gval.playerController.myGlobInfo.myCharacterInfo.maxRotation * 1.35f;
        Gval.playerController.activeBoost = Gval.GLOBALTYPE.boost_aimcharge;

        Gval.playerController.anim.SetTrigger("boost");
        Gval.playerController.maxSpeed = Gval.playerController.maxSpeed * 2f;
        Gval.playerController.force = Gval.playerController.force * 2.3f;



        float endTime = Time.time + boost.duration;
        while (endTime > Time.time)
        {
            yield return null;
        }

        Gval.playerController.anim.SetTrigger("boostout");
        Gval.playerController.maxSpeed = Gval.playerController.myGlobInfo.myCharacterInfo.speed;
        Gval.playerController.forwardForce = Gval.playerController.myGlobInfo.myCharacterInfo.speed * Gval.playerController.defaultDrag * 300f;
        Gval.playerController.force = Gval.playerController.forwardForce;
        yield return null;

        characterBoostEnded();
    }

    /// <summary>
    /// Dashes an effect object through up to effect enemies in turn and then back to the player, at
    /// a quarter time scale. It knocks out each enemy and shows an enlarged ghost copy of the
    /// player at each hit, while the real model is hidden. Time scale and fixed step return to
    /// normal only at the very end.
    /// </summary>
    IEnumerator boost_tigerclaw(BoostInfoAsset.BoostSet boost)
    {
        Gval.playerController.invulnerable = true;

        Vector3 myPos = myTransform.position;
        Vector3 myStartPos = myPos;
        myPos.y = 0.8f;


        Transform boostModel = Object.Instantiate(boost.boostModel, myPos, Quaternion.identity);
        TrailRenderer tr = boostModel.GetComponent<TrailRenderer>();
        Destroy(tr.GetComponent<TrailRenderer>());
        tr.time = tr.time / 4f;
        ParticleSystem particleSystem = boostModel.GetChild(0).GetComponent<ParticleSystem>();

        Time.timeScale = 0.25f;
        Time.fixedDeltaTime = GlobalController.fixedDeltaTimeOrig / 4f;

        int maxTargets = (int)boost.effect;
        List<int> targetIndexes = new List<int>(maxTargets);
        List<Transform> targetTransforms = new List<Transform>(maxTargets + 1); // + myself at the end
        List<ObjectGlobalInfo> enemies = ResLoad.instance.activeEnemies;
        int countEnemies = enemies.Count;
        // Vehicles can be targeted only if the tiger claw type has the CanKOVehicle flag.
        bool canKillVehicle = ResLoad.instance.globalTypeInfoAsset.checkFlag(Gval.GLOBALTYPE.boost_tigerclaw, Gval.GLOBALTYPE_FLAG.CanKOVehicle);

        // Greedy selection. Each pass picks the nearest enemy within 40 units that is not already
        // picked, is not an excluded vehicle, and is inside the camera view at least 3 units in
        // front of it. A pass that finds nothing stops the search, so getting fewer than effect
        // targets is normal.
        for (int t = 0; t < maxTargets; t++)
        {
            float closest = float.PositiveInfinity;
            int closestIndex = -1;
            for (int e = 0; e < countEnemies; e++)
            {
                Transform tr2 = enemies[e].myTransform;
                Vector3 worldPos = tr2.position;
                float dist = Vector3.Distance(worldPos, myPos);
                if (dist < 40f && dist < closest)
                {
                    if (targetIndexes.Contains(e))
                    {
                        continue;
                    }

                    if (enemies[e].checkFlag(Gval.GLOBALTYPE_FLAG.Vehicle) && !canKillVehicle)
                    {
                        continue;
                    }

                    Vector3 viewportPos = Gval.mainCamScript.myCamera.WorldToViewportPoint(worldPos);
                    if (viewportPos.x >= 0f && viewportPos.x <= 1f && viewportPos.y >= 0f && viewportPos.y <= 1f && viewportPos.z >= 3f)
                    {
                        closestIndex = e;
                        closest = dist;
                    }
                }
            }

            if (closestIndex == -1)
            {
                break; // We didn't find anything close enough
            }

            targetTransforms.Add(enemies[closestIndex].myTransform);
            targetIndexes.Add(closestIndex);
        }
        // our position as ultimate target
        targetTransforms.Add(myTransform);

        int currentTargetIndex = 0;
        int countTargets = targetTransforms.Count;
        // A NaN x means no target is being chased yet. It is set back to NaN after each arrival to
        // move on to the next entry.
        Vector3 targetPos = new Vector3(float.NaN, 0, 0);
        // Units per scaled second. At a 0.25 time scale and 60 fps one frame covers about 5600 ×
        // 0.0042 ≈ 23 units, so each target is reached within a couple of frames.
        float moveSpeed = 5600; 

        // Mid position a few frames before start claw action.
        for (int i = 0; i < 5; ++i)
        {
            myPos += new Vector3(Random.Range(-0.01f, 0.01f), 0f, Random.Range(-0.01f, 0.01f));
            boostModel.position = myPos;
            yield return null;
        }


        // The ghost is a clone of the player with the tiger ghost material. Its ObjectGlobalInfo
        // and controller are removed, leaving only the model, which is enlarged 1.4 times.
        Transform clawGhost = Object.Instantiate(Gval.player, Gval.player.position, Gval.player.rotation);
        MainCharacterController MainCharacterControllerScript = clawGhost.GetComponent<MainCharacterController>();
				
        MainCharacterControllerScript.myGlobInfo.myModel.GetComponent<Renderer>().material = ResLoad.instance.effAssets.ghostMaterialTiger; 
			
        Object.Destroy(clawGhost.GetComponent<ObjectGlobalInfo>());
        Object.Destroy(MainCharacterControllerScript);
        clawGhost.localScale = clawGhost.localScale * 1.4f;
		
        // The real player model stays hidden until the dash is over.
        Gval.playerController.myGlobInfo.myModel.enabled = false;
		Vector3 lastPos = Gval.player.position;
        while (currentTargetIndex < countTargets)
        {
            if (float.IsNaN(targetPos.x))
            {
                // Targets destroyed since selection are skipped without a hit.
                Transform target = targetTransforms[currentTargetIndex];
                if (target == null)
                {
                    currentTargetIndex++;
                    continue;
                }
                // Aims 1 unit short of the target, on the side toward the start point, at height
                // 0.8.
                targetPos = Vector3.MoveTowards(target.position, myStartPos, 1f);
                targetPos.y = 0.8f;
            }

            myPos = Vector3.MoveTowards(myPos, targetPos, moveSpeed * Time.deltaTime);
            boostModel.position = myPos;

            float dist = Vector3.Distance(myPos, targetPos);
            if (dist <= 0.01f)
            {
                Transform target = targetTransforms[currentTargetIndex];
                // The last entry is the player itself, so arriving there hits nothing.
                // Mad_Scientist and Big_mecha are passed over as well.
                if (target != null && currentTargetIndex < countTargets - 1)
                {
                    ObjectGlobalInfo ogi = target.GetComponent<ObjectGlobalInfo>();
                    if (ogi != null && ogi.globalType != Gval.GLOBALTYPE.Mad_Scientist && ogi.globalType != Gval.GLOBALTYPE.Big_mecha)
                    {
                        clawGhost.position = target.position;
						// The hit on the last enemy turns the ghost back toward the player.
						// Earlier hits face along the path from the previous hit, which starts at
						// the player's position.
						if (currentTargetIndex == countTargets - 2)
							clawGhost.rotation = Quaternion.LookRotation(Gval.player.position - target.position);
						else
							clawGhost.rotation = Quaternion.LookRotation(target.position - lastPos);
						lastPos = target.position;
                        ParticleSystem p = Instantiate(particleSystem, target.position, Quaternion.identity);
                        ogi.killWithBoost(Gval.GLOBALTYPE.boost_tigerclaw, myTransform.position, 10f, false, Gval.DEATHEFFECTTYPE.NONE);
                        Destroy(p.gameObject, 2f);
                        // The particle system on the effect object is stepped by hand with
                        // unscaled delta time, so it plays at real speed despite the 0.25 time
                        // scale. The coroutine jitters in place until that duration has passed in
                        // real seconds.
                        particleSystem.Simulate(Time.unscaledDeltaTime, true, true);

                        float elapsed = Time.unscaledDeltaTime;
                        while (elapsed < particleSystem.duration)
                        {
                            myPos += new Vector3(Random.Range(-0.01f, 0.01f), 0f, Random.Range(-0.01f, 0.01f));
                            boostModel.position = myPos;
                            elapsed += Time.unscaledDeltaTime;
                            particleSystem.Simulate(Time.unscaledDeltaTime, true, false);
                            yield return null;
                        }
                    }
                }
                currentTargetIndex++;
                targetPos.x = float.NaN;
            }
            yield return null;
        }
        // The model reappears one frame after the ghost is removed. Time scale returns to normal
        // only after a further 100 ms.
        Object.Destroy(clawGhost.gameObject);
        yield return null;
        Gval.playerController.myGlobInfo.myModel.enabled = true;
		yield return GloFu.wait_100ms;

        Destroy(boostModel.gameObject, 1f);

              

        Time.fixedDeltaTime = GlobalController.fixedDeltaTimeOrig;
        Time.timeScale = 1f;
        characterBoostEnded();
    }

    /// <summary>
    /// Starts general slow motion at a third of normal speed. It mounts the boost model on the ride
    /// point if there is one, and loops the heartbeat with lowered, slower music until the shared
    /// end time passes.
    /// </summary>
    IEnumerator boost_slomo(BoostInfoAsset.BoostSet boost)
    {
        GlobalController.slomoEnabled = true;
        // At timeScale 1/3, the end time is duration ÷ 3 scaled seconds ahead: duration 9 gives 3
        // scaled seconds, which take 9 real seconds. The fixed step is divided by 3 so physics
        // keeps its real-time rate, and GlobalController.timeScale becomes 30.
        Time.timeScale = 1f / slomoTimeScaleEffect;
        GlobalController.slomoEndtime = Time.time + boost.duration / slomoTimeScaleEffect;
        GlobalController.timeScale = 1f * slomoTimeScaleEffect * 10;
        Time.fixedDeltaTime = GlobalController.fixedDeltaTimeOrig / slomoTimeScaleEffect;
        Transform tempT = null;

        // if we have a boost image, instantiate it as flag on the spine ride
        if (GlobalController.currentGeneralBoost.curr.boostModel != null)
        {
            tempT = Object.Instantiate(GlobalController.currentGeneralBoost.curr.boostModel, Gval.playerController.ridePoint.position, Gval.player.rotation);
            tempT.SetParent(Gval.playerController.ridePoint);
            Gval.playerController.rider = tempT;
        }

        audioSource = GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_in_slomo_heartbeat), 1f, true);

        // While slow motion lasts, the music mixer is set to −15 volume and 0.8 pitch.
        AudioLoading.instance.musicMixer.SetFloat("musicVol", -15f);
        AudioLoading.instance.musicMixer.SetFloat("musicPitch", 0.8f);
        // Compares against the shared slomoEndtime every frame, so extensions made by another
        // slomo activation are picked up.
        while (Time.time < GlobalController.slomoEndtime)
        {
            yield return null;
        }
        // destroy the flag from the spine after slomo is over
        if (tempT != null)
        {
            Destroy(tempT.gameObject);
        }
        end_boost_slomo(boost);
    }

    /// <summary>
    /// Public so forceStopBoost can end slow motion directly. It stops the heartbeat loop and hands
    /// the mixer back to AudioLoading's volume settings. It then restores time scale and fixed
    /// step, clears the global slomo state and end time, and ends the general boost with challenge
    /// reporting.
    /// </summary>
    public void end_boost_slomo(BoostInfoAsset.BoostSet boost)
    {
        if (audioSource != null)
        {
            audioSource.Stop();
        }


        AudioLoading.instance.updateMusicAndEffectVolume();
        audioSource = null;
        GlobalController.timeScale = 1f;
        Time.fixedDeltaTime = GlobalController.fixedDeltaTimeOrig;
        Time.timeScale = 1f;
        GlobalController.slomoEnabled = false;
        GlobalController.slomoEndtime = 0f;

        generalBoostEnded(true);
    }

    /// <summary>
    /// Multiplies force by extraValue and sets Flying before the slam animation. slamGroundEvent
    /// divides the force back and sets animationEnded; for example, 100 × 3 = 300 becomes 100
    /// again. The wait ends on that flag or after 5 seconds. For Character_Moose slamGroundEvent
    /// leaves the flag false, so the 5 seconds apply unless another caller sets it.
    /// </summary>
    IEnumerator boost_slam(BoostInfoAsset.BoostSet boost)
    {
        Gval.playerController.invulnerable = true;
        Gval.playerController.force = Gval.playerController.force * boost.extraValue;
        Gval.playerController.moveFlagSet(Gval.MovementMode.Flying);
        Gval.playerController.anim.SetTrigger("boost");
        float safetyTime = 5f;
        while (!animationEnded && safetyTime > 0f)
        {
            safetyTime -= Time.deltaTime;
            yield return null;
        }

        characterBoostEnded();
    }

    /// <summary>
    /// Same target selection and dash as boost_tigerclaw, with a few differences. It uses the plain
    /// ghost material and excludes only Mad_Scientist at hit time. The ghost faces opposite to each
    /// target's own rotation, and knockouts use the NINJACLAW death effect.
    /// </summary>
    IEnumerator boost_ninjaClaw(BoostInfoAsset.BoostSet boost)
    {
        Gval.playerController.invulnerable = true;

        Vector3 myPos = myTransform.position;
        Vector3 myStartPos = myPos;
        myPos.y = 0.8f;


        Transform boostModel = Object.Instantiate(boost.boostModel, myPos, Quaternion.identity);
        TrailRenderer tr = boostModel.GetComponent<TrailRenderer>();
        Destroy(tr.GetComponent<TrailRenderer>());
        tr.time = tr.time / 4f;
        ParticleSystem particleSystem = boostModel.GetChild(0).GetComponent<ParticleSystem>();

        Time.timeScale = 0.25f;
        Time.fixedDeltaTime = GlobalController.fixedDeltaTimeOrig / 4f;

        int maxTargets = (int)boost.effect;
        List<int> targetIndexes = new List<int>(maxTargets);
        List<Transform> targetTransforms = new List<Transform>(maxTargets + 1); // + myself at the end
        List<ObjectGlobalInfo> enemies = ResLoad.instance.activeEnemies;
        int countEnemies = enemies.Count;
        bool canKillVehicle = ResLoad.instance.globalTypeInfoAsset.checkFlag(Gval.GLOBALTYPE.Boost_ninjaClaw, Gval.GLOBALTYPE_FLAG.CanKOVehicle);

        for (int t = 0; t < maxTargets; t++)
        {
            float closest = float.PositiveInfinity;
            int closestIndex = -1;
            for (int e = 0; e < countEnemies; e++)
            {
                Transform tr2 = enemies[e].myTransform;
                Vector3 worldPos = tr2.position;
                float dist = Vector3.Distance(worldPos, myPos);
                if (dist < 40f && dist < closest)
                {
                    if (targetIndexes.Contains(e))
                    {
                        continue;
                    }

                    if (enemies[e].checkFlag(Gval.GLOBALTYPE_FLAG.Vehicle) && !canKillVehicle)
                    {
                        continue;
                    }
                    Vector3 viewportPos = Gval.mainCamScript.myCamera.WorldToViewportPoint(worldPos);
                    if (viewportPos.x >= 0f && viewportPos.x <= 1f && viewportPos.y >= 0f && viewportPos.y <= 1f && viewportPos.z >= 3f)
                    {
                        closestIndex = e;
                        closest = dist;
                    }
                }
            }

            if (closestIndex == -1)
            {
                break; // We didn't find anything close enough
            }

            targetTransforms.Add(enemies[closestIndex].myTransform);
            targetIndexes.Add(closestIndex);
        }
        // our position as ultimate target
        targetTransforms.Add(myTransform);

        int currentTargetIndex = 0;
        int countTargets = targetTransforms.Count;
        Vector3 targetPos = new Vector3(float.NaN, 0, 0);
        float moveSpeed = 5600;

        // Mid position a few frames before start claw action.
        for (int i = 0; i < 5; ++i)
        {
            myPos += new Vector3(Random.Range(-0.01f, 0.01f), 0f, Random.Range(-0.01f, 0.01f));
            boostModel.position = myPos;
            yield return null;
        }


        Transform clawGhost = Object.Instantiate(Gval.player, Gval.player.position, Gval.player.rotation);
        MainCharacterController MainCharacterControllerScript = clawGhost.GetComponent<MainCharacterController>();
        MainCharacterControllerScript.myGlobInfo.myModel.GetComponent<Renderer>().material = ResLoad.instance.effAssets.ghostMaterial;
        Object.Destroy(clawGhost.GetComponent<ObjectGlobalInfo>());
        Object.Destroy(MainCharacterControllerScript);
        clawGhost.localScale = clawGhost.localScale * 1.4f;

        Gval.playerController.myGlobInfo.myModel.enabled = false;
        while (currentTargetIndex < countTargets)
        {
            if (float.IsNaN(targetPos.x))
            {
                Transform target = targetTransforms[currentTargetIndex];
                if (target == null)
                {
                    currentTargetIndex++;
                    continue;
                }
                targetPos = Vector3.MoveTowards(target.position, myStartPos, 1f);
                targetPos.y = 0.8f;
            }

            myPos = Vector3.MoveTowards(myPos, targetPos, moveSpeed * Time.deltaTime);
            boostModel.position = myPos;

            float dist = Vector3.Distance(myPos, targetPos);
            if (dist <= 0.01f)
            {
                Transform target = targetTransforms[currentTargetIndex];
                if (target != null && currentTargetIndex < countTargets - 1)
                {
                    ObjectGlobalInfo ogi = target.GetComponent<ObjectGlobalInfo>();
                    if (ogi != null && ogi.globalType != Gval.GLOBALTYPE.Mad_Scientist)
                    {
                        clawGhost.position = target.position;
                        clawGhost.rotation = target.rotation * Quaternion.Euler(0f, -180f, 0f); // inverse rotation

                        ParticleSystem p = Instantiate(particleSystem, target.position, Quaternion.identity);
                        ogi.killWithBoost(Gval.GLOBALTYPE.Boost_ninjaClaw, myTransform.position, 10f, false, Gval.DEATHEFFECTTYPE.NINJACLAW);
                        Destroy(p.gameObject, 2f);
                        particleSystem.Simulate(Time.unscaledDeltaTime, true, true);

                        float elapsed = Time.unscaledDeltaTime;
                        while (elapsed < particleSystem.duration)
                        {
                            myPos += new Vector3(Random.Range(-0.01f, 0.01f), 0f, Random.Range(-0.01f, 0.01f));
                            boostModel.position = myPos;
                            elapsed += Time.unscaledDeltaTime;
                            particleSystem.Simulate(Time.unscaledDeltaTime, true, false);
                            yield return null;
                        }
                    }
                }
                currentTargetIndex++;
                targetPos.x = float.NaN;
            }
            yield return null;
        }

        Object.Destroy(clawGhost.gameObject);
        yield return null;
        Gval.playerController.myGlobInfo.myModel.enabled = true;
        yield return GloFu.wait_100ms;
        Destroy(boostModel.gameObject, 1f);



        Time.fixedDeltaTime = GlobalController.fixedDeltaTimeOrig;
        Time.timeScale = 1f;
        characterBoostEnded();
    }

    /// <summary>
    /// An invulnerable charge with an aura shield pushed ahead of the player. The aura's size,
    /// blend-shape speed and particle rate follow the player's speed. It runs until generalEndTime
    /// is spent or the player is killed.
    /// </summary>
    IEnumerator boost_aura_charge(BoostInfoAsset.BoostSet boost)
    {
        Gval.playerController.invulnerable = true;
        Gval.playerController.activeBoost = Gval.GLOBALTYPE.Boost_auraCharge;
        generalEndTime = boost.duration;
        // A 0.1 scaled second slow start at 1/6 speed, about 0.6 real seconds, before the aura
        // appears 2 units ahead and normal time returns.
        float startSlomoTime = 0.1f;
        GlobalController.slomoEnabled = true;
        Time.timeScale = 1f / (slomoTimeScaleEffect * 2);
        GlobalController.timeScale = 1f * (slomoTimeScaleEffect * 2) * 3;
        Time.fixedDeltaTime = GlobalController.fixedDeltaTimeOrig / (slomoTimeScaleEffect * 2);

        Gval.playerController.anim.SetBool("boost", true);

        while (startSlomoTime > 0f)
        {
            startSlomoTime -= Time.deltaTime;
            yield return null;
        }
        Transform instance = Object.Instantiate(boost.boostModel, Gval.player.position + Gval.player.forward * 2f, Gval.player.rotation);
        GlobalController.timeScale = 1f;
        Time.timeScale = 1f;
        GlobalController.slomoEnabled = false;
        Time.fixedDeltaTime = GlobalController.fixedDeltaTimeOrig;

        // At the end, maxSpeed comes back from the character info and force from the stored
        // forwardForce.
        Gval.playerController.maxSpeed = Gval.playerController.maxSpeed * 2f;
        Gval.playerController.force = Gval.playerController.force * 2.3f;

        float currentScaleTarget = 1f;
        BlendShapeLoop BlendShapeLoopScript = instance.GetChild(0).GetComponent<BlendShapeLoop>();
        ParticleSystem rightAuraBuff = instance.GetChild(3).GetComponent<ParticleSystem>();
        ParticleSystem leftAuraBuff = instance.GetChild(4).GetComponent<ParticleSystem>();
        rightAuraBuff.Stop();
        leftAuraBuff.Stop();

        instance.localScale = Vector3.zero;

        float auraDeployTime = 0.5f;
        bool auraDeployed = false;

        while (generalEndTime > 0f && !Gval.playerController.killed)
        {
            instance.position = Gval.player.position + Gval.player.forward * 3f;
            float rotationSpeedAura = Gval.playerController.rotationSpeed * 0.25f;
            // The aura turns toward the player's facing with a lerp rate of a quarter of the
            // player's rotation speed.
            instance.rotation = Quaternion.Lerp(instance.rotation, Quaternion.LookRotation(Gval.player.forward), Time.deltaTime * rotationSpeedAura);
            // For the first 0.5 seconds the aura only grows toward unit scale. generalEndTime is
            // not counted down during that time, so the charge lasts about duration plus 0.5
            // seconds.
            if (auraDeployTime > 0f)
            {
                auraDeployTime -= Time.deltaTime;
                instance.localScale = Vector3.Lerp(instance.localScale, Vector3.one, Time.deltaTime * 30);
            }
            else
            {
                // Effect strength follows player speed: it is multiplied by 10 under the general
                // slomo boost, then by 0.1, and capped at 2.5. For example, actualSpeed 18 gives
                // 1.8 and 30 gives 2.5.
                float playerSpeed = Gval.playerController.actualSpeed;
                if (Gval.playerController.activeGeneralBoost == Gval.GLOBALTYPE.Boost_general_slomo)
                {
                    playerSpeed *= 10f;
                }
                playerSpeed *= 0.1f;
                if (playerSpeed > 2.5f)
                {
                    playerSpeed = 2.5f;
                }
                if (!auraDeployed)
                {
                    rightAuraBuff.Play();
                    leftAuraBuff.Play();
                    auraDeployed = true;
                }

                generalEndTime -= Time.deltaTime;
                BlendShapeLoopScript.speed = playerSpeed * 600f;
                // The width eases toward that strength, while depth stays at three quarters of the
                // width.
                currentScaleTarget = Mathf.Lerp(currentScaleTarget, playerSpeed, Time.deltaTime * 2f);
                instance.localScale = new Vector3(currentScaleTarget, 1f, currentScaleTarget * 0.75f); // * 0.75 to compensate for positive model scale errors 

                ParticleSystem.EmissionModule em = rightAuraBuff.emission;
                em.rate = new ParticleSystem.MinMaxCurve(playerSpeed * 4);

                em = leftAuraBuff.emission;
                em.rate = new ParticleSystem.MinMaxCurve(playerSpeed * 4);
            }
            yield return null;
        }
        Gval.playerController.maxSpeed = Gval.playerController.myGlobInfo.myCharacterInfo.speed;
        Gval.playerController.force = Gval.playerController.forwardForce;
        Destroy(instance.gameObject);
        // Forward, right and left movement are enabled again after the charge.
        Gval.playerController.moveFlagSet(Gval.MovementMode.Forward | Gval.MovementMode.Right | Gval.MovementMode.Left);
        Gval.playerController.anim.SetBool("boost", false);
        characterBoostEnded();
    }

    /// <summary>
    /// Fans a volley of ice shards across a cone in front of the player. It then moves them outward
    /// and knocks out the enemies found in the cone at activation, one per frame, until all shards
    /// and targets are used up.
    /// </summary>
    IEnumerator boost_ice_shards()
    {
        Gval.playerController.invulnerable = true;
        Gval.playerController.activeBoost = Gval.GLOBALTYPE.boost_ice_shards;
        Gval.playerController.moveFlagClear(Gval.MovementMode.Left | Gval.MovementMode.Right);
        Gval.playerController.anim.SetTrigger("hbleft");
        // Level 0 fires 6 shards and each level adds 2, so level 2 gives 10.
        int numToInstante = (GlobalController.currentCharacterBoost.currLevel * 2) + 6;
        float coneAngle = GlobalController.currentCharacterBoost.curr.extraValue;
        float maxDistance = GlobalController.currentCharacterBoost.curr.effect;
        float duration = GlobalController.currentCharacterBoost.curr.duration;
        float instantiateDelay = 0f;
        int numInstantiated = 0;
        Transform[] instances = new Transform[numToInstante];

        Vector3 startPos = Gval.player.position;
        startPos.y += 0.5f;
        Vector3 startDir = Gval.player.forward;
        startDir.y = 0f;
        startDir.Normalize();
        List<ObjectGlobalInfo> listKill = new List<ObjectGlobalInfo>(4);
        // Targets are fixed at activation; enemies entering the cone later are not hit.
        GloFu.getEnemiesInCone(startPos, startDir, coneAngle, maxDistance, listKill);


        // Shards fan out from the left edge, and each next one turns by cone ÷ (count − 1), so the
        // first and last sit on the cone's edges. For example, a 60 degree cone with 10 shards
        // steps 6.67 degrees from −30 to +30.
        Math2D.rotatef(ref startDir.x, ref startDir.z, -(coneAngle / 2f) * Mathf.Deg2Rad); // Left-most direction.

        //add shards around(as our object instantiation doesn't have nice rotation)
        // shadow because it is destroied after, but we need it for instantiation
        Transform boostInstance = Object.Instantiate(GlobalController.currentCharacterBoost.curr.boostModel, Gval.player.position + Gval.player.forward * 0.5f, Gval.player.rotation);
        // The template object supplies child 0 to clone for each shard and is destroyed after 2
        // seconds.
        Destroy(boostInstance.gameObject, 2f);
        while (numInstantiated < numToInstante)
        {
            instantiateDelay -= Time.deltaTime;
            if (instantiateDelay <= 0f)
            {
                // The shards are spread over about 0.3 seconds in total.
                instantiateDelay = 0.3f / numToInstante;

                Quaternion rot = Quaternion.LookRotation(startDir, Vector3.up);
                Transform instance = Object.Instantiate(boostInstance.GetChild(0), startPos, rot);
                instances[numInstantiated] = instance;
                instance.gameObject.SetActive(true);
                ++numInstantiated;
                if (numInstantiated < numToInstante)
                {
                    Math2D.rotatef(ref startDir.x, ref startDir.z, (coneAngle / (numToInstante - 1)) * Mathf.Deg2Rad);
                }
            }
            // Shards already out keep moving while the rest are spawned. Speed is range ÷
            // duration, so each shard reaches the range in duration seconds.
            moveInstances(instances, maxDistance / duration, maxDistance);
            yield return null;
        }

        // Left and right steering, cleared at the start, is given back once all shards are out.
        Gval.playerController.moveFlagSet(Gval.MovementMode.Left | Gval.MovementMode.Right);

        // Ends only when no shard is still moving and the target list is empty.
        while (true)
        {
            int numMoved = moveInstances(instances, maxDistance / duration, maxDistance);
            int count = listKill.Count;

            if (count > 0)
            {
                ObjectGlobalInfo ogi = listKill[count - 1];
                listKill.RemoveAt(count - 1);
                if (ogi != null)
                {
                    ogi.killWithBoost(Gval.GLOBALTYPE.boost_ice_shards, startPos, 22f, false, Gval.DEATHEFFECTTYPE.NONE);
                }
            }

            if (numMoved <= 0 && listKill.Count <= 0)
            {
                break;
            }

            yield return null;
        }

        characterBoostEnded();
    }

    /// <summary>
    /// Triggers the throw animation once per mine, then waits until the tracked mine is gone, for
    /// at most 5 seconds, before ending.
    /// </summary>
    IEnumerator boost_ice_mines(BoostInfoAsset.BoostSet boost)
    {
        // we throw one mine through the animation and with the delay distance, rest count will be instatiated with little delay.
        int count = 1;
        int countMax = (int)GlobalController.currentCharacterBoost.curr.effect;

        // Spreads effect throws over the duration: effect 3 and duration 1.5 give a throw trigger
        // every 0.5 seconds. With effect 0 the loop does not run at all.
        float waitTime = GlobalController.currentCharacterBoost.curr.duration / countMax;
        while (count <= countMax)
        {
            Gval.playerController.anim.SetTrigger("boostA");
            count++;
            yield return new WaitForSeconds(waitTime);
        }

        float safety = 5f;
        // boostInstance is the latest mine from dropIceMine. If no mine has been dropped and it is
        // null, the boost ends at once.
        while (boostInstance != null)
        {
            if (safety <= 0f)
            {
                break;
            }
            safety -= Time.deltaTime;
            yield return null;

        }
        characterBoostEnded();
        yield return null;

    }

    /// <summary>
    /// Makes the player invulnerable under upward gravity and repeatedly knocks out every enemy
    /// within 200 units. Strong downward gravity then brings everything down, followed by a camera
    /// shake and the original gravity.
    /// </summary>
    IEnumerator boost_positivegravitation(BoostInfoAsset.BoostSet boost)
    {
        Gval.playerController.invulnerable = true;

        // Gravity points up at 4 while the boost is active.
        Physics.gravity = new Vector3(0f, 4f, 0f);
        float endTime = Time.time + boost.duration;
        Gval.playerController.anim.SetTrigger("boost");
        Transform instance = Object.Instantiate(boost.boostModel, Gval.player.position, Quaternion.Euler(90f, 0f, 0f));
        instance.SetParent(Gval.player);
        Destroy(instance.gameObject, boost.duration);
        // A wave fires every quarter of the duration: duration 4 gives waves at 0, 1, 2 and 3
        // seconds.
        while (Time.time < endTime)
        {
            GloFu.killEnemiesWithBoost_circle(myTransform.position, 200f, false, Gval.GLOBALTYPE.boost_positivegravitation, null);
            yield return new WaitForSeconds(boost.duration * 0.25f);
        }
        // Downward gravity of 20 holds for 1.25 seconds before the saved original gravity is
        // restored.
        Physics.gravity = new Vector3(0, -20, 0);
        yield return new WaitForSeconds(1.25f);
        GlobalController.activeCameraShaker.shakeCamera(0.75f, 0.5f, 20f, 5f, false);
        Physics.gravity = GlobalController.instance.originalGravity;
        characterBoostEnded();
    }

    /// <summary>
    /// Attaches a flame at the player's head for the duration and periodically hits one enemy in
    /// the cone ahead. It stops early if the player is killed.
    /// </summary>
    IEnumerator boost_flamer(BoostInfoAsset.BoostSet boost)
    {
        Gval.playerController.invulnerable = true;
        Gval.playerController.anim.SetTrigger("boost");
        float coneAngle = GlobalController.currentCharacterBoost.curr.extraValue;
        float maxDistance = GlobalController.currentCharacterBoost.curr.effect;

        Vector3 startPos = Gval.player.position;
        startPos.y += 0.5f;
        Vector3 startDir = Gval.player.forward;
        startDir.y = 0f;
        startDir.Normalize();
        List<ObjectGlobalInfo> listKill = new List<ObjectGlobalInfo>(4);
        GloFu.getEnemiesInCone(startPos, startDir, coneAngle, maxDistance, listKill);

        Math2D.rotatef(ref startDir.x, ref startDir.z, -(coneAngle / 2f) * Mathf.Deg2Rad); // Left-most direction.

        Gval.playerController.moveFlagSet(Gval.MovementMode.Left);
        Gval.playerController.moveFlagSet(Gval.MovementMode.Right);

        float endTime = Time.time + boost.duration;
        Transform instance = Object.Instantiate(boost.boostModel, Gval.playerController.myGlobInfo.head.position, Gval.player.rotation);
        instance.SetParent(Gval.player);

        // Every 0.25 seconds the cone is recomputed from the player's current position and facing.
        // One enemy from the end of the list, if still active, is hit with force 2.
        float updateEnemyDamageInterval = 0.25f;
        while (Time.time < endTime && !Gval.playerController.killed)
        {
            instance.position = Gval.playerController.myGlobInfo.head.position + Gval.player.forward;
            instance.rotation = Gval.player.rotation;

            updateEnemyDamageInterval -= Time.deltaTime;
            if (updateEnemyDamageInterval <= 0f)
            {
                // Collect enemies in the flame with frequent interval
                startPos = Gval.player.position;
                startPos.y += 0.5f;
                startDir = Gval.player.forward;

                GloFu.getEnemiesInCone(startPos, startDir, coneAngle, maxDistance, listKill);

                int count = listKill.Count;

                if (count > 0)
                {
                    ObjectGlobalInfo ogi = listKill[count - 1];
                    listKill.RemoveAt(count - 1);
                    if (ogi != null && ogi.active)
                    {
                        ogi.killWithBoost(Gval.GLOBALTYPE.boost_flamer, startPos, 2f, false, Gval.DEATHEFFECTTYPE.NONE);
                    }
                }
                updateEnemyDamageInterval = 0.25f;
            }

            yield return null;
        }
        // Particles are stopped and the object is kept for 2 more seconds, so the flame fades out.
        instance.GetComponent<ParticleSystem>().Stop();
        Destroy(instance.gameObject, 2f);
        Gval.playerController.anim.SetTrigger("boostout");



        characterBoostEnded();
    }

    /// <summary>
    /// Advances each shard's child 0 along local z by speed × deltaTime. Once it reaches maxDist,
    /// the shard is destroyed and its slot set to null. Returns how many shards are still moving,
    /// so 0 means all are gone. With range 20 and duration 2 the speed is 10, and a shard lives
    /// about 2 seconds.
    /// </summary>
    int moveInstances(Transform[] arr, float speed, float maxDist)
    {
        int c = 0;
        for (int i = 0, j = arr.Length; i < j; i++)
        {
            if (arr[i] != null)
            {
                Transform start = arr[i].GetChild(0);
                Vector3 pos = start.localPosition;
                pos.z += speed * Time.deltaTime;

                if (pos.z >= maxDist)
                {
                    Destroy(arr[i].gameObject);
                    arr[i] = null;
                }
                else
                {
                    start.localPosition = pos;
                    c++;
                }
            }
        }
        return c;
    }

    /// <summary>
    /// Ends the boomerang boost that boost_bumerang left active.
    /// </summary>
    public void bumerangReturnedEvent()
    {
        characterBoostEnded();
    }

    /// <summary>
    /// Knocks out the hit enemy and stops its ragdoll. It then searches a 65 degree, 30 unit cone
    /// pointing from the player through the ragdoll. The enemy at the smallest angle to the
    /// ragdoll's forward is chosen, with 5555 only serving as a start value larger than any angle.
    /// The ragdoll's velocity is then set from GloFu.autoAimToTarget toward that enemy. With no
    /// enemy in the cone, the ragdoll stays at rest.
    /// </summary>
    public void yakHitEnemyEvent(ObjectGlobalInfo objGloInf)
    {
        Gval.playerController.anim.SetTrigger("boosthit");
        Transform kotransform = objGloInf.knockout(true, objGloInf.myCharacterInfo.RagdollExtraForce, Vector3.zero, 0f, Gval.DEATHEFFECTTYPE.PLAYERHIT);
        if (kotransform != null)
        {
            Rigidbody ragRB = kotransform.GetComponent<ObjectGlobalInfo>().spine.GetComponent<Rigidbody>();
            ragRB.velocity = Vector3.zero;
            ragRB.angularVelocity = Vector3.zero;

            List<ObjectGlobalInfo> listKill = new List<ObjectGlobalInfo>(4);
            GloFu.getEnemiesInCone(kotransform.position, kotransform.position - Gval.player.position, 65f, 30f, listKill);

            // Try to aim
            float angle = 5555f;
            int index = -1;
            for (int i = 0, j = listKill.Count; i < j; i++)
            {
                float ang = Vector3.Angle((listKill[i].transform.position - kotransform.position).normalized, kotransform.forward);
                if (ang < angle)
                {
                    angle = ang;
                    index = i;
                }
            }
            if (index > -1)
            {
                ragRB.velocity = GloFu.autoAimToTarget(listKill[index].GetComponent<Rigidbody>().velocity, listKill[index].transform, "none", 65f, myTransform, 20f);
            }
        }
    }

    /// <summary>
    /// Places a mine at height 0.5 under the player and stores it in boostInstance, which
    /// boost_ice_mines waits on and forceStopBoost destroys. Each drop replaces the reference, so
    /// only the newest mine is tracked.
    /// </summary>
    public void dropIceMine()
    {
        boostInstance = Object.Instantiate(GlobalController.currentCharacterBoost.curr.boostModel, new Vector3(Gval.player.position.x, 0.5f, Gval.player.position.z), Quaternion.Euler(-90f, 0f, 0f));
    }

    /// <summary>
    /// Drops a mine on the ground under the player. Its final spin speed is 1000 plus extraValue,
    /// and it shoots effect projectiles.
    /// </summary>
    public void dropTurdEvent()
    {
        Transform pm = Object.Instantiate(GlobalController.currentCharacterBoost.curr.boostModel, new Vector3(Gval.player.position.x, 0f, Gval.player.position.z), Quaternion.identity);
        GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_fart), 1f);
        turdMine tMine = pm.GetComponent<turdMine>();
        tMine.rotationSpeedEnd = 1000f + GlobalController.currentCharacterBoost.curr.extraValue;
        tMine.numPoosToShoot = (int)GlobalController.currentCharacterBoost.curr.effect;
    }

    /// <summary>
    /// Fires effect horseshoes, alternating between extra transforms 1 and 2. Each aims at the
    /// nearest enemy within 60 degrees of straight back and within 555 units, skipping the previous
    /// horseshoe's target. So two shoes in a row never pick the same enemy, but every other shoe
    /// may. With no candidate, a shoe flies straight back; its speed is extraValue either way.
    /// </summary>
    public void kickBackHorseShoesEvent()
    {
        int max = (int)GlobalController.currentCharacterBoost.curr.effect;
        int dirIndex = 1;
        float dirAngle = 60f;
        float minDist = 555f;
        int prevIndex = -555;
        List<ObjectGlobalInfo> enemies = ResLoad.instance.activeEnemies;
        int enemyCount = enemies.Count;
        Transform currentTarget = null;
        GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_kick_shing), 1f);
        for (int i = 0; i < max; i++)
        {
            currentTarget = null;
            Transform currentHorseShoe = Object.Instantiate(GlobalController.currentCharacterBoost.curr.boostModel, Gval.playerController.myGlobInfo.extraTransforms[dirIndex].position, Quaternion.identity);

            minDist = 555f;

            for (int j = 0; j < enemyCount; j++)
            {
                float angle = Vector3.Angle(-1f * myTransform.forward, (enemies[j].myTransform.position - myTransform.position));
                float dist = Vector3.Distance(enemies[j].myTransform.position, myTransform.position);
                if (angle < dirAngle && dist < minDist && enemies[j].myTransform.GetInstanceID() != prevIndex)
                {
                    currentTarget = enemies[j].myTransform;
                    minDist = dist;
                }
            }
            if (currentTarget != null)
            {
                prevIndex = currentTarget.GetInstanceID();
                // last min. correcture for low flying
                currentHorseShoe.LookAt(new Vector3(currentTarget.position.x, 0.5f, currentTarget.position.z));

                currentHorseShoe.GetComponent<Boost_throwobject>().speed = GlobalController.currentCharacterBoost.curr.extraValue;
            }
            else
            {
                currentHorseShoe.rotation = Quaternion.LookRotation(-1 * myTransform.forward);
                currentHorseShoe.GetComponent<Boost_throwobject>().speed = GlobalController.currentCharacterBoost.curr.extraValue;
            }

            // alternative offset positions
            if (dirIndex == 1)
            {
                dirIndex = 2;
            }
            else
            {
                dirIndex = 1;
            }
        }
    }

    /// <summary>
    /// Sets the flag that makes boost_fear spawn its effect on its next frame, and sends the FEAR
    /// command to enemies.
    /// </summary>
    public void fearEvent()
    {
        charBoostFlag = true;
        Gval.mainContScript.sendCommand(Gval.ENEMYCOMMAND.FEAR);
    }

    /// <summary>
    /// Per-enemy callback for slamGroundEvent's circle knockout. Mad_Scientist is ignored. Enemies
    /// within 2 units that have an Enemy component are flattened, and all others are knocked out
    /// with the rock-throw death effect.
    /// </summary>
    void callbackKillFromSlam(ObjectGlobalInfo ogi)
    {
        if (ogi.globalType == Gval.GLOBALTYPE.Mad_Scientist)
        {
            return;
        }
        bool enemyFlattened = false;
        if (Vector3.Distance(ogi.myTransform.position, Gval.player.position) < 2f)
        {
            Enemy en = ogi.GetComponent<Enemy>();
            if (en != null)
            {
                en.flattenObject(GlobalController.currentCharacterBoost.myGlobalType);
                enemyFlattened = true;
            }
        }
        if (!enemyFlattened)
        {
            ogi.killWithBoost(GlobalController.currentCharacterBoost.myGlobalType, myTransform.position, 10f, false, Gval.DEATHEFFECTTYPE.THROWROCK);
        }
    }

    /// <summary>
    /// Skips the sound, effect and knockouts when the player is dead. For non-Moose characters it
    /// still divides force by extraValue and sets animationEnded, so boost_slam can finish either
    /// way.
    /// </summary>
    public void slamGroundEvent()
    {
        if (!Gval.playerController.killed)
        {
            GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_smackdown), 1f);
            Object.Instantiate(GlobalController.currentCharacterBoost.curr.boostBuff, myTransform.position, Quaternion.Euler(-90f, 0f, 0f));
            float distance = GlobalController.currentCharacterBoost.curr.effect;
            GloFu.killEnemiesWithBoost_circle(myTransform.position, distance, false, Gval.GLOBALTYPE.None, callbackKillFromSlam);
            if (Gval.playerController.myGlobInfo.myCharacterInfo.myType != Gval.GLOBALTYPE.Character_Moose)
            {
                Gval.playerController.moveFlagClear(Gval.MovementMode.Flying);
            }
        }

        if (Gval.playerController.myGlobInfo.myCharacterInfo.myType != Gval.GLOBALTYPE.Character_Moose)
        {
            Gval.playerController.force = Gval.playerController.force * (1f / GlobalController.currentCharacterBoost.curr.extraValue);
            animationEnded = true;
        }
    }

    /// <summary>
    /// Adds 10 health every 250 ms, count times; effect 5 gives 50 health over about 1.25 seconds.
    /// Then it ends the general boost.
    /// </summary>
    IEnumerator boost_general_rejunevation(int count)
    {
        int i = 0;
        while (i < count)
        {
            Gval.playerController.UpdateHealth(10f, Gval.KILLTYPE.HEALTHADD);
            yield return GloFu.wait_250ms;

            i++;
        }
        generalBoostEnded(true);
    }

    /// <summary>
    /// Keeps the magnet on the ride point for duration seconds, then removes it and ends the
    /// general boost.
    /// </summary>
    IEnumerator boost_general_koinmagnet(BoostInfoAsset.BoostSet boost)
    {
        Transform tempT = Object.Instantiate(GlobalController.currentGeneralBoost.curr.boostModel, Gval.playerController.ridePoint.position, Gval.player.rotation);
        tempT.SetParent(Gval.playerController.ridePoint);
        Gval.playerController.rider = tempT;
        float endTime = Time.time + boost.duration;
        while (Time.time < endTime)
        {
            yield return null;
        }
        Destroy(tempT.gameObject);
        generalBoostEnded(true);
    }

    /// <summary>
    /// Mounts the helper on the ride point with its first skill's save count reset. It waits until
    /// that object is destroyed, clears activeGeneralBoost, and then waits 2 seconds before freeing
    /// the ride point and ending the boost.
    /// </summary>
    IEnumerator boost_general_squirrelBat(BoostInfoAsset.BoostSet boost)
    {
        Transform tempT = Object.Instantiate(GlobalController.currentGeneralBoost.curr.boostModel, Gval.playerController.ridePoint.position, Gval.player.rotation);
        tempT.GetComponent<HelperCharacter>().riderSkills[0].saveCount = 0;
        tempT.SetParent(Gval.playerController.ridePoint);
        Gval.playerController.rider = tempT;
        while (tempT != null)
        {
            yield return null;
        }
        Gval.playerController.activeGeneralBoost = Gval.GLOBALTYPE.None;
        yield return new WaitForSeconds(2f);
        Gval.playerController.rider = null;
        generalBoostEnded(true);
    }

    /// <summary>
    /// Builds a ring of effect shields parented to the target, one at a time. It holds them until
    /// the duration runs out, then destroys whichever still exist and ends the general boost.
    /// </summary>
    IEnumerator boost_general_shield(Transform target, float zOffset)
    {
        Gval.playerController.activeGeneralBoost = Gval.GLOBALTYPE.Boost_general_shield;
        float duration = GlobalController.currentGeneralBoost.curr.duration;
        int count = (int)GlobalController.currentGeneralBoost.curr.effect;
        Transform[] instances = new Transform[count];
        int numToInstantiate = count;
        float instantiateDelay = 0f;
        while (numToInstantiate > 0)
        {
            instantiateDelay -= Time.deltaTime;
            if (instantiateDelay <= 0f)
            {
                // Shields appear 1 ÷ count seconds apart, so 4 shields take about a second.
                instantiateDelay = 1f / count;
                Transform instance = Object.Instantiate(GlobalController.currentGeneralBoost.curr.boostModel, target.position, Quaternion.identity);
                instance.SetParent(target, false);
                instance.localPosition = Vector3.zero;
                instance.GetChild(0).localPosition = new Vector3(0f, 0f, zOffset);

                --numToInstantiate;
                instances[numToInstantiate] = instance;
                // Time spent spawning counts against the duration.
                duration -= Time.deltaTime;
                yield return null;
            }
            else
            {
                duration -= Time.deltaTime;
                yield return null;
            }
        }

        while (duration > 0f)
        {
            duration -= Time.deltaTime;
            yield return null;
        }

        Gval.playerController.activeGeneralBoost = Gval.GLOBALTYPE.None;

        // Shields destroyed meanwhile compare equal to null and are skipped.
        for (int i = 0; i < count; i++)
        {
            Transform inst = instances[i];
            if (inst != null)
            {
                Destroy(inst.gameObject);
                instances[i] = null;
            }
        }
        generalBoostEnded(true);
    }

    /// <summary>
    /// Sends out rings of spikes from the ride point. Each round knocks out every enemy within the
    /// effect radius and then animates the spikes outward to that radius. The last round uses the
    /// original template instead of a clone.
    /// </summary>
    IEnumerator boost_general_hedgehogSpikes()
    {
        float distance = GlobalController.currentGeneralBoost.curr.effect;
        Transform instance = Object.Instantiate(GlobalController.currentGeneralBoost.curr.boostModel, Gval.playerController.ridePoint.position, Gval.player.rotation);
        instance.SetParent(Gval.playerController.ridePoint);
        // extraValue sets how many rings are fired, with at least 1.
        int numRounds = (int)GlobalController.currentGeneralBoost.curr.extraValue;
        if (numRounds < 1)
        {
            numRounds = 1;
        }
        instance.GetChild(2).GetComponent<ParticleSystem>().Play();
        yield return GloFu.wait_500ms;
        for (int r = 0; r < numRounds; r++)
        {
            Transform spikesParent;
            if (r == numRounds - 1)
            {
                spikesParent = instance.GetChild(1);
            }
            else
            {
                spikesParent = Transform.Instantiate<Transform>(instance.GetChild(1));
                spikesParent.position = instance.position;
                yield return null;
            }
            int numSpikes = spikesParent.childCount;
            spikesParent.SetParent(null, true);
            // Enemies within the radius are knocked out at the start of each round, not when the
            // spikes reach them.
            GloFu.killEnemiesWithBoost_circle(instance.position, distance, true, Gval.GLOBALTYPE.Boost_general_hedgehogSpikes, null);
            // Cache, because the spikes will be destroyed when done.  
            Transform[] spikes = new Transform[numSpikes];
            for (int i = 0; i < numSpikes; i++)
            {
                spikes[i] = spikesParent.GetChild(i).GetChild(0);
            }
            // Expand!
            float currZOffset = spikes[0].localPosition.z;
            float spikeSpeed = 20; // WARNING: For some reason, the spikes are too fast going over a distance of 25+ -> overshoots target position and the Spike Particle emitter is destroyed prematurely  
            while (currZOffset < distance)
            {
                currZOffset += spikeSpeed * Time.deltaTime;
                Vector3 pos = new Vector3(0f, 0f, currZOffset);
                for (int i = 0; i < numSpikes; i++)
                {
                    spikes[i].localPosition = pos;
                }
                yield return null;
            }
            spikesParent.gameObject.SetActive(false);
            yield return null; // for some reason, Renderer.Parcicle gives a nullexecption when using Destroy without yield.
            Object.Destroy(spikesParent.gameObject);
        }
        yield return GloFu.wait_500ms;
        Destroy(instance.gameObject);
        generalBoostEnded(true);
    }

    /// <summary>
    /// Every 250 ms, enemies within effect units of the ride-point object that have no boost effect
    /// running get fear for the remaining time plus 0.4 seconds. The remaining time is measured
    /// with Time.time between checks.
    /// </summary>
    IEnumerator boost_general_fear()
    {
        float duration = GlobalController.currentGeneralBoost.curr.duration;
        float distance = GlobalController.currentGeneralBoost.curr.effect;
        Transform instance = Object.Instantiate(GlobalController.currentGeneralBoost.curr.boostModel, Gval.playerController.ridePoint.position, Gval.player.rotation);
        instance.SetParent(Gval.playerController.ridePoint);
        float timeLastCheck = Time.time;
        float durationLeft = duration;
        while (durationLeft > 0f)
        {
            List<ObjectGlobalInfo> enemies = ResLoad.instance.activeEnemies;
            int countEnemies = enemies.Count;

            for (int i = 0; i < countEnemies; i++)
            {
                Transform tr = enemies[i].myTransform;
                if (Vector3.Distance(instance.position, tr.position) <= distance && enemies[i].getActiveBoostEffect() == Gval.GLOBALTYPE.None)
                {
                    enemies[i].handleBoostEffect(Gval.GLOBALTYPE.Boost_general_fear, instance, durationLeft + 0.4f, 0f); // we add up, because we can't trigger the effect before the fear is removed from the enemy
                }
            }
            yield return GloFu.wait_250ms;
            durationLeft -= (Time.time - timeLastCheck);
            timeLastCheck = Time.time;
        }
        Object.Destroy(instance.gameObject);
        generalBoostEnded(true);
    }

    /// <summary>
    /// Same loop as the general fear, with extraValue as the radius and the charm effect.
    /// </summary>
    IEnumerator boost_general_charm()
    {
        float duration = GlobalController.currentGeneralBoost.curr.duration;
        float distance = GlobalController.currentGeneralBoost.curr.extraValue;
        Transform prefab = GlobalController.currentGeneralBoost.curr.boostModel;
        Transform instance = Object.Instantiate(prefab, Gval.playerController.ridePoint.position, Gval.player.rotation);
        instance.SetParent(Gval.playerController.ridePoint);
        float timeLastCheck = Time.time;
        float durationLeft = duration;
        while (durationLeft > 0f)
        {
            List<ObjectGlobalInfo> enemies = ResLoad.instance.activeEnemies;
            int countEnemies = enemies.Count;

            for (int i = 0; i < countEnemies; i++)
            {
                Transform tr = enemies[i].myTransform;
                if (Vector3.Distance(instance.position, tr.position) <= distance && enemies[i] != null && enemies[i].getActiveBoostEffect() == Gval.GLOBALTYPE.None)
                {
                    enemies[i].handleBoostEffect(Gval.GLOBALTYPE.Boost_general_charm, instance, durationLeft + 0.4f, 0f); // we add up, because we can't trigger the effect before the charm is removed from the enemy
                }
            }
            yield return GloFu.wait_250ms;

            durationLeft -= (Time.time - timeLastCheck);
            timeLastCheck = Time.time;
        }
        Object.Destroy(instance.gameObject);
        generalBoostEnded(true);
    }

    /// <summary>
    /// Polls the ghost array each frame until every entry is destroyed. It then sends the same
    /// three challenge updates as characterBoostEnded, with the character counters and tagged with
    /// boostID, so knockouts made by the ghosts are included.
    /// </summary>
    IEnumerator boostChallengeCheckUpRoutine(Transform[] ts, Gval.GLOBALTYPE boostID)
    {

        int max = ts.Length;
        bool stillActive = true;
        float endTime = Time.time + 10f; // safety to avoid infinite loop
        while (stillActive && Time.time < endTime)
        {
            stillActive = false;
            for (int i = 0; i < max; i++)
            {
                if (ts[i] != null)
                {
                    stillActive = true;
                }
            }
            yield return null;

        }
        ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.KnockoutEnemiesWithBoostOneActivation, Gval.playerController.myGlobInfo.globalType, ScoreCounter.instance.boostEnemiesKOd, true, Gval.GLOBALTYPE.None, boostID);
        ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.AffectEnemiesWithBoostOneActivation, Gval.playerController.myGlobInfo.globalType, ScoreCounter.instance.boostEnemiesAffected, true, Gval.GLOBALTYPE.None, boostID);
        ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.AffectEnemiesWithBoost, Gval.playerController.myGlobInfo.globalType, ScoreCounter.instance.boostEnemiesAffected, false, Gval.GLOBALTYPE.None, boostID);
    }
}
