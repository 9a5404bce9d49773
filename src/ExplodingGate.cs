/*
 * Gate in the arctic boss level that a stage handler blows up when its stage ends (setToExplode).
 * The explosion plays the big boom with sound and camera shake, stops the gate blocking the way
 * and throws its pieces apart; the remains are removed after a few seconds.
 */
using UnityEngine;

public class ExplodingGate : MonoBehaviour
{
    public bool setToExplode;
    public float pieceForce = 15f;

    bool exploded;

    void Update()
    {
        if (!setToExplode || exploded)
        {
            return;
        }
        exploded = true;

        Vector3 pos = transform.position;
        GloFu.PlayEffectAsset(pos, ResLoad.instance.effAssets.BigboomEffect);
        GloFu.playAudioInSpot(pos, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_explosion), 1f);
        if (GlobalController.activeCameraShaker != null)
        {
            GlobalController.activeCameraShaker.shakeCamera(0.5f, 2f, 5f, 5f, true, transform);
        }

        Collider[] cols = GetComponents<Collider>();
        for (int i = 0; i < cols.Length; i++)
        {
            cols[i].enabled = false;
        }
        Rigidbody[] pieces = GetComponentsInChildren<Rigidbody>();
        for (int i = 0; i < pieces.Length; i++)
        {
            pieces[i].isKinematic = false;
            pieces[i].useGravity = true;
            Vector3 dir = (pieces[i].position - pos).normalized + Vector3.up;
            pieces[i].AddForce(dir * pieceForce, ForceMode.VelocityChange);
        }
        Destroy(gameObject, 4f);
    }
}
