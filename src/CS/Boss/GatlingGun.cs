/*
 * Drives a boss-mounted gatling gun whose firing is paced by Update and whose mode is set from
 * outside through setFiringMode. In a firing mode, Update counts down the shot interval, turns the
 * gun (a constant spin or a sweep around the player) and calls fire, which spawns a projectile,
 * spends a round and reports the resulting mode to mControl through gatlingGunFiringResult.
 * Emptying the clip switches to RELOADING, and Update then runs a countdown that calls
 * reloadGatlingGun. With no clips left, fire reports OUTOFAMMO instead of shooting.
 * barrelSmokeTime is set by several of these paths and decides how long the smoke effect plays.
 */
using UnityEngine;

namespace CS.Boss
{
    public class GatlingGun : MonoBehaviour
    {
        public Transform ammoSpawnpoint;
        public Rigidbody projectile;
        public FIRINGMODE myFiringMode;
        public GameObject muzzleBlast;
        public ParticleSystem barrelSmoke;
        public MadamMainControl mControl;
        Transform _transform;


        int clipAmmoCount;
        public bool readyToFire = true;
        /// <summary>
        /// Clips left. fire refuses to shoot once this reaches zero, and reloadGatlingGun either
        /// decrements it or resets it to 1 or 2.
        /// </summary>
        int clipCount = 2;
        int gatlingGunClipSize = 30;
        /// <summary>
        /// Countdown to the next shot, shared by both firing modes. It is reset to 0.1 s in
        /// SPINNINGHELL and 0.25 s in SWEEPINGHELL, so a 30-round clip lasts about 3 s or 7.5 s.
        /// </summary>
        float firingInterval = 0.25f;
        float reloadTime = 2f;
        [System.NonSerialized]
        public float barrelSmokeTime = 25f;

        Animator anim;
        float pingpongAngle;

        void Start()
        {
            _transform = transform;
            muzzleBlast.SetActive(false);
            anim = GetComponent<Animator>();
            clipAmmoCount = gatlingGunClipSize;
        }

        public void setFiringMode(bool enableFiringMode)
        {
            if (enableFiringMode)
            {
                // Shortens the smoke window to 0.1 s, so any lingering barrel smoke stops almost
                // at once when firing starts.
                barrelSmokeTime = 0.1f;
                // Above half health the gun only spins. At or below half it picks randomly between
                // the two patterns.
                if (mControl.objGloInf.Health > mControl.OriginalHealth / 2f)
                {
                    myFiringMode = FIRINGMODE.SPINNINGHELL;
                }
                else if (mControl.objGloInf.Health <= mControl.OriginalHealth / 2f)
                {
                    // Random.Range with ints excludes the upper bound, so ran is 10 or 11, which
                    // the enum maps to SPINNINGHELL or SWEEPINGHELL.
                    int ran = Random.Range(10, 12);
                    myFiringMode = (FIRINGMODE)ran;
                }
            }
            else
            {
                myFiringMode = FIRINGMODE.NONE;
            }
        }

        public void fire()
        {
            // With no clips left, the gun stops, reports OUTOFAMMO and leaves the barrel smoking
            // for 25 s instead of shooting.
            if (clipCount <= 0)
            {
                readyToFire = false;
                myFiringMode = FIRINGMODE.OUTOFAMMO;
                barrelSmokeTime = 25f;
                mControl.gatlingGunFiringResult(myFiringMode);
                return;
            }

            if (GlobalController.activeCameraShaker != null)
            {
                GlobalController.activeCameraShaker.shakeCamera(0.01f, 0.25f, 100f, 100f, false);
            }
                
            // Aim height comes from the centre of the player's shoot target collider, or from half
            // a unit above the player's position when there is none.
            Vector3 shootTargetPos = (Gval.playerController.shootTarget != null) ? Gval.playerController.shootTarget.bounds.center : Gval.player.position + Vector3.up * 0.5f;
            // The projectile starts at the spawnpoint's x and z but at the target's height, so it
            // flies level along the barrel's forward direction.
            Vector3 ammoTargetPosition = new Vector3(ammoSpawnpoint.position.x, shootTargetPos.y, ammoSpawnpoint.position.z);

            Rigidbody ammo = Instantiate(projectile, ammoTargetPosition, ammoSpawnpoint.rotation);
            ammo.GetComponent<ProjectileController>().fireProjectile(ammoSpawnpoint.forward, 10f);
            ScoreCounter.instance.analytic.num_projectilesShot++;
       

            GloFu.playAudioInSpot(transform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_fireweapon_gatlinggun), 1f);
            clipAmmoCount--;
            GloFu.playOneInstanceEffect(ResLoad.EspecialEffects.ToonBang02PSGatling, muzzleBlast.transform.position + -transform.forward * 2.5f, _transform.forward);

