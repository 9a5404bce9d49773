/*
 * Turns this object every frame to face GlobalController.activeCamera, which Start assigns over
 * any inspector target.
 */
using UnityEngine;

/// <summary>
/// Look at.
/// </summary>
public class LookAtTarget : MonoBehaviour {

    public Transform target;
    private Transform myTransform;

    void Start () {
        myTransform = transform;
        target = GlobalController.activeCamera;
    }

    void Update () {
        myTransform.LookAt (target);
    }
}
