/*
 * Controls the submarine boss: its propeller, optional random yaw, the hatch, big cannon, minigun
 * and six broadside cannons, and the damage it takes from thrown rocks. The stage handlers start
 * its weapon coroutines and poll isFiring, minigunInPos and isFiringBroadSide to learn when an
 * attack has finished. Each rock hit removes 50 health. checkStageHealthLimits ends the current
 * stage and starts the next when health crosses healthStageLimits[0] or [1]. reset stops every
 * running coroutine and starts the named lowering coroutines, so a stage can end mid-attack and
 * leave the guns stowed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CS.Boss
{
    public class SubmarineBoss : MonoBehaviour {
        public enum SUBMARINEBEHAVIOURS {
            IDLE,
            SHOOTBROADSIDE_ONEBYONE,
            SHOOTRANDOM,
            FIREBIGCANNON,
            FIREMINIGUN
        }
        [System.NonSerialized]
        public bool killed;
        [System.NonSerialized]
        public bool minigunInPos;

        public Transform arcticBoss;
        /// <summary>
        /// Health at or below [0] (and above [1]) means stage two; at or below [1] means stage
        /// three. The checks assume [0] is the larger value.
        /// </summary>
        public int[] healthStageLimits;
        public Transform hatch;
        public Transform minigun;
        public Transform cannon;
        public Transform propeller;
        public fireCannon[] cannons;
        public Transform miniGunProjectile;
        public Transform[] miniGunProjectileFiringPoints;
        public Collider waterCollider;
        [System.NonSerialized]
        public bool isFiring;
        [System.NonSerialized]
        public bool isFiringBroadSide;
        [System.NonSerialized]
        public WeaponAimer myAimer;
        [System.NonSerialized]
        public bool rotateBoss;
        Transform myTransform;
        Rigidbody myRigidbody;
        private Animator anim;
        private Animator arcticboss_anim;
        ObjectGlobalInfo objGloInf;
        cameraShake cameraShakeScript;
        public SUBMARINEBEHAVIOURS firingBehaviour;
        Vector3 cannonDefaultLocalPos;
        Vector3 hatchDefaultLocalPos;
         /// <summary>
         /// Queue of drop points: fireBigGunCoroutine adds one per shot and fireBigGun consumes
         /// them from the end.
         /// </summary>
         List<rangedPosition> currentDropPoints = new List<rangedPosition>();
        /// <summary>
        /// Yaw rates in degrees per second used by SpinBoss; changeRotDirTime counts down in
        /// seconds to the next random rate.
        /// </summary>
        float rotationDir = 10f;
        float targetrotationDir = 10f;
        float changeRotDirTime = 4f;
        /// <summary>
        /// Lerp rate for the hatch and cannon moves; larger values make them settle faster.
        /// </summary>
        float liftspeed = 15f;
        void Awake()
        {
            myTransform = transform;
            myRigidbody = GetComponent<Rigidbody>();
            myAimer = GetComponent<WeaponAimer>();
            objGloInf = GetComponent<ObjectGlobalInfo>();
            // The boss's own collider ignores the water collider.
            Physics.IgnoreCollision(waterCollider, GetComponent<Collider>());
            // The starting local positions are the raised positions. Start then stows the cannon 6
            // units along z and the hatch 6.4 units down, and the lowering coroutines return them
            // to those same offsets.
            cannonDefaultLocalPos = cannon.transform.localPosition;
            hatchDefaultLocalPos = hatch.localPosition;
            anim = myTransform.GetComponent<Animator>();
            arcticboss_anim = arcticBoss.GetComponent<Animator>();
        }
        // Use this for initialization
        void Start()
        {
            cameraShakeScript = GlobalController.activeCamera.root.GetComponent<cameraShake>();
            cannon.localPosition =  cannonDefaultLocalPos + new Vector3(0f,0f,6f);
            hatch.localPosition = hatchDefaultLocalPos + new Vector3(0f,-6.4f,0f);
            anim.SetTrigger("lowermg");
            int maxcan = cannons.Length;
            for (int i = 0; i < maxcan; i++)
            {
                Transform can = cannons[i].transform;
                // Each broadside cannon is pulled 2 units back along its forward.
                // fireBroadsideGuns later pushes them out at 2 units per second for one second,
                // roughly undoing this.
                can.position += -can.forward*2f;
            }
        }

        // Update is called once per frame
        void Update()
        {
            // The propeller turns 300 degrees per second about its local x axis, every frame and
            // regardless of stage.
            propeller.localRotation = propeller.localRotation * Quaternion.Euler(Time.deltaTime * 300f, 0, 0);
            if(rotateBoss)
            {
                SpinBoss();
            }
        }

        void SpinBoss()
        {
            // Every 2 to 6 seconds a new rate between -20 and 20 degrees per second is drawn.
            // targetrotationDir is the rate actually applied as yaw on the rigidbody each frame.
            changeRotDirTime -= Time.deltaTime;
            if (changeRotDirTime < 0f)
            {
                rotationDir = Random.Range(-20f, 20f);
                changeRotDirTime = Random.Range(2f, 6f);
            }
            targetrotationDir = Mathf.Lerp(targetrotationDir, rotationDir, Time.deltaTime * 2f);
            myRigidbody.rotation = myRigidbody.rotation * Quaternion.Euler(0,targetrotationDir* Time.deltaTime,0f);
        }

        public void fireBigGun()
        {
            // Spawns the aimer's projectile at the weapon and gives it a random landing spot
            // inside the most recently queued drop point, which is then removed. Each call uses up
            // one point queued by fireBigGunCoroutine.
            Transform t = Instantiate(myAimer.projectile, myAimer.weapon.position, Quaternion.identity);
            BigGunCannonBall scr = t.GetComponent<BigGunCannonBall>();
            scr.uplandPosition = currentDropPoints[currentDropPoints.Count - 1].getRandomPositionInsideArch();
            currentDropPoints.RemoveAt(currentDropPoints.Count - 1);
        }

        public void miniGunInPosition()
        {
            // fireMiniGunCoroutine waits on this flag before shooting, and stage two waits for
            // lowerMiniGun to clear it.
            minigunInPos = true;
        }      

        void OnCollisionEnter(Collision collision)
        {
            // Every ThrowRock is exploded on contact. Within the stage-two health band, a hit only
            // costs health once stage two has reached its destination; outside the band it always
            // does. Example with limits 300 and 150: at health 200, hits count only after the
            // patrol starts.
            if (collision.transform.CompareTag("ThrowRock"))
            {
                ArcticBossExplodeFromCollision script = collision.transform.GetComponent<ArcticBossExplodeFromCollision>();
                if (script != null)
                    script.explodeObject();

                if (objGloInf.Health <= healthStageLimits[0] && objGloInf.Health > healthStageLimits[1])
                {
                    StageHandler_ArcticBoss_StageTwo stageTwoScript = Gval.levelController.GetComponent<StageHandler_ArcticBoss_StageTwo>();
                    if (stageTwoScript != null && stageTwoScript.bossReachedStageDestination)
                    {
                        HandleCollision_ThrowRock(collision);
                    }
                }
                else
                {
                    HandleCollision_ThrowRock(collision);
                }

            }
        }

        private void HandleCollision_ThrowRock(Collision collision)
        {
            // A fixed 50 health per rock.
            UpdateHealth(-50f);
            return;
        }

        bool checkStageHealthLimits()
        {
            // Whether the stage components still exist stands in for the stage state. Stage one's
            // done destroys its component, so on later frames hits in this band find none and
            // return false instead of starting stage two again.
            if(objGloInf.Health <= healthStageLimits[0] && objGloInf.Health > healthStageLimits[1])
            {
                StageHandler_ArcticBoss_StageOne stageOneScript = Gval.levelController.GetComponent<StageHandler_ArcticBoss_StageOne>();
                if (stageOneScript == null)
                    return false;
                stageOneScript.done();
                StageHandler_ArcticBoss_StageTwo stageTwoScript = Gval.levelController.GetComponent<StageHandler_ArcticBoss_StageTwo>();
                if (stageTwoScript != null)
                {
                    stageTwoScript.init();
                }
                return true;
            }
            else if (objGloInf.Health <= healthStageLimits[1])
            {
                StageHandler_ArcticBoss_StageTwo stageTwoScript = Gval.levelController.GetComponent<StageHandler_ArcticBoss_StageTwo>();
                if (stageTwoScript == null)
                    return false;
                stageTwoScript.done();
                killed = true;   // its last stage: it fires a last volley and sinks
                StageHandler_ArcticBoss_StageThree stageThreeScript = Gval.levelController.GetComponent<StageHandler_ArcticBoss_StageThree>();
                if (stageThreeScript != null)
                {
                    stageThreeScript.init();
                }
                return true;
            }
            return false;

        }

        public void UpdateHealth(float dec)
        {
            GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_boss_arcticboss_gethit), 1f);
            if (dec < 0f)
            {
                // Only damage, a negative change, shakes the camera.
                cameraShakeScript.shakeCamera(0.3f, 2f, 5f, 5f, true, myTransform);
            }
            objGloInf.Health = objGloInf.Health + dec;
            // On a hit that changes the stage, the health bar is not updated.
            if (checkStageHealthLimits())
                return;
            if (!killed)
            {
                // The bar shows current health over maximum, for example 350 / 500 = 0.7.
                Gval.mainCamScript.icons.setBossHp(objGloInf.Health / objGloInf.myCharacterInfo.health);
            }
            return;
        }

        void challengeCompletionAndKeyUpdate(Vector3 pos,Gval.CHALLENGETYPE chalType)
        {
            // Runs the end-of-fight challenge check, completes the given achievement if it is
            // still open, and sends the fox guide its defeated-boss event with "20".
            Gval.levelController.GetComponent<BossSpecialLevelController>().endBossFightCheckChallenges();
            bool chaCompl = ScoreCounter.instance.isAchievementCompleted(chalType);
            if (!chaCompl)
            {
                ScoreCounter.instance.updateAchievement(chalType, 1f, true);
            }
            foxGuide.instance.foxGuideEventReceivedTarget(Loc.ID.fox_boss_defeated_collect_koin, "20", myTransform);
        }

        IEnumerator fireBroadsideGuns()
        {
            GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_boss_arcticboss_command), 0.8f);
            isFiringBroadSide = true;
            // For one second, at 2 units per second, each cannon slides forward along its own axis
            // back out of the hull.
            float revealBroadSideGunsTime = Time.time + 1f;
            int maxcan = cannons.Length;
            arcticboss_anim.SetTrigger("revealguns");
            while (Time.time < revealBroadSideGunsTime)
            {
                for (int i = 0; i < maxcan; i++)
                {
                    Transform can = cannons[i].transform;
                    can.Translate(Vector3.forward * Time.deltaTime*2f,Space.Self);
                }
                yield return null;
            }
    
            // Firing order 3, 0, 4, 1, 5, 2, so each shot alternates between the first three and
            // the last three cannons; at least six cannons are needed.
            fireCannon[] shootRandomArray = new fireCannon[6];
            shootRandomArray[0] = cannons[3];
            shootRandomArray[1] = cannons[0];
            shootRandomArray[2] = cannons[4];
            shootRandomArray[3] = cannons[1];
            shootRandomArray[4] = cannons[5];
            shootRandomArray[5] = cannons[2];
            int index = 0;
            float firingInterval = 0.25f;
            // Shots pause while bossFightOnHold is set. The timer keeps running below zero
            // meanwhile, so the first shot after the hold comes at once.
            while (isFiringBroadSide)
            {
                firingInterval -= Time.deltaTime;
                if (firingInterval < 0f)
                {
                    if (!Gval.levelController.bossFightOnHold)
                    {
                        firingInterval = 0.25f;
                        Transform can = shootRandomArray[index].transform;
                        can.GetComponent<fireCannon>().FireCannon();
                        GloFu.playOneInstanceEffect(ResLoad.EspecialEffects.ToonBang02PS, can.position + can.forward * 2f, can.forward);
                        index++;
                        if (index > 5)
                        {
                            index = 0;
                        }
                    }
                }
                yield return null;
            }

            // The guns are hidden only if the loop ends because isFiringBroadSide was cleared.
            // reset stops this coroutine and starts the lowering coroutines by name instead.
            StartCoroutine("HideBroadSideGuns");

        }

        IEnumerator HideBroadSideGuns()
        {
            float hideBroadSideGunsTime = Time.time + 1f;
            while (Time.time < hideBroadSideGunsTime)
            {
                for (int i = 0; i < 6; i++)
                {
                    Transform can = cannons[i].transform;
                    can.Translate(-Vector3.forward * Time.deltaTime * 2f);
                }
                yield return null;
            }
            isFiringBroadSide = false;
            arcticboss_anim.SetTrigger("idle");
        }

        /// <summary>
        /// Raises the hatch, then the cannon, each lerped to its default position until within 0.1.
        /// It then queues one drop point per shot, interval seconds apart, triggering firebg each
        /// time; the shells themselves come from fireBigGun using that queue. Shots are capped by
        /// the drop point count: count 8 with 5 points gives 5. lowerBigGun clears isFiring at the
        /// end.
        /// </summary>
        public IEnumerator fireBigGunCoroutine(int count,float interval,rangedPosition[] dropPoints)
        {
            isFiring = true;
            while (Vector3.Distance(hatchDefaultLocalPos, hatch.transform.localPosition) > 0.1f)
            {
                hatch.localPosition = Vector3.Lerp(hatch.localPosition, hatchDefaultLocalPos, Time.deltaTime * liftspeed);
                yield return null;
            }
            arcticboss_anim.SetTrigger("usemp");
            while (Vector3.Distance(cannonDefaultLocalPos, cannon.transform.localPosition) > 0.1f)
            {
                cannon.localPosition = Vector3.Lerp(cannon.localPosition, cannonDefaultLocalPos , Time.deltaTime * liftspeed);
                yield return null;
            }
            int index = 0;
            while (count > 0 && index < dropPoints.Length)
            {
                currentDropPoints.Add(dropPoints[index]);
                GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_fireweapon_cannon), 0.25f);
                anim.SetTrigger("firebg");
                count--;
                index++;
                yield return new WaitForSeconds(interval);
            }
            StartCoroutine("lowerBigGun");
        }
        /// <summary>
        /// With endless true the loop never exits, so the gun fires until reset stops it. Otherwise
        /// it fires for 8 seconds from the moment the gun is in position, then lowers.
        /// </summary>
        IEnumerator fireMiniGunCoroutine(bool endless)
        {
            GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_boss_arcticboss_command), 0.8f);
            isFiring = true;
            while (Vector3.Distance(hatchDefaultLocalPos, hatch.transform.localPosition) > 0.1f)
            {                
                hatch.localPosition = Vector3.Lerp(hatch.localPosition, hatchDefaultLocalPos, Time.deltaTime * liftspeed);
                yield return null;
            }
            anim.SetTrigger("liftmg");
            // Waits for miniGunInPosition to be called.
            while (!minigunInPos)
            {
                yield return null;
            }
           

            float endTime = Time.time + 8f;
            arcticboss_anim.SetTrigger("evillaugh");
            int barrelIndex = 0;
            Transform miniGunRotationObject = minigun.GetChild(0);
            float firingInterval = 0.15f;
            yield return new WaitForSeconds(0.25f);
            while (Time.time < endTime || endless)
            {

                miniGunRotationObject.Rotate(Vector3.right * Time.deltaTime * 100f,Space.Self);
                // Cycles through the firing points in order, wrapping to the first.
                if (barrelIndex > miniGunProjectileFiringPoints.Length - 1)
                    barrelIndex = 0;

                firingInterval -= Time.deltaTime;
                if(firingInterval < 0f)
                {
                    if (!Gval.levelController.bossFightOnHold)
                    {
                        // Shots fire only while the spinning part's local x angle is between 15
                        // and 345 degrees, which leaves about 30 degrees of each turn around zero
                        // silent. At 100 degrees per second a turn takes 3.6 seconds. The interval
                        // restarts whether or not a shot fired.
                        if (miniGunRotationObject.localEulerAngles.x > 15f)
                        {
                            if (miniGunRotationObject.localEulerAngles.x < 345f)
                            {
                                anim.SetTrigger("firemg");
                                Transform firingPosObj = miniGunProjectileFiringPoints[barrelIndex];
                                Transform proj = Instantiate(miniGunProjectile, firingPosObj.position, firingPosObj.rotation);
                                proj.GetComponent<ProjectileController>().fireProjectile(firingPosObj.forward, 5f);
                                barrelIndex++;
                                GloFu.playAudioInSpot(transform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_fireweapon_gatlinggun), 0.5f);
                            }
                        }
                        firingInterval = 0.15f;
                    }
                }
                yield return null;
            }
            StartCoroutine("lowerMiniGun");
        }

        IEnumerator lowerBigGun()
        {
            // Stows the cannon first, waits a second, then lowers the hatch. Only then is isFiring
            // cleared, which stage two polls.
            while (Vector3.Distance(cannonDefaultLocalPos + new Vector3(0f, 0f, 6f), cannon.transform.localPosition) > 0.1f)
            {
                cannon.localPosition = Vector3.Lerp(cannon.localPosition, cannonDefaultLocalPos + new Vector3(0f, 0f, 6f), Time.deltaTime * liftspeed);
                yield return null;
            }
            yield return new WaitForSeconds(1f);
            while (Vector3.Distance(hatch.localPosition, hatchDefaultLocalPos + new Vector3(0f, -6.4f, 0f)) > 0.1f)
            {
                hatch.localPosition = Vector3.Lerp(hatch.localPosition, hatchDefaultLocalPos + new Vector3(0f, -6.4f, 0f), Time.deltaTime * liftspeed);
                yield return null;
            }
            isFiring = false;
        }

        IEnumerator lowerMiniGun()
        {
            // minigunInPos is cleared only after the hatch is fully down, so a waiter sees the
            // minigun stowed.
            anim.SetTrigger("lowermg");
            yield return new WaitForSeconds(0.5f);
            while (Vector3.Distance(hatch.localPosition, hatchDefaultLocalPos + new Vector3(0f, -6.4f, 0f)) > 0.1f)
            {
                hatch.localPosition = Vector3.Lerp(hatch.localPosition, hatchDefaultLocalPos + new Vector3(0f, -6.4f, 0f), Time.deltaTime * liftspeed);
                yield return null;
            }
            arcticboss_anim.SetTrigger("idle");
            isFiring = false;
            minigunInPos = false;

        }

        /// <summary>
        /// Each string names a coroutine started by name, so it must exactly match a method here
        /// such as "lowerMiniGun" or "HideBroadSideGuns".
        /// </summary>
        public void reset(string[] gunLoweringCoroutine)
        {
            StopAllCoroutines();
            rotateBoss = false;
            isFiring = false;
            isFiringBroadSide = false;
            arcticboss_anim.SetTrigger("idle");
            for (int i = 0; i < gunLoweringCoroutine.Length; i++)
                StartCoroutine(gunLoweringCoroutine[i]);
        }
    }
}
