/*
 * Moves its object from startPosition to endPosition over moveTime seconds, then switches itself
 * off (the golden level marker drops onto the map, a totem pickup sinks). Callers set the
 * positions right after enabling or instantiating, so they are only read in Update.
 */
using UnityEngine;

public class MoveObjectToPosition : MonoBehaviour
{
    public Vector3 startPosition;
    public Vector3 endPosition;
    public float moveTime = 1f;

    float elapsed;

    void OnEnable()
    {
        elapsed = 0f;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = Mathf.Clamp01(elapsed / moveTime);
        transform.position = Vector3.Lerp(startPosition, endPosition, t);
        if (t >= 1f)
        {
            enabled = false;
        }
    }
}
