/*
 * Parent of an object carried by Lumber_George_carrier enemies. Each carrier reports its knockout;
 * when the last one is gone the carried object is dropped: the group's animation stops and the
 * remaining bodies fall under physics; a boss they carried (the lumberjack) is set down and starts.
 */
using UnityEngine;

public class LevelTakeOutOutObject : MonoBehaviour
{
    int holdersLeft;

    void Awake()
    {
        holdersLeft = GetComponentsInChildren<Lumber_George_carrier>(true).Length;
    }

    public void HolderKnockedOut()
    {
        holdersLeft--;
        if (holdersLeft > 0)
        {
            return;
        }
        Animator groupAnim = GetComponent<Animator>();
        if (groupAnim != null)
        {
            groupAnim.enabled = false;
        }
        Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>();
        for (int i = 0; i < bodies.Length; i++)
        {
            if (bodies[i].GetComponent<Lumber_George_carrier>() != null)
            {
                continue;
            }
            bodies[i].isKinematic = false;
            bodies[i].useGravity = true;
        }
        CS.Boss.Lumberjack carried = GetComponentInChildren<CS.Boss.Lumberjack>(true);
        if (carried != null)
        {
            // the boss they carried is set down and starts the fight
            carried.transform.SetParent(null, true);
            carried.ObjectStart();
        }
        enabled = false;
    }
}
