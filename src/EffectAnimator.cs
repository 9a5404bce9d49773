/*
 * One pooled in-game effect or text animator (ResLoad.EffectAnimators / TextAnimators). playEffect
 * is offered to each pooled animator in turn: an idle one moves its holder to the world position,
 * starts the animation and returns true; a busy one returns false so the caller tries the next.
 * The animation is the Animator state named effectID (for example "textfly"); with "none" the
 * numeric id picks the effect through the "id" parameter and the "play" trigger.
 */
using UnityEngine;

namespace CS.General
{
    public class EffectAnimator : MonoBehaviour
    {
        public float effectDuration = 1f;

        Animator anim;
        float busyUntil;

        void Awake()
        {
            anim = GetComponent<Animator>();
        }

        public bool playEffect(int id, string effectID, Vector3 worldPos)
        {
            if (Time.time < busyUntil)
            {
                return false;
            }
            busyUntil = Time.time + effectDuration;

            Transform holder = transform.parent != null ? transform.parent : transform;
            holder.position = worldPos;

            if (anim != null)
            {
                if (string.IsNullOrEmpty(effectID) || effectID == "none")
                {
                    anim.SetInteger("id", id);
                    anim.SetTrigger("play");
                }
                else
                {
                    anim.Play(effectID, 0, 0f);
                }
            }
            return true;
        }
    }
}
