/*
 * Coin pickup (ObjectGlobalInfo.globalType Koin). Coins thrown out in a burst stay hidden until
 * their start delay is over, then fly off with the given velocity. The player collects a coin on
 * contact; a koin magnet pulls coins within its range to the player. On the world map
 * (Used.UseImmediate) a coin collects itself shortly after it was released.
 */
using UnityEngine;
using System.Collections;

public class Koin : MonoBehaviour
{
    public enum Used
    {
        OnContact = 0,
        UseImmediate,
    }

    public int value = 1;

    [System.NonSerialized]
    public Used koinUsed = Used.OnContact;

    private bool collectable = true;
    private bool consumed;
    private Transform pullTarget;

    private const float pullSpeed = 20f;
    private const float immediateUseDelay = 1f;

    void OnEnable()
    {
        magnet.HandleMagnetPullEvent += magnetPull;
    }

    void OnDisable()
    {
        magnet.HandleMagnetPullEvent -= magnetPull;
    }

    void magnetPull(Transform target, float maxDist)
    {
        if (collectable && !consumed && target != null && Vector3.Distance(target.position, transform.position) <= maxDist)
            pullTarget = target;
    }

    void Update()
    {
        if (pullTarget == null || consumed)
            return;
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb != null)
            rb.isKinematic = true;
        transform.position = Vector3.MoveTowards(transform.position, pullTarget.position, pullSpeed * Time.deltaTime);
        if (Vector3.Distance(transform.position, pullTarget.position) < 0.5f)
            consumeKoin();
    }

    public void setStartDisableTime(float delay, Vector3 velocity)
    {
        StartCoroutine(release(delay, velocity));
    }

    IEnumerator release(float delay, Vector3 velocity)
    {
        collectable = false;
        Rigidbody rb = GetComponent<Rigidbody>();
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        setVisible(renderers, false);
        if (rb != null)
            rb.isKinematic = true;

        yield return new WaitForSeconds(delay);

        setVisible(renderers, true);
        if (rb != null)
        {
            rb.isKinematic = false;
            rb.useGravity = true;
            rb.velocity = velocity;
        }
        collectable = true;

        if (koinUsed == Used.UseImmediate)
        {
            yield return new WaitForSeconds(immediateUseDelay);
            consumeKoin();
        }
    }

    static void setVisible(Renderer[] renderers, bool visible)
    {
        for (int i = 0; i < renderers.Length; i++)
            renderers[i].enabled = visible;
    }

    // collected: in a level it counts for the score and the CollectKoin goal (the world map pays its coins itself)
    public void consumeKoin()
    {
        if (consumed || !collectable)
            return;
        consumed = true;
        if (!GloFu.isMenuScene)
        {
            ScoreCounter.instance.coinsCollected += value;
            ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.CollectKoin, Gval.GLOBALTYPE.None, value, false);
            GloFu.playAudioInSpot(transform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_koinget), 1f);
        }
        Destroy(gameObject);
    }
}
