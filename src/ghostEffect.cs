/*
 * Drives a short-lived afterimage object. Start caches the transform, the rigidbody and the first
 * child's material with its current "_ViewEffect" value. Each frame, for the Moose and Bison base
 * types only, it counts down a four-second lifetime, lowers that shader value, stretches the
 * object and pushes it forward. setBones is a separate call that copies every bone's world
 * position and rotation from one ObjectGlobalInfo to another by matching list index.
 */
using UnityEngine;

public class ghostEffect : MonoBehaviour {

    public Gval.GLOBALTYPE ghostEffectBaseType;

    Transform myTransform;
    Rigidbody myRigidbody;

    float _ViewEffectValue;
    Material myMaterial;

    float fadeTime = 4;

    void Start()
    {
        myTransform = transform;
        myRigidbody = GetComponent<Rigidbody>();

        // Renderer.material gives this renderer its own material instance, so fading "_ViewEffect"
        // here does not change other objects that share the material.
        myMaterial = myTransform.GetChild(0).GetComponent<Renderer>().material;
        _ViewEffectValue = myMaterial.GetFloat("_ViewEffect");
    }

    void Update()
    {
        if (ghostEffectBaseType == Gval.GLOBALTYPE.Character_Moose)
        {
            // Only the two handled base types count down, so an object with any other type is not
            // destroyed by this script.
            fadeTime -= Time.deltaTime;
            if (fadeTime < 0)
            {
                Destroy(this.gameObject);
            }
            _ViewEffectValue -= 0.59999996f * Time.deltaTime;
            myMaterial.SetFloat("_ViewEffect", _ViewEffectValue);

            // Moose: the object lengthens along local z by 4 units per second and is moved
            // directly by its transform, 2 units per second along its facing.
            myTransform.localScale = new Vector3(myTransform.localScale.x, myTransform.localScale.y, myTransform.localScale.z + Time.deltaTime * 4);
            myTransform.position = myTransform.position + myTransform.forward * Time.deltaTime * 2;

        }
        else if (ghostEffectBaseType == Gval.GLOBALTYPE.Character_Bison)
        {
            fadeTime -= Time.deltaTime;
            if (fadeTime < 0)
            {
                Destroy(this.gameObject);
            }
            _ViewEffectValue -= 0.59999996f * Time.deltaTime;
            myMaterial.SetFloat("_ViewEffect", _ViewEffectValue);

            // Bison: width grows by 1 and depth by 1.2 units per second.
            myTransform.localScale = new Vector3(myTransform.localScale.x + Time.deltaTime, myTransform.localScale.y, myTransform.localScale.z + Time.deltaTime * 1.2f);
            // Moves through the rigidbody at 50 units per second along the facing, unlike the
            // Moose branch, which sets the transform directly.
            myRigidbody.MovePosition(myTransform.position + myTransform.forward * Time.deltaTime * 50);
        }


    }

    public void setBones(Transform baseTransform, Transform ghostTransform, Quaternion targetRotation)
    {
        //iterate throug bones and assign the target position on each bone..
        ObjectGlobalInfo ghostInfo = ghostTransform.GetComponent<ObjectGlobalInfo>();
        ObjectGlobalInfo baseInfo = baseTransform.GetComponent<ObjectGlobalInfo>();

        // The bound comes from the base list, so the ghost's bones list needs at least as many
        // entries, in the same order.
        for (int i = 0; i < baseInfo.bones.Count; i++)
        {
            ghostInfo.bones[i].transform.position = baseInfo.bones[i].position;
            ghostInfo.bones[i].transform.rotation = baseInfo.bones[i].rotation;
        }
    }
}
