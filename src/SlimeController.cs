/*
 * Leader of a slime group. Each Slime_entity keeps its place around the leader (its angle from
 * the leader's forward, at its distance), so the leader wandering about its home area makes the
 * group patrol. Slimes placed in the group prefab are taken over, slimePrefab adds slimeCount
 * more. Each slime reports its death through childerHasDied; when none is left the leader is
 * removed. State is the slimes' behaviour state; the order up to Spawning matters, because
 * Slime_entity treats every state up to Spawning as "not reacting yet".
 */
using UnityEngine;

public class SlimeController : MonoBehaviour
{
    public enum State
    {
        None,
        Idle,
        Spawning,
        Patrolling,
        Attacking
    }

    public Transform slimePrefab;
    public int slimeCount = 4;
    public float distanceFromParent = 2f;
    public float moveSpeed = 1.5f;
    public float wanderRadius = 8f;
    public float turnSpeed = 1f;
    public float newTargetInterval = 6f;

    int slimesAlive;
    Vector3 home;
    Vector3 wanderTarget;
    float targetTime;

    void Awake()
    {
        Slime_entity[] children = GetComponentsInChildren<Slime_entity>();
        for (int i = 0; i < children.Length; i++)
        {
            children[i].myLeadingParent = transform;
            children[i].transform.SetParent(transform.parent, true);
            slimesAlive++;
        }
    }

    void Start()
    {
        home = transform.position;
        if (slimePrefab != null)
        {
            for (int i = 0; i < slimeCount; i++)
            {
                Transform slime = Instantiate(slimePrefab, transform.position, Quaternion.identity);
                Slime_entity entity = slime.GetComponent<Slime_entity>();
                entity.myLeadingParent = transform;
                entity.myPositionAngleFromParent = 360f * i / slimeCount;
                entity.distanceFromParent = distanceFromParent;
                slimesAlive++;
            }
        }
        pickWanderTarget();
    }

    void Update()
    {
        targetTime -= Time.deltaTime;
        Vector3 dir = wanderTarget - transform.position;
        dir.y = 0f;
        if (dir.magnitude < 0.5f || targetTime < 0f)
        {
            pickWanderTarget();
            return;
        }
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(dir), Time.deltaTime * turnSpeed);
        transform.position += dir.normalized * moveSpeed * Time.deltaTime;
    }

    void pickWanderTarget()
    {
        Vector2 offset = Random.insideUnitCircle * wanderRadius;
        wanderTarget = new Vector3(home.x + offset.x, transform.position.y, home.z + offset.y);
        targetTime = newTargetInterval;
    }

    public void childerHasDied()
    {
        slimesAlive--;
        if (slimesAlive <= 0)
        {
            Destroy(gameObject);
        }
    }
}
