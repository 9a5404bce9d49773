/*
 * Destroys its GameObject once time seconds have passed; with needsToBeInvisible it also waits
 * until none of the object's renderers is seen by a camera. PersistentPhysicsObject adds it to a
 * prop that left the level once it has cloned that prop.
 */
using UnityEngine;

public class DestroyAfterTime : MonoBehaviour
{
    public float time = 1f;
    public bool needsToBeInvisible;

    float timeLeft;
    Renderer[] renderers;

    void Start()
    {
        timeLeft = time;
        renderers = GetComponentsInChildren<Renderer>();
    }

    void Update()
    {
        timeLeft -= Time.deltaTime;
        if (timeLeft > 0f)
        {
            return;
        }
        if (needsToBeInvisible)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i] != null && renderers[i].isVisible)
                {
                    return;
                }
            }
        }
        Destroy(gameObject);
    }
}
