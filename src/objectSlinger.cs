/*
 * Spawns a prefab at this object's position, keeps the prefab's own rotation and pushes it along
 * this object's forward direction by slingForce. A non-null argument takes priority. With a null
 * argument, the stored slingableObject is used once and then cleared.
 */
using UnityEngine;

public class objectSlinger : MonoBehaviour {

    public Transform slingableObject;
    Transform myTransform;
    public float slingForce = 5;

    [Header("straight velocity change for quality of life")]
    public bool velChange = true;

    void Awake()
    {
        myTransform = transform;
    }
    public void slingObject(Transform prefab)
    {
        if (prefab != null)
        {
            Transform go = Instantiate(prefab, myTransform.position, prefab.rotation);
            // The spawned object must have a Rigidbody for the push to work.
            Rigidbody rb = go.GetComponent<Rigidbody>();

            if (velChange)
            {
                // VelocityChange ignores mass and adds slingForce units per second of speed at
                // once.
                rb.AddForce(myTransform.forward * slingForce, ForceMode.VelocityChange);
            }
            else
            {
                // The default Force mode spreads the push over one physics step, so the speed
                // gained depends on mass and timestep. For example, a force of 5 on a mass of 2
                // with a 0.02-second step adds 0.05 units per second.
                rb.AddForce(myTransform.forward * slingForce);
            }
        }
        else
        {
            if (slingableObject != null)
            {
                Transform go = Instantiate(slingableObject, myTransform.position, slingableObject.rotation);
                Rigidbody rb = go.GetComponent<Rigidbody>();

                if (velChange)
                {
                    rb.AddForce(myTransform.forward * slingForce, ForceMode.VelocityChange);
                }
                else
                {
                    rb.AddForce(myTransform.forward * slingForce);
                }

                //remove temporary slingable object refence
                slingableObject = null;
            }
        }
    }

}
