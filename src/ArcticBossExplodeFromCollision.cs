/*
 * Throwable rock of the arctic boss level. When it hits the submarine boss, the boss calls
 * explodeObject: boom effect, explosion sound, camera shake, the child flame particle is left
 * burning where it hit, and the rock is destroyed. The boss applies its own damage.
 */
using UnityEngine;

public class ArcticBossExplodeFromCollision : MonoBehaviour
{
    bool exploded;

    public void explodeObject()
    {
        if (exploded)
        {
            return;
        }
        exploded = true;

        Transform myTransform = transform;
        GloFu.PlayEffectAsset(myTransform.position, ResLoad.instance.effAssets.boomEffect);
        GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_explosion), 1f);
        if (GlobalController.activeCameraShaker != null)
        {
            GlobalController.activeCameraShaker.shakeCamera(0.3f, 1.5f, 4, 4, true, myTransform);
        }
        if (myTransform.childCount > 0)
        {
            ParticleSystem flame = myTransform.GetChild(0).GetComponent<ParticleSystem>();
            if (flame != null)
            {
                flame.Play();
                flame.transform.SetParent(null);
                Destroy(flame.gameObject, 3f);
            }
        }
        Destroy(gameObject);
    }
}
