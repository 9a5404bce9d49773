/*
 * Fills the pause menu with the current goal and a breakdown of the running score, and handles the
 * confirmation for leaving to the map. init writes every text from ScoreCounter and localized
 * strings, while show and closeMe only register and animate the panel. The score rows are found by
 * child index, so the prefab hierarchy under currentScoresRect must keep its order.
 * confirmPauseExit runs as a coroutine. It shows a selection popup through ProgressPanelsV2, waits
 * on that popup's own wait loop, and reads the cancel flag the loop leaves behind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PausePanel : MenuPanelBase
{
	public LocalizationUIElement goalTypeText;
	public RectTransform currentScoresRect;//also used in game over panel
	public Image goalTypeImage;
	public Slider goalProgressFill;
	public LocalizationUIElement goalProgressText;


	/// <summary>
	/// In battle mode, or when the challenge type is NONE, the goal icon's parent object is hidden
	/// and only a localized message is shown. Otherwise the text, slider, icon and progress all
	/// come from the ongoing challenge.
	/// </summary>
	public override void init()
	{
		if (GlobalController.currentGameMode != GlobalController.GAMEMODE.GAMEMODE_MULTIPLAYER_BATTLE)
		{
			if (ScoreCounter.instance.currentlyOngoingRuntimeChallenge.challengeType != Gval.CHALLENGETYPE.NONE)
			{
				goalTypeText.text = ScoreCounter.instance.currentlyOngoingRuntimeChallenge.getDescription_goal();
				goalProgressFill.value = ScoreCounter.instance.currentlyOngoingRuntimeChallenge.getFillAmount_goal();
				goalTypeImage.sprite = ResLoad.instance.getCorrectGoalIcon(ScoreCounter.instance.currentlyOngoingRuntimeChallenge);
				goalProgressText.text = ScoreCounter.instance.currentlyOngoingRuntimeChallenge.getProgress_goal();
                goalTypeImage.transform.parent.gameObject.SetActive(true);
			}
			else
			{
				goalTypeText.text = Loc.getString(Loc.ID.ui_text_allgoalsdone);
                goalTypeImage.transform.parent.gameObject.SetActive(false);
			}
		}
		else
		{
			goalTypeText.text = Loc.getString(Loc.ID.ui_text_multiplayer);
		    goalTypeImage.transform.parent.gameObject.SetActive(false);
		}

		// Child 1 of currentScoresRect holds the rows. In each row, child 1 is the label and child
		// 2 is the score value. Rows 0 to 4 are time, KOs, koins, level bonus and the base sum.
		Transform scoreLayoutGroup = currentScoresRect.GetChild(1);
		// Clocked time is floored to whole seconds, so 12.9 is shown as 12.
		scoreLayoutGroup.GetChild(0).GetChild(1).GetComponent<LocalizationUIElement>().text = String.Format(Loc.getString(Loc.ID.ui_text_sec), Mathf.FloorToInt(ScoreCounter.instance.clockedTime));
		scoreLayoutGroup.GetChild(0).GetChild(2).GetComponent<LocalizationUIElement>().text = Mathf.FloorToInt(ScoreCounter.instance.getCurrentScoreFromTimeOnly()).ToString();
		scoreLayoutGroup.GetChild(1).GetChild(1).GetComponent<LocalizationUIElement>().text = String.Format("{0} "+Loc.getString(Loc.ID.ui_text_kos), ScoreCounter.instance.enemyKOs);
		scoreLayoutGroup.GetChild(1).GetChild(2).GetComponent<LocalizationUIElement>().text = ScoreCounter.instance.getCurrentScoreFromKOsOnly().ToString();
		scoreLayoutGroup.GetChild(2).GetChild(1).GetComponent<LocalizationUIElement>().text = String.Format("{0} " + Loc.getString(Loc.ID.ui_text_koins), ScoreCounter.instance.coinsCollected);
		scoreLayoutGroup.GetChild(2).GetChild(2).GetComponent<LocalizationUIElement>().text = ScoreCounter.instance.getCurrentScoreFromKoinsOnly().ToString();
		// The bonus percentage is (multiplier - 1) * 100 truncated to an int, so a multiplier of
		// 1.25 reads as 25.
		scoreLayoutGroup.GetChild(3).GetChild(1).GetComponent<LocalizationUIElement>().text = String.Format(Loc.getString(Loc.ID.ui_text_bonus), (int)((ScoreCounter.instance.returnLevelMultiplier(ScoreCounter.instance.playerLevel.level) - 1.0f) * 100f));
		// The bonus points are whatever the total exceeds the three partial scores by. For
		// example, a total of 1300 with parts 400 + 300 + 300 gives 300.
		scoreLayoutGroup.GetChild(3).GetChild(2).GetComponent<LocalizationUIElement>().text = (ScoreCounter.instance.getCurrentScore() - (int)(ScoreCounter.instance.getCurrentScoreFromTimeOnly() + ScoreCounter.instance.getCurrentScoreFromKOsOnly() + ScoreCounter.instance.getCurrentScoreFromKoinsOnly())).ToString();
		// The last row shows only the sum of time, KO and koin scores, without the bonus.
		scoreLayoutGroup.GetChild(4).GetChild(2).GetComponent<LocalizationUIElement>().text = ((int)(ScoreCounter.instance.getCurrentScoreFromTimeOnly() + ScoreCounter.instance.getCurrentScoreFromKOsOnly() + ScoreCounter.instance.getCurrentScoreFromKoinsOnly())).ToString();
	}

	public override void show()
	{
		// Registers this panel with ProgressPanelsV2 as the screen to return to, passing -1,
		// before playing the show animation.
		ProgressPanelsV2.instance.setPreviousScreenSetupValue(transform, -1);
		animatedMenuElement.showAnimated();
	}

	protected override void closeMe()
	{
		animatedMenuElement.hideAnimated();
	}

	protected override void destroyed()
	{

	}

	protected override void setupInfo(string arg)
	{

	}
	void Start()
	{
	}
    
/// <summary>
/// Waits for the popup's wait loop to finish. By then popupCancelPress holds that popup's cancel
/// state, so only a confirm sends the menu-button event to the fox guide.
/// </summary>
public IEnumerator confirmPauseExit()
	{
		string text = Loc.getString(Loc.ID.ui_text_return_map);
		ProgressPanelsV2.instance.showPopup(PopupPanel.POPUPTYPE.SELECTION, text, false);
		yield return StartCoroutine(ProgressPanelsV2.instance.popupPanel.GetComponent<PopupPanel>().waitOkListenerPressed());
		if (!ProgressPanelsV2.instance.popupCancelPress)
		{
			foxGuide.instance.foxGuideEventReceived(Loc.ID.button_menu, "0");
		}
		ProgressPanelsV2.instance.destroyPopup();
	}


}
