/*
 * "Infinite boost" daily event: added to the MainController object at level start. Once the
 * character moves, the character boost is kept charged and fired again whenever no boost is
 * running.
 */
using UnityEngine;

public class ActivateBoostWhenCharMoving : MonoBehaviour
{
    const float retryInterval = 0.5f;
    float nextTry;

    void Update()
    {
        MainController mc = Gval.mainContScript;
        if (mc == null || Gval.playerController == null || GlobalController.currentCharacterBoost == null)
        {
            return;
        }
        if (!mc.characterIsMoving || mc.paused || Gval.playerController.killed)
        {
            return;
        }
        if (Gval.playerController.activeBoost != Gval.GLOBALTYPE.None || Time.time < nextTry)
        {
            return;
        }
        nextTry = Time.time + retryInterval;
        GlobalController.currentCharacterBoost.cameraValueInc = 1f;
        mc.activatePowerUp(Gval.BOOSTTYPE.NORMALBOOST);
    }
}
