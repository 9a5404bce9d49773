/*
 * Base of the arctic (submarine) boss stage handlers, which sit on the LevelController object.
 * LevelController and SubmarineBoss call init and done; the handlers call move themselves, and
 * ArcticBoss_ChangeStartPositions sends receiveCharacterPositionChangeEvent by message to every
 * handler. extraTransforms is each stage's own list of scene objects; levelControllerRouteIndex
 * picks the LevelController route the boss follows and routePointIndex the point on it.
 */
using UnityEngine;

public abstract class StageController : MonoBehaviour
{
    public Transform[] extraTransforms;
    public int levelControllerRouteIndex;

    [System.NonSerialized]
    public bool bossReachedStageDestination;

    protected bool StageActive;
    protected bool bossIsMoving;
    protected Transform currentRoutePoint;
    protected Rigidbody theBossRigidBody;
    protected int routePointIndex;

    public abstract void init();
    public abstract void done();
    public abstract void move();
    public abstract void receiveCharacterPositionChangeEvent(int stageId);

    /// <summary>
    /// The ice floes grouped under extraTransforms[a] and extraTransforms[b] break loose and sink
    /// through the water, taking anything standing on them along, and are removed a few seconds
    /// later.
    /// </summary>
    protected void collapseIceFloats(int a, int b)
    {
        collapse(extraTransforms[a]);
        collapse(extraTransforms[b]);
    }

    void collapse(Transform floats)
    {
        if (floats == null)
        {
            return;
        }
        Collider[] cols = floats.GetComponentsInChildren<Collider>();
        for (int i = 0; i < cols.Length; i++)
        {
            cols[i].isTrigger = true;
        }
        Rigidbody rb = floats.GetComponent<Rigidbody>();
        if (rb == null)
        {
            rb = floats.gameObject.AddComponent<Rigidbody>();
        }
        rb.isKinematic = false;
        rb.useGravity = true;
        Destroy(floats.gameObject, 5f);
    }
}
