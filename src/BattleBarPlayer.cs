/*
 * One side (local player or opponent) of the multiplayer battle bar held by BattleController.
 * It shows the side's name and score, scales its fill by its share of both scores, and pops up a
 * short icon/text for battle events (combo count, used boost, death, punched). Once the bar has
 * moved onto the end panel the transient popups are removed.
 */
using UnityEngine;

public class BattleBarPlayer : MonoBehaviour
{
    public Transform playerName;
    public LocalizationUIElement scoreText;
    public Transform scoreFill;
    public SpriteRenderer eventIcon;
    public LocalizationUIElement eventText;
    public Sprite deathSprite;
    public Sprite punchedSprite;
    public float eventShowTime = 1.5f;

    /// <summary>
    /// Time.time at which the current popup hides; 0 means no popup is pending, which is what
    /// Update checks and what deleteUnneededVisuals resets to.
    /// </summary>
    float eventHideTime;

    public struct BattleEvent
    {
        public Gval.BATTLEEVENTTYPE battleEventType;
        public Gval.GLOBALTYPE globalType;
        public float value;

        public BattleEvent(Gval.BATTLEEVENTTYPE battleEventType, Gval.GLOBALTYPE globalType, float value)
        {
            this.battleEventType = battleEventType;
            this.globalType = globalType;
            this.value = value;
        }
    }

    void Update()
    {
        // The positive check means the popup is hidden once and the timer is then cleared, so
        // Update does nothing on the frames after that.
        if (eventHideTime > 0f && Time.time > eventHideTime)
        {
            eventHideTime = 0f;
            showEventVisuals(false);
        }
    }

    public void UpdateScoreValues(float myScore, float otherScore)
    {
        if (scoreText != null)
        {
            // The cast truncates toward zero, so a score of 12.9 is shown as "12".
            scoreText.text = ((int)myScore).ToString();
        }
        if (scoreFill != null)
        {
            float total = myScore + otherScore;
            Vector3 s = scoreFill.localScale;
            // The fill is this side's share of both scores: 30 against 10 gives 30 / 40 = 0.75.
            // When both are 0 the bar shows an even 0.5 split instead of dividing by zero.
            s.x = total > 0f ? myScore / total : 0.5f;
            scoreFill.localScale = s;
        }
    }

    public void BattleEventReceived(BattleEvent battleEvent)
    {
        Sprite icon = null;
        string text = string.Empty;
        switch (battleEvent.battleEventType)
        {
            case Gval.BATTLEEVENTTYPE.BattleEvent_Combo:
                // A combo value of 3.7 shows "3x". The icon stays null, so showEventVisuals hides
                // the icon and only the text appears.
                text = ((int)battleEvent.value).ToString() + "x";
                break;
            case Gval.BATTLEEVENTTYPE.BattleEvent_Boost:
                BattleController controller = GetComponentInParent<BattleController>();
                if (controller != null)
                {
                    // With no BattleController above, or no sprite for that type, icon stays null
                    // and the popup shows only empty text.
                    controller.boostsSpriteDict.TryGetValue(battleEvent.globalType, out icon);
                }
                break;
            case Gval.BATTLEEVENTTYPE.BattleEvent_Death:
                icon = deathSprite;
                break;
            case Gval.BATTLEEVENTTYPE.BattleEvent_Punched:
                icon = punchedSprite;
                break;
            default:
                // Other event types return early and leave any popup that is showing, and its
                // timer, untouched.
                return;
        }
        if (eventIcon != null)
        {
            eventIcon.sprite = icon;
        }
        if (eventText != null)
        {
            eventText.text = text;
        }
        showEventVisuals(true);
        // Each event restarts the timer, so a new event keeps the popup up for a full
        // eventShowTime.
        eventHideTime = Time.time + eventShowTime;
    }

    /// <summary>
    /// The popup objects are destroyed and their fields set to null, so showEventVisuals and
    /// BattleEventReceived skip them afterwards.
    /// </summary>
    public void deleteUnneededVisuals()
    {
        if (eventIcon != null)
        {
            Destroy(eventIcon.gameObject);
            eventIcon = null;
        }
        if (eventText != null)
        {
            Destroy(eventText.gameObject);
            eventText = null;
        }
        eventHideTime = 0f;
    }

    void showEventVisuals(bool show)
    {
        if (eventIcon != null)
        {
            // The icon object is shown only when it has a sprite, so combo events and boosts
            // without a sprite show text only.
            eventIcon.gameObject.SetActive(show && eventIcon.sprite != null);
        }
        if (eventText != null)
        {
            eventText.gameObject.SetActive(show);
        }
    }
}
