/*
 * Runs the level-up screen: show grants every unlock earned at the next player level (levels,
 * characters, helpers) and adds one card for each to availableLayouter, cloned from
 * availableTemplate. It then sets the level and ribbon texts and, last of all, raises and saves
 * the stored player level. Update plays a timed intro: the cloth slides down and reveals the cards
 * and gift, then the trumpets slide in and start their sound and animations. A fallback drops the
 * cloth after two seconds. Destroying the panel opens the free gift panel, which matches the gift
 * card that is always added.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUpPanel : MenuPanelBase {
	public RectTransform ribbon;
	public RectTransform cloth;
	public RectTransform leftTrumpets;
	public RectTransform rightTrumpets;
	public RectTransform shineRect;
	public RectTransform giftRect;
	public LocalizationUIElement playerLevelText;
	public RectTransform availableLayouter;
	public RectTransform availableTemplate;
	public RectTransform starGainedLayout;
	public RectTransform newText;

	// internal
	bool clothDown = false;
	/// <summary>
	/// Total seconds since init, not a per-frame delta, so each frame's step grows with elapsed
	/// time and the slides speed up as they go.
	/// </summary>
	float clothAnimTimer = 0.0f;

	/// <summary>
	/// Only the timer is reset here; clothDown keeps its field value of false.
	/// </summary>
	public override void init() {
		clothAnimTimer = 0.0f;
	}

	/// <summary>
	/// The unlock checks compare against level + 1 because the stored level is raised only by
	/// updatePlayerLevel at the end, so the cards show what the new level grants.
	/// </summary>
	public override void show () {
		ProgressPanelsV2.instance.setPreviousScreenSetupValue (transform, -1);
		checkAndUnlockLevels ();
		unlockCharacterDataSave (GlobalController.currentThemeIndexValue, GlobalController.currentLevelIndexValue);
		unlockHelperDataSave ();
		checkAvailableItems ();
		addAlwaysShownItem ();
		animatedMenuElement.showAnimated ();

		// Below the maximum, the panel shows the coming level and posts a level-up notification.
		// At the maximum, it shows the current level with a "max level" ribbon and posts no
		// notification.
		if (!GloFu.isMaxPlayerLevelReached (ScoreCounter.instance.playerLevel.level + 1)) {
			playerLevelText.text = (ScoreCounter.instance.playerLevel.level + 1).ToString ();
			NotificationEventDispatcher.instance.AddEventToNotificationEventList (Loc.ID.ui_level_up, transform, string.Empty);
			ribbon.GetChild(1).GetComponent<LocalizationUIElement> ().text = Loc.getString (Loc.ID.ui_challenge_completed);
		} else {
			playerLevelText.text = ScoreCounter.instance.playerLevel.level.ToString ();
			ribbon.GetChild(1).GetComponent<LocalizationUIElement> ().text = Loc.getString(Loc.ID.ui_max) + " " + Loc.getString (Loc.ID.ui_text_level);
		}
		// Must stay last, because every step above reads the level before it is raised.
		updatePlayerLevel();
	}

	protected override void closeMe() {
		
		// animation
		animatedMenuElement.hideAnimated ();

	}

	protected override void destroyed() {
		// The gift type is set before the gift panel loads, and this panel's arg is passed on to
		// it.
		OpenGiftPanel.giftType = GeneralConfigsAsset.GIFT_TYPE.FREE;
		MenuPanels.instance.loadPanelPrefab (Gval.MENUPANEL.OpenGiftPanel, false,
			MenuPanels.ActionOnLoadDone.InstantiateShowAnimated, arg);
	}

	protected override void setupInfo(string arg) {

	}

	void Update () {
		clothAnimTimer += Time.deltaTime;

		// bring down cloth
		if (!clothDown) {
			// While the cloth is above zero, each frame moves it and returns early, so the
			// trumpets wait until it has landed.
			if (cloth.offsetMin.y > 0.0f) {
				// For example, an offset of 300 with the timer at 0.2 gives 300 - 200 = 100. A
				// result below zero is clamped to 0.
				float newPos = cloth.offsetMin.y - (1000.0f * clothAnimTimer);
				if (newPos < 0.0f) {
					newPos = 0.0f;
					clothDown = true;
				}
				cloth.offsetMin = new Vector2 (cloth.offsetMin.x, newPos);
				// On the landing frame, this reveals the star layout, the "new" text, the card
				// layout, the shine and the gift, and starts the gift's scale animation with its
				// idle animation queued.
				if ((cloth.offsetMin.y <= 0.0f)) {
					clothDown = true;
					starGainedLayout.gameObject.SetActive (true);
					newText.gameObject.SetActive (true);
					availableLayouter.gameObject.SetActive (true);
					shineRect.gameObject.SetActive (true);
					giftRect.gameObject.SetActive (true);
					giftRect.GetComponent<Animation> ().Play ("TextScale");
					giftRect.GetComponent<Animation> ().PlayQueued ("Menu_Gift_Idle");
				}
				return;
			}
		}

		// Reached once the cloth is done, or when the cloth never started above zero.
		leftTrumpets.parent.gameObject.SetActive(true);
		if (leftTrumpets.offsetMin.x > 0.0f) {
			// The trumpets move at a tenth of the cloth's rate. With the timer at 1.0, left
			// offsetMin.x drops by 100 and right offsetMax.x rises by 100 in that frame.
			float newPos = leftTrumpets.offsetMin.x - (1000.0f * clothAnimTimer * 0.1f);
			leftTrumpets.offsetMin = new Vector2 (newPos, leftTrumpets.offsetMin.y);
			newPos = rightTrumpets.offsetMax.x + (1000.0f * clothAnimTimer * 0.1f);
			rightTrumpets.offsetMax = new Vector2 (newPos, rightTrumpets.offsetMax.y);
			// Returns on each frame until the left trumpet reaches zero. On the frame it arrives,
			// the sound and the four animations start once; after that this block is skipped.
			if (leftTrumpets.offsetMin.x > 0.0f)
				return;

			GloFu.playAudioInSpot (GlobalController.activeCamera.position,
				ResLoad.instance.returnAudioFile (ResLoad.SOUNDEFFCLIPS.menu_trumpets), 1.0f);
			
			leftTrumpets.GetChild(0).GetComponent<Animation> ().Play ();
			leftTrumpets.GetChild(0).GetComponent<Animation> ().PlayQueued ("TrumpetsUpperIdle");
			leftTrumpets.GetChild(1).GetComponent<Animation> ().Play ();
			leftTrumpets.GetChild(1).GetComponent<Animation> ().PlayQueued ("TrumpetsLowerIdle");
			rightTrumpets.GetChild(0).GetComponent<Animation> ().Play ();
			rightTrumpets.GetChild(0).GetComponent<Animation> ().PlayQueued ("TrumpetsUpperIdle");
			rightTrumpets.GetChild(1).GetComponent<Animation> ().Play ();
			rightTrumpets.GetChild(1).GetComponent<Animation> ().PlayQueued ("TrumpetsLowerIdle");
		}

		// bring down cloth after a time regardless
		if (!clothDown && clothAnimTimer > 2.0f) {
			cloth.offsetMin = new Vector2 (cloth.offsetMin.x, 0.0f);
			clothDown = true;
			newText.gameObject.SetActive (true);
			shineRect.gameObject.SetActive (true);
			giftRect.gameObject.SetActive (true);
			giftRect.GetComponent<Animation> ().Play ("TextScale");
			giftRect.GetComponent<Animation> ().PlayQueued ("Menu_Gift_Idle");
		}
	}

	/// <summary>
	/// The progression calls run only when the next level is within the maximum. At the maximum the
	/// stored level stays the same, and only the header, goals and settings are refreshed.
	/// </summary>
	void updatePlayerLevel() {
		// save
		if (!GloFu.isMaxPlayerLevelReached(ScoreCounter.instance.playerLevel.level + 1)) {
			ScoreCounter.instance.playerLevel.addPoints (3); // fill
			ScoreCounter.instance.playerLevel.update ();
			ScoreCounter.instance.playerLevel.update ();
			ScoreCounter.instance.playerLevel.update ();
			ScoreCounter.instance.playerLevel.levelUp (); // level up
		}
		// The header label is found by the fixed child path 5/0/0, so changing that hierarchy
		// breaks this line.
		ProgressPanelsV2.instance.MainHeaderIndicator.GetChild (5).GetChild (0).GetChild (0).GetComponent<LocalizationUIElement> ().text = ScoreCounter.instance.playerLevel.level.ToString ();

		ScoreCounter.instance.updateLevelGoalIndexes ();
		PacketHandlerEscape.instance.safetyCheckGoals ();

		// update settings
		Settings.setSettingUser (DatabaseEscape.KeyValueUser.claimedLevel, DataUtils.intToString(ScoreCounter.instance.playerLevel.level-1));


		// reset playsOnLevel
		ScoreCounter.instance.numPlaysOnLevel = 0;
		// The play counter is reset in memory and in the stored user settings together, and both
		// settings are then written by the async save.
		Settings.setSettingUser (DatabaseEscape.KeyValueUser.playsOnLevel, "0");

		Settings.saveSettingsUserAsync ();

		// Runs after the level is raised, so road blocks are checked against the new level.
		ResLoad.instance.checkRoadBlocks (ScoreCounter.instance.playerLevel.level);
	}

	/// <summary>
	/// Walks every level of every theme. A level qualifies when its unlock threshold is at most
	/// level + 1. Nothing is unlocked in multiplayer battle mode, and a card is added only when
	/// GloFu.unlockLevelDataSave returns true.
	/// </summary>
	void checkAndUnlockLevels() {
		ThemeInfo[] themeInfos = ResLoad.instance.themeInfos;
		int themeInfosLength = themeInfos.Length;
		for (int i = 0; i < themeInfosLength; ++i) {

			// iterate through levels
			ThemeInfo.LevelID[] levels = themeInfos[i].levels;
			int levelsNum = levels.Length;
			for (int j = 0; j < levelsNum; ++j) {
				if (levels[j].restrictionValues.unlock_challengesCompleted <= ScoreCounter.instance.playerLevel.level + 1) {
					bool doUnlock = true;
					// Levels of theme 0 skip the boss check. For other themes, the loop index is
					// cast straight to THEME, so the order of themeInfos must match the enum.
					if(i > 0) doUnlock = ChallengeUpdater.instance.checkBossLevelAlreadyCompleted((ThemeInfo.THEME)i);
					if(doUnlock && GlobalController.currentGameMode != GlobalController.GAMEMODE.GAMEMODE_MULTIPLAYER_BATTLE) {
						if (GloFu.unlockLevelDataSave(i, j)) {
							// instantiate reward holder
							RectTransform rTransform = Instantiate (availableTemplate, availableTemplate.position,
								availableTemplate.rotation);
							rTransform.SetParent (availableLayouter, false);
							rTransform.GetChild (0).GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Sprites/Menu/UI_MapIcon");
							rTransform.GetChild (1).GetComponent<LocalizationUIElement> ().text = ResLoad.instance.themeInfos[i].getLevelStageName(j);
							rTransform.gameObject.SetActive (true);
						}
					}
				}
			}
		}
	}

	void checkAvailableItems() {
		ResLoad.MapLevelChallengeSet myChallengeSet = ChallengeUpdater.instance.returnChallengeSet (GlobalController.currentThemeIndexValue, GlobalController.currentLevelIndexValue);
		// With challengeId above 6, the text reads "all challenges completed" and no card is
		// added. Otherwise one goals card is added.
		if (myChallengeSet.challengeId > 6) {
			newText.GetComponent<LocalizationUIElement> ().text = Loc.getString (Loc.ID.ui_text_all) + " " +
				Loc.getString (Loc.ID.ui_challenges) + " " + Loc.getString (Loc.ID.ui_text_completed);
			return;
		}
		newText.GetComponent<LocalizationUIElement> ().text = Loc.getString (Loc.ID.ui_text_new);

		// instantiate reward holder
		RectTransform rTransform = Instantiate(availableTemplate, availableTemplate.position,
			availableTemplate.rotation);
		rTransform.SetParent (availableLayouter, false);

		// unlock new goals
		int threeGoalsNum = ResLoad.instance.levelAchievements.achievements.Length / 3;
		if (ScoreCounter.instance.playerLevel.level >= threeGoalsNum) {
			rTransform.GetChild (0).GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Sprites/Goals/Goal_NewGoalsIcon");
			rTransform.GetChild(1).GetComponent<LocalizationUIElement> ().text = Loc.getString (Loc.ID.ui_text_maxplayerlevel);
			rTransform.gameObject.SetActive (true);
		} else {
			rTransform.GetChild (0).GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Sprites/Goals/Goal_NewGoalsIcon");
			rTransform.GetChild(1).GetComponent<LocalizationUIElement> ().text = Loc.getString (Loc.ID.ui_text_newgoals);
			rTransform.gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Delegates with updateDisplay set to true.
	/// </summary>
	void unlockCharacterDataSave(int themeIndex, int levelIndex) {
		unlockCharacterDataSave (themeIndex, levelIndex, true);
	}

	/// <summary>
	/// For each boost not yet unlocked, the first level with a nonzero threshold at most level + 1
	/// unlocks the whole boost. Setting unlocked makes the check at the top of the loop skip that
	/// boost's remaining levels.
	/// </summary>
	void unlockHelperDataSave() {
		BoostInfoAsset generalBoostInfo = null;
		generalBoostInfo = ResLoad.instance.generalBoostInfo;
		 
		int boostAmount = generalBoostInfo.boosts.Length;
		for (int i = 0; i < boostAmount; i++) {
			int boostsLevelAmt = generalBoostInfo.boosts [i].boostLevels.Length;
		
			for (int j = 0; j < boostsLevelAmt; j++) {
				
				if (generalBoostInfo.boosts[i].unlocked)
					continue;
				
				if (generalBoostInfo.boosts [i].boostLevels [j].restrictionValues.unlock_challengesCompleted <= ScoreCounter.instance.playerLevel.level + 1 &&  
					generalBoostInfo.boosts [i].boostLevels [j].restrictionValues.unlock_challengesCompleted != 0) {


					//instantiate reward holder
					RectTransform rTransform = Instantiate (availableTemplate, availableTemplate.position, availableTemplate.rotation);
					rTransform.SetParent (availableLayouter, false);
					rTransform.GetChild (0).GetComponent<Image> ().sprite = generalBoostInfo.boosts [i].boostLevels [j].icon;
					// The index j is zero-based, so the first level is labelled "Name 1".
					int boostLvl = j + 1;
					rTransform.GetChild (1).GetComponent<LocalizationUIElement> ().text = string.Format (Loc.getString (generalBoostInfo.boosts [i].boostName) + " {0}", boostLvl);
					rTransform.gameObject.SetActive (true);
					GloFu.unlockHelperDataSave (generalBoostInfo.boosts [i].myGlobalType, myTransform);
					generalBoostInfo.boosts [i].unlocked = true;
					// The boost gains 5 uses on the shared asset in memory, and the new total is
					// written to the database asynchronously under the current user ID.
					generalBoostInfo.boosts [i].usesLeft += 5;  // add 5 uses
					Database.Job job = DatabaseEscape.instance.updateBoostUsesLeft (Settings.instance.currentUserID, 0,
						generalBoostInfo.boosts [i].myGlobalType, generalBoostInfo.boosts [i].usesLeft);
					DatabaseEscape.instance.executeAsync (job);



				}
			}
		}
	}



	/// <summary>
	/// Considers only non-premium characters whose threshold is at most level + 1. A card is added
	/// only when GloFu.unlockCharacterDataSave returns true.
	/// </summary>
	void unlockCharacterDataSave(int themeIndex, int levelIndex, bool updateDisplay) {
		int characterAmt = ResLoad.instance.CharacterAssets.characters.Length;
		for (int i = 0; i < characterAmt; i++) {
			if (ResLoad.instance.CharacterAssets.characters [i].restrictionValues.unlock_challengesCompleted <= ScoreCounter.instance.playerLevel.level + 1 &&
				!ResLoad.instance.CharacterAssets.characters[i].restrictionValues.premiumCharacter) {
				if (GloFu.unlockCharacterDataSave (ResLoad.instance.CharacterAssets.characters [i].myType, transform)) {

					// intitalize unlocked character reference to character holder
					RectTransform rTransform = Instantiate (availableTemplate, availableTemplate.position, availableTemplate.rotation);
					rTransform.SetParent (availableLayouter, false);
					CharacterInfoAsset charInfo = ResLoad.instance.findCharacterInfoAsset (ResLoad.instance.CharacterAssets.characters [i].myType);
					rTransform.GetChild (0).GetComponent<Image> ().sprite = charInfo.characterBoost.boosts [0].getBoostIcon ();

					rTransform.GetChild (1).GetComponent<LocalizationUIElement> ().text = Loc.getString (charInfo.charNameId);
					rTransform.gameObject.SetActive (true);

					// if starting themeIndex, and levelIndex
					if ((int)charInfo.restrictionValues.themeRestriction - 1 == GlobalController.currentThemeIndexValue ||
						(charInfo.restrictionValues.themeRestriction == 0) ) {
						GlobalController.selectedCharacter = charInfo;
						if (!charInfo.restrictionValues.premiumCharacter) {
							ResLoad.instance.themeInfos [((int)charInfo.restrictionValues.themeRestriction - 1)].selectedThemeCharacter = GlobalController.selectedCharacter;
						} else {
							ResLoad.instance.themeInfos [GlobalController.currentThemeIndexValue].selectedThemeCharacter = GlobalController.selectedCharacter;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Single-level form of the card logic in checkAndUnlockLevels, without the threshold or boss
	/// checks.
	/// </summary>
	void unlockLevelDataSave(int themeIndex, int levelIndex) {
		if (GlobalController.currentGameMode != GlobalController.GAMEMODE.GAMEMODE_MULTIPLAYER_BATTLE && GloFu.unlockLevelDataSave (themeIndex, levelIndex)) {
			// instantiate reward holder
			RectTransform rTransform = Instantiate (availableTemplate, availableTemplate.position,
				availableTemplate.rotation);
			rTransform.SetParent (availableLayouter, false);
			rTransform.GetChild (0).GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Sprites/Menu/UI_MapIcon");
			rTransform.GetChild(1).GetComponent<LocalizationUIElement> ().text = ResLoad.instance.themeInfos[themeIndex].getLevelStageName(levelIndex);
			rTransform.gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Added on every show, matching the free gift panel that destroyed opens.
	/// </summary>
	void addAlwaysShownItem() {
		//instantiate reward holder
		RectTransform rTransform = Instantiate(availableTemplate, availableTemplate.position,
			availableTemplate.rotation);
		rTransform.SetParent (availableLayouter, false);
		rTransform.GetChild (0).GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Sprites/Menu/highscoremenu_reward_present_closed");
		rTransform.GetChild(1).GetComponent<LocalizationUIElement> ().text = Loc.getString (Loc.ID.ui_text_free_gift) + "!";
		rTransform.gameObject.SetActive (true);
	}

}
