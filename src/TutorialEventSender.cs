/*
 * When this object is enabled, it sends its tutorial event and arg to the fox guide if the
 * player's level matches playerLevel, and then destroys itself. Once the player is past that
 * level, it only destroys itself.
 */
using UnityEngine;

public class TutorialEventSender : MonoBehaviour {

    public Loc.ID tutorialEvent;
    [Tooltip("0 = ignore player level. ")]
    public int playerLevel;
    public string arg = string.Empty;

    void OnEnable()
    {
        if ( playerLevel == 0 || ScoreCounter.instance.playerLevel.level == playerLevel)
        {
            if (tutorialEvent != Loc.ID.loc_none)
            {
                foxGuide.instance.foxGuideEventReceived(tutorialEvent, arg);
                Destroy(this.gameObject);
            }         
        }
        else if ( playerLevel > 0 && ScoreCounter.instance.playerLevel.level > playerLevel )
        {
            Destroy(this.gameObject);
        }
    }

}
