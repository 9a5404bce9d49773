/*
 * Drives the main menu: switches between numbered menu screens, keeps the header's coin, diamond,
 * energy and level readouts in step with ScoreCounter, builds the rotating character display,
 * starts levels, and shows popups, floating text and blurred backgrounds. Awake stores the single
 * instance in the static instance field, and other code reaches it there. Screen changes go
 * through changeMenuScreen, which hides allHideableElements, runs setup for the chosen MenuScreen
 * value, then shows the menuScreens entry at the new index; selectedMenuScreenIndex and
 * previousMenuScreen hold the shared navigation state. Start shows the first screen through
 * changeMenuScreenWhilePaused. Unlock checks that need the database wait until it reports it is
 * loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityStandardAssets.ImageEffects;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

using Random = UnityEngine.Random;

public class ProgressPanelsV2 : MonoBehaviour
{
	
	// variables
	private const int maxBlurPasses = 20;
	/// <summary>
	/// Assigned in Awake with no check, so the last ProgressPanelsV2 to wake is the one every
	/// static caller uses.
	/// </summary>
	public static ProgressPanelsV2 instance;

	[Tooltip("panel on top of screen. Think currency icons")]
	public Transform MainHeaderIndicator;

	[Header("* Left side Map screen buttons *")]
	public Transform ButtonMap_Multiplayer;
	public Transform ButtonMap_UpgradeCharacter;
	public Transform ButtonMap_secondaryboostbutton;
	public Transform ButtonMap_AccessorysButton;

	[Header("* The rest... *")]
	public AnimatedMenu[] menuScreens;
	/// <summary>
	/// Hidden before each screen change so only the new screen's elements end up visible.
	/// </summary>
	public AnimatedMenu allHideableElements;
	public Transform characterHolder;
	/// <summary>
	/// Two background quads that slideBackgroundImage swaps between; activeBackgroundImageIndex
	/// picks the one whose material texture is set when a screen changes.
	/// </summary>
	public AnimatedMenuElement[] backgroundImages;
	public RectTransform characterSelect;
	public SelectObjectsPanel SelectObjectsPanel;
	public InfoView infoView;
	public LocalizationUIElement challengeStarCountHeader;
	/// <summary>
	/// Expected layout: child 0 has the rotating ground at child 0/0 and the character holder at
	/// child 0/1, and the spawned character is child 0 of that holder.
	/// </summary>
	public Transform characterDisplay;
	public Material grayscaleMaterial;
	public LocalizationUIElement levelUnlockCostText;
	public LocalizationUIElement characterUnlockCostText;
	public RectTransform facebookPanel;
	public RectTransform twitterPanel;
	public TableMap tableMap;
	public Settings settingsPanel;
	public RectTransform floatingTextHolder;
	public RectTransform FeedView;

	[System.NonSerialized]
	public int selectedThemeIndex;
	
	[System.NonSerialized]
	public int selectedLevelIndex;
	
	[System.NonSerialized]
	public int selectedCharacterIndex;
	
	[System.NonSerialized]
	public int selectedMenuScreenIndex;
	
	[System.NonSerialized]
	public RenderTexture renderTextureResults;
	
	[System.NonSerialized]
	public RenderTexture renderTextureLastDeath;
	
	[System.NonSerialized]
	public RenderTexture renderTexturePolaroid;

	[System.NonSerialized]
	public List<ThemeInfo.Challenge> latestCompletedChallenges;
	
	[System.NonSerialized]
	public List<Sprite> starSprites;
	
	[System.NonSerialized]
    public int earnedLevelStars;

	[System.NonSerialized]
    public int previousMenuScreen;
    
    [System.NonSerialized]
    public bool animating;
    
    [System.NonSerialized]
    public int activeBackgroundImageIndex;
    
    [System.NonSerialized]
    Material blurMaterial;

	public Shader blurShader;
    
    [System.NonSerialized]
    private RenderTexture renderTexture1;

    [System.NonSerialized]
    private RenderTexture renderTexture2;

	[System.NonSerialized]
	public int blurPassesDone;
	
	public LocalizationUIElement betaText;
	public RectTransform popupPanelPrefab;
	
	[System.NonSerialized]
	public RectTransform popupPanel;
	
	[System.NonSerialized]
	public bool popupCancelPress;
	
	[System.NonSerialized]
	public bool changeMenuScreenWhilePausedEnabled;
	
	/// <summary>
	/// Second half of the two-frame handshake in Update: the first frame sets it, and the next
	/// frame acts on it and clears both flags.
	/// </summary>
	[System.NonSerialized]
	public bool changeMenuScreenWhilePausedEnabled_NEXTFRAME;
	
	[System.NonSerialized]
	public bool changingToCharacterDisplayMenuScreen;
	
	[System.NonSerialized]
	public int menuScreenIndexWhilePaused;
    
	/// <summary>
	/// Holds a mode string; the code here only initialises it to "c".
	/// </summary>
	[System.NonSerialized]
	public string SelectionPanelFromLevelOrGoalView = "c"; //SelectionPanelBeginningMode
	//set to "c" ask by this frame, when the selection panle is shown.
    
    [System.NonSerialized]
    public int previousScreenSetupValue = -1;

    // time before currency will be set to the corect value
    [System.NonSerialized]
    public int blockCurrencyUpdateTime;

    [System.NonSerialized]
    private int lastTarget = 1;
    /// <summary>
    /// Transforms currently animating, kept free of duplicates by instance ID through
    /// addElementFromAnimatingToList and removeElementFromAnimatingToList.
    /// </summary>
    public List<Transform> elementsAnimating = new List<Transform>();

    /// <summary>
    /// Counts frames in Update; every 61st frame triggers the energy refresh and the character save
    /// check.
    /// </summary>
    private int frameCounter;
    /// <summary>
    /// Animator of the character last spawned by updateCharacterDisplay. Update sets its layer 1
    /// weight to zero once, then sets layerWeightIsSet.
    /// </summary>
    private Animator debugAnim;
    private bool layerWeightIsSet;
    /// <summary>
    /// Seconds that ignoreApplicationPause has been non-zero. Update clears the flag once this
    /// passes 10 seconds.
    /// </summary>
    private float timeIgnoreApplicationPauseOn;

    [System.NonSerialized]
    public byte ignoreApplicationPause;

	private float floatingTextInterval = 1f;
	[System.NonSerialized]
	public Transform floatingText;


    /// <summary>
    /// Reads selectedMenuScreenIndex as the enum, so any code that writes the index changes this
    /// too.
    /// </summary>
    public MenuScreen currentMenuScreen{
	    get{ return (MenuScreen)selectedMenuScreenIndex; }
    }

    // Menu screens
    public enum MenuScreen
    {
		LevelSelect,       // = 0
		CharacterSelect,   // = 1
		ShowSettings,      // = 2
		HideSettings,      // = 3
		LevelLocked,       // = 4
		CharacterLocked,   // = 5
		Highscore,         // = 6
		GameOver,          // = 7
		Paused,            // = 8
		BoostInfo,         // = 9
		SlotMachine,       // = 10
		LevelSelectBackup, // = 11
		StartScreen,       // = 12
		Cartoon,           // = 13
		Credits,           // = 14
		Achievements,      // = 15
		Game,              // = 16
		Profile,           // = 17
		Shop,              // = 18
		AccessoryPanel,    // = 19
		CharacterSelectLevelUp,// = 20
		MultiPlayerEndPanel,// = 21
		PlatformDisplay, // = 22
		SelectionScreen,  //23
		COUNT
    }

    /// <summary>
    /// Registers the singleton, preloads star sprites, hides feature-gated buttons, and runs
    /// DatabaseIsDoneEvent either now or once the database signals it has loaded.
    /// </summary>
    void Awake()
    {

		if (instance != null)
		{
		}

		instance = this;

		// pre-load stars sprites
		starSprites = new List<Sprite>(6);
		for (int i=0; i<6; ++i)
		{
			Sprite sprite = Resources.Load<Sprite>("Sprites/Menu/UI_STARS_" + i);
			starSprites.Add(sprite);
		}


		latestCompletedChallenges = new List<ThemeInfo.Challenge>(); 
		betaText.GetComponent<LocalizationUIElement>().text = (string.Format("CLOSED BETA {0}", Application.version));
		// The second assignment replaces the first, so the version text is not what ends up
		// displayed.
		betaText.GetComponent<LocalizationUIElement>().text = (string.Format(""));

		floatingText = null;
		checkFeaturesEnabled();



		// When the database has not loaded yet, DatabaseIsDoneEvent waits for the event; otherwise
		// it runs at once, so the unlock checks run exactly once in either case.
		if (!DatabaseEscape.instance.databaseIsLoaded) {
			DatabaseDoneSender.DatabaseIsDoneEvent += new DatabaseDoneSender.DatabaseDoneDelegate(DatabaseIsDoneEvent);
		} else {
			DatabaseIsDoneEvent();
		}

    }
    
    /// should be called last when the database is done inserting changed data, to apply the changes...
    public void DatabaseIsDoneEvent()
    {
	    GloFu.setCharacterInfoAssetUnlock(Gval.GLOBALTYPE.Character_Bear);
		instance.MainHeaderIndicator.GetChild(5).GetChild(0).GetChild(0).GetComponent<LocalizationUIElement>().text = ScoreCounter.instance.playerLevel.level.ToString(); //set in main menu.

		ChallengeUpdater.instance.LEGACY_checkAllCharactersForProgressHasBeenUnlocked();

		ChallengeUpdater.instance.LEGACY_checkAllHelpersForProgressHasBeenUnlocked();

		DatabaseEscape.instance.markAccessoryUnlocked(Settings.instance.currentUserID, Loc.ID.hat_cube1, true);
		
		// A delegate built from the same method and target compares equal, so this removes the one
		// added in Awake, and a later database event will not call it again.
		DatabaseDoneSender.DatabaseIsDoneEvent -= new DatabaseDoneSender.DatabaseDoneDelegate(DatabaseIsDoneEvent);
		
	ChallengeUpdater.instance.checkAndUnlockLevels();
    }

    /// <summary>
    /// Only the int is stored; caller is not used.
    /// </summary>
    public void setPreviousScreenSetupValue(Transform caller, int previousScreenSetupValue)
    {
		this.previousScreenSetupValue = previousScreenSetupValue;
	}

    public void showPreviousMenuScreen()
    {
        // Forced, so it also runs when previousMenuScreen equals the current screen or an
        // animation is in progress.
        changeMenuScreen(previousMenuScreen,true);
    }

    public void pauseButtonClick()
    {
        MainMenu.instance.setDarkenEnabled(false);
        Gval.mainContScript.changePauseState();
    }
    
    public void openBuyMenuToBuyCoins()
    {
		// Sets the theme background and hides every hideable element at once, so the shop
		// transition does not show the character carousel. The change is not forced, so a call
		// made while already on Shop does nothing.
		backgroundImages[activeBackgroundImageIndex].GetComponent<MeshRenderer>().material.mainTexture = ResLoad.instance.themeInfos[instance.selectedThemeIndex].returnMainBackgroundImage();
		allHideableElements.hideAllImmediate(); // fix bug where character carousslell showed durring transition
        instance.changeMenuScreen((int)MenuScreen.Shop);
    }

	/// <summary>
	/// Casts the arguments as given, with no index offset, and looks the pair up in the unlocked
	/// level list. Pass the theme enum value and the level ID, not zero-based indices.
	/// </summary>
	public static bool isLevelUnlocked(int themeId, int levelId)
	{
		return DatabaseEscape.instance.listUnlockedLevels.Contains(new KeyValuePair<ThemeInfo.THEME, short>((ThemeInfo.THEME)themeId, (short)levelId));
	}
    
    /// <summary>
    /// Does not unlock anything; it shows an info popup naming the level and the player level it
    /// needs. For example, levelIndex 2 is formatted as level 3 into the theme's name string,
    /// followed by the unlock-at line with the level from restrictionValues.
    /// </summary>
    public void unlockLevel(int themeIndex, int levelIndex)
    {
		int playerLevelNeeded = ResLoad.instance.themeInfos[themeIndex].levels[levelIndex].restrictionValues.playerLevel;
		string levelString = string.Format(Loc.getString(ResLoad.instance.themeInfos[themeIndex].themeName), (levelIndex + 1));
        string boostStr = levelString + "\n "+ string.Format(Loc.getString(Loc.ID.ui_text_unlocksat), playerLevelNeeded);
        showPopup(PopupPanel.POPUPTYPE.INFO, boostStr, true);
    }
    
    /// <summary>
    /// Fills the static UnlockPanel fields before opening the panel, because the panel reads them
    /// when it shows. Hiding characterDisplay lasts only until Update sees CharacterSelect with the
    /// display inactive and shows it again.
    /// </summary>
    public void unlockCharacter()
    {
	    UnlockPanel.setupType = UnlockPanel.SetupType.Character;
		UnlockPanel.charInfo = GlobalController.selectedCharacter;
        MenuPanels.instance.showPanelAsync(Gval.MENUPANEL.UnlockPanel);
        
        characterDisplay.gameObject.SetActive(false);
    }

	/// <summary>
	/// Started from Update through the changeMenuScreenWhilePaused handshake. It loads scene build
	/// index 1 in place of the current scene, keeps the loading panel up for one second of scaled
	/// time, then shows the requested screen and clears changingToCharacterDisplayMenuScreen.
	/// </summary>
	IEnumerator loadCharacterDisplayScene(int index)
	{

		SceneManager.LoadScene(1);
		showLoadingView(true);
		yield return new WaitForSeconds(1f);
		showLoadingView(false);
		changeMenuScreenWhilePaused(index);
		changingToCharacterDisplayMenuScreen = false;
	}

	/// <summary>
	/// Shows a screen immediately, with no animation and without the same-screen or animating guard
	/// that changeMenuScreen has. It restores time scale 1 first so the following UI work is not
	/// frozen by a paused game.
	/// </summary>
	public void changeMenuScreenWhilePaused(int index)
	{
		Time.timeScale = 1;
		MainMenu.instance.setDarkenEnabled(false);
		MenuPanels.instance.closeAllPanels();
		if (index == (int)MenuScreen.StartScreen)
			MenuPanels.instance.showPanelAsync(Gval.MENUPANEL.StartScreen);
		MainMenu.instance.showUI();
		allHideableElements.hideAllImmediate();
		menuScreens[index].showAllImmediate();
		selectedMenuScreenIndex = index;
		// Index 1 is CharacterSelect: it turns on the character display camera with a 60-degree
		// field of view.
		if (index == 1)
		{
			infoView.showInfos(MenuScreen.CharacterSelect);
			MainMenu.instance.characterDisplayCamera.gameObject.SetActive(true);
			MainMenu.instance.characterDisplayCamera.GetComponent<Camera>().fieldOfView = 60;
		}
		if (index == (int)MenuScreen.ShowSettings)
		{
			settingsPanel.refresh();
		}
		if (index == (int)MenuScreen.LevelSelect)
		{
			changeMenuHeaderText("", Color.white);
			GlobalController.setActiveCamera(GlobalController.CAMERASETTING.MAINMENU);

			/// The current logic with show/hidding each tile in FeedView
			///causes issues if we only hide the current feedView and then shows the other feed again.
			if (FeedView.gameObject.activeInHierarchy) {
		    FeedView feedView = FeedView.GetComponent<FeedView>();
				if (feedView != null) {
					feedView.tryShowFeed();
				}
			}
			else {
				FeedView.gameObject.SetActive(true);
			}
		}
		// Notifications and header indicators are refreshed after the screen and index are set,
		// because checkMainHeaderIndicator reads currentMenuScreen.
		checkShowNotifications();
		checkMainHeaderIndicator();
	}

    /// <summary>
    /// Non-forced change: it returns without acting if index is already the current screen or an
    /// animation is running.
    /// </summary>
    public void changeMenuScreen(int index)
    {
	    changeMenuScreen(index, false);
	    
    }

	/// <summary>
	/// Central screen switch. It checks notifications, may flush heatmap clicks, closes panels,
	/// hides the old elements, runs per-screen setup that may choose a different screen, such as
	/// CharacterLocked, shows menuScreens at the final selectedMenuScreenIndex, then resets the
	/// camera and header. Only calls with force set get past the guard when the target is already
	/// current.
	/// </summary>
	public void changeMenuScreen(int index, bool force)
	{

		checkShowNotifications();
		// This is a cool spot to check if we have HeatmapClicks saved and ready to be pushed to the server, not busy with anything else, and we have a connection.
		if (Settings.instance.features.network && ScoreCounter.instance.heatmapSenderClicks.count >= 25 && PacketHandlerEscape.instance.canSendPackets()) {
			ScoreCounter.instance.heatmapSenderClicks.sendToServer(1);
		}
			


		MainMenu.instance.setDarkenEnabled(false);
        
		if (!force)
		{
			if (index == selectedMenuScreenIndex || animating)
			{
				return; // quick fix glue
			}
		}
        
        MenuPanels.instance.closeAllPanels();
        if (index == (int)MenuScreen.StartScreen)
            MenuPanels.instance.showPanelAsync(Gval.MENUPANEL.StartScreen);
        // A time scale under 0.1 means the game is paused or frozen. Animated hides would not
        // advance then, so elements are hidden immediately.
        if (Time.timeScale < 0.1f)
		{
        	allHideableElements.hideAllImmediate(true);
        } else {
            allHideableElements.hideAllAnimated();
        }
		// Leaving GameOver refreshes the coin header, which also posts the coin difference as a
		// notification.
		if (selectedMenuScreenIndex == ((int)MenuScreen.GameOver)) {
			updateCoinValue();
		}
		if (index == ((int)MenuScreen.Credits))
		{
			backgroundImages[activeBackgroundImageIndex].GetComponent<MeshRenderer>().material.mainTexture = ResLoad.instance.themeInfos[instance.selectedThemeIndex].returnMainBackgroundImage();
		}
		
		// Index 0 is LevelSelect.
		if (index == 0) {////////level select
			instance.previousScreenSetupValue = 3;

		changeMenuHeaderText("", Color.white);
			/// The current logic with show/hidding each tile in FeedView
			///causes issues if we only hide the current feedView and then shows the other feed again.
			if (FeedView.gameObject.activeInHierarchy) {
			FeedView feedView = FeedView.GetComponent<FeedView>();
				if (feedView != null) {
					feedView.tryShowFeed();
				}
			}
			else {
				FeedView.gameObject.SetActive(true);
			}
		}
		
		// Index 8 is Paused: everything is hidden immediately, whatever the time scale.
		if (index == 8) {
		    allHideableElements.hideAllImmediate();
		}
		
		// Index 1 is CharacterSelect. It switches to normal game mode, updates goal indexes and
		// captions the header with the current level in its theme color, where color lookup uses
		// theme index plus one.
		if (index == 1) {////// selection level panel
			instance.setPreviousScreenSetupValue(transform, 2);
			GlobalController.currentGameMode = GlobalController.GAMEMODE.GAMEMODE_NORMAL;
			GloFu.setGameModeBetweenNormalAndSingleRunAndBossFight();
			ScoreCounter.instance.updateLevelGoalIndexes();
			changeMenuHeaderText(string.Format(Loc.getString(ResLoad.instance.themeInfos[GlobalController.currentThemeIndexValue].themeName), (GlobalController.currentLevelIndexValue + 1)),
				ResLoad.instance.generalConfigsAsset.returnThemeColor((ThemeInfo.THEME)(GlobalController.currentThemeIndexValue + 1)));

			// If there is no selected character, or it is locked, the theme's first character is
			// selected. If that one is also locked, the next check sends the player to
			// CharacterLocked.
			if(GlobalController.selectedCharacter == null || !DatabaseEscape.instance.listUnlockedCharacters.Contains(GlobalController.selectedCharacter.myType))
			{
				GlobalController.selectedCharacter = ResLoad.instance.themeInfos[instance.selectedThemeIndex].characters[0];
			}

			MainMenu.instance.characterDisplayCamera.gameObject.SetActive(true);
			MainMenu.instance.characterDisplayCamera.GetComponent<Camera>().fieldOfView = 60;


			if (DatabaseEscape.instance.listUnlockedCharacters.Contains(GlobalController.selectedCharacter.myType))
			{
				selectedMenuScreenIndex = index;

			}
			else
			{
				selectedMenuScreenIndex = (int)MenuScreen.CharacterLocked;
				int price = 0; // the locked screen shows the character's price, as LevelLocked shows the level's
				// getPrice fills price by reference from the diamond and coin prices. The result
				// is shown as the unlock cost.
				GloFu.getPrice(GlobalController.selectedCharacter.restrictionValues.priceDiamonds, GlobalController.selectedCharacter.restrictionValues.priceKoins, ref price);
				characterUnlockCostText.text = price.ToString();
			}
			
			SelectObjectsPanel.infoButton.sprite = GloFu.getMenuImage(ResLoad.EMenuImages.UI_BUTTON_GoalInfo);

		}else if(index == (int)MenuScreen.PlatformDisplay)
		{
			selectedMenuScreenIndex = (int)MenuScreen.PlatformDisplay;
			previousMenuScreen = selectedMenuScreenIndex;
			allHideableElements.hideAllImmediate(); // the loadout clears the character holder when it hides: hide it before the platform shows its character
			// Builds the display for the character chosen for upgrading after the hide, so the
			// hide cannot clear the new character.
			updateCharacterDisplay(true, false,GlobalController.updgradeCharacter);
		}else if (index == (int)MenuScreen.SelectionScreen) {
			selectedMenuScreenIndex = (int)MenuScreen.SelectionScreen;
			previousMenuScreen = selectedMenuScreenIndex;
		
		} else if (index == (int)MenuScreen.ShowSettings||index == (int)MenuScreen.Highscore||index == (int)MenuScreen.Profile || index == (int) MenuScreen.Shop || index == (int)MenuScreen.Profile) {
			previousMenuScreen = selectedMenuScreenIndex;
		    if(index == (int)MenuScreen.Shop || index == (int)MenuScreen.Profile)
		    {
		        // Coming from GameOver, back is sent to CharacterSelect instead, so
		        // showPreviousMenuScreen from the shop or profile does not reopen the finished
		        // run's results.
		        if (previousMenuScreen == (int)MenuScreen.GameOver)
		        {
		            previousMenuScreen = (int)MenuScreen.CharacterSelect;
		        }
		    }

			selectedMenuScreenIndex = index;
			backgroundImages[activeBackgroundImageIndex].GetComponent<MeshRenderer>().material.mainTexture = ResLoad.instance.themeInfos[instance.selectedThemeIndex].returnMainBackgroundImage();
			if(index == (int)MenuScreen.Highscore)
			{
				allHideableElements.hideAllImmediate();
				// Theme and level are sent one-based: selectedThemeIndex 0 and selectedLevelIndex
				// 2 request theme value 1, level 3.
				PacketHandlerEscape.instance.sendGetHighscores((ThemeInfo.THEME)(selectedThemeIndex + 1), (short)(selectedLevelIndex + 1), 0);
    		    
			} else if(index == (int)MenuScreen.ShowSettings) {
				settingsPanel.refresh();
			}

        }else if (index == (int) MenuScreen.GameOver)//// game over screen
		{
		    allHideableElements.hideAllImmediate();

			selectedMenuScreenIndex = index;
			allHideableElements.hideAllImmediate();
			// The run results play out in a coroutine, so this method returns before the challenge
			// panel is accepted.
			StartCoroutine(showRunResults(ScoreCounter.instance.isChallengeCompleted()));
			
		    if(renderTextureLastDeath != null)
		    {

				backgroundImages[activeBackgroundImageIndex].GetComponent<MeshRenderer>().material.mainTexture = ResLoad.instance.themeInfos[instance.selectedThemeIndex].returnMainBackgroundImage();
		    }
		    
		} else if (index == (int)MenuScreen.MultiPlayerEndPanel) { // the battle's result
			selectedMenuScreenIndex = index;
			MenuPanels.instance.showPanelAsync(Gval.MENUPANEL.MultiPlayerEndPanel);
		} else {
	        selectedMenuScreenIndex = index;
	    }
	    // A forced Paused change and any change at a time scale under 0.1 show the new screen
	    // immediately; otherwise it animates in.
	    if (index == (int)MenuScreen.Paused && force)
	    {
	        menuScreens[selectedMenuScreenIndex].showAllImmediate();

		} else if (Time.timeScale < 0.1f) {
	        menuScreens[selectedMenuScreenIndex].showAllImmediate();
	    } else {
		    menuScreens[selectedMenuScreenIndex].showAllAnimated();
	    }

	    // This tests the requested index, not selectedMenuScreenIndex. A CharacterSelect request
	    // redirected to CharacterLocked above still gets the CharacterSelect infos here.
	    if (index == 1 || index == 5) {

			backgroundImages[activeBackgroundImageIndex].GetComponent<MeshRenderer>().material.mainTexture = ResLoad.instance.themeInfos[instance.selectedThemeIndex].returnMainBackgroundImage();
	        if (index == (int) MenuScreen.CharacterSelect)
	        {
	            infoView.showInfos(MenuScreen.CharacterSelect);
	        }
	        else if (index == (int) MenuScreen.CharacterLocked)
	        {
	            infoView.showInfos(MenuScreen.CharacterLocked);
	        }
	    }
		GlobalController.setActiveCamera(GlobalController.CAMERASETTING.MAINMENU);

		checkMainHeaderIndicator();
	}

	// the results of a run on the game over screen: the game over panel, the challenges the run completed
	// (until accepted), then the level up when the run passed all its goals
	IEnumerator showRunResults(bool levelUp)
	{
		MenuPanels.instance.showPanelAsync(Gval.MENUPANEL.GameOverPanel);
		if (latestCompletedChallenges.Count > 0)
		{
			MenuPanels.instance.showPanelAsync(Gval.MENUPANEL.ChallengeCompleted);
			// showPanelAsync may finish on a later frame, so the loop yields until getInstance
			// returns the panel or the panel stops loading.
			while (MenuPanels.instance.isPanelActiveOrLoading(Gval.MENUPANEL.ChallengeCompleted) && MenuPanels.instance.getInstance(Gval.MENUPANEL.ChallengeCompleted) == null)
				yield return null;
			ChallengeDonePanel challengeDone = (ChallengeDonePanel)MenuPanels.instance.getInstance(Gval.MENUPANEL.ChallengeCompleted);
			if (challengeDone != null)
				yield return challengeDone.waitAcceptListenerPressed();
			MenuPanels.instance.closePanel(Gval.MENUPANEL.ChallengeCompleted);
		}
		if (levelUp && currentMenuScreen == MenuScreen.GameOver)
			MenuPanels.instance.showPanelAsync(Gval.MENUPANEL.LevelUpPanel);
	}

	/// <summary>
	/// Polls each frame until the element's animation ends, then starts the blur, so the blur is
	/// not built from a frame that is still moving.
	/// </summary>
	IEnumerator blurWhenAnimDone(AnimatedMenuElement elem, Texture source, Material target)
	{
        while (elem.animating)
        {
            yield return null;
        }
		StartCoroutine(startBlur(source, target));
	}
	
	/// <summary>
	/// A premium character uses the current theme's background; any other uses the background of
	/// the theme that the upgrade character is restricted to.
	/// </summary>
	public void changeBackgroundImage(bool premiumCharacter)
	{
	    	if(premiumCharacter)
		{
	            backgroundImages[activeBackgroundImageIndex].GetComponent<MeshRenderer>().material.mainTexture = ResLoad.instance.themeInfos[GlobalController.currentThemeIndexValue].returnMainBackgroundImage();

		} else {
	            backgroundImages[activeBackgroundImageIndex].GetComponent<MeshRenderer>().material.mainTexture = ResLoad.instance.findThemeInfoAsset(GlobalController.updgradeCharacter.restrictionValues.themeRestriction).returnMainBackgroundImage();

		}
		
	}
    
    /// <summary>
    /// Replaces the ground model under the rotating part of characterDisplay with the prefab for
    /// index; returnCharacterDisplayModel maps only 0 to 3 and 555.
    /// </summary>
    public void updateRotatingDisplay(int index)
    {
		Transform tmp = characterDisplay.GetChild(0); // "Ground-Rotate"...
        Transform groundRotate = tmp.GetChild(0);
        GloFu.destroyChildren(groundRotate);
		Transform o = returnCharacterDisplayModel(index);
        Transform obj = Instantiate(o, Vector3.zero, o.rotation);
        obj.SetParent(groundRotate, false);
    }


	/// <summary>
	/// Clears holder, then places the boost model at positionObj facing Y 200, on the Player layer,
	/// parented to positionObj, with its scale multiplied by size. Returns the new object, or null
	/// when boostInfo is null.
	/// </summary>
	public Transform updateHelperDisplay(Transform holder, BoostInfoAsset.Boost boostInfo, float size, Transform positionObj)
	{
		GloFu.destroyChildren(holder);

		if(boostInfo != null)
		{
		Transform boostObj = Instantiate(boostInfo.curr.boostModel, positionObj.position, Quaternion.Euler(0, 200, 0));
		boostObj.gameObject.layer= (LayerMask.NameToLayer("Player"));
		boostObj.SetParent(positionObj);
		GloFu.changeAllObjectLayernamesBasedOnRenderComponent(boostObj,"Player");
            GloFu.StripDownPrefab(boostObj);
		boostObj.localScale = ( boostObj.localScale * size);
		
		return boostObj;
		}
		return null;
	}
	
    /// <summary>
    /// Rebuilds the character display from the theme's ground model. With a null asset the holder
    /// is left empty and the method returns before updating the notification argument. With
    /// destroyCharacter true the holder stays empty but the notification still gets the character
    /// type.
    /// </summary>
    public void updateCharacterDisplay(bool destroyDisplay, bool destroyCharacter, CharacterInfoAsset characterInfoAsset)
    {
		MainMenu.instance.characterDisplayCamera.gameObject.SetActive(true);
		MainMenu.instance.characterDisplayCamera.GetComponent<Camera>().fieldOfView = 60;
		
        Transform characterHolder = characterDisplay.GetChild(0).GetChild(1);
        updateRotatingDisplay(selectedThemeIndex);
	    GloFu.destroyChildren(characterHolder);
	    
	    if(characterInfoAsset == null)
	    {
	        return;
	    }
	    
        if (!destroyCharacter)
        {
            Transform charObj = Instantiate(characterInfoAsset.myPrefab, characterHolder.position, Quaternion.Euler(0, 215, 0));
            Animator anim = charObj.GetComponent<Animator>();
            debugAnim = charObj.GetComponent<Animator>();
            // Layer 1 weight is zeroed now, and layerWeightIsSet is cleared so Update zeroes it
            // once more on a later frame.
            if (anim.layerCount > 1)
            {
                anim.SetLayerWeight(1, 0);
                layerWeightIsSet = false;
            }
            anim.SetBool("idle",true);
            // The menu copy has its controller disabled and is untagged, so it does not act as the
            // playable character.
            charObj.GetComponent<MainCharacterController>().enabled = false;
            charObj.SetParent(characterHolder, true);
            charObj.GetChild(0).gameObject.layer = (LayerMask.NameToLayer("Player"));
            charObj.gameObject.tag = "Untagged";

            // An accessory whose slot is NONE unequips everything; any other accessory is equipped
            // on the new model.
            if (GlobalController.currentAccessory.slot == AccessoryManager.AccessorySlot.NONE)
            {
                updateCharacterAccessory(false, GlobalController.currentAccessory);
            } else {
                updateCharacterAccessory(true, GlobalController.currentAccessory);
            }
        }
		
		MainMenu.instance.characterholder.GetComponent<NotificationEventListener>().UpdateNotificationCustomArgument(characterInfoAsset.myType.ToString());
	}
   


    /// <summary>
    /// Returns the first child of the character holder, or null when no character is spawned.
    /// </summary>
    public Transform getCharDisplayCharacter()
    {
        Transform tmp = characterDisplay.GetChild(0);
        Transform holder = tmp.GetChild(1); 
        if (holder.childCount >= 1)
        {
            return holder.GetChild(0);
        } else {
            return null;
        }
    }
    
    /// <summary>
    /// Only stores the theme and level indexes; the slide flag it computes is not passed on.
    /// </summary>
    public void changeTheme(int themeIndex, int levelIndex)
    {
        bool showBackgroundImageSlideAnim = true;
        if(selectedThemeIndex == themeIndex)
        {
            showBackgroundImageSlideAnim = false;
        }
        selectedThemeIndex = themeIndex;
        selectedLevelIndex = levelIndex;
    }

    /// <summary>
    /// Steps the level with wrap-around and shows LevelSelect or LevelLocked, depending on whether
    /// the new level is unlocked. It is ignored during animations and does not change screens while
    /// on GameOver.
    /// </summary>
    public void changeLevelIndex(int direction)
    {
        if (animating)
        {
            return;
        }
        selectedLevelIndex += direction;
        // Wraps at both ends: with 5 levels, index 4 plus 1 becomes 0, and index 0 minus 1 becomes
        // 4.
        if (selectedLevelIndex >= ResLoad.instance.themeInfos[selectedThemeIndex].levels.Length)
        {
            selectedLevelIndex = 0;
        }
        else if (selectedLevelIndex < 0)
        {
            selectedLevelIndex = ResLoad.instance.themeInfos[selectedThemeIndex].levels.Length - 1;
        }

        if (selectedMenuScreenIndex != ((int)MenuScreen.GameOver))
        {
			if(DatabaseEscape.instance.listUnlockedLevels.Contains(new KeyValuePair<ThemeInfo.THEME, short>(ResLoad.instance.themeInfos[selectedThemeIndex].theme, (short)ResLoad.instance.themeInfos[selectedThemeIndex].levels[selectedLevelIndex].levelID)))
			{
				// Non-forced, so moving between two unlocked levels while already on LevelSelect
				// leaves the screen as it is.
				changeMenuScreen((int)MenuScreen.LevelSelect);
            }
            else
            {
                levelUnlockCostText.GetComponent<LocalizationUIElement>().text = ResLoad.instance.themeInfos[selectedThemeIndex].levels[selectedLevelIndex].costToUnlock.ToString();
                changeMenuScreen((int)MenuScreen.LevelLocked);
            }
        }
    }
    
    
    /// <summary>
    /// Swaps the two background quads and holds animating true until neither is moving. Because
    /// direction is reset to 0, the hidden quad is always snapped out and the visible one snapped
    /// in.
    /// </summary>
    IEnumerator slideBackgroundImage(int direction, int themeIndex, int levelIndex)
    {
		direction = 0; // fix bug where pressing next/prew when changing bg image
        animating = true;
        AnimatedMenuElement visible, hidden;
        
        if(activeBackgroundImageIndex == 0)
        {
            visible = backgroundImages[0];
            hidden = backgroundImages[1];
            
        } else {
            visible = backgroundImages[1];
            hidden = backgroundImages[0];
        }
        
        if (!hidden.gameObject.activeSelf)
        {
            hidden.gameObject.SetActive(true);
        }
        
        Sprite showSprite = ResLoad.instance.themeInfos[themeIndex].levels[levelIndex].menuIcon;
        hidden.GetComponent<MeshRenderer>().material.mainTexture = showSprite.texture;
        hidden.showPos = new Vector3(0, 0, 20);
        hidden.hidePos = new Vector3(18, 0, 20);
        
        visible.showPos = new Vector3(0, 0, 20);
        visible.hidePos = new Vector3(-18, 0, 20);
        
        if(direction == 0)
        {
            hidden.hideImmediate();
            
            if (!visible.gameObject.activeSelf)
            {
                visible.gameObject.SetActive(true);
            }
            visible.showImmediate();
        }
        
        while(hidden.animating || visible.animating)
        {
            yield return null;
        }
        animating = false;
    }
    
	/// <summary>
	/// Returns false when either index is past its array and changes nothing. Otherwise it selects
	/// the level, shows CharacterSelect and stores the pair one-based in user settings, so theme 0
	/// and level 2 are saved as 1 and 3.
	/// </summary>
	public bool showThemeLevel(int themeIndex, int levelIndex)
	{
		if(ResLoad.instance.themeInfos.Length <= themeIndex)
		{
			return false;
		}
		
		if(ResLoad.instance.themeInfos[themeIndex].levels.Length <= levelIndex)
		{
			return false;
		}

		changeTheme(themeIndex, levelIndex);
		
		selectedLevelIndex = levelIndex;

		backgroundImages[activeBackgroundImageIndex].GetComponent<MeshRenderer>().material.mainTexture = ResLoad.instance.themeInfos[selectedThemeIndex].returnMainBackgroundImage();

		changeMenuScreen((int)MenuScreen.CharacterSelect);

		Settings.setSettingUser(DatabaseEscape.KeyValueUser.lastThemeID, DataUtils.intToString(themeIndex + 1));
		Settings.setSettingUser(DatabaseEscape.KeyValueUser.lastLevelID, DataUtils.intToString(levelIndex + 1));

		return true;
	}

	/// <summary>
	/// Starts an event level for a given character. The character, boost, event mode and restart
	/// flag are set before the loading check, so they change even when a load is already running
	/// and nothing starts.
	/// </summary>
	public void startLevel_event (Gval.GLOBALTYPE globalTypeCharacter, int selectedThemeIndexValue, int selectedLevelIndexValue)
	{

		GlobalController.selectedCharacter = ResLoad.instance.findCharacterInfoAsset_all(globalTypeCharacter);
		GlobalController.currentCharacterBoost = GlobalController.selectedCharacter.characterBoost.boosts[0];

		GlobalController.currentGameMode = GlobalController.GAMEMODE.GAMEMODE_EVENT;

		GlobalController.pressedRestart = false;

		if (MainMenu.instance.isLoadingLevel)
		{
			return;
		}

		selectedThemeIndex = selectedThemeIndexValue;
		selectedLevelIndex = selectedLevelIndexValue;

		GlobalController.currentThemeIndexValue = selectedThemeIndexValue;
		GlobalController.currentLevelIndexValue = selectedLevelIndexValue;

		backgroundImages[0].GetComponent<MeshRenderer>().material.mainTexture = ResLoad.instance.themeInfos[selectedThemeIndex].returnMainBackgroundImage();

		MainMenu.instance.LoadLevel(ResLoad.instance.themeInfos[selectedThemeIndex].levels[selectedLevelIndex].sceneName);

		saveUserPlayCounts();


	}

    /// <summary>
    /// Starts the selected level if the selected character is unlocked, fits the theme and has
    /// stamina left, or energy is unlimited or the mode is multiplayer. Otherwise it shows the
    /// out-of-energy popup. Stamina is spent only when energy is limited, the player level is above
    /// 4 and the mode is not multiplayer.
    /// </summary>
    public void startLevel(bool pressedRestart)
    {
		// lastThemeID and lastLevelID are one-based, so replaying the level that was just played
		// counts as a restart whatever the caller passed.
		if (GlobalController.lastThemeID == GlobalController.currentThemeIndexValue + 1 && GlobalController.lastLevelID == GlobalController.currentLevelIndexValue + 1)
		{
			pressedRestart = true;
		}

        if (GlobalController.selectedCharacter == null || !DatabaseEscape.instance.listUnlockedCharacters.Contains(GlobalController.selectedCharacter.myType))
        {
            return;
        }
		
        // A theme restriction of 0 lets the character play in any theme; any other value must
        // match the selected theme.
        if (GlobalController.selectedCharacter != null && GlobalController.selectedCharacter.restrictionValues.themeRestriction != ResLoad.instance.themeInfos[instance.selectedThemeIndex].theme
            && GlobalController.selectedCharacter.restrictionValues.themeRestriction != 0)
        {
            return;
        }
		
        if (MainMenu.instance.isLoadingLevel)
        {
            return;
        }
        

		// This is a cool spot to check if we have HeatmapClicks saved and ready to be pushed to the server, not busy with anything else, and we have a connection.
		if (Settings.instance.features.network && ScoreCounter.instance.heatmapSenderClicks.count >= 25 && PacketHandlerEscape.instance.canSendPackets()) {
			ScoreCounter.instance.heatmapSenderClicks.sendToServer(1);
		}

		bool envStamina = true;

		// Stamina is exhausted when staminaUsed reaches the Stamina value for the character's
		// current level. For example, 5 used out of 5 blocks the start unless an exception
		// applies.
		if (GlobalController.selectedCharacter.staminaUsed >=
		    GlobalController.selectedCharacter.characterLevelValues[GlobalController.selectedCharacter.currLevelIndex].Stamina)
		{
			envStamina = false;
		}

		if (envStamina || Settings.instance.features.unlimitedEnergy ||
		    GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_MULTIPLAYER_BATTLE)
		{
			ScoreCounter.instance.numCurrentSessionPlays++;

			List<DatabaseEscape.BoostData> boostDatas;
			if (DatabaseEscape.instance.dictUnlockedBoosts.TryGetValue((int) GlobalController.selectedCharacter.myType,
				out boostDatas))
			{
				int boostLevel = 0;
				int count = boostDatas.Count;

				// boostLevel ends as the level of the last entry in the list, or stays 0 if the
				// list is empty.
				for (int i = 0; i < count; i++)
				{
					DatabaseEscape.BoostData boost = boostDatas[i];
					boostLevel = boost.level;
				}

				GlobalController.currentCharacterBoost = GlobalController.selectedCharacter.characterBoost.boosts[0];
				GlobalController.currentCharacterBoost.currLevel = boostLevel;

			}


			GlobalController.pressedRestart = pressedRestart;

			GlobalController.currentThemeIndexValue = selectedThemeIndex;
			GlobalController.currentLevelIndexValue = selectedLevelIndex;
			
			backgroundImages[0].GetComponent<MeshRenderer>().material.mainTexture = ResLoad.instance.themeInfos[selectedThemeIndex].returnMainBackgroundImage();
			
            MainMenu.instance.LoadLevel(ResLoad.instance.themeInfos[selectedThemeIndex].levels[selectedLevelIndex].sceneName);
            if (!Settings.instance.features.unlimitedEnergy && ScoreCounter.instance.playerLevel.level > 4 && GlobalController.currentGameMode != GlobalController.GAMEMODE.GAMEMODE_MULTIPLAYER_BATTLE)
            {
                // The regen timestamp is reset on each spend and the new stamina is written to the
                // database.
                GlobalController.selectedCharacter.staminaUsed++;
                GlobalController.selectedCharacter.timestampLastStaminaRegen = Tools.getTicks();
                GlobalController.selectedCharacter.characterEnergyState = Gval.CHARACTERENERGYSTATE.INACTION;
                DatabaseEscape.instance.updateCharacterStamina(Settings.instance.currentUserID, GlobalController.selectedCharacter.myType, GlobalController.selectedCharacter.staminaUsed, GlobalController.selectedCharacter.timestampLastStaminaRegen, true);
                
            }

	        saveUserPlayCounts();
	        
			// Analytics events are sent only outside the editor. LevelStart2 is sent at start
			// because a later completion event may never arrive if the app quits.
			if ( ! Application.isEditor) {

				// To cover a bug with analytics where the number of starts is greater then the number of level completions.
				// This is because the app gets quit, so level completion data can't be sent.
				string object01 = "LevelStart2";
				Dictionary<string, object> dict = new Dictionary<string, object>();
				dict.Add("Level", ResLoad.instance.themeInfos[selectedThemeIndex].getDebugLevelName(instance.selectedLevelIndex));
				dict.Add("Character",GlobalController.selectedCharacter.name);

				Analytics.CustomEvent(object01, dict);
				
				string nameTmp = "None";
				if (GlobalController.currentAccessory.shopItems.shopItemID!= Loc.ID.loc_none)
				{
					nameTmp = GlobalController.currentAccessory.shopItems.shopItemID.ToString();
				}
	
				string object02 = "HatUsage";
				dict = new Dictionary<string, object>();
				dict.Add("name", nameTmp);
				dict.Add("playerLevel", ScoreCounter.instance.playerLevel.level);
				dict.Add("numPlays", ScoreCounter.instance.numPlays);

				Analytics.CustomEvent(object02, dict);
				
				if (ScoreCounter.instance.numPlays > 0)
				{
					string viewModeString = GlobalController.cameraViewSetting.ToString();
					string object03 = "ViewMode";
					dict = new Dictionary<string, object>();
					dict.Add("ViewMode", viewModeString);
					dict.Add("playerLevel", ScoreCounter.instance.playerLevel.level);
					dict.Add("numPlays", ScoreCounter.instance.numPlays);

					Analytics.CustomEvent(object03, dict);
				}

			}

			if (GloFu.inMenu)
			{
				foxGuide.instance.saveMenuCompletedTutorialsList();
			}
        }
        else
        {
            StartCoroutine(outOfEnergy());
        }
    }
    
    /// <summary>
    /// Adds one to the total plays and the plays on this level, writes both to user settings, then
    /// saves asynchronously.
    /// </summary>
    private void saveUserPlayCounts()
    {
        ScoreCounter.instance.numPlays++;
        Settings.setSettingUser(DatabaseEscape.KeyValueUser.numPlays, ScoreCounter.instance.numPlays.ToString());
        ScoreCounter.instance.numPlaysOnLevel++;
        Settings.setSettingUser(DatabaseEscape.KeyValueUser.playsOnLevel, DataUtils.intToString(ScoreCounter.instance.numPlaysOnLevel));
        Settings.saveSettingsUserAsync();
        
        
    }
    
    /// <summary>
    /// Shows a selection popup and waits for the OK listener. If cancel was pressed nothing else
    /// happens; otherwise the shop opens with start type 2. The popup is destroyed in either case.
    /// </summary>
    public IEnumerator outOfEnergy()
    {
        string text = Loc.getString(Loc.ID.ui_text_outofenergy);
        instance.showPopup(PopupPanel.POPUPTYPE.SELECTION, text, false);
        
        yield return StartCoroutine(instance.popupPanel.GetComponent<PopupPanel>().waitOkListenerPressed());
        if (instance.popupCancelPress)
        {
            
        } else {
            ShopPanel.startType = 2;
            instance.openBuyMenuToBuyCoins();
        }
        instance.destroyPopup();
    }

	/// <summary>
	/// Turns music off if it was on and records that, then sets ignoreApplicationPause so the pause
	/// and resume around the ad skip the upload and refresh in OnApplicationPause for up to about
	/// 10 seconds.
	/// </summary>
	public void watchAd(String placement)
	{

		if (Settings.instance.GiveMusicEnabled())
		{
			Settings.instance.musicwasenabled = true;
			AudioLoading.instance.changeMusicState(false);
		}
		instance.ignoreApplicationPause = 1;
	}

	/// <summary>
	/// Picks the first screen from the startScreen feature. It uses changeMenuScreenWhilePaused
	/// because selectedMenuScreenIndex already equals the target, and the guard in changeMenuScreen
	/// would return. Render textures are set up 0.25 seconds later.
	/// </summary>
	private void Start()
    {
        if(Settings.instance.features.startScreen)
        {
            selectedMenuScreenIndex = (int)MenuScreen.StartScreen;
        } else {
            selectedMenuScreenIndex = (int)MenuScreen.LevelSelect;
        }
        changeMenuScreenWhilePaused(selectedMenuScreenIndex);
		Invoke("tryInitRenderTextures", 0.25f);

        updateCoinValue();
        updateEnergyValue();
	    updateDiamondValue();
	}

    void Update()
    {
	    // Brings characterDisplay back whenever CharacterSelect is showing and the display has
	    // been hidden, for example by unlockCharacter.
	    if(instance.currentMenuScreen == MenuScreen.CharacterSelect && !instance.characterDisplay.gameObject.activeSelf)
	    {
		    instance.characterDisplay.gameObject.SetActive(true);
		    instance.characterDisplay.GetComponent<AnimatedMenuElement>().showAnimated();
	    }
	    
        frameCounter++;
        // Resets to 0 once the count passes 60, so this block runs every 61 frames.
        if (frameCounter > 60)
        {
            frameCounter = 0;
            if(ScoreCounter.instance.playerLevel.level > 3 && MainHeaderIndicator.GetChild(3) != null)
            {
            updateEnergyValue();
            }
		    checkIfSelectedCharacterNeedsSave();
        }

		floatingTextInterval -= Time.deltaTime;

        // Two-frame handshake: the frame that first sees the request only sets the NEXTFRAME flag,
        // and the following frame starts the scene load and clears the request.
        if (changeMenuScreenWhilePausedEnabled)
        {
            if (changeMenuScreenWhilePausedEnabled_NEXTFRAME)
	        {
	            changingToCharacterDisplayMenuScreen = true;
	            StartCoroutine("loadCharacterDisplayScene", menuScreenIndexWhilePaused);
                changeMenuScreenWhilePausedEnabled = false;
                menuScreenIndexWhilePaused = 0;
                changeMenuScreenWhilePausedEnabled_NEXTFRAME = false;
	        }
            changeMenuScreenWhilePausedEnabled_NEXTFRAME = true;
        }
	    
        // Applies the zero layer 1 weight once to the last spawned display character, then stops
        // until updateCharacterDisplay clears layerWeightIsSet again.
        if (!layerWeightIsSet && debugAnim != null)
        {
            if (debugAnim.layerCount > 1)
            {
                debugAnim.SetLayerWeight(1, 0);
                layerWeightIsSet = true;
            }
        }

        // The timer grows only while the flag is set. After 10 seconds the flag clears, and the
        // next frame resets the timer.
        if (ignoreApplicationPause != 0)
        {
            timeIgnoreApplicationPauseOn += Time.deltaTime;
            if (timeIgnoreApplicationPauseOn > 10f)
            {
                ignoreApplicationPause = 0;
            }
        }
        else
        {
            timeIgnoreApplicationPauseOn = 0;
        }


    }

    /// <summary>
    /// Below 100 energy the regen timer shows minutes and seconds until the next regen; at 100 or
    /// more it shows the max string and its object is deactivated.
    /// </summary>
    private void updateEnergyRegenText()
    {
        Transform t = MainHeaderIndicator.GetChild(4);
	    if (ScoreCounter.instance.playerEnergy < 100)
        {
	        if (t != null)
	        {
		        LocalizationUIElement text = t.GetComponent<LocalizationUIElement>();
		        if (text != null)
		        {
			        long secondsUntilRegen = ScoreCounter.instance.secondsUntilEnergyRegen();
			        text.text = GloFu.returnTimeInMinutesSecondsFormat((int)secondsUntilRegen);
		        }
	        }
        } else {
	        LocalizationUIElement text = t.GetComponent<LocalizationUIElement>();
	        if (text != null)
	        {
		        text.text = Loc.getString(Loc.ID.ui_max);
		        t.gameObject.SetActive(false);
	        }
        }
    }

    /// <summary>
    /// Shows the change from the coin figure on screen to ScoreCounter's coins as a notification,
    /// then writes the real value. If the screen shows 120 and coins are 100, a lost event with -20
    /// is posted; if it shows 100 and coins are 130, a gain of 30 is posted.
    /// </summary>
    public void updateCoinValue()
    {
        if (blockCurrencyUpdateTime > 0)
        {
            blockCurrencyUpdateTime--;
            return;
        }
        // Restores the coin indicator's scale to 1.
        MainHeaderIndicator.GetChild(1).localScale = new Vector3(1f, 1f, 1f);
        int parsedResult = -1;
        string rawString = MainHeaderIndicator.GetChild(1).GetChild(2).GetComponent<LocalizationUIElement>().text;
        // Spaces are removed before parsing. Unparsable text gives -1, which skips the
        // notification but still writes the real value.
        rawString = rawString.Replace(" ", string.Empty);
        if (!int.TryParse(rawString, out parsedResult)) { parsedResult = -1; }
		if (parsedResult != -1)
		{
			int soundDelta = parsedResult;
			if (soundDelta > ScoreCounter.instance.playerCoins)
			{
				NotificationEventDispatcher.instance.AddEventToNotificationEventList(Loc.ID.event_koins_lost, this.transform, GloFu.changeStringColor(string.Format("-{0}", soundDelta - ScoreCounter.instance.playerCoins), ResLoad.instance.generalConfigsAsset.koinsLostColor));
			}
			else
			{
				NotificationEventDispatcher.instance.AddEventToNotificationEventList(Loc.ID.shop_koin_1, this.transform, GloFu.changeStringColor(string.Format("{0}", ScoreCounter.instance.playerCoins - soundDelta), ResLoad.instance.generalConfigsAsset.greenTextColor));
			}
		}
        MainHeaderIndicator.GetChild(1).GetChild(2).GetComponent<LocalizationUIElement>().text = ScoreCounter.instance.playerCoins.ToString();
    }

    /// <summary>
    /// Advances only the on-screen coin figure by one, treating unparsable text as 0. The next
    /// updateCoinValue compares this shown figure with the real coins.
    /// </summary>
    public void updateCoinValueOneByOne()
    {
        int tmpParsedCurrentValueOnScreen = 0;
        int.TryParse(MainHeaderIndicator.GetChild(1).GetChild(2).GetComponent<LocalizationUIElement>().text, out tmpParsedCurrentValueOnScreen);
        tmpParsedCurrentValueOnScreen++;
        MainHeaderIndicator.GetChild(1).GetChild(2).GetComponent<LocalizationUIElement>().text = tmpParsedCurrentValueOnScreen.ToString();
    }

	/// <summary>
	/// Does nothing with unlimited energy or below player level 4. Otherwise it shows energy in
	/// tenths out of 10, truncated: 75 energy shows 7/10.
	/// </summary>
	public void updateEnergyValue()
	{
		if (Settings.instance.features.unlimitedEnergy || ScoreCounter.instance.playerLevel.level < 4)
		{
			return;

		}
		MainHeaderIndicator.GetChild(3).GetChild(2).GetComponent<LocalizationUIElement>().text = string.Format("{0}/{1}", (int)(ScoreCounter.instance.playerEnergy / 10.0f), 10);
	}

    /// <summary>
    /// Works like updateCoinValue for diamonds and shares blockCurrencyUpdateTime with it.
    /// </summary>
    public void updateDiamondValue()
    {
        if (blockCurrencyUpdateTime > 0)
        {
            blockCurrencyUpdateTime--;
            return;
        }
        int parsedResult = -1;
        string rawString = MainHeaderIndicator.GetChild(2).GetChild(2).GetComponent<LocalizationUIElement>().text;
        rawString = rawString.Replace(" ", string.Empty);
        if (!int.TryParse(rawString, out parsedResult)) { parsedResult = -1; }
		if (parsedResult != -1)
		{
			int soundDelta = parsedResult;
			if (soundDelta > ScoreCounter.instance.playerDiamonds)
			{
				NotificationEventDispatcher.instance.AddEventToNotificationEventList(Loc.ID.event_diamonds_lost, this.transform, GloFu.changeStringColor(string.Format("-{0}", soundDelta - ScoreCounter.instance.playerDiamonds), ResLoad.instance.generalConfigsAsset.koinsLostColor));
			}
			else
			{
				NotificationEventDispatcher.instance.AddEventToNotificationEventList(Loc.ID.shop_diamond_1, this.transform, GloFu.changeStringColor(string.Format("{0}", ScoreCounter.instance.playerDiamonds - soundDelta), ResLoad.instance.generalConfigsAsset.greenTextColor));
			}
		}
        MainHeaderIndicator.GetChild(2).GetChild(2).GetComponent<LocalizationUIElement>().text = ScoreCounter.instance.playerDiamonds.ToString();
    }


    /// <summary>
    /// Copies source into whichever buffer lastTarget does not point at, then runs maxBlurPasses
    /// passes 30 ms apart. Each pass writes to the other buffer and points target at the result.
    /// Starting with lastTarget 1, source goes to buffer 2, and after 20 passes the final image is
    /// in buffer 2.
    /// </summary>
    IEnumerator startBlur(Texture source, Material target)
    {
		// setup if needed
		if (blurMaterial == null)
		{
			blurMaterial = new Material(blurShader);
		}
		// Makes sure both buffers exist, since startBlur can run before the delayed call from
		// Start.
		tryInitRenderTextures();
		WaitForSeconds wait_30ms = new WaitForSeconds(0.03f);

		// start with first pass (blur to right)
		if (lastTarget == 1)
		{
			renderTexture2.DiscardContents();
			Graphics.Blit(source, renderTexture2);
            lastTarget = 2;

		}
		else
		{
			renderTexture1.DiscardContents();
			Graphics.Blit(source, renderTexture1);
            lastTarget = 1;

		}

		// do all the rest of the iterations ping-ponging between the two buffers
		blurPassesDone = 0;
        while (blurPassesDone < maxBlurPasses)
		{
			doBlurPass(target);
			yield return wait_30ms;
		}

		blurPassesDone = 0;
    }
    /// <summary>
    /// Creates each missing 1024 by 512 ARGB32 buffer, with no depth buffer. Existing buffers are
    /// kept, so repeated calls are harmless.
    /// </summary>
    void tryInitRenderTextures()
    {
		int resWidth = 1024;
        int resHeight = 512;

        if (renderTexture1 == null)
        {

            renderTexture1 = new RenderTexture(resWidth, resHeight, 0);
            renderTexture1.format = RenderTextureFormat.ARGB32;
            renderTexture1.name = "Generated RT 1";
            renderTexture1.Create();
            
        }

        if (renderTexture2 == null)
        {

            renderTexture2 = new RenderTexture(resWidth, resHeight, 0);
            renderTexture2.format = RenderTextureFormat.ARGB32;
            renderTexture2.name = "Generated RT 2";
            renderTexture2.Create();
        }
    }

    /// <summary>
    /// Releases and destroys the two blur buffers and the results texture when this component goes
    /// away.
    /// </summary>
    void OnDestroy()
    {
        releaseRenderTexture(renderTexture1);
        releaseRenderTexture(renderTexture2);
        releaseRenderTexture(renderTextureResults);
    }

    /// <summary>
    /// Skips null, then releases the GPU memory before destroying the object.
    /// </summary>
    static void releaseRenderTexture(RenderTexture texture)
    {
        if (texture != null)
        {
            texture.Release();
            Destroy(texture);
        }
    }

	/// <summary>
	/// One blur step from the buffer last written into the other, using pass 0 of blurMaterial. The
	/// target material shows the result, and lastTarget flips. It needs startBlur to have seeded a
	/// buffer first.
	/// </summary>
	public void doBlurPass(Material target)
	{
        
        
        if (lastTarget == 1)
        {
            renderTexture2.DiscardContents();
            
			Graphics.Blit(renderTexture1, renderTexture2, blurMaterial, 0);

			lastTarget = 2;
			target.mainTexture = renderTexture2;
        }
        else
        {
            renderTexture1.DiscardContents();
            
			Graphics.Blit(renderTexture2, renderTexture1, blurMaterial, 0);

            lastTarget = 1;
			target.mainTexture = renderTexture1;
        }
        
		blurPassesDone++;
	}

    /// <summary>
    /// Showing is skipped if the loading panel is already active or loading, so repeated calls do
    /// not open a second one.
    /// </summary>
    public void showLoadingView(bool show)
    {
        if (show)
        {
            if (MenuPanels.instance.isPanelActiveOrLoading(Gval.MENUPANEL.LoadingPanel))
            {
                return;
            }
            MenuPanels.instance.showPanelAsync(Gval.MENUPANEL.LoadingPanel);
        } else {
			MenuPanels.instance.closePanel(Gval.MENUPANEL.LoadingPanel);
        }
    }

    public void showTwitterPanel()
    {
        // The parent is activated first, since a child stays inactive in the hierarchy under an
        // inactive parent.
        twitterPanel.parent.gameObject.SetActive(true);
        twitterPanel.gameObject.SetActive(true);
        twitterPanel.GetComponent<TwitterHandler>().TwitterInit();
    }
    
    public void closeBoostMenu()
    {
        characterDisplay.gameObject.SetActive(true);
        characterDisplay.GetComponent<AnimatedMenuElement>().showAnimated();
        // Forced, so it reaches LevelSelect even during an animation or when already there.
        changeMenuScreen((int)MenuScreen.LevelSelect, true);
        MainMenu.instance.setDarkenEnabled(false, 0.5f);
    }
    
    public void showBoostMenu(int boostType)
    {
        characterDisplay.GetComponent<AnimatedMenuElement>().hideAnimated();
    }

	/// <summary>
	/// Compares by instance ID and returns on the first match, so each transform is stored at most
	/// once.
	/// </summary>
	public void addElementFromAnimatingToList(Transform t)
	{
		int tInstanceId = t.GetInstanceID();
		int count = elementsAnimating.Count;

		for (int i = 0; i < count; i++)
		{
			if (elementsAnimating[i].GetInstanceID() == tInstanceId)
			{
				return;
			}
		}

		elementsAnimating.Add(t);
	}

	/// <summary>
	/// Ignores null and an empty list, and removes only the first transform with the same instance
	/// ID.
	/// </summary>
	public void removeElementFromAnimatingToList(Transform t)
	{
		if (t == null)
		{
			return;
		}

		int tId = t.GetInstanceID();

		if (elementsAnimating.Count == 0)
		{
			return;
		}

		int count = elementsAnimating.Count;

		for (int i = 0; i < count; i++)
		{
			if (elementsAnimating[i].GetInstanceID() == tId)
			{
				elementsAnimating.RemoveAt(i);
				break;
			}
		}
	}

    /// <summary>
    /// Unlike showFloatingText, each call makes its own object under floatingTextHolder and
    /// destroys it after 4 seconds. With more than 10 children, 11 or more, the holder is cleared
    /// at once before adding.
    /// </summary>
    public void showFloatingText_NewInstance(string text, Color fontColor, float fontSize, Transform target, float risingSpeed, byte aplhaChangeSpeed, float yOffset, bool ignoreMap)
	{
		if (instance.floatingTextHolder.childCount > 10)
		{
			int count = instance.floatingTextHolder.childCount;
			for (int i = count - 1; i > -1; i--)
			{
				// DestroyImmediate empties the holder in this frame, so the new text is its only
				// child.
				DestroyImmediate(instance.floatingTextHolder.GetChild(i).gameObject);
			}
		}

		Transform floatingTextPrefab = Resources.Load<Transform>("Prefabs/Menu/FloatingText");
		Transform floatingTextObj = Instantiate(floatingTextPrefab);

		FloatingText floatingTextScript = floatingTextObj.GetComponent<FloatingText>();
		floatingTextScript.risingSpeed = risingSpeed;
		floatingTextScript.alphaChangerSpeed = aplhaChangeSpeed;
		floatingTextScript.startToRiseTime = 0.5f;
		floatingTextObj.SetParent(instance.floatingTextHolder, false);

        Vector3 targetPos = Vector3.zero;
        


		// On the level map, the target's viewport position is changed into canvas space around the
		// center. For example, viewport x 0.75 on an 800-wide canvas at scale 1 gives x 200.
		// Elsewhere, or with ignoreMap, the target's own position is used.
		if (currentMenuScreen == MenuScreen.LevelSelect && !ignoreMap)
        {
		    Vector3 viewPos = tableMap.myCam.WorldToViewportPoint(target.position);
            targetPos.x = ((viewPos.x - 0.5f) * MainMenu.instance.menuCanvas.rect.width) * MainMenu.instance.menuCanvas.localScale.x;
            targetPos.y = ((viewPos.y - 0.5f) * MainMenu.instance.menuCanvas.rect.height) * MainMenu.instance.menuCanvas.localScale.y;
            targetPos.z = MainMenu.instance.menuCanvas.position.z;
        } else {
            targetPos = target.position;
        }

		floatingTextObj.position = targetPos;
		// The offset is added to the local position after the world position is set, so it is in
		// canvas units.
		if (yOffset != 0)
		{
			RectTransform floatingTextObj_Rect = floatingTextObj.GetComponent<RectTransform>();
		    floatingTextObj_Rect.localPosition = new Vector3(floatingTextObj_Rect.localPosition.x, floatingTextObj_Rect.localPosition.y + yOffset, floatingTextObj_Rect.localPosition.z);
		}
		
		floatingTextObj.GetComponent<FloatingText>().setText(text, fontColor, fontSize);
		Destroy(floatingTextObj.gameObject, 4);
	}

    /// <summary>
    /// Uses white text, font size -1, rising speed 0.1 and alpha speed 5.
    /// </summary>
    public void showFloatingText(string text, Transform target)
    {
	    showFloatingText(text, Color.white, -1, target, 0.1f, 5, 0, false);
    }
    
    public void showFloatingText(string text, Transform target, float yOffset)
    {
	    showFloatingText(text, Color.white, -1, target, 0.1f, 5, yOffset, false);
    }
    
    public void showFloatingText(string text, Transform target, float risingSpeed, float yOffset)
    {
	    showFloatingText(text, Color.white, -1, target, risingSpeed, 5, yOffset, false);
    }
    
    /// <summary>
    /// Keeps one floating text at a time: the previous one is destroyed and replaced. This version
    /// has no timed destroy, so the text stays until the next call replaces it or the FloatingText
    /// script removes it.
    /// </summary>
    public void showFloatingText(string text, Color fontColor, float fontSize, Transform target, float risingSpeed, byte aplhaChangeSpeed, float yOffset, bool ignoreMap)
    {
        if(floatingText != null)
        {
            Destroy(floatingText.gameObject);
            floatingText = null;
        }

        Transform floatingTextPrefab = Resources.Load<Transform>("Prefabs/Menu/FloatingText");
        floatingText = UnityEngine.Object.Instantiate(floatingTextPrefab);
        
        FloatingText floatingTextScript = floatingText.GetComponent<FloatingText>();
        floatingTextScript.risingSpeed = risingSpeed;
        floatingTextScript.alphaChangerSpeed = aplhaChangeSpeed;
        
        
        floatingText.SetParent(MainMenu.instance.menuCanvas, false);
        
        
        Vector3 targetPos = Vector3.zero;

		if (currentMenuScreen == MenuScreen.LevelSelect && !ignoreMap)
        {
		    Vector3 viewPos = tableMap.myCam.WorldToViewportPoint(target.position);
            targetPos.x = ((viewPos.x - 0.5f) * MainMenu.instance.menuCanvas.rect.width) * MainMenu.instance.menuCanvas.localScale.x;
            targetPos.y = ((viewPos.y - 0.5f) * MainMenu.instance.menuCanvas.rect.height) * MainMenu.instance.menuCanvas.localScale.y;
            targetPos.z = MainMenu.instance.menuCanvas.position.z;
        } else {
            targetPos = target.position;
        }

        floatingText.position = targetPos;
		if (yOffset != 0)
		{
			RectTransform floatingText_Rect = floatingText.GetComponent<RectTransform>();
		    floatingText_Rect.localPosition = new Vector3(floatingText_Rect.localPosition.x, floatingText_Rect.localPosition.y + yOffset, floatingText_Rect.localPosition.z);
		    
		}
		
		floatingText.GetComponent<FloatingText>().setText(text, fontColor, fontSize);
    }
    
    /// <summary>
    /// Shows the unlock-at message formatted with levelNeeded, placed like showFloatingText but
    /// always using map coordinates on LevelSelect.
    /// </summary>
    public void showFloatingRestrictedText(string levelNeeded, Transform target)
    {
        if(floatingText != null)
        {
            Destroy(floatingText.gameObject);
            floatingText = null;
        }
        string text = string.Format(Loc.getString(Loc.ID.ui_text_unlocksat), levelNeeded);
        Transform floatingTextPrefab = Resources.Load<Transform>("Prefabs/Menu/FloatingText");
        floatingText = UnityEngine.Object.Instantiate(floatingTextPrefab);
        floatingText.SetParent(MainMenu.instance.menuCanvas, false);
        
        
        Vector3 targetPos = Vector3.zero;
        

		if (currentMenuScreen == MenuScreen.LevelSelect)
		{
			Vector3 viewPos = tableMap.myCam.WorldToViewportPoint(target.position);
			targetPos.x = ((viewPos.x - 0.5f) * MainMenu.instance.menuCanvas.rect.width) * MainMenu.instance.menuCanvas.localScale.x;
			targetPos.y = ((viewPos.y - 0.5f) * MainMenu.instance.menuCanvas.rect.height) * MainMenu.instance.menuCanvas.localScale.y;
			targetPos.z = MainMenu.instance.menuCanvas.position.z;
		}
		else
		{
			targetPos = target.position;
		}
        
        floatingText.position = targetPos;
        floatingText.GetComponent<FloatingText>().setText(text);
        
    }

	/// <summary>
	/// Buys 5 more uses for the current general boost if it is unlocked, has a positive price and
	/// coins cover it. Coins are deducted and saved, then the header refresh posts the loss. For
	/// example, 300 coins and price 120 leave 180, and the header still showing 300 posts -120.
	/// </summary>
	public void boostRechargeClicked()
	{
	    if (GlobalController.currentGeneralBoost == null)
	    {
	        return;
	    }
	    
		if (!GlobalController.currentGeneralBoost.unlocked)
		{
			return;
		}

		long price = (long)GlobalController.currentGeneralBoost.rechargePrice;

		if (price <= 0)
		{
			return;
		}

		if (ScoreCounter.instance.playerCoins < price)
		{

			return;
		}

		ScoreCounter.instance.playerCoins -= price;
		Settings.setSettingUser(DatabaseEscape.KeyValueUser.koins, ScoreCounter.instance.playerCoins.ToString());
		Settings.saveSettingsUserAsync();

		GlobalController.currentGeneralBoost.usesLeft += 5;
		SelectObjectsPanel.updateChargeCountOnSelectObjectsPanel(GlobalController.currentGeneralBoost.usesLeft);

		int lvl = 0;
		// The boost uses row is written with level 0, and the job runs asynchronously.
		Database.Job job = DatabaseEscape.instance.updateBoostUsesLeft(Settings.instance.currentUserID, lvl, GlobalController.currentGeneralBoost.myGlobalType, GlobalController.currentGeneralBoost.usesLeft);
		DatabaseEscape.instance.executeAsync(job);
		ProgressPanelsV2.instance.updateCoinValue();
	}

	public void showBonusGame_test()
	{
        // The audio listener is detached and kept across scene loads before the main menu object
        // is destroyed, so sound still has a listener.
        MainMenu.instance.audioListener.SetParent(null, true);
        DontDestroyOnLoad(MainMenu.instance.audioListener);
        Destroy(MainMenu.instance.gameObject);
	}

	public void accessorySelected(string accessoryListIndex, AccessoryManager.AccessoryInfo accInfo, bool setDarkened)
	{
		// The string unequip removes all accessories; any other value equips accInfo.
		if (accessoryListIndex == "unequip")
		{
			updateCharacterAccessory(false, accInfo);
		}
		else
		{
			int parsedIndex = 0;
			int.TryParse(accessoryListIndex, out parsedIndex);
			updateCharacterAccessory(true, accInfo, setDarkened);
		}
	}

	public void updateCharacterAccessory(bool equip, AccessoryManager.AccessoryInfo accInfo)
	{
		updateCharacterAccessory(equip, accInfo, false);
	}
	/// <summary>
	/// Needs a spawned character at characterDisplay child 0/1/0. Without an AccessoryEquipper on
	/// it, the call does nothing.
	/// </summary>
	public void updateCharacterAccessory(bool equip, AccessoryManager.AccessoryInfo accInfo, bool setDarkened)
	{
		Transform holder = characterDisplay.GetChild(0).GetChild(1).GetChild(0);
		AccessoryEquipper eq = holder.GetComponent<AccessoryEquipper>();
		if (eq != null && equip)
		{
			eq.equip(accInfo, setDarkened);
		}
		else if (eq != null)
		{
			eq.unEquipAll();
		}
	}

    /// <summary>
    /// Disables UI for features switched off in settings. GameObject.Find looks up by name and only
    /// finds active objects, so renamed or already inactive objects are not affected.
    /// </summary>
    public void checkFeaturesEnabled()
    {
        if (!Settings.instance.features.slotmachine)
        {
            GameObject button = GameObject.Find("Button Slotmachine"); /// name could have been changed
            if (button != null)
            {
                button.SetActive(false);
            }
        }
        if (!Settings.instance.features.accessorys)
        {
            GameObject button = GameObject.Find("AccessorysButton"); /// name could have been changed
            if (button != null)
            {
                button.SetActive(false);
            }
        }
        if (!Settings.instance.features.socialMedia)
        {
            GameObject holder = GameObject.Find("Social Media Buttons"); /// name could have been changed
            GloFu.deactivateChildren(holder);
        }
        if (!Settings.instance.features.settings_quality)
        {
            Settings.instance.qualitySelect.gameObject.SetActive(false);
        }
        if (!Settings.instance.features.settings_language)
        {
            Settings.instance.languageSelect.gameObject.SetActive(false);
            
        }

		// With unlimited energy, the energy indicator at header child 3 is hidden.
		if (Settings.instance.features.unlimitedEnergy)
		{
			MainHeaderIndicator.GetChild(3).gameObject.SetActive(false);
		}
    }

	public void openWebsiteOnBrowser(string address)
	{
		Application.OpenURL(address);
	}

	public void openStorePage()
	{
		openWebsiteOnBrowser("https://play.google.com/store/apps/details?id=com.Prirarix.CrashingSeason");
	}
    
    /// <summary>
    /// Does nothing if there is no popup. Otherwise it destroys the popup and clears the field so
    /// the next showPopup starts clean.
    /// </summary>
    public void destroyPopup()
    {
        if(instance.popupPanel == null)
        {
            return;
        }
        Destroy(instance.popupPanel.gameObject);
        instance.popupPanel = null;
    }
    
    /// <summary>
    /// Replaces any current popup, clears popupCancelPress, and parents the new panel to this
    /// object. With waitOkByItself, the OK wait starts here so callers that do not wait on it still
    /// have it running.
    /// </summary>
    public void showPopup(PopupPanel.POPUPTYPE popType, string text, bool waitOkByItself)
    {
        destroyPopup();
        instance.popupCancelPress = false;
        instance.popupPanel = Instantiate(instance.popupPanelPrefab);
        instance.popupPanel.SetParent(instance.transform, false);
        instance.popupPanel.GetComponent<PopupPanel>().showPopup(popType, text);
        if(waitOkByItself)
        {
            StartCoroutine(instance.popupPanel.GetComponent<PopupPanel>().waitOkListenerPressed());
        }
    }
    
	public void showPopup(PopupPanel.POPUPTYPE popType, string text, bool waitOkByItself, PopupPanel.PopUpCallbackDelegate callbackDel)
	{
		destroyPopup();
		instance.popupCancelPress = false;
		instance.popupPanel = Instantiate(instance.popupPanelPrefab);
		instance.popupPanel.SetParent(instance.transform, false);
		instance.popupPanel.GetComponent<PopupPanel>().showPopup(popType, text, callbackDel);
		if (waitOkByItself)
		{
			StartCoroutine(instance.popupPanel.GetComponent<PopupPanel>().waitOkListenerPressed());
		}
	}

	/// <summary>
	/// This overload never starts the OK wait, so the caller has to drive it.
	/// </summary>
	public void showPopup(PopupPanel.POPUPTYPE popType, string text, bool waitOkByItself, PopupPanel.PopUpCallbackDelegate callbackDel, Sprite sprite, string arg)
	{
		destroyPopup();
		instance.popupCancelPress = false;
		instance.popupPanel = Instantiate(instance.popupPanelPrefab);
		instance.popupPanel.SetParent(instance.transform, false);
		instance.popupPanel.GetComponent<PopupPanel>().showPopup(popType, text, callbackDel, sprite, arg);

	}
	
	/// <summary>
	/// Unclaimed achievements queue a claim notification. Otherwise every child of the star count
	/// header's parent except the first is destroyed. Destroy takes effect at the end of the frame,
	/// so looping over the count read earlier stays valid.
	/// </summary>
	public void checkShowNotifications()
	{
        RectTransform panel = challengeStarCountHeader.transform.parent.GetComponent<RectTransform>();
        int childCount = panel.childCount;
		if (ScoreCounter.instance.countUnclaimedAchievements > 0)
		{
            NotificationEventDispatcher.instance.AddEventToNotificationEventList(Loc.ID.ui_text_claim, transform, "none", string.Empty);
		} else { /// clean older messages 
			for (int i = 1; i < childCount; i++)
			{
				Destroy(panel.GetChild(i).gameObject);
			}
		}
	}

    /// <summary>
    /// Wraps the text in a rich-text color tag using the color's hex value, and writes it to header
    /// child 6.
    /// </summary>
    public void changeMenuHeaderText(string text, Color textColor)
    {
	    instance.MainHeaderIndicator.GetChild(6).GetComponent<LocalizationUIElement>().text = string.Format("<color={0}>{1}</color>", GloFu.returnColorHexValue(textColor), text);
	    
    }
    
    /// <summary>
    /// On GameOver the energy indicator is turned off and the diamond indicator hidden, while the
    /// coin indicator is left as it is. On other screens coins and diamonds animate in, and energy
    /// is shown unless it is unlimited.
    /// </summary>
    private void checkMainHeaderIndicator()
    {
	    Transform energyIndicator = MainHeaderIndicator.GetChild(3);
	    AnimatedMenuElement koinIndicator = MainHeaderIndicator.GetChild(1).GetComponent<AnimatedMenuElement>();
	    AnimatedMenuElement diamondIndicator = MainHeaderIndicator.GetChild(2).GetComponent<AnimatedMenuElement>();
	    if(currentMenuScreen == MenuScreen.GameOver)
	    {
		    energyIndicator.gameObject.SetActive(false);
		    diamondIndicator.hideImmediate();
	    } else {
		    energyIndicator.gameObject.SetActive(!Settings.instance.features.unlimitedEnergy);
		    koinIndicator.gameObject.SetActive(true);
		    koinIndicator.showAnimated();
		    diamondIndicator.gameObject.SetActive(true);
		    diamondIndicator.showAnimated();
	    }
    }


	/// <summary>
	/// Writes each theme's selected character to the database when its flag is set. The flag is
	/// cleared before the null check, so a theme with no selected character is dropped rather than
	/// retried.
	/// </summary>
	public void checkIfSelectedCharacterNeedsSave()
	{
	    ThemeInfo[] tmpTheme = ResLoad.instance.themeInfos;
	    int count = tmpTheme.Length;
	    for (int i = 0; i < count; i++)
	    {
	        if (tmpTheme[i].selectedCharacterNeedsSave)
	        {
	            tmpTheme[i].selectedCharacterNeedsSave = false;
	            if(tmpTheme[i].selectedThemeCharacter == null){
	                continue;
	            }
            DatabaseEscape.instance.updateSelectedCharacter(Settings.instance.currentUserID,tmpTheme[i].theme, tmpTheme[i].selectedThemeCharacter.myType, true);
	        }
	    }
	}
	
    /// <summary>
    /// On resume it always marks the pause state and checks stamina regen, even while
    /// ignoreApplicationPause is set. The upload on pause and the info refresh on resume are
    /// skipped while that flag is set.
    /// </summary>
    void OnApplicationPause(bool isPaused)
	{

		if (isPaused)
		{
		} else {
			GlobalController.cameFromPauseState = true;
			ScoreCounter.instance.checkAllStaminaRegens(true);
		}
        if (ignoreApplicationPause != 0)
        {
            return;
        }
		
		if (isPaused)
		{
			trySendSettingsToServer();
		}
		else
		{
			if (currentMenuScreen == MenuScreen.CharacterSelect||currentMenuScreen == MenuScreen.CharacterLocked)
			{
				if(infoView != null){
				  infoView.showInfos(MenuScreen.CharacterSelect);
                }
			}
		}
    }

	/// <summary>
	/// Runs only when connected and logged in. It waits up to 5 seconds for the settings upload. On
	/// success it stores the UTC tick timestamp as the save time, saves it, and shuts the socket.
	/// With the gift panel open, only that key is written; otherwise all user settings are saved
	/// blocking. On timeout nothing is stored.
	/// </summary>
	public void trySendSettingsToServer()
	{
		if (Network.NetworkClient.instance.connected && Settings.instance.currentAccount.logged_in)
		{
			long tmpTimeStamp = System.DateTime.UtcNow.Ticks;
			PacketHandlerEscape escapePacketHandler = (PacketHandlerEscape)Network.NetworkClient.instance.packetHandler;
			IAsyncResult ar = escapePacketHandler.sendSettingsToServer(tmpTimeStamp);
			if (ar != null)
			{
				if (ar.AsyncWaitHandle.WaitOne(5000))
				{
					Settings.setSettingUser(DatabaseEscape.KeyValueUser.saveTimeStamp, tmpTimeStamp.ToString());
					if (MenuPanels.instance.isPanelActive(Gval.MENUPANEL.OpenGiftPanel))
					{
						var executeReq = DatabaseEscape.instance.updateKeyValueUser(Settings.instance.currentUserID, DatabaseEscape.KeyValueUser.saveTimeStamp, tmpTimeStamp.ToString());
						DatabaseEscape.instance.execute(executeReq);
					}
					else
					{
						Settings.saveSettingsUserBlocking();
					}
					Network.NetworkClient.instance.shutdownSocket(Network.NetworkClient.State.NotConnected);
				}
			}
		
		}
	}

	/// <summary>
	/// Maps theme indexes 0 to 3 and the id 555 to display prefabs loaded from Resources; any other
	/// id returns null.
	/// </summary>
	public Transform returnCharacterDisplayModel(int id)
    {
        switch (id)
        {
            case 0:return Resources.Load<Transform>("Prefabs/Menu/Charater_spintable_Forest");
            case 1: return Resources.Load<Transform>("Prefabs/Menu/CharacterDisplay_Desert");
            case 2: return Resources.Load<Transform>("Prefabs/Menu/CharacterDisplay_Arctic");
            case 3: return Resources.Load<Transform>("Prefabs/Menu/CharacterDisplay_Oriental");
			case 555: return Resources.Load<Transform>("Prefabs/Menu/CharacterDisplay_Premium");
        }
        return null;
    }
	
	/// <summary>
	/// Linear search of the feed's children by NotificationObject eventId; every child needs that
	/// component.
	/// </summary>
	public bool isEventAlreadyShown(int id)
	{
		var feedLayout = instance.FeedView.GetComponent<FeedView>().FeedLayout;

		int count = feedLayout.childCount;
		for (int i = 0; i < count; i++)
		{
			if (feedLayout.GetChild(i).GetComponent<NotificationObject>().eventId == id)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Same search as isEventAlreadyShown, but returns the child index of the first match, or -1.
	/// </summary>
	public int isEventAlreadyShownAndWhere(int id)
	{
		var feedLayout = instance.FeedView.GetComponent<FeedView>().FeedLayout;

		int count = feedLayout.childCount;
		for (int i = 0; i < count; i++)
		{
			if (feedLayout.GetChild(i).GetComponent<NotificationObject>().eventId == id)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Matches by the MouseDownMethodCall's arg1 string against id as text. The event is
	/// unregistered before the first matching item is destroyed, and the loop stops there.
	/// </summary>
	public void destroyFeedViewItem(int id)
	{
		var feedLayout = FeedView.GetComponent<FeedView>().FeedLayout;

		int count = feedLayout.childCount;
		for (int i = 0; i < count; i++)
		{
			if (feedLayout.GetChild(i).GetComponent<MouseDownMethodCall>().arg1 == id.ToString())
			{
				ClientSideEvents.instance.removeEventFromRegisteredEventList(id);
				feedLayout.GetChild(i).GetComponent<NotificationObject>().DestroyObject();
				break;
			}
		}
	}

	/// <summary>
	/// Maps client-side event ids 4, 5 and 3 to their localized titles; any other id returns an
	/// empty string.
	/// </summary>
	public string getCorrectEventTranslationString(int clienSideEventId)
	{
		if (clienSideEventId == 4)
		{
			return Loc.getString(Loc.ID.ui_daily_event);
		}
		if (clienSideEventId == 5)
		{
			return Loc.getString(Loc.ID.free_upgrade);
		}
		if (clienSideEventId == 3)
		{
			return Loc.getString(Loc.ID.ui_starter_pack);
		}
		
		return "";
	}

}
