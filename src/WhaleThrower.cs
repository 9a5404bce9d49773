/*
 * Every whaleSpawnTime seconds, spawns the prefab at a random throw point. It aims it at that
 * point's first child, tilts it by throwAngle about its local x, and gives it an impulse of
 * throwForce along its forward.
 */
using UnityEngine;

public class WhaleThrower : MonoBehaviour {

	public Transform prefab;
    public Transform[] throwPoints;
    public float whaleSpawnTime = 5f;
    public float throwAngle = 45f;
    public float throwForce = 400000f;
    float origSpawnTime = 5f;

    // Use this for initialization
    void Awake () {
        // Keeps the inspector value so the countdown can restart from it after each throw.
        origSpawnTime = whaleSpawnTime;
	}

    // Update is called once per frame
    void Update()
    {
        whaleSpawnTime -= Time.deltaTime;
        if (whaleSpawnTime < 0f)
        {
            Transform throwPos = throwPoints[Random.Range(0, throwPoints.Length)];
            Transform g = Instantiate(prefab, throwPos.position, Quaternion.identity);
            Quaternion goalRotation = Quaternion.LookRotation(throwPos.GetChild(0).position - throwPos.position);            
            g.rotation = goalRotation;
            g.rotation = g.rotation * Quaternion.Euler(throwAngle, 0, 0);
            whaleSpawnTime = origSpawnTime;
            g.GetComponent<Rigidbody>().AddRelativeForce(Vector3.forward * throwForce, ForceMode.Impulse);
        }
    }
}
