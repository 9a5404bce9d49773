/*
 * Gives a balloon a squash-and-recover wobble and makes it burst on hunters. On spawn the child
 * model grows in from zero. Each collision squashes it along the contact direction, and it then
 * springs back. Hitting an object tagged "Hunter" spawns a splash effect, which is removed after 2
 * seconds, and destroys the balloon.
 */
using UnityEngine;

public class WaterBalloon : MonoBehaviour
{
    public Transform waterBalloonSplashEffect;
    private Transform childModel;
    private Vector3 pingPongScale = Vector3.one;
    private Vector3 originallocalScale;
    private bool  pingpongObjectScale = false;
    private bool  pingpongObjectScaleBack = false;
    private Transform myTransform;

    void Awake()
    {
        myTransform = transform;
        // The wobble scales the first child, so the prefab needs at least one child; its authored
        // scale is the base that each squash is taken from.
        childModel = transform.GetChild(0);
        originallocalScale = childModel.localScale;
        childModel.localScale = Vector3.zero;
        // Both flags start true, which skips the squash phase, so the first animation is the grow
        // from zero toward the authored scale.
        pingpongObjectScale = true;
        pingpongObjectScaleBack = true;
    }

    void Update()
    {
        if (pingpongObjectScale)
        {
            if (!pingpongObjectScaleBack)
            {
                // Slerp with t = deltaTime * 13 closes a share of the remaining gap each frame and
                // never quite arrives, so the 0.02 distance test is what ends each phase.
                childModel.localScale = Vector3.Slerp(childModel.localScale, pingPongScale, Time.deltaTime * 13f);
                if (Vector3.Distance(childModel.localScale, pingPongScale) < 0.02f)
                {
                    pingpongObjectScaleBack = true;
                }
            }
            else
            {
                // The recover phase targets originallocalScale, so after any wobble the child
                // ends at its authored scale.
                childModel.localScale = Vector3.Slerp(childModel.localScale, originallocalScale, Time.deltaTime * 13f);
                if (Vector3.Distance(childModel.localScale, originallocalScale) < 0.02f)
                {
                    pingpongObjectScaleBack = false;
                    pingpongObjectScale = false;
                    childModel.localScale = originallocalScale;
                }
            }
        }
    }

    void OnCollisionEnter(Collision  collision)
    {
        Vector3 collidePoint = collision.contacts[0].point;
        Vector3 distanceVector = (collidePoint - myTransform.position).normalized;
        // Example: a contact straight along +x gives distanceVector (1,0,0), so an original scale
        // of (1,1,1) yields a target of (0.75,1,1), flattening the model on the hit axis.
        pingPongScale = originallocalScale - new Vector3(Mathf.Abs(distanceVector.x),Mathf.Abs(distanceVector.y),Mathf.Abs(distanceVector.z)) * 0.25f;
        pingpongObjectScale = true;
        pingpongObjectScaleBack = false;

        if (collision.transform.CompareTag("Hunter"))
        {
            Transform instantiatedSplashEffect = Instantiate(waterBalloonSplashEffect,myTransform.position,Quaternion.identity);
            Destroy(instantiatedSplashEffect.gameObject,2f);
            Destroy(gameObject);
        }
    }
}
