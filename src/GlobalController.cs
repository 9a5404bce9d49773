/*
 * Holds game-wide static state (selected character, boosts, accessories, theme and level indices,
 * camera references, time flags and game mode) and drives it from Unity lifecycle events. Awake
 * sets the singleton, removes the loading screen, reads the level id from the object tagged "LC"
 * and picks a camera; Start then captures the fixed time step and sets up input and notifications.
 * Every scene load resets time, gravity and camera. Update handles Escape and controller back,
 * swaps touch and joystick input modules as controllers come and go, and advances a wrapping
 * shader clock. gameEnded settles coins, records, challenges and analytics, then reloads scene 1;
 * pausing and quitting schedule notifications and resuming cancels them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;


public class GlobalController : MonoBehaviour {

	/// <summary>
	/// Reassigned on every Awake, so it points at the most recent controller; ApplicationReload and
	/// other code reach the controller through it.
	/// </summary>
	public static GlobalController instance = null;

	/// <summary>
	/// Awake overwrites this with the first character of the first theme; gameEnded reads its name
	/// for the game-over analytics event.
	/// </summary>
	public static CharacterInfoAsset selectedCharacter = null;
    public static CharacterInfoAsset updgradeCharacter = null;
	public Transform loadingScreen = null;

    /// <summary>
    /// SetBoostStartUpValues writes into these without null checks, so the matching boost must be
    /// set before it is called; gameEnded clears the general boost after a freebie or free drop was
    /// used.
    /// </summary>
    public static BoostInfoAsset.Boost currentCharacterBoost=null;
    public static BoostInfoAsset.Boost currentGeneralBoost=null;
    public static BoostInfoAsset.Boost currentGeneralUpgradeBoost=null; 

    public static AccessoryManager.AccessoryInfo currentAccessory;
    public static AccessoryManager.AccessoryInfo currentUpgradeAccessory;

	/// <summary>
	/// These two indices are handed to the challenge updater in gameEnded when a level is passed by
	/// goals.
	/// </summary>
	public static int currentThemeIndexValue = 0;
	public static int currentLevelIndexValue = 0;
	public static int lastThemeID = -1;
	public static int lastLevelID = -1;
	/// <summary>
	/// Set from the LevelController on the "LC"-tagged object in Awake and on each level load, and
	/// 0 when no such object exists.
	/// </summary>
	public static int levelID = 0;

	public static Dictionary<ThemeInfo.THEME, int> dictThemeActiveLevels = new Dictionary<ThemeInfo.THEME, int>();

	/// <summary>
	/// Both are written only by setActiveCamera and setCartoonCamera; the shaker is null in every
	/// menu and cinematic branch.
	/// </summary>
	public static Transform activeCamera = null;
	
	public static cameraShake activeCameraShaker = null;

    /// <summary>
    /// gameEnded routes the menu by this value; GAMEMODE_NIGHT matches no branch there, so it
    /// changes no menu screen but still reloads scene 1.
    /// </summary>
    public enum GAMEMODE
    {
        GAMEMODE_NORMAL,
        GAMEMODE_MULTIPLAYER_BATTLE,
        GAMEMODE_CHALLENGE_SINGLERUN,
        GAMEMODE_BOSS_FIGHT,
        GAMEMODE_DEFENCE,
        GAMEMODE_NIGHT,
        GAMEMODE_EVENT
    }
	
	public enum CAMERASETTING
	{
		MAINMENU,
		GAME,
		CINEMATIC
	}
	
	public enum CAMERAEVENTTYPE
	{
		NONE,
		LookAtMap
	}
	
	public enum CAMERAVIEWSETTING
	{
		DEFAULT,
		BIRDSEYEVIEW,
		THIRDPERSON
	}
	
	public static CAMERAVIEWSETTING cameraViewSetting = CAMERAVIEWSETTING.DEFAULT;
	
	public static float MainCameraHeight = 12f;

	/// <summary>
	/// Static, so it stays false after the first Awake and the shader warm-up runs only once per
	/// process, not once per scene.
	/// </summary>
	public static bool startUP = true;
	public static float startWaitTime = 2f;
	/// <summary>
	/// Reset to 1 in Awake and on each level load, independently of Time.timeScale.
	/// </summary>
	public static float timeScale = 1f;
	public static bool slomoEnabled = false;
	public static float slomoEndtime = 0f;
	public static bool friendlyFire = true;

    [System.NonSerialized]
    public GameObject goEventSystem;
	public static bool pressedRestart = false;
	public static GAMEMODE currentGameMode = GAMEMODE.GAMEMODE_NORMAL;

	/// <summary>
	/// Holds 1/60 until Start copies the project's Time.fixedDeltaTime, which OnLevelWasLoaded then
	/// restores on each scene load.
	/// </summary>
	public static float fixedDeltaTimeOrig = 1.0f/60.0f;

	public static bool cameraCinematicDrive = false;

	public static bool adVideoAvailable = false;

    public static bool showBossCartoon = false;
    /// <summary>
    /// Set in OnApplicationQuit and cleared again in Awake.
    /// </summary>
    public static bool quitting = false;

    /// <summary>
    /// Awake calls GetComponent on this object and handleEscapeButton passes its name to the
    /// billing exit call, so it must be assigned.
    /// </summary>
    public GameObject myGamezSDK = null;
    
    [System.NonSerialized]
    public Vector3 originalGravity;

    /// <summary>
    /// Shader clock pushed to the global "_CustomTime" each frame; Update keeps it in the range 0
    /// to 100.
    /// </summary>
    float _ShaderCustomTime = 0;

    public static bool cameFromPauseState = true;

    public static List<AccessoryManager.AccessoryInfo> activeAccessories = new List<AccessoryManager.AccessoryInfo>();


    public static bool permissionQueryEnabled = false; 
    public static float permissionQueryTimeDelay = 0.5f; 
     
    /// <summary>
    /// The character boost takes priority over the general boost; with no player controller, or
    /// neither boost active, this yields None.
    /// </summary>
    public static Gval.GLOBALTYPE activeBoost
    {
        get
        {
            if (Gval.playerController!=null && Gval.playerController.activeBoost!=Gval.GLOBALTYPE.None)
            {
                return Gval.playerController.activeBoost;
            }
            if (Gval.playerController!=null && Gval.playerController.activeGeneralBoost!=Gval.GLOBALTYPE.None)
            {
                return Gval.playerController.activeGeneralBoost;
            }
            return Gval.GLOBALTYPE.None;
        }
    }
    void Awake() {
        originalGravity = Physics.gravity;

        quitting = false;
        // Under automatic testing the EventSystem is moved out of its "Hide" parent to the
        // grandparent, which is why Start then looks it up as "EventSystem" instead of
        // "Hide/EventSystem".
        if(Settings.instance.features.automaticTesting)
        {
            GameObject goEventSystem = GameObject.Find("EventSystem");
            if(goEventSystem.transform.parent.name=="Hide")
            {
                goEventSystem.transform.parent=goEventSystem.transform.parent.parent;
            }
        }
		instance = this;
		timeScale = 1.0f;
		
		if(startUP) {
			Shader.WarmupAllShaders();
			
			// Destroy takes effect after the current frame's update, so activating first lets the
			// screen show for the rest of this frame at most.
			if(loadingScreen!=null) {
				loadingScreen.gameObject.SetActive(true);
				Destroy(loadingScreen.gameObject);
			}
			startUP = false;
		} else if(loadingScreen!=null) {
			Destroy(loadingScreen.gameObject);
		}
		
		// A scene without an "LC"-tagged object counts as level 0.
		if(GameObject.FindGameObjectWithTag("LC")==null)
		{
			levelID = 0;
		}
		else
		{
			levelID = GameObject.FindGameObjectWithTag("LC").GetComponent<LevelController>().LevelID;
		}
		
		if(GloFu.isMenuScene)
		{
			setActiveCamera(CAMERASETTING.MAINMENU);
		}
		else
		{
			setActiveCamera(CAMERASETTING.GAME);
		}

        // Billing is initialized only on a device build, and only when the SDK object carries a
        // MySDKListener.
        if (myGamezSDK.GetComponent <MySDKListener>() != null && !Application.isEditor)
        { 
            MySDKCaller.Billing.Instance.InitializeApp();
        }
        // A fresh updater per Awake; gameEnded uses it to advance the challenge set.
        challengeUpdater = new ChallengeUpdater();

        selectedCharacter = ResLoad.instance.themeInfos[0].characters[0];

    }

    void Start() {
        fixedDeltaTimeOrig=Time.fixedDeltaTime;

		// Repeats the camera choice made in Awake; Unity runs Start after every Awake in the
		// scene, so objects other Awake calls set up are in place by now.
		if(GloFu.isMenuScene)
		{
			setActiveCamera(CAMERASETTING.MAINMENU);
		}
		else
		{
			setActiveCamera(CAMERASETTING.GAME);
		}

        // Update reads JoysticManager.instance every frame, so this component has to be added
        // before the first Update.
        JoysticManager joyManager = this.gameObject.AddComponent<JoysticManager>();

        goEventSystem = MainMenu.instance.transform.FindChild(Settings.instance.features.automaticTesting ? "EventSystem" : "Hide/EventSystem").gameObject;
        // Re-parented to the MainMenu root, and Update swaps input modules on this object.
        goEventSystem.transform.SetParent(MainMenu.instance.transform);

        if (Settings.instance.features.notifications)
        {
            UTNotifications.Manager.Instance.Initialize(false, 0, false);
        }

        // Test components are added only when the matching feature flag is on.
        if(Settings.instance.features.AutomaticRoutineTesting)
        {
            this.gameObject.AddComponent<AutomaticLevelLoadingTest>();
        }

    }

	void OnLevelWasLoaded(int level) {
        // Collects garbage on every scene change before the per-level setup below.
        GC.Collect();
        // Setup level id
        if (GameObject.FindGameObjectWithTag("LC") == null)
        {
            levelID = 0;
        }
        else
        {
            levelID = GameObject.FindGameObjectWithTag("LC").GetComponent<LevelController>().LevelID;
        }

        // Slow motion or pause from the previous scene would otherwise leak into the new one; both
        // the static timeScale and Unity's Time.timeScale go back to 1.
        Time.fixedDeltaTime = fixedDeltaTimeOrig;
        timeScale = 1.0f;
        Time.timeScale = 1.0f;
        slomoEnabled = false;

        if (GloFu.isMenuScene)
        {
            setActiveCamera(CAMERASETTING.MAINMENU);
        }
        else
        {
            setActiveCamera(CAMERASETTING.GAME);
        }

        // Only scenes with build index 1 or 20 refresh the table map.
        if (SceneManager.GetActiveScene().buildIndex == 1 || SceneManager.GetActiveScene().buildIndex == 20)
        {
            ProgressPanelsV2.instance.tableMap.updateAll();
        }
        Physics.gravity = originalGravity;
	}
	
	/// <summary>
	/// Paused uses the menu camera setup and unpaused the in-game camera.
	/// </summary>
	public static void setCurrentPauseState(bool state)
	{
		if(state) {
			setActiveCamera(CAMERASETTING.MAINMENU);
		} else {
			setActiveCamera(CAMERASETTING.GAME);
		}
	}

	/// <summary>
	/// Chooses which transform the rest of the code treats as the active camera and which camera
	/// the fox guide renders with; activeCameraShaker is set only in the GAME case.
	/// </summary>
	public static void setActiveCamera(CAMERASETTING camSet) {
		switch(camSet)
		{
		case CAMERASETTING.MAINMENU:
            // On level select and start screen the table map camera is the active one, unless the
            // buy panel is active or loading, which disables it and falls back to the main menu
            // camera.
            if (ProgressPanelsV2.instance.currentMenuScreen == ProgressPanelsV2.MenuScreen.LevelSelect
                || ProgressPanelsV2.instance.currentMenuScreen == ProgressPanelsV2.MenuScreen.StartScreen)
            {
                if(MenuPanels.instance.isPanelActiveOrLoading(Gval.MENUPANEL.BuyPanel))
                {
                    ProgressPanelsV2.instance.tableMap.myCam.enabled = false;
                    activeCamera = MainMenu.instance.cameraMainMenu;
                    activeCameraShaker = null;    
                }
                else
                {
                    ProgressPanelsV2.instance.tableMap.myCam.enabled = true;
                    activeCamera = ProgressPanelsV2.instance.tableMap.myCam.transform;
                    activeCameraShaker = null;
                }
                // Every menu branch, the cartoon one included, gives the fox guide the main menu
                // camera; only GAME hands it the in-game camera.
                foxGuide.instance.setRenderCamera(MainMenu.instance.cameraMainMenu.GetComponent<Camera>());
            }
            else if (ProgressPanelsV2.instance.currentMenuScreen == ProgressPanelsV2.MenuScreen.Cartoon)
            {
                setCartoonCamera();
            }
            else
            {
                ProgressPanelsV2.instance.tableMap.myCam.enabled = false;
                activeCamera = MainMenu.instance.cameraMainMenu;
                activeCameraShaker = null;
                foxGuide.instance.setRenderCamera(MainMenu.instance.cameraMainMenu.GetComponent<Camera>());
            }
            break;
		case CAMERASETTING.GAME:
			// Expects an object tagged "MainCamera" in the scene; the shaker comes from the
			// camera's parent, and when there is no parent activeCameraShaker keeps whatever value
			// it held before.
			activeCamera = GameObject.FindGameObjectWithTag("MainCamera").transform;
			if (activeCamera.parent != null) {
				activeCameraShaker = activeCamera.parent.GetComponent< cameraShake > ();
			}
            foxGuide.instance.setRenderCamera(activeCamera.GetComponent<Camera>());
            break;
		// Cinematic leaves activeCamera untouched and only clears the shaker.
		case CAMERASETTING.CINEMATIC:
			activeCameraShaker = null;
            foxGuide.instance.setRenderCamera(MainMenu.instance.cameraMainMenu.GetComponent<Camera>());
            break;
		}
	}

    /// <summary>
    /// The background camera becomes the active camera while the fox guide keeps rendering through
    /// the main menu camera.
    /// </summary>
    public static void setCartoonCamera()
    {
        activeCamera = MainMenu.instance.backgroundCam.transform;
        activeCameraShaker = null;
        foxGuide.instance.setRenderCamera(MainMenu.instance.cameraMainMenu.GetComponent<Camera>());
    }

    void Update() {

        // Keeps one frame from running the escape handler twice when Escape and the controller
        // back button are both pressed.
        bool escapeHandled = false;
		if(Input.GetKeyDown(KeyCode.Escape)) {
			escapeHandled = true;
			handleEscapeButton();
		}

        if (JoysticManager.instance.numJoystics > 0)
        {
            // for controllers
            if(!escapeHandled && JoysticManager.instance.backPressed())
            {
               handleEscapeButton();
            }
            // The first frame a controller is present swaps input handling: the standalone module
            // is destroyed, the touch module disabled, and a forced-active JoystickEventSystem
            // added; it stays until the controller count drops to 0.
            if(JoystickEventSystem.instance==null)
            {
                StandaloneInputModule sim = goEventSystem.GetComponent<StandaloneInputModule>();
                if(sim!=null)
                {
                    Destroy(sim);
                }
                TouchInputModule tim = goEventSystem.GetComponent<TouchInputModule>();
                if(tim!=null)
                {
                    tim.enabled=false;
                    tim.forceModuleActive=false;
                }
                JoystickEventSystem jes = goEventSystem.AddComponent<JoystickEventSystem>();
                JoystickEventSystem.instance = jes;
                jes.forceModuleActive=true;
            }
            // The pointer drawer is created once and kept; it is enabled while controllers exist
            // and disabled afterwards.
            if(joystickDrawer==null)
            {
                joystickDrawer = this.gameObject.AddComponent<JoystickPointerDrawer>();
            }
            joystickDrawer.enabled=true;
        }
        else
        {
            // With no controllers left, the joystick module is removed and the touch module forced
            // active again; the destroyed standalone module is not re-added.
            if(JoystickEventSystem.instance!=null)
            {
                Destroy(JoystickEventSystem.instance);
                JoystickEventSystem.instance=null;
                TouchInputModule tim = goEventSystem.GetComponent<TouchInputModule>();
                tim.forceModuleActive=true;
                tim.enabled=true;
            }
            if(joystickDrawer!=null)
            {
                joystickDrawer.enabled=false;
            }
        }
        // Added once, and only under automatic testing.
        if(Settings.instance.features.automaticTesting && mouserandomizerdrawer == null) {
            mouserandomizerdrawer = this.gameObject.AddComponent<MouseRandomizerDrawer>(); 
        }
        // At a time scale of 0.01 or less, unscaled time drives the clock so animated shaders keep
        // moving while the game is paused or nearly stopped.
        if (Time.timeScale <= 0.01f)
        {
            _ShaderCustomTime += Time.unscaledDeltaTime;
        }
        else
        {
            _ShaderCustomTime += Time.deltaTime;
        }
        // Wraps the clock, so 100.3 becomes 0.3 and shaders see that jump.
        if (_ShaderCustomTime >= 100)
        {
            _ShaderCustomTime -= 100.0f;
        }
        Shader.SetGlobalFloat("_CustomTime", _ShaderCustomTime);
    }

    /// <summary>
    /// Both components are created lazily in Update and kept for the controller's lifetime.
    /// </summary>
    private JoystickPointerDrawer joystickDrawer;
    private MouseRandomizerDrawer mouserandomizerdrawer;

    private void handleEscapeButton()
    {
        // Escape is ignored on the cartoon screen and while an Init instance exists.
        if(ProgressPanelsV2.instance.currentMenuScreen==ProgressPanelsV2.MenuScreen.Cartoon || Init.instance!=null)
        {
            return;
        }

        // Escape
        if (GloFu.inMenu)
        {
            if (MySDKCaller.Features.Instance.IsMySDKReady())
            {
                MySDKCaller.Billing.Instance.Exit(myGamezSDK.name, "MyExitCallBack");
            }
        }
        else
        {
            // In game, only an unpaused game reacts, by sending the paused event to the fox guide.
            if(Gval.mainContScript!=null && !Gval.mainContScript.paused) {
                foxGuide.instance.foxGuideEventReceived(Loc.ID.ui_paused, "");
            }
        }
    }

	/// <summary>
	/// Coroutine: waits on the popup's OK listener, and on confirmation tries to send settings,
	/// waits 250 ms and quits; Application.Quit does nothing in the editor, so there, as on cancel,
	/// the popup is destroyed afterwards.
	/// </summary>
	public IEnumerator wantToQuitPopup()
	{
        string question = Loc.getString(Loc.ID.button_exitGame);
        ProgressPanelsV2.instance.showPopup(PopupPanel.POPUPTYPE.SELECTION, question, true);
		
        yield return this.StartCoroutine(ProgressPanelsV2.instance.popupPanel.GetComponent<PopupPanel>().waitOkListenerPressed());

        if (!ProgressPanelsV2.instance.popupCancelPress)
        {
            // Close down game
			ProgressPanelsV2.instance.trySendSettingsToServer();
			yield return GloFu.wait_250ms;

            Application.Quit();
		}
        ProgressPanelsV2.instance.destroyPopup();
	}

	public void userLoggedIn()
	{
		checkFreeCharacterUpgrade();
	}
	
	/// <summary>
	/// Compares the stored free-upgrade date with the server-adjusted date formatted as yyyy-MM-dd;
	/// any difference, a missing stored date included, creates a client-side event with today's
	/// string as both arguments.
	/// </summary>
	private void checkFreeCharacterUpgrade() 
	{
        string now = PacketHandlerEscape.instance.getAdjustedServerDate().ToString("yyyy-MM-dd");
		 
        // A missing or non-numeric stored count leaves the player with 0 free upgrades.
        if (!int.TryParse(Settings.getSettingUser(DatabaseEscape.KeyValueUser.freeCharUpCount), out ScoreCounter.instance.playerFreeUpgrades))
        {
			ScoreCounter.instance.playerFreeUpgrades=0;
		}

        string date = Settings.getSettingUser(DatabaseEscape.KeyValueUser.freeCharUpDate);

        if (string.CompareOrdinal(date, now) != 0)
        {
            ClientSideEvents.instance.createFreeCharacterUpgradeClientSideEvent(now, now);
        }
    }

	/// <summary>
	/// Runs once when a game finishes; levelCancelled chooses between crediting coins only and the
	/// full path of records, analytics, menu routing and loading scene 1.
	/// </summary>
	public void gameEnded(bool levelCancelled) {
        ResLoad.instance.ingameAssets = null;

        if (Settings.instance.features.network)
        {
            ScoreCounter.instance.heatmapSender.sendToServer((short)SceneManager.GetActiveScene().buildIndex);
        }

        if(Gval.mainContScript.currentGeneralBoostFreebie>0 || Gval.mainContScript.receivedFreeBoostDrop)
        {
    		currentGeneralBoost = null;
        }
        
        ScoreCounter.instance.updateScoreAchievement(ScoreCounter.instance.getCurrentScoreF(), false);

        // Send challenge data about goals completed
        int total = ScoreCounter.instance.completedGoalsDuringGameplay.Count;
        for (int i = 0; i < total; ++i )
        {
            Gval.CHALLENGETYPE challengeType = ScoreCounter.instance.completedGoalsDuringGameplay[i];
            if(challengeType==Gval.CHALLENGETYPE.NONE)
            {
                continue;
            }
            DatabaseEscape.instance.updateChallengeCompletionCount(Settings.instance.currentUserID, challengeType, true);
        }
        ScoreCounter.instance.completedGoalsDuringGameplay.Clear();

		// A cancelled game credits the score without boss bonus minus the goal score, so 500 with
		// a goal score of 120 adds 380 coins; it saves, updates the coin display, and loads no
		// scene.
		if(levelCancelled)
		{
            ScoreCounter.instance.playerCoins += ScoreCounter.instance.getCurrentScoreAlwaysWithoutBossBonus()-ScoreCounter.instance.completeGoalScore;
            Settings.setSettingUser(DatabaseEscape.KeyValueUser.koins, "" + ScoreCounter.instance.playerCoins);
			Settings.saveSettingsUserAsync();
			ProgressPanelsV2.instance.updateCoinValue();

			// Analytics events are sent only from device builds, never from the editor.
			if(!Application.isEditor) {
				string key = "LevelCanceled2";
				var props = new Dictionary < string, object > ();
				props.Add("Time", ScoreCounter.instance.clockedTime);
				props.Add("KOs", ScoreCounter.instance.scoreKO);
				props.Add("Level", ResLoad.instance.themeInfos[ProgressPanelsV2.instance.selectedThemeIndex].getDebugLevelName(ProgressPanelsV2.instance.selectedLevelIndex));
				Analytics.CustomEvent(key, props);
			}
			ScoreCounter.instance.scoreWhenGameStarted=0;
		}
		else
		{			
			// Records and analytics use the carried-over start score plus this run's score, while
			// coins use only this run's score minus the goal score; the carried score is then
			// reset to 0.
			int scorePlusOld=ScoreCounter.instance.scoreWhenGameStarted+ScoreCounter.instance.getCurrentScore();
			ScoreCounter.instance.scoreWhenGameStarted=0;
            ScoreCounter.instance.playerCoins += ScoreCounter.instance.getCurrentScore() - ScoreCounter.instance.completeGoalScore;

            Settings.setSettingUser(DatabaseEscape.KeyValueUser.koins, "" + ScoreCounter.instance.playerCoins);
			Settings.saveSettingsUserAsync();
            
            ThemeInfo.THEME theme = Gval.levelController.myThemInfo.theme;
			// This local levelID hides the static field for the rest of the block.
			short levelID = (short)Gval.levelController.LevelID;
			short characterID = (short)Gval.playerController.myGlobInfo.myCharacterInfo.myType;
			short accountID = (short)Settings.instance.currentUserID;
			GloFu.updateLevelRecord(theme, levelID, characterID, 
			                        DatabaseEscape.instance.accountIdToName(accountID), scorePlusOld, 
			                        ScoreCounter.instance.clockedTime, ScoreCounter.instance.enemyKOs);
			RenderTimeCollector timeCollector = Gval.mainCamScript.GetComponent< RenderTimeCollector >();
			if(timeCollector!=null) {
				// Forces an FPS calculation so the performance event below reports values for this
				// run.
				timeCollector.forceFPSCalc();
			}

			if(!Application.isEditor) {
				string themeName = ResLoad.instance.themeInfos[ProgressPanelsV2.instance.selectedThemeIndex].theme.ToString();
				string key = "GameOver2_" + themeName + "_" + DataUtils.intToString(levelID);
				var props = new Dictionary < string, object > ();
				props.Add("Score", scorePlusOld);
				props.Add("Time", ScoreCounter.instance.clockedTime);
				props.Add("KOs", ScoreCounter.instance.enemyKOs);
				props.Add("Character", selectedCharacter.name);
				props.Add("Dmg_Projectile", ScoreCounter.instance.analytic.damage_projectile);
				props.Add("Dmg_Walls ", ScoreCounter.instance.analytic.damage_walls);
				props.Add("Dmg_Water", ScoreCounter.instance.analytic.damage_water);
				props.Add("Dmg_PushObject", ScoreCounter.instance.analytic.damage_pushObject);
                Analytics.CustomEvent(key, props);

				key = "GameOver_MISC";
				props = new Dictionary < string, object > ();
				props.Add("Pressed_Left", ScoreCounter.instance.analytic.num_pressLeft);
				props.Add("Pressed_Right", ScoreCounter.instance.analytic.num_pressRight);
				props.Add("Boost_Uses", ScoreCounter.instance.analytic.num_boostUses);
				props.Add("HPs_Collected", ScoreCounter.instance.analytic.num_hpCollected);
				props.Add("ThrowRock_Cols", ScoreCounter.instance.analytic.num_throwRockCollisions);
				props.Add("KO_Normal", ScoreCounter.instance.analytic.num_knockoutNormal);
				props.Add("KO_Rock", ScoreCounter.instance.analytic.num_knockoutRock);
				props.Add("KO_Boost", ScoreCounter.instance.analytic.num_knockoutBoost);
				Analytics.CustomEvent(key, props);

				key = "GameOver_DMG_2";
				props = new Dictionary < string, object > ();
				props.Add("Projectiles_Shot", ScoreCounter.instance.analytic.num_projectilesShot);
				props.Add("BasicProjectile_Hit", ScoreCounter.instance.analytic.num_projectileHitBasic);
				props.Add("PredictProjectile_Hit", ScoreCounter.instance.analytic.num_projectileHitPredict);
				props.Add("Projectiles_Hit_Other", ScoreCounter.instance.analytic.num_projectileHitOther);
				props.Add("Wall_Collisions", ScoreCounter.instance.analytic.num_wallCollisions);
				props.Add("PushObject_Hits", ScoreCounter.instance.analytic.num_pushObjectHits);
				Analytics.CustomEvent(key, props);
				if(timeCollector!=null) {
					// The performance event key ends in the quality setting, so each quality level
					// reports under its own event.
					key = "DevicePerfIngame_"+Settings.instance.qualitySetting;
					props = new Dictionary < string, object > ();
					props.Add("fps", timeCollector.fps);
					props.Add("renderTimeAvg", timeCollector.avgRenderTime);
					props.Add("themeID", (short)theme);
					props.Add("levelID", levelID);
					props.Add("charID", characterID);
					Analytics.CustomEvent(key, props);
				}
			}

            Time.timeScale = 1.0f;

            MainMenu.instance.showUI();

            // Game gose to diferent places
            if (currentGameMode == GAMEMODE.GAMEMODE_EVENT)
            {
                ProgressPanelsV2.instance.changeMenuScreen((int)ProgressPanelsV2.MenuScreen.LevelSelect);
            }
            else if (currentGameMode == GAMEMODE.GAMEMODE_NORMAL || currentGameMode == GAMEMODE.GAMEMODE_CHALLENGE_SINGLERUN
                || currentGameMode == GAMEMODE.GAMEMODE_BOSS_FIGHT || currentGameMode == GAMEMODE.GAMEMODE_DEFENCE)  
            {
                if (Gval.levelController.levelPassedByGoals)
                    challengeUpdater.setNextChallengeSet(currentThemeIndexValue, currentLevelIndexValue);
                if (Settings.instance.features.network)
                {
                    if(!Gval.levelController.levelPassedByGoals)
                    {
                        if(ScoreCounter.instance.clockedTime>30f)
                        {
                            ScoreCounter.instance.onlineBattleData.sendToServer();
                        }
                    }
                }
                ProgressPanelsV2.instance.changeMenuScreen(7);
            }
            else if (currentGameMode == GAMEMODE.GAMEMODE_MULTIPLAYER_BATTLE)
            {
                if (Settings.instance.features.network)
                {
                    ScoreCounter.instance.onlineBattleData.sendToServer();
                }
                ProgressPanelsV2.instance.changeMenuScreen(21);
            }

		    Gval.mainContScript.levelID = 0;
            // Loading scene 1 triggers OnLevelWasLoaded, which resets time scale, gravity and
            // camera for the menu.
            SceneManager.LoadScene(1);
		}
        // Achievements are saved on both the cancelled and the finished path.
        ScoreCounter.instance.saveAchievements();
	}

	/// <summary>
	/// Resets the character or the general boost to its starting state: not immediate zeroes
	/// cameraValueInc and boostTimeCount, immediate sets them to 1 and 5555; both leave the state
	/// NOT_READY and reset the boost frame image.
	/// </summary>
	public void SetBoostStartUpValues(Gval.BOOSTTYPE boostType, bool activeImmediately)
	{
		if(boostType == Gval.BOOSTTYPE.NORMALBOOST)
		{
			if(activeImmediately == false)
			{
				currentCharacterBoost.cameraValueInc = 0.0f;
				currentCharacterBoost.boostTimeCount = 0.0f;											
				currentCharacterBoost.timedBoostState = BoostInfoAsset.TIMED_BOOST_STATE.NOT_READY;

                Gval.mainCamScript.icons.boostFrame.GetComponent<SpriteRenderer>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.Boost_frame);
			}
			else
			{
				currentCharacterBoost.cameraValueInc = 1.0f;
				currentCharacterBoost.boostTimeCount = 5555.0f;										
				currentCharacterBoost.timedBoostState = BoostInfoAsset.TIMED_BOOST_STATE.NOT_READY;
                Gval.mainCamScript.icons.boostFrame.GetComponent<SpriteRenderer>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.Boost_frame);
			}								
		}		
		
		if(boostType == Gval.BOOSTTYPE.GENERALBOOST)
		{
			if(activeImmediately == false)
			{
				currentGeneralBoost.cameraValueInc = 0.0f;
				currentGeneralBoost.boostTimeCount = 0.0f;											
				currentGeneralBoost.timedBoostState = BoostInfoAsset.TIMED_BOOST_STATE.NOT_READY;

                // Renderer.material gives this renderer its own material instance, so the texture
                // change affects only this frame icon.
                Gval.mainCamScript.icons.boostFrameGeneral.GetComponent<Renderer>().material.SetTexture("_TexBase", GloFu.getGeneralBoostImage(ResLoad.EMenuImages.Boost_General_Base));
			}
			else
			{
				currentGeneralBoost.cameraValueInc = 1.0f;
				currentGeneralBoost.boostTimeCount = 5555.0f;										
				currentGeneralBoost.timedBoostState = BoostInfoAsset.TIMED_BOOST_STATE.NOT_READY;

                Gval.mainCamScript.icons.boostFrameGeneral.GetComponent<Renderer>().material.SetTexture("_TexBase", GloFu.getGeneralBoostImage(ResLoad.EMenuImages.Boost_General_Base));
			}
		}		
	}


    /// <summary>
    /// Detaches the controller and marks it DontDestroyOnLoad so it survives the reload, destroys
    /// any "Reporter" object, then instantiates the ApplicationReloader prefab from Resources.
    /// </summary>
    public void ApplicationReload()
    {
        instance.transform.SetParent(null);

        DontDestroyOnLoad(instance.gameObject);

        GameObject reporter = GameObject.Find("Reporter");
        if (reporter != null)
        {
            Destroy(reporter);
        }

        Transform reloader = Resources.Load<Transform>("Prefabs/Menu/ApplicationReloader");
        Transform clone = Instantiate(reloader);
    }

	/// <summary>
	/// Skips null entries and checks each name by length before the ordinal comparison; whatever
	/// the list holds, an empty list included, client-side events are reloaded from the database at
	/// the end.
	/// </summary>
	public void configsChanged(List<ClientConfig> list)
	{
		int n = list.Count;
		for(int i=0;i<n;++i) {
			ClientConfig cfg = list[i];
			if(cfg==null)
			{
				continue;
			}
			if(cfg.name.Length==ClientConfig.translations.Length
			   && string.CompareOrdinal(cfg.name, ClientConfig.translations)==0)
			{
			}
            else if (cfg.name.Length == ClientConfig.dailyEvent.Length
			   && string.CompareOrdinal(cfg.name, ClientConfig.dailyEvent)==0)
            {
            }
            else if (cfg.name.Length == ClientConfig.specialEvent.Length
			   && string.CompareOrdinal(cfg.name, ClientConfig.specialEvent)==0)
            {
            }
        }
        ClientSideEvents.instance.loadFromDatabase();
	}
    
    /// <summary>
    /// Created in Awake and used by gameEnded.
    /// </summary>
    [System.NonSerialized]
    public ChallengeUpdater challengeUpdater;
    private float goalCheckerTimer;

	/// <summary>
	/// Sets quitting, exits the billing SDK under a fixed object name, and with notifications
	/// enabled schedules the come-back notification. The calls share one delay, title, text, id and
	/// profile.
	/// </summary>
	private void OnApplicationQuit()
	{
		quitting=true;
        MySDKCaller.Billing.Instance.Exit("MyGamezSDK", "MyExitCallBack");

        if (Settings.instance.features.notifications)
        {
            UTNotifications.Manager.Instance.ScheduleNotification(172800, Application.productName, Loc.getString(Loc.ID.ui_text_come_back_and_play), 1, null, "default_notification_profile");
            ScoreCounter scoreCtr = this.gameObject.GetComponent<ScoreCounter>();
            int longestTime = scoreCtr.returnLongestCharacterEnergyRegenTime();
            if (longestTime > 0)
            {
                UTNotifications.Manager.Instance.ScheduleNotification(172800, Application.productName, Loc.getString(Loc.ID.ui_text_come_back_and_play), 1, null, "default_notification_profile");
            }
            if (scoreCtr.multiplayerEnergy<100f)
            {
                // Low multiplayer energy adds a call when the computed wait exceeds 120: energy 40
                // gives 7200 × 60 / 100 = 4320, which schedules it, while energy 99 gives 72,
                // which does not.
                float depletionRatio = 100f - scoreCtr.multiplayerEnergy;
                float timeForFullDrain = 7200;
                int wait = (int)(timeForFullDrain * depletionRatio / 100f);
                if (wait > 120)
                {
                    UTNotifications.Manager.Instance.ScheduleNotification(172800, Application.productName, Loc.getString(Loc.ID.ui_text_come_back_and_play), 1, null, "default_notification_profile");
                }
            }
        }
    }

    /// <summary>
    /// Unity calls this with false on resume, which only cancels notifications; a true value
    /// schedules the same notifications as quitting.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus) { OnApplicationResume(); return; }
        if (Settings.instance.features.notifications)
        {
            UTNotifications.Manager.Instance.ScheduleNotification(172800, Application.productName, Loc.getString(Loc.ID.ui_text_come_back_and_play), 1, null, "default_notification_profile");
            ScoreCounter scoreCtr = this.gameObject.GetComponent<ScoreCounter>();
            int longestTime = scoreCtr.returnLongestCharacterEnergyRegenTime();
            if (longestTime > 0)
            {
                UTNotifications.Manager.Instance.ScheduleNotification(172800, Application.productName, Loc.getString(Loc.ID.ui_text_come_back_and_play), 1, null, "default_notification_profile");
            }
            if (scoreCtr.multiplayerEnergy < 100)
            {
                float depletionRatio = 100f - scoreCtr.multiplayerEnergy;
                float timeForFullDrain = 7200;
                int wait = (int)(timeForFullDrain * depletionRatio / 100f);
                if (wait > 120)
                {
                    UTNotifications.Manager.Instance.ScheduleNotification(172800, Application.productName, Loc.getString(Loc.ID.ui_text_come_back_and_play), 1, null, "default_notification_profile");
                }
            }
        }
    }

    /// <summary>
    /// Clears every pending notification so none fires while the game is in the foreground.
    /// </summary>
    private void OnApplicationResume()
    {
        if (Settings.instance.features.notifications)
        {
            UTNotifications.Manager.Instance.CancelAllNotifications();
        }
    }
}
