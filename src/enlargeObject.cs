/*
 * Grows a freshly respawned object from nothing up to targetScale. When the target is reached,
 * the component removes itself if destroyWhenDone is set (the object stays).
 */
using UnityEngine;

public class enlargeObject : MonoBehaviour
{
    public Vector3 targetScale = Vector3.one;
    public bool destroyWhenDone;
    public float growTime = 1f;

    float elapsed;

    void Start()
    {
        transform.localScale = Vector3.zero;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = Mathf.Clamp01(elapsed / growTime);
        transform.localScale = targetScale * t;
        if (t >= 1f)
        {
            if (destroyWhenDone)
            {
                Destroy(this);
            }
            else
            {
                enabled = false;
            }
        }
    }
}
