/*
 * Level control of the excavator boss fight, on the excavator boss object
 * (LevelController.extraTransforms[1]). It hangs turkeyShooter minions from the free spawn
 * anchors (each minion hangs by a HingeJoint and knows this object as its mainBossController),
 * frees an anchor again when its minion dies, and when the excavator is destroyed it stops
 * spawning, knocks out the remaining minions and ends the fight. Like MadamLevelControl it keeps
 * the player's ragdoll and throws it back into the arena while the fight is on hold.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CS.Boss
{
    public class excavatorMainControl : MonoBehaviour
    {
        public Transform minionPrefab;
        public Rigidbody[] spawnAnchors;
        public Vector3 hangOffset = new Vector3(0f, -2f, 0f);
        public float spawnInterval = 6f;

        public Transform ragdollAimPoint;
        public Transform playerRagdollThrowPoint;
        /// <summary>
        /// Public flag for one pending throw: setRagdollForThrow sets it, and throwRagdollBack
        /// clears it before throwing.
        /// </summary>
        public bool ragdollReady = false;

        Transform ragdollAvailableForThrow;
        /// <summary>
        /// Keys are anchor transform instance IDs. An anchor that has an entry counts as occupied
        /// until minionDied removes it.
        /// </summary>
        Dictionary<int, turkeyShooter> minionsByAnchor = new Dictionary<int, turkeyShooter>();
        /// <summary>
        /// Starts at 0, so the first minion spawns on the first frame the fight is not on hold.
        /// </summary>
        float spawnTimer;
        bool destroyed;

        void Update()
        {
            // While the fight is on hold only the throw runs, and the spawn timer does not count
            // down.
            if (Gval.levelController.bossFightOnHold)
            {
                throwRagdollBack();
                return;
            }
            if (destroyed || minionPrefab == null || GloFu.stopActions)
            {
                return;
            }
            spawnTimer -= Time.deltaTime;
            if (spawnTimer > 0f)
            {
                return;
            }
            // At most one minion spawns per interval, on the first free anchor in array order. If
            // every anchor is taken, the timer still resets. With three free anchors and an
            // interval of 6, they fill at 0, 6 and 12 seconds.
            spawnTimer = spawnInterval;
            for (int i = 0; i < spawnAnchors.Length; i++)
            {
                if (spawnAnchors[i] != null && !minionsByAnchor.ContainsKey(spawnAnchors[i].transform.GetInstanceID()))
                {
                    spawnMinion(spawnAnchors[i]);
                    break;
                }
            }
        }

        void spawnMinion(Rigidbody anchor)
        {
            // With the default hangOffset the minion starts 2 units below its anchor, turned like
            // the anchor.
            Transform minion = Instantiate(minionPrefab, anchor.position + hangOffset, anchor.rotation);
            HingeJoint hinge = minion.GetComponent<HingeJoint>();
            // A prefab without a HingeJoint gets one, so every minion can hang from its anchor
            // body.
            if (hinge == null)
            {
                hinge = minion.gameObject.AddComponent<HingeJoint>();
            }
            hinge.connectedBody = anchor;
            turkeyShooter shooter = minion.GetComponent<turkeyShooter>();
            shooter.mainBossController = transform;
            minionsByAnchor[anchor.transform.GetInstanceID()] = shooter;
        }

        public void minionDied(int minionInstanceId, int anchorInstanceId)
        {
            // Only the anchor ID matters here. Freeing the slot lets the next spawn tick refill
            // that anchor.
            minionsByAnchor.Remove(anchorInstanceId);
        }

        public void excavatorDestroyed()
        {
            // Repeat calls return here, so the minions are knocked out and the goal is credited
            // once.
            if (destroyed)
            {
                return;
            }
            destroyed = true;
            // The loop runs over a copy, so changes to minionsByAnchor while minions are knocked
            // out do not disturb it.
            List<turkeyShooter> remaining = new List<turkeyShooter>(minionsByAnchor.Values);
            for (int i = 0; i < remaining.Count; i++)
            {
                turkeyShooter shooter = remaining[i];
                if (shooter != null)
                {
                    shooter.knockOutObject(true, shooter.objGloInf.myCharacterInfo.RagdollExtraForce, Vector3.up, 10f, true, false, Gval.DEATHEFFECTTYPE.NONE);
                }
            }
            minionsByAnchor.Clear();
            // Setting stopActions also stops the spawning in Update.
            GloFu.stopActions = true;
            GloFu.challengeCompletionAndKeyUpdate(transform, transform.position, Gval.CHALLENGETYPE.DefeatForestBoss);
        }

        public void setRagdollForThrow(Transform ragdoll, bool ready)
        {
            ragdollReady = ready;
            ragdollAvailableForThrow = ragdoll;
        }

        void throwRagdollBack()
        {
            if (!ragdollReady || ragdollAvailableForThrow == null || ragdollAimPoint == null || playerRagdollThrowPoint == null)
            {
                return;
            }
            // The throw waits until the active camera is within 17 units of the player.
            if (Vector3.Distance(GlobalController.activeCamera.position, Gval.player.position) >= 17f)
            {
                return;
            }
            // The flag is cleared first, so each setRagdollForThrow call gives at most one throw.
            ragdollReady = false;
            ragdollAvailableForThrow.position = playerRagdollThrowPoint.position;
            Rigidbody[] bodies = ragdollAvailableForThrow.GetComponentsInChildren<Rigidbody>();
            for (int i = 0; i < bodies.Length; i++)
            {
                // Gravity is turned off and velocities are zeroed, so only the force below moves
                // the ragdoll. Gravity stays off here.
                bodies[i].useGravity = false;
                bodies[i].velocity = Vector3.zero;
                bodies[i].angularVelocity = Vector3.zero;
            }
            ObjectGlobalInfo info = ragdollAvailableForThrow.GetComponent<ObjectGlobalInfo>();
            // The aim takes the aim point's x and z but a height 10 units below the throw point.
            // For example, throw point (0,5,0) and aim point (8,0,6) give a direction of (8,-5,6).
            Vector3 throwDirection = new Vector3(ragdollAimPoint.position.x, playerRagdollThrowPoint.position.y - 10f, ragdollAimPoint.position.z) - playerRagdollThrowPoint.position;
            // The force grows with the direction's length, the ragdoll mass and the factor 25, and
            // it acts on the spine's Rigidbody.
            info.spine.GetComponent<Rigidbody>().AddForce(throwDirection * info.ragdollMass * 25f);
        }
    }
}
