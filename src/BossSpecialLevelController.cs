/*
 * Boss-level goals kept on the LevelController object. LevelController reports each playable
 * character that dies during the fight (it then drops that character from playableCharacters).
 * When the boss is defeated, every character still in the fight is credited with
 * TakePartOnBossKill_theme, and DefeatBossSingleHandedly_theme is credited when no character
 * died on the way.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossSpecialLevelController : MonoBehaviour
{
    int charactersDied;

    public void CharacterDied()
    {
        charactersDied++;
    }

    public void endBossFightCheckChallenges()
    {
        Gval.GLOBALTYPE playerType = Gval.playerController.myGlobInfo.globalType;
        List<Transform> fighters = Gval.levelController.playableCharacters;
        if (fighters.Count == 0)
        {
            creditTakePart(playerType);
        }
        for (int i = 0; i < fighters.Count; i++)
        {
            ObjectGlobalInfo ogi = fighters[i] != null ? fighters[i].GetComponent<ObjectGlobalInfo>() : null;
            if (ogi != null)
            {
                creditTakePart(ogi.globalType);
            }
        }
        if (charactersDied == 0)
        {
            ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.DefeatBossSingleHandedly_theme, playerType, 1f, false, playerType, Gval.GLOBALTYPE.None);
        }
    }

    void creditTakePart(Gval.GLOBALTYPE character)
    {
        ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.TakePartOnBossKill_theme, character, 1f, false, character, Gval.GLOBALTYPE.None);
    }
}
