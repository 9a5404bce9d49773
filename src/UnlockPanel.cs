/*
 * Confirmation panel for unlocking a character or level, buying an accessory, or upgrading a
 * character. Callers set the static setupType and the matching static data (charInfo, the theme
 * and level indices, accInfo) before the panel is shown. show then fills the texts through the
 * setup method for that type. unlock dispatches through the unlockHandlers table that init fills,
 * and cancel restores the selected character before closing. For accessories, the panel also
 * places a 3D model in front of the camera and spins it in Update. destroyed releases the
 * per-panel shade material.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UnlockPanel : MenuPanelBase
{
	public LocalizationUIElement header;
	public LocalizationUIElement objectName;
	public LocalizationUIElement okButtonText;
	public MouseDownMethodCall cancelButtonMouseDownMethodCall;
	public MouseDownMethodCall okayButtonMouseDownMethodCall;
	public Image koinImage;

	public Transform layoutter;//used in upgrade panel only, to determine the size of the containing layout.
	public Transform prefab_boostIndicator;//used in upgrade panel only
	public Transform prefab_arrow;//used in upgrade panel only

	/// <summary>
	/// Static, so the value chosen before opening persists into show and unlock.
	/// </summary>
	[NonSerialized] public static UnlockPanel.SetupType setupType;

	[NonSerialized] public static int currentThemeIndexUnlockPanel;
	[NonSerialized] public static int currentLevelIndexUnlockPanel;
	[NonSerialized] public static CharacterInfoAsset charInfo;
	[NonSerialized] public static CharacterInfoAsset previousCharacter;

	[NonSerialized] public static AccessoryManager.AccessoryInfo accInfo;

	delegate void DelUnlock();
	/// <summary>
	/// Indexed by (int)SetupType. init assigns only the Character, Level and UnlockAccessory slots.
	/// </summary>
	DelUnlock[] unlockHandlers = new DelUnlock[6];
	/// <summary>
	/// Starts from the level's costToUnlock and is reduced by completion of a matching level
	/// achievement.
	/// </summary>
	int levelUnlockPrice = 0;//price modified based on accumulated achievement completion points.
	Material shadeMaterial;

	public enum SetupType
	{
		Character,
		Level,
		UnlockBoost,
		UpgradeBoost,
		UpgradeCharacter,
		UnlockAccessory
	}

	public override void init()
	{
		unlockHandlers[(int)SetupType.Character] = unlock_character;
		unlockHandlers[(int)SetupType.Level] = unlock_level;
		unlockHandlers[(int)SetupType.UnlockAccessory] = unlock_accessory;
	}
	public override void show()
	{
		// The shade's material is copied once, so setting its color does not change the shared
		// material asset. destroyed frees the copy.
		Image shade = myTransform.GetChild(0).GetComponent<Image>();
		if (shadeMaterial == null)
		{
			shadeMaterial = new Material(shade.material);
			shade.material = shadeMaterial;
		}
		shade.material.SetColor("_Color", shade.color);


		// UnlockBoost and UpgradeBoost have no case, so show leaves the content as it is for them.
		switch (setupType)
		{
		case SetupType.Character:
			setupCharacter();
			break;
		case SetupType.Level:
			setupLevel();
			break;
		case SetupType.UpgradeCharacter:
			setupUpgradeCharacter();
			break;
		case SetupType.UnlockAccessory:
			setupAccessoryBuy();
			break;
		}
	}

	protected override void closeMe()
	{
		animatedMenuElement.hideAnimated();

		previousCharacter = null;
	}

	protected override void destroyed()
	{
		charInfo = null;
		if (shadeMaterial != null)
		{
			Destroy(shadeMaterial);
			shadeMaterial = null;
		}
	}

	protected override void setupInfo(string arg)
	{
		//ignore
	}

	public void setupCharacter()
	{
		updateHeaderText(Loc.ID.ui_confirm);
		// The price comes from GloFu.getPrice, which writes it into the ref variable from the
		// character's diamond and koin prices.
		objectName.GetComponent<LocalizationUIElement>().text = String.Format(Loc.getString(Loc.ID.ui_character_unlock_question), Loc.getString(charInfo.charNameId));
		int price = 0;
		GloFu.getPrice(charInfo.restrictionValues.priceDiamonds, charInfo.restrictionValues.priceKoins, ref price);
		okButtonText.GetComponent<LocalizationUIElement>().text = price.ToString();
		okayButtonMouseDownMethodCall.arg1 = String.Empty;
	}
	public void setupLevel()
	{
		updateHeaderText(Loc.ID.ui_confirm);
		string levelQuestion = Loc.getString(Loc.ID.ui_level_unlock_question);
		string colorString = UnityEngine.Color.white.ToString();
		string levelString = ResLoad.instance.themeInfos[currentThemeIndexUnlockPanel].getLevelStageName(currentLevelIndexUnlockPanel);
		objectName.GetComponent<LocalizationUIElement>().text = String.Format(levelQuestion, colorString, levelString);

		// If the player's level is below the level's requirement, the button shows the needed
		// level and its MouseDownMethodCall is disabled instead of showing a price.
		if (ResLoad.instance.themeInfos[currentThemeIndexUnlockPanel].levels[currentLevelIndexUnlockPanel].restrictionValues.playerLevel > ScoreCounter.instance.playerLevel.level)
		{
			okButtonText.GetComponent<LocalizationUIElement>().text = (String.Format("LVL {0}\n NEEDED",ResLoad.instance.themeInfos[currentThemeIndexUnlockPanel].levels[currentLevelIndexUnlockPanel].restrictionValues.playerLevel));
			okayButtonMouseDownMethodCall.enabled = false;
		}
		else
		{
			levelUnlockPrice = ResLoad.instance.themeInfos[currentThemeIndexUnlockPanel].levels[currentLevelIndexUnlockPanel].costToUnlock;
			for (int i = 0; i < ResLoad.instance.levelAchievements.achievements.Length; i++)
			{
				// Theme restriction values are one higher than the theme index. If several
				// achievements match, the last one in the array sets the price.
				if (((int)ResLoad.instance.levelAchievements.achievements[i].themeRestriction) == (currentThemeIndexUnlockPanel+1)
					&& ResLoad.instance.levelAchievements.achievements[i].levelRestriction == currentLevelIndexUnlockPanel)
				{
					// A completed achievement makes the level free. Otherwise the price is reduced
					// in proportion to the score. For example, cost 100, completionMax 10 and
					// score 4 give ceil(100 - 10 * 4) = 60.
					if (ResLoad.instance.levelAchievements.achievements[i].score >= ResLoad.instance.levelAchievements.achievements[i].completionMax)
						levelUnlockPrice = 0;
					else
						levelUnlockPrice = (int)Mathf.Ceil(ResLoad.instance.themeInfos[currentThemeIndexUnlockPanel].levels[currentLevelIndexUnlockPanel].costToUnlock - ((ResLoad.instance.themeInfos[currentThemeIndexUnlockPanel].levels[currentLevelIndexUnlockPanel].costToUnlock / ResLoad.instance.levelAchievements.achievements[i].completionMax) * ResLoad.instance.levelAchievements.achievements[i].score));
				}
			}
			okButtonText.GetComponent<LocalizationUIElement>().text = levelUnlockPrice.ToString();
			okayButtonMouseDownMethodCall.arg1 = String.Empty;
		}
	}

	public void setupUpgradeCharacter()
	{
		CharacterInfoAsset ci = charInfo;

		updateHeaderText(Loc.ID.ui_confirm);
		objectName.GetComponent<LocalizationUIElement>().text = Loc.getString(Loc.ID.button_upgrade) + " " + Loc.getString(ci.charNameId);
		// Shows the koin price of the first boost's next level, formatted by
		// DataUtils.intToString.
		okButtonText.GetComponent<LocalizationUIElement>().text = DataUtils.intToString(ci.characterBoost.boosts[0].nextLvl.restrictionValues.priceKoins);
		okayButtonMouseDownMethodCall.arg1 = "upgrade";
		addToLayout_arrow();
	}

	public void setupAccessoryBuy()
	{
		header.text = Loc.getString(Loc.ID.button_unlock);
		objectName.text = Loc.getString(accInfo.shopItems.shopItemID);
		okButtonText.GetComponent<LocalizationUIElement>().text = accInfo.shopItems.costAmount.ToString();

		// Both buttons keep x and z but have y scaled to 20% of its current world value.
		cancelButtonMouseDownMethodCall.GetComponent<RectTransform>().position = new Vector3(cancelButtonMouseDownMethodCall.GetComponent<RectTransform>().position.x, cancelButtonMouseDownMethodCall.GetComponent<RectTransform>().position.y * 0.2f, cancelButtonMouseDownMethodCall.GetComponent<RectTransform>().position.z);
		okayButtonMouseDownMethodCall.GetComponent<RectTransform>().position = new Vector3(okayButtonMouseDownMethodCall.GetComponent<RectTransform>().position.x, okayButtonMouseDownMethodCall.GetComponent<RectTransform>().position.y * 0.2f, okayButtonMouseDownMethodCall.GetComponent<RectTransform>().position.z);
		// The model is placed at the viewport center, 3.2 units from the camera, and the shine
		// effect later goes at 4 units, so the effect sits behind the model.
		Vector3 v3 = GlobalController.activeCamera.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0.5f,0.5f,3.2f));
		Transform accessoryVisual = UnityEngine.Object.Instantiate(accInfo.model, v3 , Quaternion.identity);
		// The root and its direct children are moved to the UI layer.
		accessoryVisual.gameObject.layer = LayerMask.NameToLayer("UI");
		for (int i = 0, lc = accessoryVisual.childCount; i < lc; i++)
		{
			accessoryVisual.GetChild(i).gameObject.layer = LayerMask.NameToLayer("UI");
		}
		// Tilts the model 10 degrees around X. Update then spins it around Y.
		accessoryVisual.rotation *= Quaternion.Euler(10f, 0f, 0f);
		accessoryVisual.SetParent(transform);

		rotatingObject = accessoryVisual;

		v3 = GlobalController.activeCamera.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 4f));
		Transform shineEffect = UnityEngine.Object.Instantiate(Resources.Load<Transform>("Prefabs/GeneralPrefabs/Effects/ShineEffect_Starshaped_hat_buy"), v3, Quaternion.identity);
		shineEffect.SetParent(transform);
		shineEffect.localScale = Vector3.one;
		shineEffect.gameObject.layer = LayerMask.NameToLayer("UI");
        
        koinImage.sprite = GloFu.getMenuImage(ResLoad.EMenuImages.UI_DiamondIcon);
	}

	/// <summary>
	/// Calls the handler for the current static setupType from the table filled in init.
	/// </summary>
	public void unlock()
	{
		(unlockHandlers[(int)setupType])();
	}

	// paid and unlocked, the character is chosen on the character select screen (which closes this panel);
	// without the price the payment has closed it and opened the shop
	void unlock_character()
	{
		// Whether the unlock succeeded is checked afterwards. Only an unlocked character switches
		// to the character select screen.
		ResLoad.instance.unlock_character(charInfo);
		if (GloFu.isCharacterUnlocked(charInfo.myType))
			ProgressPanelsV2.instance.changeMenuScreen((int)ProgressPanelsV2.MenuScreen.CharacterSelect, true);
	}

	void unlock_level()
	{
		GloFu.playAudioInSpot(GlobalController.activeCamera.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.menu_unlock_general), 1f);

		MenuPanels.instance.closePanel(Gval.MENUPANEL.UnlockPanel);
	}

	void unlock_accessory()
	{
		// Sound, save, diamond display update and the database unlock mark all happen only when
		// the diamond payment succeeds. The panel closes either way.
		if (ScoreCounter.instance.payWithDiamonds((int)accInfo.shopItems.costAmount))
		{
			GloFu.playAudioInSpot(GlobalController.activeCamera.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.menu_unlock_general), 1f);
			Settings.saveSettingsUserAsync();//so don't lose diamonds.
			ProgressPanelsV2.instance.updateDiamondValue();
			DatabaseEscape.instance.markAccessoryUnlocked(Settings.instance.currentUserID, accInfo.shopItems.shopItemID, true);
		}

		MenuPanels.instance.closePanel(Gval.MENUPANEL.UnlockPanel);
	}

	/// <summary>
	/// Reads the price from charInfo's restriction values. getPrice's return value decides between
	/// paying in diamonds or koins, and the payment result is returned.
	/// </summary>
	bool returnCanPayAndConsumeResources(int priceDiamonds, int priceKoins)
	{
		int price = 0;
		bool priceGoingToBeCalculatedInDiamonds = GloFu.getPrice(charInfo.restrictionValues.priceDiamonds, charInfo.restrictionValues.priceKoins, ref price);
		bool payed = false;

		if (priceGoingToBeCalculatedInDiamonds)
		{
			payed = ScoreCounter.instance.payWithDiamonds(price);
		}
		else
		{
			payed = ScoreCounter.instance.payWithKoins(price);
		}
		return payed;
	}

	/// <summary>
	/// The character change is undone before the panel closes. accInfo is then reset to a new
	/// default value.
	/// </summary>
	public void cancel()
	{
		//revert possibly changed character
		if (previousCharacter != null && GlobalController.selectedCharacter != previousCharacter)
		{
			GlobalController.selectedCharacter = previousCharacter;
		}

		close();

		accInfo = new AccessoryManager.AccessoryInfo();
	}

	/// <summary>
	/// Subtracts the amount and clamps at zero. For example, 50 coins minus 80 stores 0. The result
	/// is then saved and the coin display refreshed.
	/// </summary>
	void removeCoinsFromPlayer(long amount)
	{
		long coins = ScoreCounter.instance.playerCoins;
		coins -= amount;
		if (coins < 0)
			coins = 0;
		ScoreCounter.instance.playerCoins = coins;
		Settings.setSettingUser(DatabaseEscape.KeyValueUser.koins, ScoreCounter.instance.playerCoins.ToString());
		Settings.saveSettingsUserAsync();
		ProgressPanelsV2.instance.updateCoinValue();
	}

	/// <summary>
	/// Sets the localization id and refreshes, so the header text follows the current language.
	/// </summary>
	void updateHeaderText(Loc.ID id)
	{
		header.id = id;
		header.refresh(true);
	}

	/// <summary>
	/// Adds a copy of the arrow prefab to the layoutter group without keeping its world position.
	/// </summary>
	public void addToLayout_arrow()
	{
		Transform newBoost = Transform.Instantiate(prefab_arrow);
		newBoost.SetParent(layoutter, false);
		newBoost.gameObject.SetActive(true);
	}
	Transform rotatingObject;
	void Update()
	{
		if (rotatingObject != null)
		{
			// Spins the model at 20 degrees per second around Y, independent of frame rate.
			rotatingObject.rotation *= Quaternion.Euler(0f, Time.deltaTime * 20f, 0f);
		}
	}
}
