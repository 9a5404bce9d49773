/*
 * On destruction, plays the chosen effect once at the player's ride point, pointing up, unless it
 * is none or there is no player.
 */
using UnityEngine;

public class onDestroyEffect : MonoBehaviour {

    public ResLoad.EspecialEffects effect;

    void OnDestroy()
    {
        if (effect != ResLoad.EspecialEffects.none)
        {
            if (Gval.playerController != null)
            {
                GloFu.playOneInstanceEffect(effect, Gval.playerController.ridePoint.position, Vector3.up);
            }
        }
    }
}
