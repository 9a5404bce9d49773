/*
 * Runs one level session. Awake finds the level controller and the player character, keeps the
 * character disabled, reads the general boost uses and the continue-after-death settings, and
 * marks whether the level has challenges. Start applies the mode and daily event setup, then runs
 * startWait. startWait counts down, enables the character and waits for it to move forward before
 * starting the clock and maybe dropping a gift. Update raises damage reduction, passes game-speed
 * modifier changes into Time.timeScale and ticks the registered effect casters. changePauseState
 * swaps time scale, cameras and menus, and activatePowerUp spends character or general boosts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MainController : MonoBehaviour
{
	/// <summary>
	/// Seconds between updateEffectCasters calls from Update; the daily event totem also gets this
	/// as its own check interval.
	/// </summary>
	private const float updateEffectCasterInterval = 0.1f;
	
	/// <summary>
	/// sendCommand raises this event with the current character boost's duration as the effect
	/// value.
	/// </summary>
	public delegate void EnemyCommander(Gval.ENEMYCOMMAND command, float effect);
	public static event EnemyCommander HandleEnemyCommanderMessage;

	[TooltipAttribute("starts from 1.")]
	public int levelID;
	[System.NonSerialized]
	public bool fadingUp = false;
	[System.NonSerialized]
	public bool generalBoostUsedUp = false;
	[System.NonSerialized]
	public bool doneStartWait = false;
	[System.NonSerialized]
	public bool characterIsMoving = false;
	[System.NonSerialized]
	public int gamePlayGeneralBoostCount = 0;
	[System.NonSerialized]
	public int currentGeneralBoostFreebie = 0;
	[System.NonSerialized]
	public bool receivedFreeBoostDrop = false;
	public Color pauseIconColor = new Color();
	[System.NonSerialized]
	public float pauseIconFadeAlpha = 1.0f;
	public LayerMask boostIconLayerMask;
	public float LevelRayCastHeight = 10.0f;
	
	
	public static float waitTime = 3.0f;
	public static bool waitingForStartCommand = false;

	[System.NonSerialized]
	public bool goalIndicatorMoved = true;
	[System.NonSerialized]
	public float dmgReceiveReduce = 0.5f;
	[System.NonSerialized]
	public float forceComboMultiplier = 1f;
	[System.NonSerialized]
	public float currentWaitTime = GlobalController.startWaitTime;
	Transform mylevelController;

	[System.NonSerialized]
	public List<EffectCaster> activeEffectCasters = new List<EffectCaster>();
	[System.NonSerialized]
	public bool paused = false;
	/// <summary>
	/// Saved when pausing so unpausing brings back a sped-up or slowed time scale instead of 1.
	/// </summary>
	float timeScaleBeforePause = 1.0f;
	
	[System.NonSerialized]
    public bool continueAfterDeath = false;

	[System.NonSerialized]
	public bool giveUpAfterDeath = false;

	[System.NonSerialized]
	public float continueAfterDeathDiamondsExpenceIncrease_value;

	[System.NonSerialized]
	public int continueAfterDeathCount_value;

	/// <summary>
	/// Time collected for updateEffectCasters; only one interval is taken off per tick, so the
	/// remainder carries over.
	/// </summary>
	private float updateEffetCasterElapsed;

	private MainCharacterController maincharcont = null;

	void Awake ()
	{
		paused = false;
		Time.timeScale = 1.0f;
		mylevelController = GameObject.FindGameObjectWithTag ("LC").transform;
		maincharcont = GameObject.FindWithTag ("Player").GetComponent<MainCharacterController> ();

		// When several objects carry the Player tag, the last one that also has ObjectGlobalInfo
		// replaces the one FindWithTag returned.
		var players = GameObject.FindGameObjectsWithTag ("Player");

		for (int i = 0, imax = players.Length; i < imax; i++) {
			if (players [i].GetComponent<ObjectGlobalInfo> () != null) {
				maincharcont = players [i].transform.GetComponent<MainCharacterController> ();
			}
		}

		// Stays disabled until startWait has finished its countdown.
		maincharcont.enabled = false;

		pauseIconColor = Color.white;

		
		if(GlobalController.currentGeneralBoost != null)
		{
			gamePlayGeneralBoostCount = GloFu.returnMaxGeneralBoostUses(ref GlobalController.currentGeneralBoost, transform.GetComponent<MainController>()); 
		}

		continueAfterDeathDiamondsExpenceIncrease_value = ResLoad.instance.generalConfigsAsset.continueAfterDeathDiamondsExpenceIncrease;
		continueAfterDeathCount_value = ResLoad.instance.generalConfigsAsset.continueAfterDeathMaxCount;

		// Short-circuit order matters: with an empty challenge list the ongoing challenge is never
		// read, and the level counts as having no challenge.
		if (ScoreCounter.instance.currentRuntimeChallenges.Count == 0 || ScoreCounter.instance.currentlyOngoingRuntimeChallenge.challengeType == Gval.CHALLENGETYPE.NONE)
		{
			ScoreCounter.instance.zeroChallengeLevel = true;
		}
		else
		{
			ScoreCounter.instance.zeroChallengeLevel = false;
		}

	}

	void Start ()
	{
		// Baseline for Update, which only changes Time.timeScale when the modifier moves away from
		// this value.
		earlierModifier = GloFu.modifyGlobalAttribute(Gval.AttributeModifierType.GameSpeedup,1);

		maincharcont.setBoostIcon (2, false);
		GlobalController.currentCharacterBoost.reset ();
		if(GlobalController.currentGeneralBoost != null)
		{
			GlobalController.currentGeneralBoost.reset();
		}
		GameObject.Instantiate (mylevelController.GetComponent<LevelController> ().myThemInfo.buff, Gval.player.position, Quaternion.identity);
		ScoreCounter.instance.updateRuntimeGoalInfo (true);
		// Started by name, so it can also be stopped by name.
		StartCoroutine ("startWait");

		// Defence mode only stays active when the ongoing challenge is Defend_object; otherwise it
		// falls back to a single-run challenge.
		if (GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_DEFENCE) {
			if (ScoreCounter.instance.currentRuntimeChallenges.Count <= 0 || ScoreCounter.instance.currentlyOngoingRuntimeChallenge.challengeType != Gval.CHALLENGETYPE.Defend_object) {
				GlobalController.currentGameMode = GlobalController.GAMEMODE.GAMEMODE_CHALLENGE_SINGLERUN;
			}
		}
		else if(GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_EVENT)
		{
			var dailyEventaasd = ChallengeUpdater.instance.currentClientDailyEvent;
			
			if(dailyEventaasd != null)
			{
				switch((Gval.DAILYEVENTTYPES)dailyEventaasd.dailyEventType)
				{
				case Gval.DAILYEVENTTYPES.DET_INFINITEBOOST:
					transform.gameObject.AddComponent<ActivateBoostWhenCharMoving>();
					break;

				case Gval.DAILYEVENTTYPES.DET_MINIHUNTERS:
					string path = @"Prefabs/GeneralPrefabs/Totems/TotemSpeedBuff";

					Transform totemPrefab = Resources.Load<Transform>(path);
					if (totemPrefab != null)
					{
						Vector3 aPos = Gval.player.position;


						// The totem appears at the player, is told to override spawning, gets no
						// radius effect and the shared check interval, loses its collider and
						// first child, and its ranged position reaches 120.
						Transform totem = Instantiate(totemPrefab,	aPos, Quaternion.Euler(0, 184, 0));

						EffectCaster effCaster = totem.GetComponent<EffectCaster>();
						effCaster.overrideSpawning = true;
						effCaster.radiusEffect = null;
						effCaster.checkEffectInterval = updateEffectCasterInterval;

						Destroy(totem.GetComponent<Collider>());
						totem.GetChild(0).gameObject.SetActive(false);

						totem.GetComponent<rangedPosition>().maxRange = 120f;
					}

					break;

				case Gval.DAILYEVENTTYPES.DET_MIXEDMATCH:
					break;

				case Gval.DAILYEVENTTYPES.DET_SPEEDRUN:
					setSpeedRunValues();
					break;
				}
			}
		}
	}


	public void setSpeedRunValues()
	{
		// Scales the character's base values by 1.5. For example, speed 10 with defaultDrag 0.2
		// gives maxSpeed 15 and forwardForce 10 × 0.2 × 300 × 1.5 = 900.
		float spamt = 1.5f;
		Gval.playerController.rotationSpeed 			= Gval.playerController.myGlobInfo.myCharacterInfo.rotationSpeed *spamt;
		// Copied after rotationSpeed is set so the default holds the scaled value too; force
		// likewise copies forwardForce.
		Gval.playerController.rotationSpeedDefault 		= Gval.playerController.rotationSpeed;
		Gval.playerController.rotationSpeedMax 			= Gval.playerController.myGlobInfo.myCharacterInfo.maxRotation *spamt;
		Gval.playerController.maxSpeed 					= Gval.playerController.myGlobInfo.myCharacterInfo.speed*spamt;
		Gval.playerController.forwardForce 				= (Gval.playerController.myGlobInfo.myCharacterInfo.speed * Gval.playerController.defaultDrag * 300)*spamt;
		Gval.playerController.force 					= Gval.playerController.forwardForce;
	}

	/// <summary>
	/// Same formulas without the 1.5 factor, which undoes setSpeedRunValues.
	/// </summary>
	public void resetCharacterSpeedAndTurningValuesToDefault()
	{
		Gval.playerController.rotationSpeed 			= Gval.playerController.myGlobInfo.myCharacterInfo.rotationSpeed;
		Gval.playerController.rotationSpeedDefault 		= Gval.playerController.rotationSpeed;
		Gval.playerController.rotationSpeedMax 			= Gval.playerController.myGlobInfo.myCharacterInfo.maxRotation;
		Gval.playerController.maxSpeed 					= Gval.playerController.myGlobInfo.myCharacterInfo.speed;
		Gval.playerController.forwardForce 				= (Gval.playerController.myGlobInfo.myCharacterInfo.speed * Gval.playerController.defaultDrag * 300);
		Gval.playerController.force 					= Gval.playerController.forwardForce;
	}
	
	
	public IEnumerator startWait ()
	{
		var levcont = mylevelController.GetComponent<LevelController>();

		if (GlobalController.pressedRestart)
			currentWaitTime = 0;

		// Keeps waiting after the countdown reaches zero for as long as the level blocks start-up;
		// while paused, deltaTime is zero, so the countdown also stops.
		while(currentWaitTime > 0 || levcont.blockStartUp)
		{




			currentWaitTime -= Time.deltaTime;
			yield return null;
		}
		
		
		// Shows how many goals are left, except in multiplayer battle or when no challenge is
		// ongoing.
		if (GlobalController.currentGameMode != GlobalController.GAMEMODE.GAMEMODE_MULTIPLAYER_BATTLE && ScoreCounter.instance.currentRuntimeChallenges.Count > 0 && ScoreCounter.instance.currentlyOngoingRuntimeChallenge.challengeType != Gval.CHALLENGETYPE.NONE)
		{
			string message = ScoreCounter.instance.currentRuntimeChallenges.Count + " " +  Loc.getString(Loc.ID.ui_text_goals_to_do);

			Gval.mainCamScript.icons.goalInfo.GetComponent<FloatingText_ingame>().showFloatingTextGoalsLeft(message, false,false);
		}
		
		
		// Waits one more frame after the goal text before the character is enabled.
		yield return null;

		var rtc = Gval.mainCamScript.gameObject.AddComponent<RenderTimeCollector>();
		// autoReset is off; changePauseState resets this collector on every pause change.
		rtc.autoReset = false;
		
		// Takes the controller from Gval, replacing the one Awake found.
		maincharcont = Gval.playerController;
		maincharcont.enabled = true;
		// Sets collision and wall-hit times to the current clock so timing checks start from the
		// moment of control.
		maincharcont.timeLastCollision = ScoreCounter.instance.clockedTime;
		maincharcont.timeLastHitWall = ScoreCounter.instance.clockedTime;
		

		// The clock and gift wait until the character first moves forward.
		while(!Gval.playerController.moveFlagCheck(Gval.MovementMode.Forward))
		{
			yield return null;
		}

		StartCoroutine(GloFu.StartWatch(Gval.mainCamScript.icons.textClock));
		doneStartWait = true;

		// A gift drops only when no general boost was taken. Random.value is in [0, 1], so a
		// configured chance of 0.25 drops one in about a quarter of such runs.
		if (GlobalController.currentGeneralBoost == null && Random.value < ResLoad.instance.generalConfigsAsset.returnCurrentBoostChance(ScoreCounter.instance.numPlays))
			dropGift();
		
		InputHandler.instance.timeLastInput = Time.time;

		if (ScoreCounter.instance.onlineBattleData != null)
		{
			ScoreCounter.instance.onlineBattleData.reset_write();
		}

	}
	

	// a gift with one of the helpers falls in front of a player who took none (GiftIngame gives it for this run)
	void dropGift()
	{
		BoostInfoAsset.Boost[] boosts = ResLoad.instance.generalBoostInfo.boosts;
		// Placed 10 units ahead of the player and 10 units up.
		GiftIngame gift = Instantiate(Resources.Load<GiftIngame>("Prefabs/GeneralPrefabs/GiftIngame"), Gval.player.position + Gval.player.forward * 10f + Vector3.up * 10f, Quaternion.identity);
		// The integer Random.Range excludes its maximum, so any boost index from 0 to Length − 1
		// can be chosen.
		gift.myGiftType = boosts[Random.Range(0, boosts.Length)].myGlobalType;
	}

	float earlierModifier;
	void Update ()
	{
		dmgReceiveReduce += Time.deltaTime * 0.01f;
		dmgReceiveReduce = Mathf.Clamp(dmgReceiveReduce, 0.5f, 1.0f);
		
		// Time.timeScale changes in proportion to the change in the modifier. From scale 1, a
		// modifier going from 1 to 1.2 gives modDiff 0.2 and a scale of 1.2.
		float currMod = GloFu.modifyGlobalAttribute(Gval.AttributeModifierType.GameSpeedup,1F);
		if(currMod != earlierModifier)
		{
			float modDiff = (currMod-earlierModifier);
			earlierModifier = currMod;
			Time.timeScale += Time.timeScale * modDiff;
		}



		// After the character is killed, damage reduction and speed tracking still run, but effect
		// casters stop ticking.
		if(Gval.playerController.killed)
		{
			return;
		}


		
		updateEffetCasterElapsed += Time.deltaTime;
		if (updateEffetCasterElapsed >= updateEffectCasterInterval)
		{
			updateEffectCasters(updateEffetCasterElapsed);
			// Subtracting the interval instead of zeroing keeps the overshoot, so ticks stay on
			// average 0.1 s apart.
			updateEffetCasterElapsed -= updateEffectCasterInterval;
		}
		
		
	}

	public void changePauseState()
	{
		changePauseState (false);
	}
	
	/// <summary>
	/// Toggles on each call. gameOver only skips switching to the Paused menu screen.
	/// </summary>
	public void changePauseState (bool gameOver)
	{
		paused = !paused;

		if (paused)
		{
			Gval.playerController.pauseStateExitTime = 0.4f;
			
			timeScaleBeforePause = Time.timeScale;
			// A time scale of zero also freezes everything driven by deltaTime, including
			// dmgReceiveReduce and the startWait countdown.
			Time.timeScale = 0;

			Camera mycam = Gval.mainCamScript.myCamera;

			// The main camera's first child camera is switched together with the main one.
			if (Gval.mainCamera.childCount > 0)
			{
				Camera cam = Gval.mainCamera.GetChild(0).GetComponent<Camera>();
				
				if (cam != null)
					cam.enabled = false;
			}
			
			if (mycam != null)
				mycam.enabled = false;
			
			MainMenu.instance.showUI();

			
			if (!gameOver)
				ProgressPanelsV2.instance.changeMenuScreen((int)ProgressPanelsV2.MenuScreen.Paused);

			
			
		}
		else
		{
			
			Time.timeScale = timeScaleBeforePause;

			Camera mycam = Gval.mainCamScript.myCamera;

			if (Gval.mainCamera.childCount > 0)
			{
				Camera cam = Gval.mainCamera.GetChild(0).GetComponent<Camera>();
				
				if (cam != null)
					cam.enabled = true;
			}
			
			if (mycam != null)
				mycam.enabled = true;
			
			if (Gval.player != null)
			{
				// The boost frame comes back only if the character controller is active and the
				// boost is not hidden.
				if (Gval.playerController.isActiveAndEnabled && !Gval.mainCamScript.boostHidden)
				{
					Gval.mainCamScript.setBoostFrameActive(true);
				}
				
				
				
			}
			
			
			ProgressPanelsV2.instance.changeMenuScreen((int)ProgressPanelsV2.MenuScreen.Game);
			MainMenu.instance.hide.SetActive(false);
			Gval.mainCamScript.updateIconPositions();
			
		} 
		
		// This collector exists only after startWait has added it, so before that nothing is
		// reset.
		var rtc = Gval.mainCamScript.GetComponent<RenderTimeCollector>();
		
		if (rtc != null)
		{
			rtc.reset();
			rtc.resetFPS();
		}

		
		
		GlobalController.setCurrentPauseState(paused);
	}
	

	/// <summary>
	/// Waits delay seconds of real time, then one more frame, repeated 1000 times; real time keeps
	/// running during pause. For example, a delay of 0.01 takes at least 10 seconds.
	/// </summary>
	IEnumerator endScoreAnim (float time, int KOs, float score, float delay)
	{
		int safetyCounter = 1000;
		while (safetyCounter > 0)
		{
			float pauseEndTime = Time.realtimeSinceStartup + delay;
			while (Time.realtimeSinceStartup < pauseEndTime)
			{
				yield return 0;
			}
			safetyCounter--;
			yield return null;
		}
	}
	
	public void sendCommand (Gval.ENEMYCOMMAND command)
	{
		// Does nothing when there are no subscribers.
		if (HandleEnemyCommanderMessage != null)
			HandleEnemyCommanderMessage (command, GlobalController.currentCharacterBoost.curr.duration);
		
	}
	
	public void activatePowerUp (Gval.BOOSTTYPE bType)
	{

		// Boost requests are ignored until the character is moving.
		if(!characterIsMoving)
		{
			return;
		}

		switch(bType)
		{
		case Gval.BOOSTTYPE.NORMALBOOST:
		{



			if(Gval.playerController.killed)
			{
				return;
			}



			// The character boost fires only once its cameraValueInc has reached 1.
			if(GlobalController.currentCharacterBoost.cameraValueInc < 1f)
			{
				return;
			}
			
			Gval.player.GetComponent<Boost>().activateBoostFeature(GlobalController.currentCharacterBoost.myGlobalType,GlobalController.currentCharacterBoost.curr.effect);

			Gval.mainCamScript.triggerBoostButtonEffect(Gval.BOOSTTYPE.NORMALBOOST);


			Gval.mainCamScript.icons.boostFrame.GetComponent<SpriteRenderer>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.Boost_frame_pressed);
			if(GlobalController.currentCharacterBoost.curr.triggerScore < updateEffectCasterInterval)
        	{
            	Gval.mainCamScript.setBoostFrameActive(false);
        	}
			
			
			// Counts as both a character-boost use and a general boost use for challenges, and is
			// added to the battle data.
			ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.UseCharacterBoost, Gval.playerController.myGlobInfo.globalType, 1, false, GlobalController.currentCharacterBoost.myGlobalType, Gval.GLOBALTYPE.None);
			ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.UseBoost, Gval.playerController.myGlobInfo.globalType, 1, false, GlobalController.currentCharacterBoost.myGlobalType, Gval.GLOBALTYPE.None);
			ScoreCounter.instance.onlineBattleData.addEvent(Gval.BATTLEEVENTTYPE.BattleEvent_Boost, GlobalController.currentCharacterBoost.myGlobalType, 1);

			break;
		}
			
		case Gval.BOOSTTYPE.GENERALBOOST:
		{

			if(Gval.playerController.killed)
			{
				return;
			}
			
			
			// Needs a general boost in the READY timed state.
			if(GlobalController.currentGeneralBoost == null || GlobalController.currentGeneralBoost.timedBoostState != BoostInfoAsset.TIMED_BOOST_STATE.READY)
			{
				return;
			}
			
			GloFu.playOneInstanceEffect(ResLoad.EspecialEffects.HelperEffect, Gval.playerController.ridePoint.position, Vector3.up);

			Gval.player.GetComponent<Boost>().activateBoostFeature(GlobalController.currentGeneralBoost.myGlobalType,GlobalController.currentGeneralBoost.curr.effect);

			Gval.mainCamScript.triggerBoostButtonEffect(Gval.BOOSTTYPE.GENERALBOOST);

			Gval.mainCamScript.icons.boostFrameGeneral.GetComponent<Renderer>().material.SetTexture("_TexBase",GloFu.getGeneralBoostImage(ResLoad.EMenuImages.Boost_General_Base_pressed));
			
			// The stored use count and activated() change only while uses remain, but the
			// challenge updates below run on every activation.
			if(gamePlayGeneralBoostCount > 0)
			{
				gamePlayGeneralBoostCount --;
				GlobalController.currentGeneralBoost.activated();

				ScoreCounter.instance.onlineBattleData.addEvent(Gval.BATTLEEVENTTYPE.BattleEvent_Boost, GlobalController.currentGeneralBoost.myGlobalType, 1);
			}
			
			
			ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.UseGeneralBoost, Gval.playerController.myGlobInfo.globalType, 1, false, GlobalController.currentGeneralBoost.myGlobalType, Gval.GLOBALTYPE.None);
			ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.UseBoost, Gval.playerController.myGlobInfo.globalType, 1, false, GlobalController.currentGeneralBoost.myGlobalType, Gval.GLOBALTYPE.None);
			
			// Freebies are spent before stored uses. Only the stored-use path writes usesLeft to
			// the database, asynchronously.
			if(currentGeneralBoostFreebie <= 0)
			{
				Database.Job generalBoostUses = DatabaseEscape.instance.updateBoostUsesLeft(Settings.instance.currentUserID,0, GlobalController.currentGeneralBoost.myGlobalType, GlobalController.currentGeneralBoost.usesLeft);
				DatabaseEscape.instance.executeAsync(generalBoostUses);
				
				
				if(gamePlayGeneralBoostCount < 1)
				{
					generalBoostUsedUp = true;
					Gval.mainCamScript.icons.boostFrameGeneral.gameObject.SetActive(false);
				}
				else
				{
					Gval.mainCamScript.icons.boostFrameGeneral.GetChild(0).GetComponent<LocalizationUIElement>().text = gamePlayGeneralBoostCount.ToString();
				}
			}
			else
			{
				// For example, with 2 freebies the first use shows "1" and the second hides the
				// frame and sets generalBoostUsedUp.
				currentGeneralBoostFreebie--;
				
				if(currentGeneralBoostFreebie <= 0)
				{
					generalBoostUsedUp = true;
					Gval.mainCamScript.icons.boostFrameGeneral.gameObject.SetActive(false);
				}
				else
				{
					Gval.mainCamScript.icons.boostFrameGeneral.GetChild(0).GetComponent<LocalizationUIElement>().text = currentGeneralBoostFreebie.ToString();
				}
			}
			break;
			
		}

		default:
		break;
		
		}
		
		

	}
	
	/// <summary>
	/// Prefers a RandomWavesSpawner on the level controller, otherwise the random event manager; if
	/// neither exists, nothing changes.
	/// </summary>
	public void setSpawning (bool spawnEnabled)
	{
		var lc = Gval.levelController;
        var rs = lc.GetComponent<RandomWavesSpawner>();
        if (rs != null)
            rs.spawnAnimals = spawnEnabled;
		else if (Gval.randomEventManager != null)
			Gval.randomEventManager.spawnAnimals = spawnEnabled;
	}
	
	
	
	IEnumerator newGoalTimeSlowDown ()
	{
		// Time.time is scaled, so at half speed this one-second end time lasts about two real
		// seconds.
		GlobalController.slomoEndtime = Time.time + 1.0f;
		
		float slomoTimeScaleEffect = 2;
		GlobalController.slomoEnabled = true;
		
		Time.timeScale = 1 / slomoTimeScaleEffect;
		
		GlobalController.timeScale = 1f * slomoTimeScaleEffect * 3;
		
		// Halving fixedDeltaTime along with the time scale keeps the number of physics steps per
		// real second the same.
		Time.fixedDeltaTime = GlobalController.fixedDeltaTimeOrig / slomoTimeScaleEffect;
		
		while (GlobalController.slomoEndtime > Time.time)
		{
			yield return null;
		}
		
		GlobalController.timeScale = 1f;
		Time.fixedDeltaTime = GlobalController.fixedDeltaTimeOrig;
		// The end sets timeScale to 1, whatever it was before.
		Time.timeScale = 1f;
		GlobalController.slomoEnabled = false;
		GlobalController.slomoEndtime = 0;
		
		yield break;
	}



	void updateEffectCasters (float elapsed)
	{
		// Only the first caster that is due, in list order, triggers per call; the others keep
		// their collected time and trigger on later calls, for example a second due caster 0.1 s
		// later.
		var betty = 0;
		for (int i = 0, imax = activeEffectCasters.Count; i < imax; i++)
		{
			var t = activeEffectCasters[i];
			
			t.checkEffectElapsed += elapsed;
			
			if (t.checkEffectElapsed >= t.checkEffectInterval && betty < 1)
			{
				t.checkEffectElapsed -= t.checkEffectInterval;
				t.trigger ();
				betty++;
			}
		}
	}

}
