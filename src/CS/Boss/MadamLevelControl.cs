/*
 * While the boss fight is on hold, waits for a ragdoll handed over through setRagdollForThrow.
 * Once the active camera comes within 17 units of the player, it moves the ragdoll to the throw
 * point, stills its rigidbodies with gravity off, and pushes its spine toward the aim point.
 */
using UnityEngine;


namespace CS.Boss
{
	public class MadamLevelControl : MonoBehaviour 
    {
        public MadamMainControl madam;

        [System.NonSerialized()]
        public float timePassed = 0f;

        public Transform ragdollAimPoint;

        public Transform playerRagdollThrowPoint;

        public bool ragdollReady = false;

        Transform ragdollAvailableForThrow;

        // Use this for initialization
        void Awake()
        {

        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (Gval.levelController.bossFightOnHold)
            {
                if (ragdollReady)
                {
                    float distToCamera = Vector3.Distance(GlobalController.activeCamera.position, Gval.player.position);
                    if (distToCamera < 17f)
                    {
                        // Cleared first so each handed-over ragdoll is thrown once.
                        ragdollReady = false;
                        ragdollAvailableForThrow.position = playerRagdollThrowPoint.position;
                        // The ragdoll's second child holds the rig whose rigidbodies are stilled.
                        Transform rig = ragdollAvailableForThrow.GetChild(1);
                        Rigidbody[] rigidbodies = rig.GetComponentsInChildren<Rigidbody>();
                        int totalrigs = rigidbodies.Length;
                        for (int i = 0; i < totalrigs; i++)
                        {
                            rigidbodies[i].useGravity = false;
                            rigidbodies[i].velocity = Vector3.zero;
                            rigidbodies[i].angularVelocity = Vector3.zero;
                        }
                        ObjectGlobalInfo myGlobalInfo = ragdollAvailableForThrow.GetComponent<ObjectGlobalInfo>();
                        // Aims 10 units below the throw point's height. The vector is not
                        // normalized, so a farther aim point gives a stronger push, scaled by
                        // ragdollMass × 25.
                        Vector3 throwDirection = new Vector3(ragdollAimPoint.position.x, playerRagdollThrowPoint.position.y - 10f, ragdollAimPoint.position.z) - playerRagdollThrowPoint.position;
                        myGlobalInfo.spine.GetComponent<Rigidbody>().AddForce(throwDirection * myGlobalInfo.ragdollMass * 25f);
                    }
                }
            }
        }

        /// <summary>
        /// The flag decides whether the stored ragdoll gets thrown at all.
        /// </summary>
        public void setRagdollForThrow(Transform ragdoll, bool ragRed)
        {
            ragdollReady = ragRed;
            ragdollAvailableForThrow = ragdoll;
        }

    }
}
