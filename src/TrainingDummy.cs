/*
 * Animates a dummy that tips over when hit. RotateAndHit faces the target and starts a fast tilt
 * toward 90° pitch, Update then eases the dummy back upright slowly, and new hits are ignored
 * until that finishes.
 */
using UnityEngine;

public class TrainingDummy : MonoBehaviour {
    Transform myTransform;

    bool hitRotate;
    bool returnToUprightRotation;

    Quaternion targetRot;
    Quaternion returnRot;

    // Use this for initialization
    void Awake () {
        myTransform = transform;
	}

    void Start()
    {
       
    }
	
	// Update is called once per frame
	void Update () {
        if(hitRotate)
        {
            myTransform.rotation = Quaternion.Lerp(myTransform.rotation, targetRot, Time.deltaTime*30f);
            // The fast phase ends at 89°, because Lerp only approaches 90° without reaching it.
            if(myTransform.localEulerAngles.x >=89f)
            {
                hitRotate = false;
                returnToUprightRotation = true;
            }
        }
        else if(returnToUprightRotation)
        {
            myTransform.rotation = Quaternion.Lerp(myTransform.rotation, returnRot, Time.deltaTime * 1.5f);
            if(myTransform.localEulerAngles.x <1f)
            {
                hitRotate = false;
                myTransform.rotation = returnRot;
                returnToUprightRotation = false;
            }
        }
	}

    public void RotateAndHit(Transform target)
    {
        if(returnToUprightRotation || hitRotate)
        {
            return;
        }

        myTransform.LookAt(target);

        // Both rotations keep the current yaw and roll and differ only in pitch.
        returnRot = Quaternion.Euler(0, myTransform.localEulerAngles.y, myTransform.localEulerAngles.z);
        targetRot = Quaternion.Euler(90,myTransform.localEulerAngles.y,myTransform.localEulerAngles.z);
        hitRotate = true;
                
    }


}
