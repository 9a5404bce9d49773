/*
 * Tracks one player's run and account progress in a scene-wide singleton. It keeps a per-run score
 * built from clocked time, knockouts and coins, scaled by player level, along with combo counting,
 * progress on runtime, level and character challenges, currencies, and energy that regenerates
 * over wall-clock hours. Awake builds the shared containers, and Start and every level load call
 * resetForNewLevel; Update then drives boost meters, the combo display queue, the game clock and
 * menu regen checks. Gameplay events enter through updateChallengeScores or updateChallenge and
 * fan out to achievement, single-run and character-challenge updates. A completed goal advances
 * the runtime goal queue, and an anti-camping time pool gates both clocked time and knockout
 * credit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.Analytics;


public class ScoreCounter : MonoBehaviour
{
	/// <summary>
	/// checkEnergyRegen adds 20 single-player energy per elapsed hour up to the cap of 100, so an
	/// empty bar refills in five hours; secondsUntilEnergyRegen counts down to the next multiple of
	/// playerEnergyPerPlay.
	/// </summary>
	public const float playerEnergyMax = 100;
	public const float playerEnergyPerPlay = 10;
	/// <summary>
	/// returnLevelMultiplier adds this per player level, so level 5 scores at 1 + 5 * 0.02 = 1.1
	/// times.
	/// </summary>
	public const float levelMultiplierIncrease = 0.02f;
	public const float playerEnergyRegenPerHour = 20;

	/// <summary>
	/// A multiplayer start costs the full 100 and multiplayer_payForStart only allows it from a
	/// full bar, so at 50 per hour a spent bar allows another start after two hours.
	/// </summary>
	public const float multiplayerEnergy_Max = 100;
	public const float multiplayerEnergy_PerPlay = 100;
	public const float multiplayerEnergy_RegenPerHour = 50;

	public const float ScorePerKnockout = 10f;
	/// <summary>
	/// checkComboReset ends a combo once this many seconds of Time.time pass after the last
	/// knockout.
	/// </summary>
	public const float comboResetTime = 2f;
	public const int minComboToShow = 1;
	/// <summary>
	/// resetCombo only records a combo battle event for combos of at least this length.
	/// </summary>
	public const int minComboToGenerateBattleEvent = 2;
	public const int maxChallengesPerLevel = 6;

	/// <summary>
	/// UTC stamp of the last single-player regen; checkEnergyRegen measures elapsed hours from it
	/// and stores its Ticks in the user settings.
	/// </summary>
	[System.NonSerialized]
	public DateTime dateLastEnergyCheck = DateTime.UtcNow;

	[System.NonSerialized]
	public int enemyKOs;

	[System.NonSerialized]
	public float multiplayerEnergy = multiplayerEnergy_Max;
	[System.NonSerialized]
	public DateTime multiplayerEnergy_lastCheck = DateTime.UtcNow;
	/// <summary>
	/// Set to the most recently awakened ScoreCounter and cleared by clearInstance; several methods
	/// read fields through instance instead of this.
	/// </summary>
	public static ScoreCounter instance { 
		get;
		private set;
	}
	

	[System.NonSerialized]
	public long playerCoins;

	[System.NonSerialized]
	public float playerEnergy;

	[System.NonSerialized]
	public int playerDiamonds;
	[System.NonSerialized]
	public int playerMedals;

	[System.NonSerialized]
	public int playerFreeUpgrades;

	[System.NonSerialized]
	public int playerMedalsRanking;


	/// <summary>
	/// Countdown in seconds; while it is positive, Update sets boostSpeedUpInc to 1.2, which speeds
	/// up the timed boost meter in checkTimedBoostActivation. Knockouts set it to 1 and taking a
	/// hit sets it to 0.2, but only while the character's boost is still charging.
	/// </summary>
	private float boostSpeedUpTime = 1;
	private float boostSpeedUpInc = 1.1f;

	[System.NonSerialized]
	public int completeGoalScore;
	[System.NonSerialized]
	public int completeGoalCost;
	[System.NonSerialized]
	public ThemeInfo.Challenge completedGoal;
	/// <summary>
	/// Time.realtimeSinceStartup of the last regen pass in Update's menu branch; passes run at most
	/// once per 30 seconds from it, and both seconds-until helpers measure from it.
	/// </summary>
	[System.NonSerialized]
	public float energy_realtimeLastCheck;
	[System.NonSerialized]
	public int numPlays;
	[System.NonSerialized]
	public int numPlaysOnLevel;
	[System.NonSerialized]
	public int numCurrentSessionPlays;
	[System.NonSerialized]
	public float currentBoostDropChance;
	
	[System.NonSerialized]
	public int maxCombo;
	[System.NonSerialized]
	public int currentCombo;
	/// <summary>
	/// Set once a ComboCount goal has been credited during the current combo, so resetCombo does
	/// not credit the same combo again; resetCombo clears it.
	/// </summary>
	[System.NonSerialized]
	public bool currentComboHasGivenGoalProgress;

	/// <summary>
	/// Knockout points for the run; updateComboAndScore adds 2 per knockout.
	/// </summary>
	[System.NonSerialized]
	public float scoreKO;

	[System.NonSerialized]
	public int coinsCollected;

	[System.NonSerialized]
	public float timeLastKO;

	/// <summary>
	/// Run seconds that count toward score; Update adds to it only while the anti-camp pool is
	/// positive and divides each frame's time by the GameSpeedup modifier.
	/// </summary>
	[System.NonSerialized]
	public float clockedTime;
	[System.NonSerialized]
	public bool clockPaused;

	[System.NonSerialized]
	public int boostEnemiesAffected;
	[System.NonSerialized]
	public int boostEnemiesKOd;
	[System.NonSerialized]
	public int boostGeneralEnemiesAffected;
	[System.NonSerialized]
	public int boostGeneralEnemiesKOd;

	[System.NonSerialized]
	public bool MPAdWatched;

	[System.NonSerialized]
	public bool zeroChallengeLevel = true;

	/// <summary>
	/// Per-round counters; resetForNewLevel replaces the instance with a fresh one for each game
	/// level.
	/// </summary>
	public class RoundAnalytics
	{
		//damage per type
		public float damage_projectile;
		public float damage_walls;
		public float damage_water;
		public float damage_pushObject;

		//number of actions
		public int num_pressLeft;
		public int num_pressRight;
		public int num_boostUses;
		public int num_hpCollected;

		//all shots shot
		public int num_projectilesShot;

		//shots that hit a target at their position
		public int num_projectileHitBasic;

		//all shots that hit predicted positions
		public int num_projectileHitPredict;

		//other shots
		public int num_projectileHitOther;

		//number of wall collisions
		public int num_wallCollisions;

		//hit an object that is pushable
		public int num_pushObjectHits;

		//thrown rock hit something
		public int num_throwRockCollisions;

		//number of knockouts
		public int num_knockoutNormal;

		//number of knockouts via the throwable rock
		public int num_knockoutRock;

		//number of knockouts with the boost
		public int num_knockoutBoost;
	}
	
	public RoundAnalytics analytic = new RoundAnalytics();
	

	/// <summary>
	/// Player level made from XP points, three per level. Points from addPoints wait in an unused
	/// pool, and each update call moves one of them into the counted total. When the total reaches
	/// a multiple of 3, movement stops with a level-up pending until levelUp is called, so level
	/// and levelProgress can report a full bar before the level number changes.
	/// </summary>
	public class PlayerLevel
	{
		public const int pointsPerLevel = 3;

		private long _xpPoints = 0;
		private bool _levelUpWaiting = false;

		private long _xpPointsUnused = 0;

		/// <summary>
		/// Example: 6 points with a level-up pending gives 6 / 3 + 1 - 1 = 2, and the same 6 points
		/// after levelUp give 3; 7 points give 7 / 3 + 1 = 3.
		/// </summary>
		public int level {

			get {
				if(_levelUpWaiting){
					return (int)((_xpPoints) / pointsPerLevel + 1) - 1;
				} else {
					return (int)((_xpPoints) / pointsPerLevel + 1);
				}

			}
		}

		public int xpPoints {
			get {
				return (int)_xpPoints;
			}
		}

		public bool levelUpWaiting {
			get {
				return _levelUpWaiting;
			}
		}

		/// <summary>
		/// Points within the current level, 0 to 2, reported as 3 while a level-up is pending; for
		/// example 6 pending points give 3 and 7 points give 1.
		/// </summary>
		public int levelProgress {

			get {

				int progress = (int)(_xpPoints % pointsPerLevel);
				
				if(progress == 0 && _levelUpWaiting){
					progress = pointsPerLevel;
				}

				return progress;

			}
		}

		/// <summary>
		/// The counted total starts at claimedLevel * 3, the rest of xp goes to the unused pool,
		/// and up to three update calls move it forward, stopping early at a level boundary.
		/// Example: xp 8 with claimedLevel 2 gives 6 counted and 2 unused, then 7 and 8 after two
		/// updates, which is level 3 with progress 2. When xp is below claimedLevel * 3 the pool is
		/// negative and nothing moves.
		/// </summary>
		public PlayerLevel(long xp, int claimedLevel){
			_xpPoints = xp;
			_xpPoints = claimedLevel*pointsPerLevel;

			_xpPointsUnused = xp - _xpPoints;

			if(_xpPointsUnused > 0){

				for (int i = 0; i < pointsPerLevel; i++) {
					update();
				}


			}

		}
		
		/// <summary>
		/// Moves at most one point per call and does nothing while a level-up waits; Update calls
		/// it once per frame outside the game.
		/// </summary>
		public void update(){

			if(levelUpWaiting){
				return;
			}



			if(_xpPointsUnused > 0){
				_xpPoints++;
				_xpPointsUnused--;
				if(_xpPoints % pointsPerLevel == 0){
					_levelUpWaiting = true;
				}
			}
		}

		/// <summary>
		/// Added points only count toward level once update calls move them.
		/// </summary>
		public void addPoints(int num){
			_xpPointsUnused += num;
		}

		public void levelUp(){
			_levelUpWaiting = false;
		}

	}

	[System.NonSerialized]
	public PlayerLevel playerLevel;

	[System.NonSerialized]
	public ThemeInfo.BossLevelConfig bossLevelBonusValues;
	[System.NonSerialized]
	public bool bossDefeated;

	/// <summary>
	/// Creates the shared containers before any Start runs. currentRuntimeChallenges gets one
	/// default challenge, so isChallengeCompleted returns false until that entry is removed.
	/// </summary>
	private void Awake(){
		instance = this;

		heatmapSender = new HeatmapSender();
		heatmapSenderClicks = new HeatmapSender();
		levelGoalIndexes = new List<int>();

		playerLevel = new PlayerLevel(0, 0);

		onlineBattleData = new OnlineBattleData(200);
		currentRuntimeChallenges.Add(new ThemeInfo.Challenge());
		completedGoalsDuringGameplay = new List<Gval.CHALLENGETYPE>(10);
	}

	/// <summary>
	/// Resets per-level state for the first scene, loads the achievement array that
	/// updateAchievement indexes by challenge type, and starts the 30-second regen window.
	/// </summary>
	void Start(){

		resetForNewLevel();

		achievements = ResLoad.instance.achievementsAsset.achievements;
		energy_realtimeLastCheck = Time.realtimeSinceStartup;
		
	}

	/// <summary>
	/// Runs on Start and on every level load. Goal indexes are refreshed first. Menu scenes stop
	/// after a goal safety check. Game scenes clear the run counters, rebuild analytics, mark the
	/// anti-camp checkpoint unset, look up lc and zero the selected character's challenge scores.
	/// Runs without level achievements loaded stop before the combo queue, boss bonus and goal
	/// completion count are reset.
	/// </summary>
	void resetForNewLevel(){
		GloFu.reseedForceValues();

		if(ResLoad.instance.levelAchievements != null){
			updateLevelGoalIndexes();
		}

		
		if(GloFu.isMenuScene){
			PacketHandlerEscape.instance.safetyCheckGoals();
			return;
		}


		maxCombo = 0;
		currentCombo = 0;
		scoreKO = 0f;
		enemyKOs = 0;
		coinsCollected = 0;
		timeLastKO = 0f;
		ChallengeObject.instanceNum = 0;

		clockedTime = 0f;
		anticamp_timePool = 0f;
		

		analytic = new RoundAnalytics();
		// NaN marks the checkpoint as unset; checkAnticamp_distance takes the player's position as
		// the new checkpoint on its next call.
		anticamp_checkpoint = new Vector2(float.NaN, float.NaN);

		heatmapSender.reset();

		// Game scenes must contain an object tagged LC that carries a LevelController, or this
		// line throws.
		lc = GameObject.FindGameObjectWithTag("LC").GetComponent<LevelController>();

		ThemeInfo.Challenge[] characterChals = GlobalController.selectedCharacter.challenges;
		for (int i = 0; i < characterChals.Length; i++) {
			characterChals[i].score = 0; // a character's challenge is scored in one run
		}

		if(ResLoad.instance.levelAchievements == null){
			return;
		}

		updateLevelGoalIndexes();

		indicatedComboCounter.Clear();
		indicatedComboInterval = 0;

		// Boss levels build a new bonus config from the level's values, so Update can decay
		// maxScoreValue during the fight without changing the theme data; LevelID is used 1-based
		// here.
		if(lc.bossLevelType != LevelController.BOSSLEVEL.NONE){
			bossLevelBonusValues = new ThemeInfo.BossLevelConfig(lc.myThemInfo.levels[lc.LevelID - 1].BossLevelConfig.minScoreValue, lc.myThemInfo.levels[lc.LevelID - 1].BossLevelConfig.maxScoreValue, lc.myThemInfo.levels[lc.LevelID - 1].BossLevelConfig.decreaseValue);
		} else {
			bossLevelBonusValues = null;
		}

		completeGoalCost = 0;
		completeGoalScore = 0;
		completedGoal.challengeType = Gval.CHALLENGETYPE.NONE;
		currentGoalCompletionCount = DatabaseEscape.instance.getGoalCompletionCount(currentlyOngoingRuntimeChallenge.challengeType);
	}

	public void getLevelGoals(ThemeInfo.THEME theme, int levelId, Gval.GLOBALTYPE character, bool onlyNotCompleted, List<int> listIndexes){
		// Narrows the ints to short and passes the player's current level.
		getLevelGoals(theme, (short)levelId, (short)playerLevel.level, character, onlyNotCompleted, listIndexes);
	}
	/// <summary>
	/// Fills listIndexes with indexes into the level achievement array that pass every filter. A
	/// NONE theme, a 0 level or a None character argument disables that filter, and a NONE theme or
	/// None character on the challenge matches any. The level filter is exact, so challenges with
	/// levelRestriction 0 are dropped whenever levelId is nonzero. With onlyNotCompleted, only
	/// uncompleted goals are kept, and their scores are reset to 0 except for the three boss-defeat
	/// types, which keep their progress.
	/// </summary>
	public void getLevelGoals(ThemeInfo.THEME theme, short levelId, short xpLvlRequired, Gval.GLOBALTYPE character, bool onlyNotCompleted, List<int> listIndexes){
		


		listIndexes.Clear();
		
		ThemeInfo.Challenge[] chals = ResLoad.instance.levelAchievements.achievements;
		for (int i = 0, len = chals.Length; i < len; i++) {

			if(theme != ThemeInfo.THEME.NONE){
				if(chals[i].themeRestriction != ThemeInfo.THEME.NONE){
					if(chals[i].themeRestriction != theme){
						continue;
					}
				}
			}

			if(levelId != 0){
				if(chals[i].levelRestriction != levelId){
					continue;
				}
			}

			if(character != Gval.GLOBALTYPE.None){
				if(chals[i].charRestriction != Gval.GLOBALTYPE.None){
					if(chals[i].charRestriction != character){
						continue;
					}
				}
			}

			if(onlyNotCompleted){
				if(!chals[i].completed){
					if(ResLoad.instance.levelAchievements.achievements[i].challengeType == Gval.CHALLENGETYPE.DefeatForestBoss
					   || ResLoad.instance.levelAchievements.achievements[i].challengeType == Gval.CHALLENGETYPE.DefeatDesertBoss
					   || ResLoad.instance.levelAchievements.achievements[i].challengeType == Gval.CHALLENGETYPE.DefeatArcticBoss){
						
					} else {
						chals[i].score = 0; //set score to 0, in case player dies
					}

					listIndexes.Add(i);
				}
			} else {
				listIndexes.Add(i);
			}
		}
	}

	/// <summary>
	/// Unity calls this after a scene loads, so each level starts from a reset state.
	/// </summary>
	void OnLevelWasLoaded(int level){
		resetForNewLevel();
	}
	
	/// <summary>
	/// Each frame this shows queued combo numbers, counts down the boost speed-up window and, in
	/// game, runs boost meters, the anti-camp clock, heatmap and battle recording, boss bonus decay
	/// and attribute modifiers unless a boss fight is on hold or the clock is paused. Outside the
	/// game it runs regen every 30 seconds and moves one pending XP point.
	/// </summary>
	void Update(){

		indicatedComboInterval -= Time.deltaTime;

		// Queued combo values are shown one at a time, 0.4 seconds apart, so the texts from a fast
		// chain of knockouts appear one after another rather than all at once.
		if(indicatedComboInterval < 0 && indicatedComboCounter.Count > 0 && Gval.player != null){
			GloFu.displayAnimatorText("textfly", Gval.player.position, DataUtils.intToString(indicatedComboCounter[0]) + "x", indicatedComboCounter[0]);
			indicatedComboCounter.RemoveAt(0);

			indicatedComboInterval = 0.4f;
		}

		boostSpeedUpTime -= Time.deltaTime;

		// Example: after a knockout sets boostSpeedUpTime to 1, the meter fills at 1.2 times its
		// rate for one second.
		if(boostSpeedUpTime > 0){
			boostSpeedUpInc = 1.2f;
		} else {
			boostSpeedUpInc = 1;
		}

		if(GloFu.gameState == GlobalController.CAMERASETTING.GAME){

			if(!Gval.levelController.bossFightOnHold && !clockPaused){
				checkTimedBoostActivation(ref GlobalController.currentCharacterBoost);

				if(GlobalController.currentGeneralBoost != null && !Gval.mainContScript.generalBoostUsedUp){
					checkTimedBoostActivation(ref GlobalController.currentGeneralBoost);
				}


				anticamp_timePool -= Time.deltaTime;
				

				checkAnticamp_distance();

				// Clocked time, and so the time score, grows only while the anti-camp pool is
				// positive; if the GameSpeedup modifier yields 2, one real second adds 0.5.
				if(anticamp_timePool > 0){
					float rate = GloFu.modifyGlobalAttribute(Gval.AttributeModifierType.GameSpeedup, 1);
					clockedTime += Time.deltaTime / rate;
				}


				heatmapSender.update();
				if(onlineBattleData != null){
					onlineBattleData.update_write(clockedTime);
				}

				if(Gval.levelController.bossLevelType != LevelController.BOSSLEVEL.NONE){
					if(!Gval.levelController.bossDefeated){
						// Until the boss falls, the bonus drains by decreaseValue per second down
						// to minScoreValue, and the upper bound stops it from rising. Example:
						// 1000 falling by 10 per second is 700 after 30 seconds, unless the
						// minimum is higher.
						bossLevelBonusValues.maxScoreValue = Mathf.Clamp (bossLevelBonusValues.maxScoreValue - (bossLevelBonusValues.decreaseValue * Time.deltaTime), bossLevelBonusValues.minScoreValue, bossLevelBonusValues.maxScoreValue);
					}
				}

				Gval.levelController.globalAttributeModifier.update(Time.deltaTime);
			}
			
			checkComboReset();
		} else {

			checkComboReset();

			float secondsSinceCheck = Time.realtimeSinceStartup - energy_realtimeLastCheck;

			// 5 * 2 * 3 is 30 seconds of real time between regen passes. A pass is deferred while
			// the gift panel is open, and energy_realtimeLastCheck is only reset once a pass
			// actually runs.
			if(secondsSinceCheck >= 5 * 2 * 3){

				if(!MenuPanels.instance.isPanelActive(Gval.MENUPANEL.OpenGiftPanel)){
					checkAllStaminaRegens(false);
					multiplayerEnergy_checkRegen();
					Settings.saveSettingsUserAsync();

					energy_realtimeLastCheck = Time.realtimeSinceStartup;
				}
			}
			playerLevel.update();
		}
	}

	private float indicatedComboInterval = 0.4f;
	
	/// <summary>
	/// Combo numbers waiting to be displayed; updateComboAndScore appends to it and Update removes
	/// the head.
	/// </summary>
	private List<int> indicatedComboCounter  = new List<int>();


	/// <summary>
	/// Advances a boost's meter through ref. While the boost is NOT_READY and its button is not an
	/// accessory, the value rises and is capped at 1; reaching 1 marks it READY, plays the ready
	/// effect and resets boostTimeCount. While it is ACTIVE, a timed boost drains to 0, and any
	/// other active boost only redraws its current value.
	/// </summary>
	public void checkTimedBoostActivation(ref BoostInfoAsset.Boost boost){
		if(boost.timedBoostState == BoostInfoAsset.TIMED_BOOST_STATE.NOT_READY && boost.boostButtonType != Gval.BOOSTTYPE.ACCESSORY){

			float relativeTimeScale = 1;
			GloFu.returnAccessoryEffectValue(Gval.ACCESSORYEFFECTTYPE.INCREASE_BOOST_RELOAD, ref relativeTimeScale);

			boost.boostTimeCount += Time.deltaTime * relativeTimeScale;
			
			// The rise is timedBoostMenuIconInc per second, times the accessory factor, the
			// speed-up and the global time scale. Example: 0.1 with factor 1, speed-up 1.2 and
			// time scale 1 adds 0.12 per second, so an empty meter is ready after about 8.3
			// seconds.
			float value = boost.cameraValueInc + boost.timedBoostMenuIconInc * (Time.deltaTime * relativeTimeScale) * boostSpeedUpInc * GlobalController.timeScale;
			if(value > 1){
				value = 1;
			}

			boost.cameraValueInc = value;

			Gval.mainCamScript.setBoostActivation(value, boost.boostButtonType);

			if(value >= 1){
				Gval.mainCamScript.BoostButtonReadyEffect(boost.boostButtonType);
				foxGuide.instance.foxGuideEventReceived(Loc.ID.fox_guide_boost_is_ready, string.Empty);
				boost.timedBoostState = BoostInfoAsset.TIMED_BOOST_STATE.READY;
				boost.boostTimeCount = 0;
			}
		} else if(boost.timedBoostState == BoostInfoAsset.TIMED_BOOST_STATE.ACTIVE){
			if(boost.timedBoost){
				// Drains the full meter over curr.duration seconds; a duration of 5 removes 0.2
				// per second at time scale 1.
				float value = boost.cameraValueInc - (Time.deltaTime / boost.curr.duration) * GlobalController.timeScale;
				if(value < 0){
					value = 0;
				}

				boost.cameraValueInc = value;

				Gval.mainCamScript.setBoostActivation(value, boost.boostButtonType);
			} else {
				Gval.mainCamScript.setBoostActivation(boost.cameraValueInc, boost.boostButtonType);
			}
		}
	}
	
	/// <summary>
	/// For each knockout this extends the combo and queues its number for display, restarts the
	/// 2-second combo window and adds 2 KO points. It also sets the force multiplier to 1 + 5 *
	/// combo, clamped to 15, so combos of 1, 2 and 3 give 6, 11 and 15.
	/// </summary>
	private void updateComboAndScore(){
		
		GloFu.updateKnockOutCounter();
		
		currentCombo++;
		indicatedComboCounter.Add(currentCombo);
		
		timeLastKO = Time.time;
		scoreKO += 2f;
		
		if(currentCombo > maxCombo){
			maxCombo = currentCombo;
		}
		
		Gval.mainContScript.forceComboMultiplier = Mathf.Clamp (1f + currentCombo * 5f, 1f, 15f);
		
		if(GlobalController.activeCameraShaker != null){
			GlobalController.activeCameraShaker.shakeCamera(0.25f, 1f, 3f, 15f, true);
		}
	}

	/// <summary>
	/// Dispatches a gameplay event. Enemy and vehicle knockouts credit their challenge type with 1,
	/// run the combo and score update, and restart the one-second boost speed-up when the
	/// character's boost has knocksIncTime and is charging. A hit taken sets a 0.2-second window
	/// instead, with no challenge credit. Other types do nothing here.
	/// </summary>
	private void updateByChallengeType(Gval.CHALLENGETYPE chalType, Gval.GLOBALTYPE characterID, Gval.GLOBALTYPE targetID, Gval.GLOBALTYPE sourceID){
		switch(chalType){

		case Gval.CHALLENGETYPE.HitEnemies:

			updateChallenge(Gval.CHALLENGETYPE.HitEnemies, characterID, 1, false, targetID, sourceID);

			updateComboAndScore();

			if(GlobalController.currentCharacterBoost.knocksIncTime){
				if(GlobalController.currentCharacterBoost.timedBoostState == BoostInfoAsset.TIMED_BOOST_STATE.NOT_READY){
					boostSpeedUpTime = 1;
				}
			}

			// A ComboCount goal is credited once per combo, as soon as the combo reaches
			// completionMax, with the combo length as a direct value; the flag then stops
			// resetCombo from crediting the same combo.
			if(currentlyOngoingRuntimeChallenge.challengeType == Gval.CHALLENGETYPE.ComboCount){
				if(GloFu.gameState == GlobalController.CAMERASETTING.GAME){
					if(!currentComboHasGivenGoalProgress && currentCombo >= currentlyOngoingRuntimeChallenge.completionMax){

						currentComboHasGivenGoalProgress = true;

						updateChallenge(Gval.CHALLENGETYPE.ComboCount, Gval.GLOBALTYPE.None, currentCombo, true);
					}
				}
			}

			break;

		case Gval.CHALLENGETYPE.KnockoutVehicle:

			updateChallenge(Gval.CHALLENGETYPE.KnockoutVehicle, characterID, 1, false, targetID, sourceID);

			updateComboAndScore();

			if(GlobalController.currentCharacterBoost.knocksIncTime){
				if(GlobalController.currentCharacterBoost.timedBoostState == BoostInfoAsset.TIMED_BOOST_STATE.NOT_READY){
					boostSpeedUpTime = 1;
				}
			}
			

			break;

		case Gval.CHALLENGETYPE.TakeHitsTotal:

			if(GlobalController.currentCharacterBoost.hitsIncTime){
				if(GlobalController.currentCharacterBoost.timedBoostState == BoostInfoAsset.TIMED_BOOST_STATE.NOT_READY){
					boostSpeedUpTime = 0.2f;
				}
			}

			break;


		default:

			break;
		}
	}

	/// <summary>
	/// Score = (time score + KO points + coins) * level multiplier. On boss levels, time is not
	/// counted; the decaying boss bonus takes its place once bossDefeated is set. Example: 60
	/// clocked seconds (30), 5 knockouts (10) and 12 coins at level 5 give (30 + 10 + 12) * 1.1 =
	/// 57.2, truncated to 57.
	/// </summary>
	public int getCurrentScore(){

		if(bossLevelBonusValues == null){
			return (int)((getCurrentScoreFromTimeOnly() + instance.scoreKO + getCurrentScoreFromKoinsOnly())*returnLevelMultiplier(playerLevel.level));
		} else {
			if(bossDefeated){
				return (int)((bossLevelBonusValues.maxScoreValue + instance.scoreKO + getCurrentScoreFromKoinsOnly())*returnLevelMultiplier(playerLevel.level));
			} else {
				return (int)((instance.scoreKO + getCurrentScoreFromKoinsOnly())*returnLevelMultiplier(playerLevel.level));
			}
		}
	}

	/// <summary>
	/// Same formula as getCurrentScore, without truncating to an integer.
	/// </summary>
	public float getCurrentScoreF(){
		
		if(bossLevelBonusValues == null){
			return ((getCurrentScoreFromTimeOnly() + instance.scoreKO + getCurrentScoreFromKoinsOnly())*returnLevelMultiplier(playerLevel.level));
		} else {
			if(bossDefeated){
				return ((bossLevelBonusValues.maxScoreValue + instance.scoreKO + getCurrentScoreFromKoinsOnly())*returnLevelMultiplier(playerLevel.level));
			} else {
				return ((instance.scoreKO + getCurrentScoreFromKoinsOnly())*returnLevelMultiplier(playerLevel.level));
			}
		}
	}

	/// <summary>
	/// Like getCurrentScore, but the boss bonus is never added, even after the boss is defeated.
	/// </summary>
	public int getCurrentScoreAlwaysWithoutBossBonus(){
		
		if(bossLevelBonusValues == null){
			return (int)((getCurrentScoreFromTimeOnly() + instance.scoreKO + getCurrentScoreFromKoinsOnly())*returnLevelMultiplier(playerLevel.level));
		} else {
			return (int)((instance.scoreKO + getCurrentScoreFromKoinsOnly())*returnLevelMultiplier(playerLevel.level));
		}
	}
	
	public float returnLevelMultiplier(int playerLevel){
		return 1f + playerLevel * levelMultiplierIncrease;
	}

	public float getCurrentScoreFromTimeOnly(){
		// Half a point per clocked second.
		return instance.clockedTime * 0.5f;
	}

	public int getCurrentScoreFromKOsOnly(){
		return (int)instance.scoreKO;
	}

	public int getCurrentScoreFromKoinsOnly(){
		return instance.coinsCollected;
	}

	/// <summary>
	/// Reads the entry at the index equal to the enum's integer value, so the array must keep each
	/// challenge type at that index; returns false before Start loads the array.
	/// </summary>
	public bool isAchievementCompleted(Gval.CHALLENGETYPE chalType){
		
		if(achievements == null){
			return false;
		} else if(achievements[(int)chalType].completed){
			return true;
		}

		return false;
	}

	/// <summary>
	/// Answers from the first entry with that type only; later entries of the same type are not
	/// checked.
	/// </summary>
	public bool isLevelAchievementCompleted(Gval.CHALLENGETYPE chal){
		ThemeInfo.Challenge[] chals = ResLoad.instance.levelAchievements.achievements;
		for (int i = 0, len = chals.Length; i < len; i++) {
			if(chals[i].challengeType == chal){
				if(chals[i].completed){
					return true;
				} else {
					return false;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Linear search of the asset array; an unknown type yields a new default challenge rather than
	/// null.
	/// </summary>
	public ThemeInfo.Challenge getAchievement(Gval.CHALLENGETYPE chal){
		ThemeInfo.Challenge[] chals = ResLoad.instance.achievementsAsset.achievements;
		for (int i = 0, len = chals.Length; i < len; i++) {
			if(chals[i].challengeType == chal){
				return chals[i];
			}
		}
		return new ThemeInfo.Challenge();
	}

	/// <summary>
	/// Drops the event and returns false while the anti-camp pool is empty, so play that stays
	/// still earns no challenge progress, combo or KO points.
	/// </summary>
	public bool updateChallengeScoresCheckNoCamping(Gval.CHALLENGETYPE chalType, Gval.GLOBALTYPE characterID, Gval.GLOBALTYPE targetID, Gval.GLOBALTYPE sourceID){
		if(!instance.isPlayerCamping){
			updateByChallengeType(chalType, characterID, targetID, sourceID);
			return true;
		}
		return false;
	}

	public void updateChallengeScores(Gval.CHALLENGETYPE chalType, Gval.GLOBALTYPE characterID, Gval.GLOBALTYPE targetID, Gval.GLOBALTYPE sourceID){
		updateByChallengeType(chalType, characterID, targetID, sourceID);
	}

	public void updateChallenge(Gval.CHALLENGETYPE challengeType, Gval.GLOBALTYPE characterID, float change, bool direct){
		updateChallenge(challengeType, characterID, change, direct, Gval.GLOBALTYPE.None, Gval.GLOBALTYPE.None);
	}

	public void updateChallenge(Gval.CHALLENGETYPE challengeType, Gval.GLOBALTYPE characterID, float change, bool direct, Gval.GLOBALTYPE targetID, Gval.GLOBALTYPE sourceID){
		// Each challenge event goes to the achievement and goal path first and then to the
		// character challenges, with the same change and direct flag.
		updateAchievement(challengeType, change, direct, targetID, sourceID);
		updateCharacterChallenges(challengeType, change, direct, targetID, sourceID);
	}

	// the selected character's challenges on the run's level: one that reaches its completionMax is
	// completed once, saved, and shown and paid after the run (ChallengeDonePanel)
	public void updateCharacterChallenges(Gval.CHALLENGETYPE challengeType, float change, bool direct, Gval.GLOBALTYPE targetID, Gval.GLOBALTYPE sourceID){
		// Nothing counts in menus, before lc is found, or after the player is killed.
		if(GloFu.inMenu || lc == null || Gval.playerController.killed){
			return;
		}

		ThemeInfo.Challenge[] chals = GlobalController.selectedCharacter.challenges;
		for(int i = 0; i < chals.Length; i++){
			if(chals[i].challengeType != challengeType || chals[i].completed){
				continue;
			}
			if(chals[i].targetID != Gval.GLOBALTYPE.None && chals[i].targetID != targetID){
				continue;
			}
			if(chals[i].sourceID != Gval.GLOBALTYPE.None && chals[i].sourceID != sourceID){
				continue;
			}
			// A character challenge needs an exact theme and level match, so its restrictions act
			// as requirements rather than wildcards.
			if(chals[i].themeRestriction != lc.myThemInfo.theme || chals[i].levelRestriction != lc.LevelID){
				continue;
			}

			if(direct){
				// direct sets the score, with negatives becoming 0; otherwise the change
				// accumulates. Example: completionMax 5 with three +2 events reaches 6 and
				// completes on the third.
				chals[i].score = Mathf.Max(change, 0f);
			} else {
				chals[i].score += change;
			}

			if(chals[i].score >= chals[i].completionMax){
				chals[i].completed = true;
				ProgressPanelsV2.instance.latestCompletedChallenges.Add(chals[i]);
				// The completed flag blocks repeats within the session, and the database record is
				// written asynchronously.
				DatabaseEscape.instance.executeAsync(DatabaseEscape.instance.markChallengeDone(Settings.instance.currentUserID, lc.myThemInfo.theme, lc.LevelID, (int)GlobalController.selectedCharacter.myType, chals[i].id));
			}
		}
	}

	public void updateAchievement(Gval.CHALLENGETYPE challengeType, float change, bool direct){
		updateAchievement(challengeType, change, direct, Gval.GLOBALTYPE.None, Gval.GLOBALTYPE.None);
	}



	/// <summary>
	/// Used in single-run, event and defence modes; only the current runtime goal is touched. Goals
	/// with a nonzero challengeCompletionReward count occurrences and complete after that many
	/// qualifying events. Other goals take the change as a total (direct) or an increment and
	/// complete at completionMax. The score is capped at its target and the HUD is refreshed. On
	/// completion, the type is recorded and, outside menus, the goal queue advances.
	/// </summary>
	public void updateSingleRunChallenge(Gval.CHALLENGETYPE challengeType, float change, bool direct, Gval.GLOBALTYPE targetID, Gval.GLOBALTYPE sourceID){

		if(currentlyOngoingRuntimeChallenge.challengeType != challengeType){
			return;
		}

		float newScore = currentlyOngoingRuntimeChallenge.score;

		if(currentlyOngoingRuntimeChallenge.challengeCompletionReward != 0){
			// Example: completionMax 10 with reward 3 needs three separate events of at least 10,
			// such as three 10-knockout combos; an event of 25 still counts only once.
			if(change >= currentlyOngoingRuntimeChallenge.completionMax){
				newScore += 1;
			}
		} else {
			if(direct){
				newScore = change;
				if(newScore < 0){
					newScore = 0;
				}
			} else {
				newScore += change;
			}
		}

		if(instance.currentlyOngoingRuntimeChallenge.challengeCompletionReward == 0){
			if(newScore >= instance.currentlyOngoingRuntimeChallenge.completionMax){
				newScore = instance.currentlyOngoingRuntimeChallenge.completionMax;
				instance.currentlyOngoingRuntimeChallenge.completed = true;
			}
		} else {
			if((int)newScore >= instance.currentlyOngoingRuntimeChallenge.challengeCompletionReward){
				newScore = instance.currentlyOngoingRuntimeChallenge.challengeCompletionReward;
				instance.currentlyOngoingRuntimeChallenge.completed = true;
			}
		}

		currentlyOngoingRuntimeChallenge.score = newScore;
		

		updateRuntimeGoalInfo(false);

		if(instance.currentlyOngoingRuntimeChallenge.completed){
			completedGoalsDuringGameplay.Add(currentlyOngoingRuntimeChallenge.challengeType);

			if(!GloFu.inMenu){
				updateNextRuntimeGoal();
			}
		}
	}

	public void updateAchievement(Gval.CHALLENGETYPE challengeType, float change, bool direct, Gval.GLOBALTYPE targetID, Gval.GLOBALTYPE sourceID){
		// In game, nothing counts once the player is killed; calls made in menus still go through.
		if(!GloFu.inMenu && Gval.playerController.killed){
			return;
		}

		// There are three stages: the single-run goal in the listed modes, then queued runtime
		// goals that map to level goals, then the achievement at the enum's index.
		if(GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_CHALLENGE_SINGLERUN || GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_EVENT){
			updateSingleRunChallenge(challengeType, change, direct, targetID, sourceID);
		} else if(GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_DEFENCE){
			updateSingleRunChallenge(challengeType, change, direct, targetID, sourceID);
		}

		ThemeInfo.THEME theme = ThemeInfo.THEME.NONE;
		int levelId = 0;
		if(lc != null){
			theme = lc.myThemInfo.theme;
			levelId = lc.LevelID;
		}
		
		
		ThemeInfo.Challenge[] chals = ResLoad.instance.levelAchievements.achievements;
		
		for(int i = instance.currentRuntimeChallenges.Count - 1; i > -1; i--){
			
			ThemeInfo.Challenge runtimeChal = instance.currentRuntimeChallenges[i];
			
			// Runtime challenge ids are 1-based into the level achievement array; an id below 1
			// gives a negative index and is skipped.
			int index = runtimeChal.id - 1;

			if(index < 0){
				continue;
			}
			
			if(chals[index].challengeType != challengeType){
				continue;
			}
			
			if(chals[index].completed){
				continue;
			}
			
			if(chals[index].targetID != Gval.GLOBALTYPE.None){
				if(chals[index].targetID != targetID){
					continue;
				}
			}
			
			if(chals[index].sourceID != Gval.GLOBALTYPE.None){
				if(chals[index].sourceID != sourceID){
					continue;
				}
			}
			
			if(chals[index].themeRestriction != ThemeInfo.THEME.NONE && chals[index].themeRestriction != theme){
				continue;
			}
			
			if(chals[index].levelRestriction != 0 && chals[index].levelRestriction != levelId){
				continue;
			}

			// Only the goal currently in play progresses, even when later queued goals share its
			// type.
			if(!returnIfGoalIsCurrentGoal(chals[index])){
				continue;
			}
			
			if(chals[index].charRestriction != Gval.GLOBALTYPE.None && chals[index].charRestriction != GlobalController.selectedCharacter.myType){
				continue;
			}
			
			
			float newScore = chals[index].score;
			
			
			
			// Uses the same counting rule as updateSingleRunChallenge, but the score is not capped
			// here; isCompleted_goal decides completion.
			if(chals[index].challengeCompletionReward != 0){
				if(change >= chals[index].completionMax){
					newScore += 1;
				}
			} else {
				if(direct){
					newScore = change;
					if(newScore < 0){
						newScore = 0;
					}
				} else {
					newScore += change;
				}
			}
			
			chals[index].score = newScore;
			// The current goal mirrors the level goal's score, which updateRuntimeGoalInfo reads
			// for the HUD.
			ScoreCounter.instance.currentlyOngoingRuntimeChallenge.score = newScore;
				
			updateRuntimeGoalInfo(false);
			
			// The game state is sampled before completion handling, which can advance the goal
			// queue and end the run; achievements are saved only when that sampled state is the
			// enum's default value.
			GlobalController.CAMERASETTING camState = GloFu.gameState;
			if(chals[index].isCompleted_goal){
				chals[index].completed = true;
				
				
				
				if(!GloFu.inMenu){
					updateNextRuntimeGoal();
				}
				completedGoalsDuringGameplay.Add(chals[index].challengeType);


				// Outside the editor, goal completion is reported to Unity Analytics with skipped
				// false; markLevelGoalCompleted sends the same event with skipped true.
				if(!Application.isEditor){
					string theTheme = ResLoad.instance.themeInfos[ProgressPanelsV2.instance.selectedThemeIndex].theme.ToString();
					
					Analytics.CustomEvent("GoalCompleted", new Dictionary<string, object>
					                      {
						{"id", chals[index].id},
						{"playsOnLevel", numPlaysOnLevel},
						{"diamonds", playerDiamonds},
						{"skipped", false},
					});
				}
			}

			if(camState == default(GlobalController.CAMERASETTING)){
				saveAchievements();
			}
			
			
		}

		// Achievements are indexed by the challenge enum value; the type check skips a slot that
		// holds another type, and a target or source mismatch ends the call.
		short levelIndex = (short) challengeType;
		if(achievements[levelIndex].challengeType == challengeType){
			if(achievements[levelIndex].targetID != Gval.GLOBALTYPE.None){
				if(achievements[levelIndex].targetID != targetID){
					return;
				}
			}

			if(achievements[levelIndex].sourceID != Gval.GLOBALTYPE.None){
				if(achievements[levelIndex].sourceID != sourceID){
					return;
				}
			}

			if(!achievements[levelIndex].completed){

				
				//CHECK IF ACHIEVEMENT MEETS CONDITIONS
				
				if(achievements[levelIndex].themeRestriction != ThemeInfo.THEME.NONE){
					// A theme-restricted achievement counts only in a running level of that theme,
					// and a level restriction then also requires that level.
					if(lc != null && lc.myThemInfo.theme == achievements[levelIndex].themeRestriction){
						if(achievements[levelIndex].levelRestriction != 0){
							if(lc.LevelID != achievements[levelIndex].levelRestriction){
								return;
							}
						}
					} else {
						return;
					}
				}

				// The reachable level is read before and after the change. Any rise adds one
				// unclaimed achievement, even a jump of several levels, and reaching level 3
				// completes the achievement.
				int iniPossibleLevel = achievements[levelIndex].getPossibleLevel_achievement();

				float newScore = achievements[levelIndex].score;
				
				// Here a nonzero id selects counting mode, where an event reaching completionMax
				// adds 1. Otherwise direct keeps the best value seen and indirect accumulates,
				// unlike goals, where direct overwrites.
				if(achievements[levelIndex].id != 0){
					if(change >= achievements[levelIndex].completionMax){
						newScore += 1;
						achievements[levelIndex].score = newScore;
					}
				} else {
					if(direct){
						if(change > newScore){
							newScore = change;
						}
					} else {
						newScore += change;
					}
					achievements[levelIndex].score = newScore;
				}

				int afterPossibleLevel = achievements[levelIndex].getPossibleLevel_achievement();
				if(afterPossibleLevel > iniPossibleLevel){
					if(afterPossibleLevel >= 3){
						achievements[levelIndex].completed = true;
					}
					countUnclaimedAchievements += 1;
				}
			}
		}
	}

	/// <summary>
	/// Advances the goal queue after a completion. It clears goal indicators, drops the head of
	/// currentRuntimeChallenges and makes the next entry current, or a default challenge when none
	/// remain. In the listed modes and on mech boss levels it plays completion feedback, shows how
	/// many goals are left, and either stops actions for the mech boss or checks for the end of the
	/// run.
	/// </summary>
	public void updateNextRuntimeGoal(){

		List<ObjectGlobalInfo> list = Gval.levelController.goalIndicatorList;
		int colCount = list.Count;
		int len = colCount;
		// Iterates backwards, so RemoveAt on destroyed entries does not shift entries still to
		// visit.
		for (int i = len - 1 ; i >= 0; i--) {
			ObjectGlobalInfo info = list[i];
			if(info == null){
				list.RemoveAt(i);
				continue;
			}
			if(info.goalIndicatorInstance != null){
				info.destroyGoalIndicator();
			}
		}

		if(instance.currentRuntimeChallenges.Count > 0){
			// The head is removed unconditionally, and the next entry becomes the current goal.
			instance.currentRuntimeChallenges.RemoveAt(0);

			if(instance.currentRuntimeChallenges.Count > 0){
				instance.currentlyOngoingRuntimeChallenge = instance.currentRuntimeChallenges[0];
				if(currentlyOngoingRuntimeChallenge.challengeType == Gval.CHALLENGETYPE.TimedNoCrashing){
					// Timed goals restart at 0, and their timers are set to clockedTime, so time
					// before the goal became current is not counted.
					instance.updateChallenge(Gval.CHALLENGETYPE.TimedNoCrashing, Gval.GLOBALTYPE.None, 0, true);
					Gval.playerController.timeLastHitWall = clockedTime;
				} else if(currentlyOngoingRuntimeChallenge.challengeType == Gval.CHALLENGETYPE.TimedNoCollision){
					instance.updateChallenge(Gval.CHALLENGETYPE.TimedNoCollision, Gval.GLOBALTYPE.None, 0, true);
					Gval.playerController.timeLastCollision = clockedTime;
				}
				
				GloFu.playAudioInSpot(Gval.player.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_challengecompleted), 0.85f);
			} else {
				instance.currentlyOngoingRuntimeChallenge = new ThemeInfo.Challenge();
			}
			
			if(GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_NORMAL
			   || GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_CHALLENGE_SINGLERUN
			   || GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_DEFENCE
			   || GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_EVENT
			   || Gval.levelController.bossLevelType == LevelController.BOSSLEVEL.MECHAS){
				Gval.mainCamScript.icons.goalDoneEffect.Play();
				
				Animation AnimationComp = Gval.mainCamScript.icons.goalProgressIcons.GetChild(0).GetComponent<Animation>();
				AnimationComp.Play("Game_Goal_Completion");
				
				if(instance.currentRuntimeChallenges.Count > 0){
					string goalsLeft = instance.currentRuntimeChallenges.Count + " " + Loc.getString(Loc.ID.ui_text_goals_to_do);
					Gval.mainCamScript.icons.goalInfo.GetComponent<FloatingText_ingame>().showFloatingTextGoalsLeft(goalsLeft, false, false);
				}

				if(Gval.levelController.bossLevelType == LevelController.BOSSLEVEL.MECHAS){
					GloFu.stopActions = true;

					foxGuide.instance.foxGuideEventReceivedTarget(Loc.ID.fox_boss_defeated_collect_koin, "50", transform);
				} else {
					IsAllGoalsCompletedAndEndGame();
				}
			}
		}

		// Refreshes the stored completion count for whichever goal is now current, including the
		// default one.
		currentGoalCompletionCount = DatabaseEscape.instance.getGoalCompletionCount(currentlyOngoingRuntimeChallenge.challengeType);
	}
	/// <summary>
	/// After the delay, replays the goal completion animation on the first goal icon unless one is
	/// already playing; ends quietly if the camera or its icons are gone by then.
	/// </summary>
	IEnumerator removeGoalIndicator(float removeTime){
		yield return new WaitForSeconds(removeTime);
			if(Gval.mainCamScript == null || Gval.mainCamScript.icons == null){
				yield break;
			}

			Animation AnimationComp = Gval.mainCamScript.icons.goalProgressIcons.GetChild(0).GetComponent<Animation>();
			if(!AnimationComp.isPlaying){
				AnimationComp.clip = AnimationComp.GetClip("Game_Goal_Completion");
				AnimationComp.GetComponent<Animation>().Play();
			}
	}
	
	/// <summary>
	/// Refreshes the goal HUD from the current goal: the progress text and bar on every call, and
	/// the icon texture and description only when updateDescription is set. When no goal is current
	/// the icon is hidden. Multiplayer battles skip this. On boss levels other than mechs, each
	/// call starts a 4-second coroutine that replays the completion animation.
	/// </summary>
	public void updateRuntimeGoalInfo(bool updateDescription){

		if(GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_MULTIPLAYER_BATTLE){
			return;
		}

		Transform goalProgIcon = Gval.mainCamScript.icons.goalProgressIcons.GetChild(0);

		if(instance.currentlyOngoingRuntimeChallenge.challengeType != Gval.CHALLENGETYPE.NONE){
			string goalprogress = instance.currentlyOngoingRuntimeChallenge.getProgress_goal();
			SpriteBatcher sprBatch = Gval.mainCamScript.icons.goalSpriteBatcher;

			if(updateDescription){
				sprBatch.myMaterial.SetTexture("_Tex4", ResLoad.instance.getCorrectGoalIcon(instance.currentlyOngoingRuntimeChallenge).texture);
			}
			// The text sits at a fixed child path under the goal icon, so changing the prefab
			// hierarchy breaks these GetChild lookups.
			goalProgIcon.GetChild(0).GetChild(2).GetChild(0).GetComponent<LocalizationUIElement>().text = goalprogress;
			Gval.mainCamScript.icons.updateChallengeBar(instance.currentlyOngoingRuntimeChallenge);

			if(updateDescription){
				goalProgIcon.GetChild(0).GetChild(2).GetChild(1).GetComponent<LocalizationUIElement>().text = instance.currentlyOngoingRuntimeChallenge.getDescription_goal();
			}
			
		} else {
			goalProgIcon.gameObject.SetActive(false);
		}

		if(Gval.levelController.bossLevelType != LevelController.BOSSLEVEL.NONE && Gval.levelController.bossLevelType != LevelController.BOSSLEVEL.MECHAS){
			StartCoroutine(removeGoalIndicator(4.0f));
		}
	}
	
	/// <summary>
	/// Applies the same level-based update as the achievement stage of updateAchievement to the
	/// fixed slot 33, without type, target, source or theme checks. In counting mode the score is
	/// reassigned even when it is unchanged.
	/// </summary>
	public void updateScoreAchievement(float change, bool direct){
		
		short levelIndex = 33;
		
		if(achievements[levelIndex].completed){
			return;
		}

		
		int iniPossibleLevel = achievements[levelIndex].getPossibleLevel_achievement();
		
		float newScore = achievements[levelIndex].score;
		
		if(achievements[levelIndex].id != 0){
			if(change >= achievements[levelIndex].completionMax){
				newScore += 1;
			}
			achievements[levelIndex].score = newScore;
		} else {
			if(direct){
				if(change > newScore){
					newScore = change;
				}
			} else {
				newScore += change;
			}
			achievements[levelIndex].score = newScore;
		}
		
		int afterPossibleLevel = achievements[levelIndex].getPossibleLevel_achievement();
		if(afterPossibleLevel > iniPossibleLevel){
			if(afterPossibleLevel >= 3){
				achievements[levelIndex].completed = true;
			}
			countUnclaimedAchievements += 1;
		}
	}

	public void debugCurrentLevelGoals(){
		int count = levelGoalIndexes.Count;
		for (int i = 0; i < count; i++) {
			int index = levelGoalIndexes[i];
			ThemeInfo.Challenge[] chals = ResLoad.instance.levelAchievements.achievements;
		}
	}

	[System.NonSerialized]
	public HeatmapSender heatmapSender;
	[System.NonSerialized]
	public HeatmapSender heatmapSenderClicks;
	[System.NonSerialized]
	public OnlineBattleData onlineBattleData;

	public bool returnIfGoalIsCurrentGoal(ThemeInfo.Challenge chal){
		// Matches by id only, so two challenges with equal ids count as the same goal.
		if(currentlyOngoingRuntimeChallenge.id == chal.id){
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Acts only when the goal queue is empty outside boss-fight mode and actions are not stopped.
	/// It marks the level passed by goals and shows the daily-event or all-goals text, setting the
	/// event's completed flag to 1. It then hides the pause button and stops the player. Unless a
	/// koin magnet boost is active, it spawns a hidden magnet at the ride point with
	/// goalsCompletedGathering set.
	/// </summary>
	public void IsAllGoalsCompletedAndEndGame(){
		
		if(instance.isChallengeCompleted())
		{
			if(!GloFu.stopActions){
				if(Gval.levelController != null){
					Gval.levelController.levelPassedByGoals = true;
				}

				if(GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_EVENT){

					Gval.mainCamScript.icons.goalInfo.GetComponent<FloatingText_ingame>().showFloatingText(Loc.getString(Loc.ID.goal_dailyevent_passed), true, false);


					ChallengeUpdater.instance.currentClientDailyEvent.completed = 1;
				} else {
					Gval.mainCamScript.icons.goalInfo.GetComponent<FloatingText_ingame>().showFloatingText(Loc.getString(Loc.ID.ui_text_allgoalsdone), true, false);

				}



				//make pause button disabled
				Gval.mainCamScript.icons.pauseButton.gameObject.SetActive(false);

				Gval.playerController.stopPlayerWhenGoalsPassed();
				
				foxGuide.instance.foxGuideEventReceived(Loc.ID.fox_level_progress_passed, string.Empty);
				
				
				if(Gval.playerController.activeGeneralBoost != Gval.GLOBALTYPE.Boost_general_koinMagnet){
					
					Transform magt = Instantiate(ResLoad.instance.effAssets.magnetPrefab, Gval.playerController.ridePoint.position, Gval.player.rotation);
					Destroy (magt.GetComponent<ObjectGlobalInfo>());
					Destroy (magt.GetComponent<onDestroyEffect>());
					magt.GetComponent<Renderer>().enabled = false;
					magt.GetComponent<magnet>().goalsCompletedGathering = true;
				}
			
			}
		}
	}

	/// <summary>
	/// Boss fights never end by goals; in other modes the goals are done once the queue is empty.
	/// </summary>
	public bool isChallengeCompleted(){
		if(GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_BOSS_FIGHT){
			return false;
		}

		if(instance.currentRuntimeChallenges.Count <= 0){
			return true;
		}
		return false;
	}
	
	private LevelController lc;

	private KeyValuePair<ThemeInfo.THEME, short> kvp;

	
	/// <summary>
	/// Single-run, event and defence modes track only the runtime goal, so the list is left as it
	/// is, and multiplayer clears it. Normal and boss-fight modes refill it with uncompleted goals
	/// for the selected theme and level, both indexes shifted by one, which also resets those
	/// goals' scores.
	/// </summary>
	public void updateLevelGoalIndexes(){
		

		if(GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_CHALLENGE_SINGLERUN
		   || GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_DEFENCE
		   || GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_EVENT){
			return;
		}

		if(GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_MULTIPLAYER_BATTLE){
			levelGoalIndexes.Clear();
		} else if(GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_NORMAL
		          || GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_BOSS_FIGHT ){
			getLevelGoals((ThemeInfo.THEME)(GlobalController.currentThemeIndexValue + 1), (short)(ProgressPanelsV2.instance.selectedLevelIndex + 1), (short)instance.playerLevel.level, Gval.GLOBALTYPE.None, true, levelGoalIndexes);
		}
	}
	
	[System.NonSerialized]
	public int scoreWhenGameStarted;
	[System.NonSerialized]
	public float koinsSpendDuringGamePlay;

	/// <summary>
	/// Types of goals completed this run, in completion order; a type appears once for each goal of
	/// that type that completes.
	/// </summary>
	[System.NonSerialized]
	public List<Gval.CHALLENGETYPE> completedGoalsDuringGameplay;

	/// <summary>
	/// Assigned in Start from the achievements asset; arrays are references, so updates change the
	/// asset's entries in memory.
	/// </summary>
	[System.NonSerialized]
	public ThemeInfo.Challenge[] achievements;

	/// <summary>
	/// Indexes into the level achievement array; saveAchievements persists only these entries.
	/// </summary>
	[System.NonSerialized]
	public List<int> levelGoalIndexes;

	[System.NonSerialized]
	public int currentGoalCompletionCount;

	[System.NonSerialized]
	public ThemeInfo.Challenge currentlyOngoingRuntimeChallenge;

	/// <summary>
	/// Goals for the run, with index 0 as the current one; isChallengeCompleted treats an empty
	/// queue as all goals done.
	/// </summary>
	[System.NonSerialized]
	public List<ThemeInfo.Challenge> currentRuntimeChallenges = new List<ThemeInfo.Challenge>();


	/// <summary>
	/// Adds 20 energy per wall-clock hour since the last check, capped at 100, and moves the stamp
	/// to now even when energy is full. Example: 30 energy after 2.5 hours becomes 80. The value is
	/// stored with three decimals and the stamp as ticks, and then the display is refreshed. With
	/// unlimited energy it returns before touching the stamp.
	/// </summary>
	public void checkEnergyRegen(){
		if(Settings.instance.features.unlimitedEnergy){
			return;
		}

		TimeSpan elapsed = DateTime.UtcNow.Subtract (dateLastEnergyCheck);
		dateLastEnergyCheck = DateTime.UtcNow;

		float hours = (float) elapsed.TotalHours;

		if(playerEnergy < playerEnergyMax){
			float energyToAdd = hours * playerEnergyRegenPerHour;
			if(playerEnergy < playerEnergyMax){
				if(playerEnergy + energyToAdd > playerEnergyMax){
					playerEnergy = playerEnergyMax;
				} else {
					playerEnergy += energyToAdd;
				}
			}
		}
		
		Settings.setSettingUser(DatabaseEscape.KeyValueUser.energy, playerEnergy.ToString("#.000"));
		Settings.setSettingUser(DatabaseEscape.KeyValueUser.energyCheck, dateLastEnergyCheck.Ticks.ToString());

		ProgressPanelsV2.instance.updateEnergyValue();
	}

	/// <summary>
	/// Same rule as checkEnergyRegen at 50 per hour up to 100; for example 20 energy after one hour
	/// becomes 70. It does not save settings itself, and Update follows it with an async save.
	/// </summary>
	public void multiplayerEnergy_checkRegen(){
		TimeSpan elapsed = DateTime.UtcNow.Subtract (multiplayerEnergy_lastCheck);
		multiplayerEnergy_lastCheck = DateTime.UtcNow;

		float hours = (float) elapsed.TotalHours;

			float energyToAdd = hours * multiplayerEnergy_RegenPerHour;
			if(multiplayerEnergy < multiplayerEnergy_Max){
				if(multiplayerEnergy + energyToAdd > multiplayerEnergy_Max){
					multiplayerEnergy = multiplayerEnergy_Max;
				} else {
					multiplayerEnergy += energyToAdd;
				}
			}

		Settings.setSettingUser(DatabaseEscape.KeyValueUser.multiplayerEnergy, multiplayerEnergy.ToString("#.000"));
		Settings.setSettingUser(DatabaseEscape.KeyValueUser.multiplayerEnergyCheck, multiplayerEnergy_lastCheck.Ticks.ToString());
	}

	/// <summary>
	/// Estimates the seconds until energy reaches the next multiple of 10, counting regen since the
	/// last 30-second check, and never reports less than the time left in that window. Example: 25
	/// energy 10 seconds after a check gives 10 - (5 + 0.056) ≈ 4.94 energy, which is 0.247 hours,
	/// or about 890 seconds.
	/// </summary>
	public int secondsUntilEnergyRegen(){
		
		float secondsSinceCheck = Time.realtimeSinceStartup - energy_realtimeLastCheck;
		float secondsToRegenPossible = 5.0f*2.0f*3.0f - secondsSinceCheck;

		float hoursSinceCheck = secondsSinceCheck / 60.0f / 60.0f;
		float energyDelta = (playerEnergyPerPlay - (playerEnergy % playerEnergyPerPlay + hoursSinceCheck * playerEnergyRegenPerHour));
		float hoursUntilRegen = energyDelta / playerEnergyRegenPerHour;
		float secondsUntilRegen = hoursUntilRegen * 60.0f * 60.0f;
		if(secondsUntilRegen < secondsToRegenPossible){
			secondsUntilRegen = secondsToRegenPossible;
		}
		
		return (int)secondsUntilRegen;
	}

	/// <summary>
	/// Returns 0 when the bar is full; otherwise makes the same estimate toward a full 100 at 50
	/// per hour, with the same floor. Example: 50 energy just after a check needs 50 / 50 = 1 hour,
	/// or 3600 seconds.
	/// </summary>
	public int secondsUntilEnergyRegen_multiplayer(){
		if(multiplayerEnergy >= 100){
			return 0;
		}

		float secondsSinceCheck = Time.realtimeSinceStartup - energy_realtimeLastCheck;
		float secondsToRegenPossible = 5.0f*2.0f*3.0f - secondsSinceCheck;
		
		float hoursSinceCheck = secondsSinceCheck / 60.0f / 60.0f;
		float energyDelta = (100 - (multiplayerEnergy % 100 + hoursSinceCheck * multiplayerEnergy_RegenPerHour));
		float hoursUntilRegen = energyDelta / multiplayerEnergy_RegenPerHour;
		float secondsUntilRegen = hoursUntilRegen * 60.0f * 60.0f;
		if(secondsUntilRegen < secondsToRegenPossible){
			secondsUntilRegen = secondsToRegenPossible;
		}
		
		return (int)secondsUntilRegen;
	}
	
	public void giveMultiPlayerEnergy(){
		multiplayerEnergy = 100;
		
		Settings.setSettingUser(DatabaseEscape.KeyValueUser.multiplayerEnergy, multiplayerEnergy.ToString("#.000"));
		Settings.saveSettingsUserAsync();
	}

	public float getMPEnergyFillAmount(){
		// Fraction of the bar still missing: 0 when full and 1 when empty.
		return 0.01f * (100f - multiplayerEnergy);
	}

	/// <summary>
	/// A start needs a full bar and spends all of it, then saves.
	/// </summary>
	public bool multiplayer_payForStart(){
		if(multiplayerEnergy >= multiplayerEnergy_Max){
			multiplayerEnergy -= multiplayerEnergy_PerPlay;
			Settings.setSettingUser(DatabaseEscape.KeyValueUser.multiplayerEnergy, multiplayerEnergy.ToString("#.000"));
			Settings.saveSettingsUserAsync();

			
			return true;
		} else {
			return false;
		}
	}

	public bool multiplayer_canPayForStart(){
		if(multiplayerEnergy >= multiplayerEnergy_Max){
			return true;
		} else {
			return false;
		}
	}
	
	public bool canPayWithDiamonds(int amount){
		return playerDiamonds >= amount;
	}
	
	public bool canPayWithKoins(int amount){
		return playerCoins >= amount;
	}
	
	//return false, if it wasn't possible to pay
	public bool payWithKoins(int amount){
		
		// In menus, a shortfall returns false and, unless the shop panel is active or loading,
		// closes the unlock panel and raises the open-chest guide event with "0"; payWithDiamonds
		// passes "1".
		if(!canPayWithKoins(amount) && GloFu.inMenu){
			if(!MenuPanels.instance.isPanelActiveOrLoading(Gval.MENUPANEL.ShopPanel)){
				MenuPanels.instance.closePanel(Gval.MENUPANEL.UnlockPanel);
				foxGuide.instance.foxGuideEventReceived(Loc.ID.button_openchest, "0");
			}

			return false;
		} else {
			removeCoinsFromPlayer(amount);
			return true;
		}
		
		
	}

	//return false, if it wasn't possible to pay
	public bool payWithDiamonds(int amount){
		if(!canPayWithDiamonds(amount) && GloFu.inMenu){
			if(!MenuPanels.instance.isPanelActiveOrLoading(Gval.MENUPANEL.ShopPanel)){
				MenuPanels.instance.closePanel(Gval.MENUPANEL.UnlockPanel);
				foxGuide.instance.foxGuideEventReceived(Loc.ID.button_openchest, "1");
			}

			return false;
		} else {
			// Diamonds are stored in the user settings without the async save that the koin and
			// free-upgrade paths start.
			playerDiamonds -= amount;
			Settings.setSettingUser(DatabaseEscape.KeyValueUser.diamonds, playerDiamonds.ToString());
			ProgressPanelsV2.instance.updateDiamondValue();
			return true;
		}
	}

	public bool payWithFreeUpgrade(int amount){
		// Requires a menu scene and enough free upgrades; for example 1 upgrade and an amount of 1
		// give 1 - 1 = 0 > -1, so the payment goes through.
		if(instance.playerFreeUpgrades - amount > -1 && GloFu.inMenu){
			instance.playerFreeUpgrades -= amount;
			Settings.setSettingUser(DatabaseEscape.KeyValueUser.freeCharUpCount, DataUtils.intToString (instance.playerFreeUpgrades));
			Settings.saveSettingsUserAsync();
			
			return true;
		} else {
			return false;
		}

	}

	/// <summary>
	/// Floors the balance at 0, saves it and refreshes the coin display.
	/// </summary>
	public void removeCoinsFromPlayer(long amount){
		long coins = instance.playerCoins;
		coins -= amount;
		if(coins < 0){
			coins = 0;
		}
		instance.playerCoins = coins;
		Settings.setSettingUser(DatabaseEscape.KeyValueUser.koins, instance.playerCoins.ToString());
		Settings.saveSettingsUserAsync();
		ProgressPanelsV2.instance.updateCoinValue();
	}

	/// <summary>
	/// Completes a level goal without play. It writes the current score with a flag showing whether
	/// a score was saved before (a NaN savedScore means none), marks the goal completed and syncs
	/// savedScore, so saveAchievements skips it afterwards.
	/// </summary>
	public void markLevelGoalCompleted(int index){
		ThemeInfo.Challenge[] chals = ResLoad.instance.levelAchievements.achievements;
		if(chals[index].completed){
			return;
		}

		bool hasSavedScore = true;
		if(float.IsNaN(chals[index].savedScore)){
			hasSavedScore = false;
		}

		short id = chals[index].id;

		Database.Job job = DatabaseEscape.instance.updateLevelAchievement(Settings.instance.currentUserID, id, chals[index].score, hasSavedScore);
		DatabaseEscape.instance.executeAsync(job);

		chals[index].completed = true;
		chals[index].savedScore = chals[index].score;

		if(!Application.isEditor){
			string theTheme = ResLoad.instance.themeInfos[ProgressPanelsV2.instance.selectedThemeIndex].theme.ToString();

			Analytics.CustomEvent("GoalCompleted", new Dictionary<string, object>
			                      {
				{"id", chals[index].id},
				{"playsOnLevel", numPlaysOnLevel},
				{"diamonds", playerDiamonds},
				{"skipped", true},
			});
		}
	}

	/// <summary>
	/// Writes all changed scores in one transaction. A first pass counts level goals in
	/// levelGoalIndexes and achievements from index 1 whose savedScore differs from their score,
	/// plus begin and commit, to size the job array exactly. The second pass must apply the same
	/// tests to the same state, or the job indexes no longer match the array. Slot 0 of
	/// achievements is never saved. Example: two changed goals and one changed achievement make 2 +
	/// 1 + 2 = 5 jobs.
	/// </summary>
	public void saveAchievements(){
		int len = achievements.Length;
		int numJobs = 0;
		for (int i = 1; i < len; i++) {
			if(achievements[i].savedScore != achievements[i].score){
				numJobs++;
			}
		}

		ThemeInfo.Challenge[] chals = ResLoad.instance.levelAchievements.achievements;
		int goalCount = levelGoalIndexes.Count;
		for (int i = 0; i < goalCount; i++) {
			int index = levelGoalIndexes[i];
			if(chals[index].savedScore != chals[index].score){
				numJobs++;
			}
		}

		numJobs += 2;

		Database.Job[] jobs = new Database.Job[numJobs];
		int jobIndex = 0;
		jobs[jobIndex++] = DatabaseEscape.instance.begin();

		for (int i = 0; i < goalCount; i++) {
			int index = levelGoalIndexes[i];
			if(chals[index].savedScore != chals[index].score){
				bool hasSavedScore = true;
				if(float.IsNaN(chals[index].savedScore)){
					hasSavedScore = false;
				}
				chals[index].savedScore = chals[index].score;
				jobs[jobIndex++] = DatabaseEscape.instance.updateLevelAchievement(Settings.instance.currentUserID, chals[index].id, chals[index].score, hasSavedScore);
			}
		}

		for (int i = 1; i < len; i++) {
			float score = achievements[i].score;
			if(achievements[i].savedScore != score){
				jobs[jobIndex++] = DatabaseEscape.instance.updateAchievement_fast(Settings.instance.currentUserID, i, score);
				achievements[i].savedScore = score;
			}
		}

		jobs[jobIndex++] = DatabaseEscape.instance.commit();
		DatabaseEscape.instance.executeAsync(jobs);
	}
	
	/// <summary>
	/// Runs every frame, in game and out; once 2 seconds pass after the last knockout it calls
	/// resetCombo, which only clears the combo and flag when no combo is running.
	/// </summary>
	private void checkComboReset(){

		float timeDif = Time.time - timeLastKO;
		
		float remainingTime = comboResetTime - timeDif;
		
		if(currentCombo > maxCombo){
			maxCombo = currentCombo;
		}
		
		if(remainingTime > 0){
			return;
		}
		
		resetCombo();
	}

	/// <summary>
	/// Credits a finished combo in game. Its length goes to ComboCount as a direct value, unless
	/// the current ComboCount goal already got credit from this combo, and combos of 2 or more add
	/// a battle event. Example: a 4-knockout chain ending while no ComboCount goal is current still
	/// offers 4 to the ComboCount achievement, which keeps its best value.
	/// </summary>
	public void resetCombo(){
		
		if(currentCombo >0){
			if(GloFu.gameState == GlobalController.CAMERASETTING.GAME){
				if(currentlyOngoingRuntimeChallenge.challengeType == Gval.CHALLENGETYPE.ComboCount){
					if(!currentComboHasGivenGoalProgress){
						updateChallenge(Gval.CHALLENGETYPE.ComboCount, Gval.GLOBALTYPE.None, currentCombo, true);

						if(currentCombo >= minComboToGenerateBattleEvent){
							instance.onlineBattleData.addEvent(Gval.BATTLEEVENTTYPE.BattleEvent_Combo, Gval.GLOBALTYPE.None, currentCombo);
						}
					}

				} else {
					updateChallenge(Gval.CHALLENGETYPE.ComboCount, Gval.GLOBALTYPE.None, currentCombo, true);

					if(currentCombo >= minComboToGenerateBattleEvent){
						instance.onlineBattleData.addEvent(Gval.BATTLEEVENTTYPE.BattleEvent_Combo, Gval.GLOBALTYPE.None, currentCombo);
					}
				}

				
			}
		}
		currentComboHasGivenGoalProgress = false;
		currentCombo = 0;
	}

	#region Anticamp System Variables and Methods
	/// <summary>
	/// Reasons that refill the anti-camp pool; each one has its own minimum in updateTimePool.
	/// </summary>
	public enum TimeAddition { WallDamage, ProjectileHit, KnockoutNoBoost, Distance, KnockoutBoost }

	private const float anticamp_minTimePool_wallDamage = 10f;
	private const float anticamp_minTimePool_projectileHit = 30f;
	private const float anticamp_minTimePool_knockoutNoBoost = 60f;
	private const float anticamp_minTimePool_knockoutBoost = 20f;
	private const float anticamp_minTimePool_moveAround = 30f;
	private const float anticamp_minDistanceForMove = 15f;

	/// <summary>
	/// Seconds of active-play credit. Update drains it by deltaTime, clocked time runs only while
	/// it is positive, and isPlayerCamping is true at or below 0.
	/// </summary>
	[System.NonSerialized]
	private float anticamp_timePool = 0f;

	[System.NonSerialized]
	private Vector2 anticamp_checkpoint;

	[System.NonSerialized]
	private float anticamp_checkpointTime;

	[System.NonSerialized]
	private int anticamp_numCheckpointChecks;

	public bool isPlayerCamping {
		get {
			return anticamp_timePool <= 0f;
		}
	}

	/// <summary>
	/// Raises the pool to the reason's floor but never lowers it, so reasons do not stack. Wall
	/// damage uses the passed value as its floor. Example: a pool of 12 is raised to 30 by a
	/// projectile hit, and a pool of 60 is left unchanged by one.
	/// </summary>
	public void updateTimePool(TimeAddition reason, float value){

		switch(reason){
		case TimeAddition.WallDamage:
			float timeToAdd = value * 1f;

			if(anticamp_timePool < timeToAdd){
				anticamp_timePool = timeToAdd;
			}

			break;

		case TimeAddition.ProjectileHit:
			if(anticamp_timePool < anticamp_minTimePool_projectileHit){
				anticamp_timePool = anticamp_minTimePool_projectileHit;
			}

			break;

		case TimeAddition.KnockoutNoBoost:
			if(anticamp_timePool < anticamp_minTimePool_knockoutNoBoost){
				anticamp_timePool = anticamp_minTimePool_knockoutNoBoost;
			}

			break;

		case TimeAddition.Distance:
			if(anticamp_timePool < anticamp_minTimePool_moveAround){
				anticamp_timePool = anticamp_minTimePool_moveAround;
			}

			break;

		case TimeAddition.KnockoutBoost:
			if(anticamp_timePool < anticamp_minTimePool_knockoutBoost){
				anticamp_timePool = anticamp_minTimePool_knockoutBoost;
			}
			break;
		}
	}

	/// <summary>
	/// Once per second, compares the player's position with the checkpoint. Moving 15 units or more
	/// refills the pool to 30 seconds and moves the checkpoint there. After 10 checks without such
	/// a move, the checkpoint jumps to the current spot, so a move is measured over at most about
	/// 10 seconds.
	/// </summary>
	private void checkAnticamp_distance(){
		if(float.IsNaN(anticamp_checkpoint.x) && Gval.playerController != null){
				anticamp_checkpoint = Gval.playerController.posVec2();
				anticamp_checkpointTime = 0f;
				anticamp_numCheckpointChecks = 0;
		} else {
			anticamp_checkpointTime += Time.deltaTime;

			if(anticamp_checkpointTime >= 1f){
				anticamp_checkpointTime = 0f;
				anticamp_numCheckpointChecks += 1;

				if(anticamp_numCheckpointChecks >= 10){
					//after 10 seconds without moving far enough a new checkpoint is set in case player idles in a single spot
					anticamp_checkpoint = Gval.playerController.posVec2();
					anticamp_numCheckpointChecks = 0;
				} else {
					Vector2 current = Gval.playerController.posVec2();
					float distance = Vector2.Distance(current, anticamp_checkpoint);
					if(distance >= anticamp_minDistanceForMove){
						updateTimePool(TimeAddition.Distance, 30f);
						
						anticamp_checkpoint = Gval.playerController.posVec2();
						anticamp_numCheckpointChecks = 0;
					}
				}
			}
		}
	}

	#endregion
		
	/// <summary>
	/// Recounts from scratch: each typed achievement whose reachable level exceeds its claimed
	/// level counts once, replacing the running total that updateAchievement increments.
	/// </summary>
	public void updateUnclaimedAchievementCount(){
		int count = 0;

		for (int i = 0, len = achievements.Length; i < len; i++) {
			if(achievements[i].challengeType == Gval.CHALLENGETYPE.NONE){
				continue;
			}

			if(achievements[i].getPossibleLevel_achievement() > achievements[i].claimed){
				count += 1;
			}
		}

		countUnclaimedAchievements = count;
	}
	
	[System.NonSerialized]
	public int countUnclaimedAchievements;

	public void clearInstance(){
		instance = null;
	}

	/// <summary>
	/// Only unlocked characters are checked.
	/// </summary>
	public void checkAllStaminaRegens(bool setRestState){

		CharacterInfoAsset[] assets = ResLoad.instance.CharacterAssets.characters;
		for (int i = 0, len = assets.Length; i < len; i++) {
			if(!assets[i].unlocked){
				continue;
			}
			checkCharacterStaminaRegen(assets[i], setRestState);
		}
	}
	public delegate void CharacterStateChangedDelegate (CharacterInfoAsset charInfo);
	/// <summary>
	/// Raised by checkCharacterStaminaRegen only when a character's energy state actually changes;
	/// the event is static, so handlers stay subscribed across ScoreCounter instances until they
	/// are removed.
	/// </summary>
	public static event CharacterStateChangedDelegate CharacterStateChangedEvent;

	/// <summary>
	/// While rest time remains, a character whose used stamina equals its level's Stamina is set
	/// sleeping, and a partly used one is set resting only when setRestState is true. Once rest
	/// time runs out, stamina resets to 0, the state becomes INACTION, and the reset is written to
	/// the database on every such call.
	/// </summary>
	public void checkCharacterStaminaRegen(CharacterInfoAsset cia, bool setRestState){
		Gval.CHARACTERENERGYSTATE beforeState = cia.characterEnergyState;

		
		if(characterRestTimeLeft(cia) > 0){
			if(cia.staminaUsed == cia.characterLevelValues[cia.currLevelIndex].Stamina){
				cia.characterEnergyState = Gval.CHARACTERENERGYSTATE.SLEEPING;
			} else {
				//BUT NOT FULLY REGENERATED
				if(cia.staminaUsed > 0 && setRestState){
					cia.characterEnergyState = Gval.CHARACTERENERGYSTATE.RESTING;
				}
			}

			if(beforeState != cia.characterEnergyState && CharacterStateChangedEvent != null){
				CharacterStateChangedEvent.Invoke(cia);
			}
			
		} else {
			cia.staminaUsed = 0;
			cia.characterEnergyState = Gval.CHARACTERENERGYSTATE.INACTION;
			if(beforeState != cia.characterEnergyState && CharacterStateChangedEvent != null){
				CharacterStateChangedEvent.Invoke(cia);
			}

			DatabaseEscape.instance.updateCharacterStamina(Settings.instance.currentUserID, cia.myType, cia.staminaUsed, GloFu.getTicks(), true);
		}
	}
	/// <summary>
	/// Rest lasts (staminaUsed + cbes_default_time_add) hours, counted in milliseconds against
	/// GloFu.timeSince, which the seconds helper divides by 1000; a positive result means the
	/// character is still resting. Example: 2 used plus an add of 1 gives 3 hours, or 10,800,000
	/// ms.
	/// </summary>
	public int characterRestTimeLeft(CharacterInfoAsset cia){
		int restTime = (int)(((cia.staminaUsed + ResLoad.instance.generalConfigsAsset.cbes_default_time_add) * 60.0f * 60.0f) * 1000f);
		int timeSinceSleep = GloFu.timeSince(cia.timestampLastStaminaRegen);

		return restTime - timeSinceSleep;
	}
	
	/// <summary>
	/// Largest remaining seconds across all characters, locked ones included; the result can be
	/// zero or negative once every rest has expired.
	/// </summary>
	public int returnLongestCharacterEnergyRegenTime(){
		CharacterInfoAsset[] assets = ResLoad.instance.CharacterAssets.characters;
		int len = assets.Length;
		int longestTime = 0;
		for (int i = 0; i < len; i++) {
			int secondsForCharacter = instance.secondsUntilCharacterEnergyRegen(assets[i]);
			if(longestTime == 0 || secondsForCharacter > longestTime){
				longestTime = secondsForCharacter;
			}
		}

		return longestTime;
	}


	/// <summary>
	/// Same formula as characterRestTimeLeft, in seconds; for example 3 hours of rest with 1 hour
	/// elapsed leaves 7200 seconds.
	/// </summary>
	public int secondsUntilCharacterEnergyRegen(CharacterInfoAsset charInfo){
		float secondsSinceCheck = GloFu.timeSince(charInfo.timestampLastStaminaRegen) / 1000f;
		
		float use = (charInfo.staminaUsed + ResLoad.instance.generalConfigsAsset.cbes_default_time_add) * 60.0f * 60.0f * 1;
		
		return (int)(use - secondsSinceCheck);
	}

}
