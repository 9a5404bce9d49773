/*
 * Counts down a spew timer and, once it has expired while the body is slow and low, spawns one oil
 * slick on the ground under it. It then removes itself once ten seconds have passed and its model
 * is off-screen, with a hard removal at twenty-five seconds. With onlyDestroyObject set, only the
 * removal timers run.
 */
using UnityEngine;

public class oilSpew : MonoBehaviour {

    Rigidbody myRigidBody;
    public float oilSpewTime = 2f;
    Renderer myModel;
    float destroyTime = 10.0f;
    float finalDestroyTime = 25.0f;
    public bool onlyDestroyObject;
    bool oilspilled;
    // Use this for initialization
    void Start()
    {
        myRigidBody = GetComponent<Rigidbody>();
        if (!onlyDestroyObject)
        {
            // The renderer comes from the second child (index 1), so that child must exist unless
            // onlyDestroyObject is set.
            myModel = transform.GetChild(1).GetComponent<Renderer>();
        }
        else
        {
            myModel = null;
        }
    }

	// Update is called once per frame
	void Update () 
    {
        if (!onlyDestroyObject)
        {
            // oilspilled stops this countdown after the first slick, so at most one is spawned.
            if (oilSpewTime > -554f && !oilspilled)
            {
                oilSpewTime -= Time.deltaTime;
                // If the body is still faster than 0.5 when the timer passes zero, the check
                // repeats every frame until it slows down.
                if (oilSpewTime < 0 && myRigidBody.velocity.magnitude < 0.5f)
                {
                    if (myRigidBody.position.y < 2)
                    {
                        Instantiate(ResLoad.instance.effAssets.oilSlickGolfcart, new Vector3(transform.position.x, 0.1f, transform.position.z), Quaternion.Euler(0, Random.Range(0, 180), 0));
                        oilspilled = true;
                    }
                }
            }
        }

        destroyTime -= Time.deltaTime;
        finalDestroyTime -= Time.deltaTime;


        if (destroyTime < 0)
        {
            // With a model, removal waits until no camera sees it. Disabling the component stops
            // Update, so Destroy is queued once and the finalDestroyTime check below only runs
            // while the model stays visible.
            if (myModel != null)
            {
                if (!myModel.isVisible)
                {
                    Destroy(this.gameObject, 2.0f);
                    enabled = false;
                }
            }
            else
            {
                Destroy(this.gameObject, 2.0f);
                enabled = false;
            }
        }

        if(finalDestroyTime < 0)
        {
            if (gameObject != null)
            {
                Destroy(this.gameObject);
            }
        }
	}
}
