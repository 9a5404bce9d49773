/*
 * Every 0.1 seconds, for as long as the player's shoot target exists, raises a static event with
 * that target and a pull range. The range is 15 once goalsCompletedGathering is set. Otherwise it
 * is the current general boost's extraValue, sent only when a boost exists.
 */
using UnityEngine;
using System.Collections;

public class magnet : MonoBehaviour {

    Transform target;

    public delegate void MagnetPullSender(Transform sender, float maxDist);
    /// <summary>
    /// The event is static, so every subscriber receives the pulls of every magnet instance.
    /// </summary>
    public static event MagnetPullSender HandleMagnetPullEvent;

    [System.NonSerialized]public bool goalsCompletedGathering;

    void Start()
    {
        target = Gval.playerController.shootTarget.transform;
        // The coroutine is started by name, so it can be stopped with
        // StopCoroutine("pullRoutine").
        StartCoroutine("pullRoutine");
    }

    IEnumerator pullRoutine()
    {
        // The loop ends once the target object is destroyed, because Unity's null check is then
        // true.
        while (target != null)
        {
            if (goalsCompletedGathering && goalsCompletedGathering)
            {
                if (HandleMagnetPullEvent != null)
                {
                    HandleMagnetPullEvent(target, 15);
                }
            }
            else if (HandleMagnetPullEvent != null && GlobalController.currentGeneralBoost != null)
            {
                HandleMagnetPullEvent(target, GlobalController.currentGeneralBoost.curr.extraValue);
            }
            yield return new WaitForSeconds(0.1f);
        }
    }


}
