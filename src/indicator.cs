/*
 * Pulses the object's uniform scale between its starting size and that size plus a fraction given
 * by scaleInc. With scalePingPongOnly set, it pulses all the time at the given speed. Otherwise,
 * with startPingPongWhenVeloZero set, it pulses only after the watched rigidbody has come to rest.
 */
using UnityEngine;

public class indicator : MonoBehaviour {

    public Rigidbody usedRigidbody;

    public bool scalePingPongOnly;
    public bool startPingPongWhenVeloZero;

    Transform myTransform;

    public float scaleInc = 0.33f;

    public float speed = 0.5f;
    float scale = 1;
    float maxScaleInc = 1;

    bool moving = true;
    int waitCount = 10;

	void Awake()
    {
        myTransform = transform;

        scale = myTransform.localScale.x;
        // Only the x scale is read, so uniform scale is assumed. For example, a scale of 2 and a
        // scaleInc of 0.33 give 0.66, so the size pings between 2 and 2.66.
        maxScaleInc = scale * scaleInc;
	}
    void Update()
    {
        if (scalePingPongOnly)
        {
            float fixedScale =  scale + Mathf.PingPong(Time.time * speed, maxScaleInc);
            myTransform.localScale = new Vector3(fixedScale, fixedScale, fixedScale);
        }
        else if (startPingPongWhenVeloZero)
        {
            // The ten-frame count keeps the rest check from passing in the first frames, even for
            // a body that starts at rest.
            waitCount--;
            if (!moving)
            {
                float fixedScale = scale + Mathf.PingPong(Time.time / 2, maxScaleInc);
                myTransform.localScale = new Vector3(fixedScale, fixedScale, fixedScale);
            }
            else if (usedRigidbody.velocity.magnitude <= 0 && waitCount <= 0)
            {
                moving = false;
            }
        }
    }
}
