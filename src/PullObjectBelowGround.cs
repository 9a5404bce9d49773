/*
 * Debris clean-up for items blown off a ragdoll: after lying around for a while the item stops
 * colliding, sinks slowly through the ground and is then destroyed, so loose items don't pile up.
 */
using UnityEngine;

namespace CS.General
{
    public class PullObjectBelowGround : MonoBehaviour
    {
        public float waitTime = 4f;
        public float sinkSpeed = 0.5f;
        public float sinkTime = 3f;

        float elapsed;
        bool sinking;

        void Update()
        {
            elapsed += Time.deltaTime;
            if (!sinking)
            {
                if (elapsed < waitTime)
                {
                    return;
                }
                sinking = true;
                Collider[] cols = GetComponentsInChildren<Collider>();
                for (int i = 0; i < cols.Length; i++)
                {
                    cols[i].enabled = false;
                }
                Rigidbody rb = GetComponent<Rigidbody>();
                if (rb != null)
                {
                    rb.isKinematic = true;
                }
            }
            transform.position += Vector3.down * sinkSpeed * Time.deltaTime;
            if (elapsed >= waitTime + sinkTime)
            {
                Destroy(gameObject);
            }
        }
    }
}
