/*
 * Drives the goal panel of the level menu, switching the child layouts of goalView between a
 * per-challenge status row, a progress message with a fox sprite, a scrollable list of goal
 * descriptions and an all-done or event-passed result. Several layouts are addressed by child
 * index, so reordering their children in the hierarchy changes which element gets which text or
 * sprite. The info button toggles itself by rewriting the arg1 of its MouseDownMethodCall, which
 * switchChallengeInfo reads on the next click. hideAllGoalsDone is the common reset to the
 * in-progress look, used by two of the status overloads and by the info toggle.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class InfoView : MonoBehaviour
{


    public RectTransform goalView;
    public UnityEngine.UI.Image goalBGImage;
    public RectTransform darkenImage;
    public LocalizationUIElement challengeText;
    public LocalizationUIElement progressText;

    public Animation goalAnimation;

    /// <summary>
    /// Child 0 shows the goals-left count and child 1 the goal text; child 1 is also the element
    /// whose scale is reset around goalAnimation.
    /// </summary>
    public RectTransform challengeLayout;
    public RectTransform challengeInfoLayout;
    public RectTransform infoTypeLayouter;
    /// <summary>
    /// Child 0 must carry an Image for the fox sprite and child 1 a LocalizationUIElement for the
    /// message.
    /// </summary>
    public RectTransform progressLayout;
    public RectTransform allDoneLayout;

    public RectTransform challengeInfoButton;
    public RectTransform continueButton;
    public RectTransform facebookShareButton;

    /// <summary>
    /// Cloned once per runtime challenge into infoTypeLayouter; child 0 needs an Image and child 1
    /// a LocalizationUIElement.
    /// </summary>
    public RectTransform goalInfoTemplate;
    public RectTransform skipButton;


    private List<int> listIndexes;

    public void showInfos(ProgressPanelsV2.MenuScreen currentMenuScreen)
    {
        ChallengeUpdater.instance.initChallengeData(goalView);
        goalView.gameObject.SetActive(true);

        // The branch reads the screen from the ProgressPanelsV2 singleton. On game over the
        // challenge row, the info button and the skip button are hidden; otherwise sharing is
        // hidden and skip depends on the current level's challenge set.
        if (ProgressPanelsV2.instance.currentMenuScreen == ProgressPanelsV2.MenuScreen.GameOver)
        {
            this.challengeLayout.gameObject.SetActive(false);
            this.challengeInfoButton.gameObject.SetActive(false);
            this.skipButton.gameObject.SetActive(false);

        }
        else
        {
            this.facebookShareButton.gameObject.SetActive(false);

            ResLoad.MapLevelChallengeSet selectedLevelChallengeSet = ChallengeUpdater.instance.returnChallengeSet(GlobalController.currentThemeIndexValue, GlobalController.currentLevelIndexValue);
            // Challenge ids above 6 hide the skip button: 7 hides it, while 6 shows it.
            if (selectedLevelChallengeSet.challengeId > 6)
            {
                this.skipButton.gameObject.SetActive(false);
            }
            else
            {
                this.skipButton.gameObject.SetActive(true);
            }
        }
    }

    public void updateGoals()
    {
        goalView.gameObject.SetActive(true);
    }


    /// <summary>
    /// Text-only overload: resets the panel to its in-progress state first, so the challenge row
    /// and the info button become visible again.
    /// </summary>
    public void updateChallengeStatus(string challengeText)
    {
        hideAllGoalsDone();


        this.challengeText.text = challengeText;
    }

    /// <summary>
    /// Updates only the count and the goal text, without touching challengeText or the all-done
    /// state. Example: goalsLeft 3 renders as 3个 in child 0.
    /// </summary>
    public void updateChallengeStatus(int goalsLeft, string goalText, bool animGoalText)
    {
        progressText.gameObject.SetActive(false);
        progressLayout.gameObject.SetActive(false);


        challengeLayout.GetChild(0).GetComponent<LocalizationUIElement>().text = string.Format("{0}个", goalsLeft.ToString());
        challengeLayout.GetChild(1).GetComponent<LocalizationUIElement>().text = goalText;
        // Stopping can leave child 1 at whatever scale the animation had reached, so the scale is
        // set back to 1 before the optional replay.
        goalAnimation.Stop();
        challengeLayout.GetChild(1).localScale = new Vector3(1, 1, 1);

        if (animGoalText)
        {
            goalAnimation.Play();
        }

        challengeLayout.gameObject.SetActive(true);
    }

    /// <summary>
    /// Combined overload: resets via hideAllGoalsDone, then sets both the challenge text and the
    /// count row; unlike the goals-only overload it never stops or plays goalAnimation.
    /// </summary>
    public void updateChallengeStatus(string challengeText, int goalsLeft, string goalText)
    {
        hideAllGoalsDone();

        progressLayout.gameObject.SetActive(false);

        this.challengeText.text = challengeText;

        challengeLayout.GetChild(0).GetComponent<LocalizationUIElement>().text = string.Format("{0}个", goalsLeft.ToString());
        challengeLayout.GetChild(1).GetComponent<LocalizationUIElement>().text = goalText;
        challengeLayout.gameObject.SetActive(true);
    }

    /// <summary>
    /// Status codes: 0 in progress (white), 1 completed (green), 2 goal failed (red), 3 all goals
    /// done, 4 boss defeated. Codes 3 and 4 set only the sprite and the message, leaving
    /// progressText shown or hidden as it was. Any other value just shows progressLayout with its
    /// previous contents. Sprites are loaded from Resources on each call.
    /// </summary>
    public void updateProgressLayout(int status)
    {
        challengeLayout.gameObject.SetActive(false);

        if (status == 0) //running
        {
            progressText.text = Loc.getString(Loc.ID.ui_text_in_progress);
            progressText.color = Color.white;

            progressLayout.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("Sprites/Menu/Fox_Neutral");
            progressLayout.GetChild(1).GetComponent<LocalizationUIElement>().text = Loc.getString(Loc.ID.ui_text_on_more_try);
            progressText.gameObject.SetActive(true);
        }
        else if (status == 1)
        {
            progressText.text = Loc.getString(Loc.ID.ui_text_completed);
            progressText.color = new Color32(90, 198, 58, 255);

            progressLayout.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("Sprites/Menu/Fox_Happy");
            progressLayout.GetChild(1).GetComponent<LocalizationUIElement>().text = Loc.getString(Loc.ID.ui_text_amazing_work);
            progressText.gameObject.SetActive(true);
        }
        else if (status == 2)
        {
            progressText.text = Loc.getString(Loc.ID.ui_goalfailed);
            progressText.color = new Color32(191, 79, 68, 255);

            progressLayout.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("Sprites/Menu/Fox_Sad");
            progressLayout.GetChild(1).GetComponent<LocalizationUIElement>().text = Loc.getString(Loc.ID.ui_text_dont_give_up);
            progressText.gameObject.SetActive(true);
        }
        else if (status == 3)
        {
            progressLayout.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("Sprites/Menu/Fox_Happy");
            progressLayout.GetChild(1).GetComponent<LocalizationUIElement>().text = Loc.getString(Loc.ID.ui_text_allgoalsdone);
        }
        else if (status == 4)
        { //boss defeated
            progressLayout.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("Sprites/Menu/Fox_Sad");
            progressLayout.GetChild(1).GetComponent<LocalizationUIElement>().text = Loc.getString(Loc.ID.ui_text_boss_defeated);
        }
        else
        {
        }

        progressLayout.gameObject.SetActive(true);
    }

    /// <summary>
    /// Result view: hides every in-progress element, swaps the background to the golden panel
    /// sprite and removes the darkening overlay before showing allDoneLayout with the earned text
    /// in child 3.
    /// </summary>
    public void showAllGoalsDone()
    {
        //toggle the goal info off as this is the result view
        challengeInfoLayout.gameObject.SetActive(false);
        challengeText.gameObject.SetActive(false);
        progressText.gameObject.SetActive(false);
        challengeLayout.gameObject.SetActive(false);
        progressLayout.gameObject.SetActive(false);

        challengeInfoButton.gameObject.SetActive(false);
        goalBGImage.sprite = Resources.Load<Sprite>("Sprites/Menu/UI_Panel_GoalBG_Golden");
        darkenImage.gameObject.SetActive(false);

        allDoneLayout.GetChild(3).GetComponent<LocalizationUIElement>().text = string.Format(Loc.getString(Loc.ID.ui_earned) + "!");
        allDoneLayout.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the same elements as showAllGoalsDone but keeps the current background sprite, and
    /// hides child 2 of allDoneLayout before showing the event-passed message in child 3.
    /// </summary>
    public void showEventPassed()
    {
        //toggle the goal text off as this is the result view
        this.challengeInfoLayout.gameObject.SetActive(false);
        this.challengeText.gameObject.SetActive(false);
        this.progressText.gameObject.SetActive(false);
        this.challengeLayout.gameObject.SetActive(false);
        this.progressLayout.gameObject.SetActive(false);

        this.challengeInfoButton.gameObject.SetActive(false);
        this.darkenImage.gameObject.SetActive(false);

        allDoneLayout.GetChild(2).gameObject.SetActive(false);
        allDoneLayout.GetChild(3).GetComponent<LocalizationUIElement>().text = Loc.getString(Loc.ID.goal_dailyevent_passed);
        allDoneLayout.gameObject.SetActive(true);
    }

    /// <summary>
    /// Restores the in-progress look. It also resets the info button to its info icon with arg1 set
    /// to 1, so the next click through switchChallengeInfo opens the goal list.
    /// </summary>
    private void hideAllGoalsDone()
    {
        this.challengeInfoLayout.gameObject.SetActive(false);
        this.challengeLayout.gameObject.SetActive(true);

        this.challengeInfoButton.gameObject.SetActive(true);

        this.challengeInfoButton.GetComponent<UnityEngine.UI.Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.UI_BUTTON_GoalInfo);
        this.challengeInfoButton.GetComponent<MouseDownMethodCall>().arg1 = "1";
        this.allDoneLayout.gameObject.SetActive(false);

        this.goalBGImage.sprite = Resources.Load<Sprite>("Sprites/Menu/UI_Panel_GoalBG");
        this.darkenImage.gameObject.SetActive(true);
        this.challengeText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Toggle driven by the button's own arg1: 1 opens the goal list and flips arg1 to 0; 0 closes
    /// it and flips arg1 back to 1. Any other value does nothing.
    /// </summary>
    public void switchChallengeInfo(string arg)
    {
        if (arg == "0")
        {
            this.challengeInfoButton.GetComponent<UnityEngine.UI.Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.UI_BUTTON_GoalInfo);
            this.challengeInfoButton.GetComponent<MouseDownMethodCall>().arg1 = "1";
            hideAllGoalsDone();
        }
        else if (arg == "1")
        {
            this.challengeInfoButton.GetComponent<UnityEngine.UI.Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.UI_BUTTON_Cancel_Yellow);
            this.challengeInfoButton.GetComponent<MouseDownMethodCall>().arg1 = "0";
            showGoalTypeInfos();

            // Each link is null-checked before goalAnimation plays, and it plays only for
            // challenge ids above 1.
            if (ChallengeUpdater.instance != null && ChallengeUpdater.instance.returnChallengeSet(GlobalController.currentThemeIndexValue, GlobalController.currentLevelIndexValue) != null && ChallengeUpdater.instance.returnChallengeSet(GlobalController.currentThemeIndexValue, GlobalController.currentLevelIndexValue).challengeId > 1 && this.goalAnimation != null)
            {
                goalAnimation.Play();
            }
        }
    }

    private void showGoalTypeInfos()
    {

        // Old entries are removed first, so repeated openings don't stack duplicate rows.
        GloFu.destroyChildren(infoTypeLayouter.transform);

        for (int i = 0; i < ScoreCounter.instance.currentRuntimeChallenges.Count; ++i)
        {
            RectTransform goalInfoTempCurrent = Instantiate(goalInfoTemplate);
            goalInfoTempCurrent.SetParent(infoTypeLayouter, false);

            goalInfoTempCurrent.GetChild(0).GetComponent<Image>().sprite = ResLoad.instance.getCorrectGoalIcon(ScoreCounter.instance.currentRuntimeChallenges[i]);
            goalInfoTempCurrent.GetChild(1).GetComponent<LocalizationUIElement>().text = ScoreCounter.instance.currentRuntimeChallenges[i].getDescription_goal();

            goalInfoTempCurrent.gameObject.SetActive(true);
        }

        // With no entries the sizing is skipped, but the info view still replaces the challenge
        // row.
        if (infoTypeLayouter.transform.childCount < 1)
        {
            this.challengeLayout.gameObject.SetActive(false);
            this.challengeInfoLayout.gameObject.SetActive(true);
            return;
        }

        GridLayoutGroup gridLayout = infoTypeLayouter.GetComponent<GridLayoutGroup>();
        // The height assumes one entry per row: n rows take n cells plus n − 1 gaps. Example: 3
        // entries, cell height 100 and spacing 10 give 3 × 110 − 10 = 320.
        float tempRowHeight = (gridLayout.cellSize.y + gridLayout.spacing.y);
        float layouterRectHeight = infoTypeLayouter.childCount * tempRowHeight - gridLayout.spacing.y;

        Vector2 tempSizeDelta = infoTypeLayouter.sizeDelta;
        tempSizeDelta.y = layouterRectHeight;
        infoTypeLayouter.sizeDelta = tempSizeDelta;

        // The ScrollRect sits on the layouter's grandparent. A value of 1 is the top of the
        // vertical range, so the list opens scrolled to its first entry.
        infoTypeLayouter.parent.parent.GetComponent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition = 1;

        this.challengeLayout.gameObject.SetActive(false);
        this.challengeInfoLayout.gameObject.SetActive(true);
    }
}