            // After the last round of the clip, Update runs the 2 s reload countdown instead of
            // firing.
            if (clipAmmoCount <= 0)
            {
                readyToFire = false;
                myFiringMode = FIRINGMODE.RELOADING;
                reloadTime = 2f;
            }
            // mControl is told the mode after every shot, so it sees RELOADING on the shot that
            // emptied the clip.
            mControl.gatlingGunFiringResult(myFiringMode);
        }

        /// <summary>
        /// A full reload draws 1 or 2 clips, since the int upper bound is excluded. A partial
        /// reload spends one clip to refill the current one. Both refill to 30 rounds and allow
        /// firing again.
        /// </summary>
        public void reloadGatlingGun(bool reloadFully)
        {
            if (reloadFully)
            {
                clipCount = Random.Range(1, 3);
                clipAmmoCount = gatlingGunClipSize;
            }
            else
            {
                clipCount--;
                clipAmmoCount = gatlingGunClipSize;
            }

            readyToFire = true;
        }

        void Update()
        {
            barrelSmokeTime -= Time.deltaTime;
            bool checkForLevelOnHold = false;
            // The hold flag is only read on boss levels, so elsewhere the gun is never paused by
            // it.
            if (Gval.levelController.bossLevelType != LevelController.BOSSLEVEL.NONE)
            {
                checkForLevelOnHold = Gval.levelController.bossFightOnHold;
            }
            // Nothing runs, not even the smoke handling, while the mode is NONE or the boss fight
            // is on hold.
            if (myFiringMode != FIRINGMODE.NONE && !checkForLevelOnHold)
            {
                if (barrelSmokeTime > 0f)
                {
                    if (!barrelSmoke.isPlaying)
                    {
                        barrelSmoke.Play();
                    }

                }
                else
                {
                    if (barrelSmoke.isPlaying)
                    {
                        barrelSmoke.Stop();
                    }

                }
        
                // The interval keeps counting down in every mode, so the first shot after a reload
                // or a mode change can come at once.
                firingInterval -= Time.deltaTime;
                
                if (myFiringMode == FIRINGMODE.RELOADING)
                {
                    reloadTime -= Time.deltaTime;
                    if (reloadTime < 0f)
                    {
                        reloadGatlingGun(false);
                    }
                }
                else if (myFiringMode == FIRINGMODE.SPINNINGHELL)
                {
                    // Spins at 200 degrees per second around the local up axis, wherever the
                    // player is.
                    _transform.rotation = _transform.rotation * Quaternion.Euler(0f, Time.deltaTime * 200f, 0f);
                    if (firingInterval < 0f && clipAmmoCount > 0)
                    {
                        fire();
                        anim.SetTrigger("shoot");
                        firingInterval = 0.1f;
                    }
                    
                }
                else if (myFiringMode == FIRINGMODE.SWEEPINGHELL)
                {
                    // PingPong over 60 at speed 50 gives an offset that swings from 30 down to -30
                    // degrees and back every 2.4 s. For example, at t = 0.6 s, PingPong gives 30,
                    // so the offset is 0.
                    pingpongAngle = 30f - Mathf.PingPong(Time.time * 50f, 60f);
    
                    // The player position is flattened to the gun's height so the gun only yaws.
                    Vector3 diff = new Vector3(Gval.player.position.x, _transform.position.y, Gval.player.position.z) - transform.position;
                    Quaternion lookAt = Quaternion.LookRotation(diff) * Quaternion.Euler(0f, pingpongAngle, 0f);   
                    // The lerp factor reaches 1 for any frame longer than 1/160 s, so the gun
                    // effectively snaps to the swept direction.
                    _transform.rotation = Quaternion.Lerp(_transform.rotation, lookAt, Time.deltaTime * 160f);
                    if (firingInterval < 0f && clipAmmoCount > 0)
                    {
                        fire();
                        anim.SetTrigger("shoot");
                        firingInterval = 0.25f;
                    }
                }
            }
        }

        /// <summary>
        /// The two firing patterns are numbered 10 and 11 so setFiringMode can pick one by casting
        /// a random int.
        /// </summary>
        public enum FIRINGMODE
        {
            NONE,
            RELOADING,
            OUTOFAMMO,
            SPINNINGHELL = 10,
            SWEEPINGHELL = 11
        }
    }
}
