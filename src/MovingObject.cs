/*
 * Level object that travels straight along its forward axis at speed units per second (trains,
 * carts). TrainSpawner orients it toward the end of its route and, when destroyTriggered is set,
 * hands it the route's end trigger: entering that trigger destroys the object. Crossing gates read
 * objectLengthCalculated / speed to know how long the object takes to pass.
 */
using UnityEngine;

public class MovingObject : MonoBehaviour
{
    public float speed = 10f;
    public bool destroyTriggered = true;
    [System.NonSerialized]
    public Collider trigger;
    [System.NonSerialized]
    public float objectLengthCalculated;

    Transform myTransform;

    void Start()
    {
        myTransform = transform;
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        if (renderers.Length > 0)
        {
            Bounds b = renderers[0].bounds;
            for (int i = 1; i < renderers.Length; i++)
            {
                b.Encapsulate(renderers[i].bounds);
            }
            Vector3 f = myTransform.forward;
            objectLengthCalculated = Mathf.Abs(f.x) * b.size.x + Mathf.Abs(f.y) * b.size.y + Mathf.Abs(f.z) * b.size.z;
        }
    }

    void Update()
    {
        myTransform.position += myTransform.forward * speed * Time.deltaTime;
    }

    void OnTriggerEnter(Collider other)
    {
        if (destroyTriggered && trigger != null && other == trigger)
        {
            Destroy(gameObject);
        }
    }
}
