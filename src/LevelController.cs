/*
 * Sets up and runs one level scene: on Awake it spawns the selected character's prefab at this
 * object's pose, an optional defence object, and a MainController instance, then applies the
 * level's value modifiers and the stored quality setting. Start chooses between a plain level,
 * where the score clock runs at once, and a boss level, where a timed intro coroutine holds the
 * fight and lowers the camera. During a boss level, characterDied hands control to the next
 * remaining character and pauses everything until attack() restores enemy sight, the camera height
 * and the clock. Update ages thrown objects and places goal indicators over current challenge
 * targets.
 */
using System.Collections;
using System.Collections.Generic;
using CS.Boss;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelController : MonoBehaviour
{
	/// <summary>
	/// Goal indicators are only spawned while the current challenge's completion count is below
	/// this value.
	/// </summary>
	public const int GoalIndicatorMaxShowCount = 4;
	/// <summary>
	/// One-based index into myThemInfo.levels; every lookup here reads levels[LevelID - 1], so 1
	/// selects the first entry.
	/// </summary>
	public int LevelID = 5555;

	public ThemeInfo myThemInfo;
	public SceneAudioFiles sceneAudioFileAsset;
	[System.NonSerialized]
	public List<Transform> playableCharacters = new List<Transform>();

	/// <summary>
	/// Camera height captured in Start; boss phases use half of it and attack() restores the full
	/// value.
	/// </summary>
	private float defaultYPosition = 20;
	public Transform[] campPointsInOrder;
	[Tooltip("link Spots/hp_spawnpoints here")]
	public Transform hp_spawnPoints;
	[Tooltip("link Spots/BuffAreaSpawnPoints here")]
	public Transform buffAreaSpawnPoints;
	public Transform defenceObjectPoint;

	public CharacterInfoAsset editorCharacterInfo;

	public bool blockStartUp;
	public LayerMask layerMask;
	public bool bossFightOnHold;//use this if boss fight is in progress and NO ACTION can take place
	[System.NonSerialized]
	public bool waitForGameEnd;
	[System.NonSerialized]
	public bool levelPassedByGoals;


	public List<Transform> foxGuideObjects = new List<Transform>();

	public TutorialEventAsset levelTutorialAsset;

	[System.NonSerialized]
	public PolyShadow[] polyShadows;

	[System.NonSerialized]
	public Gval.Quality activeQuality;

	[System.NonSerialized]
	public List<ObjectsThrownByPlayer> ObjectsThrownByPlayerList = new List<ObjectsThrownByPlayer>();
	[System.NonSerialized]
	public float EnemyFriendlyFireChance = 50f;
	[System.NonSerialized]
	public ThemeInfo.LevelValueModifiers globalAttributeModifier;

	[System.NonSerialized]
	public int countRocksSpawned = 0;

	[System.NonSerialized]
	public List<ObjectGlobalInfo> goalIndicatorList = new List<ObjectGlobalInfo>(20);

	[System.NonSerialized]
	private int goalIndicatorIndex;
	[System.NonSerialized]
	public Transform goalIndicatorPrefab;

	void Awake()
	{
		waitForGameEnd = false;

		// globCont is looked up but not used further in this method.
		GameObject globCont = GameObject.FindGameObjectWithTag("GlobCont");
		Transform playerStage = null;
		if (playerStage == null)
		{
			playerStage = Object.Instantiate(GlobalController.selectedCharacter.myPrefab, transform.position, transform.rotation);
		}

		// a defence stage: the catapult to defend stands at its point
		if (GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_DEFENCE && defenceObjectPoint != null)
		{
			// Only defence game mode with a defence point set gets the defence object, placed at
			// that point's pose.
			Instantiate(ResLoad.instance.getEffectCasterPrefab(Gval.EffectCasters.DefenceObject), defenceObjectPoint.position, defenceObjectPoint.rotation);
		}

		// The prefab is cached in a static field, so Resources.Load runs at most once per app
		// session even across scene reloads.
		if (prefabMainCont == null)
		{
			prefabMainCont = Resources.Load<Transform>("Prefabs/GeneralPrefabs/MainController");
		}
		Transform mainControllerObj = Object.Instantiate(prefabMainCont);
		// Strips the "(Clone)" suffix Unity appends, so the instance carries the prefab's exact
		// name.
		mainControllerObj.name = mainControllerObj.name.Replace("(Clone)", string.Empty);


		foxGuide.instance.uiFoxGuideObjects = foxGuideObjects;

		AccessoryEquipper accessoryEquipper = playerStage.GetComponent<AccessoryEquipper>();
		if (accessoryEquipper != null)
		{
			accessoryEquipper.equip(currentAccessory: GlobalController.currentAccessory, animate: false);
		}
		else
		{

		}
		// Pulls this level's modifiers from the theme asset and resets them before the accessory
		// effects are applied next.
		globalAttributeModifier = myThemInfo.levels[LevelID - 1].valueModifiers;

		globalAttributeModifier.reset();

		GloFu.setAccessoryEffectValues();

		polyShadows = FindObjectsOfType<PolyShadow>();
		if (Settings.instance != null)
		{
			string qStr = Settings.getSettingDevice(DatabaseEscape.KeyValueDevice.quality);
			int qInt;
			// A missing or unparsable setting falls back to 0, which is then cast to the quality
			// enum.
			if (!int.TryParse(qStr, out qInt))
			{
				qInt = 0;
			}
			activeQuality = (Gval.Quality)qInt;

		}
		GlobalController.lastLevelID = LevelID;
		// The theme index is zero-based, so it is stored plus one; index 0 becomes theme ID 1.
		GlobalController.lastThemeID = GlobalController.currentThemeIndexValue + 1;

		goalIndicatorPrefab = Resources.Load<Transform>("Prefabs/GeneralPrefabs/GoalHighlightTip");
	}

	void Start()
	{

		// Read from the camera here, so it reflects the camera's value before any boss phase
		// halves it.
		defaultYPosition = GlobalController.activeCamera.GetComponent<HospitalMainCamera>().yPosition;

		switch (bossLevelType)
		{
			case BOSSLEVEL.NONE:
				ScoreCounter.instance.clockPaused = false;
				break;
			case BOSSLEVEL.EXCAVATOR:
				// Coroutines started by string name must match the IEnumerator's name exactly; the
				// argument is the intro length in seconds.
				StartCoroutine("boss_LevelStartUpCinematic", 3.0f);
				break;
			case BOSSLEVEL.MADAM:
				StartCoroutine("boss_LevelStartUpCinematic", 3.0f);
				break;
			case BOSSLEVEL.SUBMARINE:
				StartCoroutine("boss_LevelStartUpCinematic", 3.0f);
				GetComponent<StageHandler_ArcticBoss_StageOne>().init();
				break;
			case BOSSLEVEL.MECHAS:
				StartCoroutine("boss_LevelStartUpCinematic", 1.0f);
				break;
		}

		updateQuality();

		if (!GloFu.isMenuScene)
		{
			float currentLocalMusicVolume = 0;
			string settingMusicVolume = Settings.getSettingDevice(DatabaseEscape.KeyValueDevice.musicVol);
			// If parsing fails the out value becomes 0, so ambient audio plays only when the
			// stored music volume is negative.
			float.TryParse(settingMusicVolume, out currentLocalMusicVolume);
			if (currentLocalMusicVolume < 0)
			{
				if (this.myThemInfo.theme == ThemeInfo.THEME.FOREST)
				{
					// Child index 2 of the AudioLoading object is used as the ambient source for
					// each theme.
					AudioLoading.instance.transform.GetChild(2).GetComponent<AudioSource>().clip = ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.map_ambient_forest);
					AudioLoading.instance.transform.GetChild(2).GetComponent<AudioSource>().Play();
				}
				else if (this.myThemInfo.theme == ThemeInfo.THEME.WILDWEST)
				{
					AudioLoading.instance.transform.GetChild(2).GetComponent<AudioSource>().clip = ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.map_ambient_wildwest);
					AudioLoading.instance.transform.GetChild(2).GetComponent<AudioSource>().Play();
				}
				else if (this.myThemInfo.theme == ThemeInfo.THEME.ARCTIC)
				{
					AudioLoading.instance.transform.GetChild(2).GetComponent<AudioSource>().clip = ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.map_ambient_arctic);
					AudioLoading.instance.transform.GetChild(2).GetComponent<AudioSource>().Play();
				}
				else if (this.myThemInfo.theme == ThemeInfo.THEME.ORIENTAL)
				{
					AudioLoading.instance.transform.GetChild(2).GetComponent<AudioSource>().clip = ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.map_ambient_arctic);
					AudioLoading.instance.transform.GetChild(2).GetComponent<AudioSource>().Play();
				}
			}
		}

	}

	/// <summary>
	/// Boss-level handling for a dead character: removes it from playableCharacters by instance ID,
	/// then either promotes the first remaining character or stops all actions when none is left.
	/// </summary>
	public void characterDied(Transform t)
	{
		GetComponent<BossSpecialLevelController>().CharacterDied();

		bossFightOnHold = true;//stop everything for a while
		for (int i = playableCharacters.Count, j = 0; j < i; j++)
		{
			if (playableCharacters[j].GetInstanceID() == t.GetInstanceID())
			{
				playableCharacters.RemoveAt(j);
				// Stops after the first match, so only one entry is removed even if the same
				// transform was added twice.
				break;
			}
		}
		if (playableCharacters.Count > 0)
		{
			Gval.mainContScript.characterIsMoving = false;
			GlobalController.selectedCharacter = playableCharacters[0].GetComponent<MainCharacterController>().myGlobInfo.myCharacterInfo;
			Gval.mainCamScript.icons.setPlayerHp(1);
			Gval.player = playableCharacters[0];
			Gval.playerController = playableCharacters[0].GetComponent<MainCharacterController>();

			// The camera drops to half height and the clock pauses until attack() is called again.
			GlobalController.activeCamera.GetComponent<HospitalMainCamera>().yPosition = defaultYPosition / 2.0f;
			ScoreCounter.instance.clockPaused = true;
			GlobalController.activeCamera.GetComponent<HospitalMainCamera>().updateCharacterIconAndPositions();
			foxGuide.instance.foxGuideEventReceived(Loc.ID.fox_boss_playerdead);

			List<ObjectGlobalInfo> activeEnemies = ResLoad.instance.activeEnemies;

			for (int i = activeEnemies.Count, j = 0; j < i; j++)
			{
				Enemy obj = activeEnemies[j].GetComponent<Enemy>();
				if (obj != null)
				{
					// Shrinking sight to 1 keeps enemies from engaging during the handover;
					// attack() restores each enemy's value from its character info.
					obj.seeDistance = 1.0f;
				}
			}
			if (Gval.levelController.bossLevelType == BOSSLEVEL.SUBMARINE)
			{
				//Open the cage-door again
				Gval.levelController.extraTransforms[0].GetComponent<GateArcticBoss>().OpenGate();//open gate
			}
		}
		else
		{
			GloFu.stopActions = true;
			foxGuide.instance.foxGuideEventReceived(Loc.ID.fox_bosslastplayerdead);
		}
	}

	/// <summary>
	/// Walks the theme's characters in parallel with characterStartPositions, so that array must be
	/// at least as long as myThemInfo.characters.
	/// </summary>
	void setupCharacterIntoPositions()
	{
		for (int i = myThemInfo.characters.Length, j = 0; j < i; j++)
		{
			if (myThemInfo.characters[j].myType != GlobalController.selectedCharacter.myType)
			{
				if (DatabaseEscape.instance.listUnlockedCharacters.Contains(myThemInfo.characters[j].myType))
				{

					// Other unlocked characters are spawned with their controller disabled and
					// idle, waiting to be selected after a death.
					Transform go = Instantiate(myThemInfo.characters[j].myPrefab, characterStartPositions[j].position, characterStartPositions[j].rotation);

					go.GetComponent<MainCharacterController>().enabled = false;
					go.GetComponent<Animator>().SetBool("idle", true);
					playableCharacters.Add(go);
				}
			}
			else
			{
				// The selected character is not spawned again; the existing player is moved to its
				// slot and added in theme order.
				Gval.player.position = characterStartPositions[j].position;
				Gval.player.rotation = characterStartPositions[j].rotation;
				playableCharacters.Add(Gval.player);
				Gval.player.GetComponent<Animator>().SetBool("idle", true);
			}
		}
	}
	void BossLevelStartUpSettings()
	{
		blockStartUp = true;
		bossFightOnHold = true;

		ScoreCounter.instance.bossDefeated = false;
		ScoreCounter.instance.clockPaused = true;

		if (GlobalController.activeCamera == null)
		{
			GlobalController.setActiveCamera(GlobalController.CAMERASETTING.GAME);
		}
		GlobalController.activeCamera.GetComponent<HospitalMainCamera>().yPosition = defaultYPosition / 2.0f;

		setupCharacterIntoPositions();
		foxGuide.instance.foxGuideEventReceived(Loc.ID.fox_bosslevelstarted);
	}
	/// <summary>
	/// Boss intro: holds the fight for waitTime seconds, then releases bossFightOnHold and resumes
	/// the clock; blockStartUp stays true until attack() clears it.
	/// </summary>
	IEnumerator boss_LevelStartUpCinematic(float waitTime)
	{
		blockStartUp = true;
		bossFightOnHold = true;
		// Faces the player the same way as the level controller before the intro wait.
		Gval.player.rotation = Gval.levelController.transform.rotation;

		if (GlobalController.activeCamera == null)
		{
			GlobalController.setActiveCamera(GlobalController.CAMERASETTING.GAME);
		}

		GlobalController.activeCamera.GetComponent<HospitalMainCamera>().yPosition = defaultYPosition / 2.0f;


		yield return new WaitForSeconds(waitTime);

		bossFightOnHold = false;
		ScoreCounter.instance.clockPaused = false;
		foxGuide.instance.foxGuideEventReceived(Loc.ID.fox_bosslevelstarted);
		foxGuide.instance.foxGuideEventReceived(Loc.ID.fox_attack, string.Empty);
	}
	/// <summary>
	/// Resumes a boss fight after a hold: restores enemy sight, re-enables the player script and
	/// camera height, and restarts the clock; when actions are stopped it only sends the
	/// end-of-level guide event.
	/// </summary>
	public void attack()
	{
		if (!GloFu.stopActions)
		{
			List<ObjectGlobalInfo> activeEnemies = ResLoad.instance.activeEnemies;
			for (int i = activeEnemies.Count, j = 0; j < i; j++)
			{
				Enemy obj = activeEnemies[j].GetComponent<Enemy>();
				if (obj != null)
				{
					obj.seeDistance = obj.objGloInf.myCharacterInfo.seeDistance;
				}
			}
			blockStartUp = false;
			Gval.playerController.enableScript(true);
			GlobalController.activeCamera.GetComponent<HospitalMainCamera>().yPosition = defaultYPosition;
			ScoreCounter.instance.clockPaused = false;
			if (Gval.levelController.bossLevelType != BOSSLEVEL.MECHAS)
			{
				// extraTransforms[2] must carry a bossIndicator component on every boss level
				// except MECHAS.
				extraTransforms[2].GetComponent<bossIndicator>().changeFingerIndicationState();
			}
			if (Gval.levelController.bossLevelType == BOSSLEVEL.SUBMARINE)
			{
				// On the submarine level the player is detached from its parent and its rigidbody
				// becomes dynamic again.
				Gval.player.SetParent(null);
				Gval.playerController.myRigidbody.isKinematic = false;
			}
		}
		else
		{
			foxGuide.instance.foxGuideEventReceived(Loc.ID.fox_endlevel);
		}
	}

	void Update()
	{
		if (!bossFightOnHold)
		{ //stresslevel for shooting
			// While the fight is not on hold the chance falls by 50/90 per second, so from 50 it
			// reaches 0 after 90 seconds.
			EnemyFriendlyFireChance -= Time.deltaTime * 50.0f / 90.0f;
		}
		if (ObjectsThrownByPlayerList.Count > 0)
		{
			for (int i = ObjectsThrownByPlayerList.Count, j = 0; j < i; j++)
			{
				ObjectsThrownByPlayerList[j].timeSinceHit -= Time.deltaTime;
				if (ObjectsThrownByPlayerList[j].timeSinceHit < 0)
				{
					ObjectsThrownByPlayerList.RemoveAt(j);
					// Stepping j and i back after RemoveAt keeps the shifted next entry from being
					// skipped and the bound in range.
					j--;
					i--;
				}
			}
		}

		if (goalIndicatorList.Count > 0)
		{
			// Index is advanced before use, so the first check lands on entry 1, or wraps to 0
			// when the list has one entry.
			goalIndicatorIndex++;

			if (goalIndicatorIndex >= goalIndicatorList.Count) goalIndicatorIndex = 0;

			ObjectGlobalInfo obj = goalIndicatorList[goalIndicatorIndex];


			// Spawns an indicator only for an active object matching the ongoing challenge type
			// that has none yet, and only while fewer than GoalIndicatorMaxShowCount goals are
			// complete.
			if (obj != null && obj.active && obj.highlightChallengeType == ScoreCounter.instance.currentlyOngoingRuntimeChallenge.challengeType && obj.goalIndicatorInstance == null && ScoreCounter.instance.currentGoalCompletionCount < GoalIndicatorMaxShowCount)
			{
				instantiateGoalIndicator(obj);
			}
		}
	}


	/// <summary>
	/// Places a bobbing highlight above a target, sized from its renderer bounds (own renderer,
	/// else first child's, else unit extents), and stores it on the target so it is never
	/// duplicated.
	/// </summary>
	public void instantiateGoalIndicator(ObjectGlobalInfo target)
	{
		if (target.goalIndicatorInstance != null) return;

		Vector3 targetPosition = target.myTransform.position;
		Renderer renderer = target.GetComponent<Renderer>();
		Vector3 boundsExtents = Vector3.one;
		if (renderer == null && target.transform.childCount > 0)
		{
			renderer = target.transform.GetChild(0).GetComponent<Renderer>();
		}
		if (renderer != null)
		{
			boundsExtents = renderer.bounds.extents;
		}

		// Raises the tip 1.5 units above the top of the bounds; with extents.y of 1 it sits 2.5
		// above the pivot.
		targetPosition.y += 1.5f + boundsExtents.y;

		// Parented to the target, so the indicator moves with it and is destroyed together with
		// it.
		Transform highlightObj = Instantiate(goalIndicatorPrefab, targetPosition, Quaternion.identity, target.myTransform);
		// Example: extents (1,1,1) give 0.5 + 3 * 0.1 = 0.8; extents of 0.5 on each axis give
		// 0.575, clamped up to 0.75.
		float scale = Mathf.Clamp(0.5f + boundsExtents.sqrMagnitude * 0.1f, 0.75f, 1.5f);
		highlightObj.GetComponent<PingPongPosition>().startPingPongPosition = 2 + boundsExtents.y;
		highlightObj.localScale = new Vector3(scale, scale, scale);
		target.goalIndicatorInstance = highlightObj;

	}

	private void setPolyShadowsEnabled(bool enable)
	{
		for (int i = polyShadows.Length, j = 0; j < i; j++)
		{
			polyShadows[j].gameObject.SetActive(enable);
		}
	}
	public void updateQuality()
	{
		string qStr = Settings.getSettingDevice(DatabaseEscape.KeyValueDevice.quality);
		int qInt;
		if (!int.TryParse(qStr, out qInt))
		{
			qInt = 0;
		}
		activeQuality = (Gval.Quality)qInt;

		// High quality turns the poly shadow objects off; any other quality turns them on.
		if (activeQuality == Gval.Quality.High)
		{
			setPolyShadowsEnabled(false);
		}
		else
		{
			setPolyShadowsEnabled(true);
		}
	}

	public enum BOSSLEVEL
	{
		NONE, EXCAVATOR, MADAM, SUBMARINE, MECHAS
	}
	public BOSSLEVEL bossLevelType;
	public Transform[] characterStartPositions;
	[System.Serializable]
	public struct Route
	{
		public string description;
		public Transform[] points;
		public Transform openanbleItem;
		public Collider trigger;
	}

	public Route[] routes;


	public Transform[] extraTransforms;

	public Transform theBoss;
	[System.NonSerialized]
	public bool bossDefeated;//triggered by delegate

	private static Transform prefabMainCont;
	private static Transform menuPrefab;

	/// <summary>
	/// Picks a random child of buffAreaSpawnPoints, stepping to the next child with wrap-around
	/// when the candidate is held by an active effect caster more than 10 units from the player; at
	/// most childCount candidates are tried.
	/// </summary>
	public Transform getBuffAreaSpawnPoint()
	{
		if (buffAreaSpawnPoints == null)
		{
			return transform;
		}

		int wholeBuffAreaSpawnPointCount = buffAreaSpawnPoints.childCount;
		// Without a point container or with no children, the controller's own transform is
		// returned as the spawn point.
		if (wholeBuffAreaSpawnPointCount == 0) return transform;

		int checkCountLimit = buffAreaSpawnPoints.childCount;
		int random = UnityEngine.Random.Range(0, wholeBuffAreaSpawnPointCount);
		Transform onePoint = null;
		bool checkPassed = false;
		while (checkCountLimit > 0 && !checkPassed)
		{
			onePoint = buffAreaSpawnPoints.GetChild(random);
			checkPassed = true;
			for (int i = Gval.mainContScript.activeEffectCasters.Count, j = 0; j < i; j++)
			{
				if (Gval.mainContScript.activeEffectCasters[j].occupiedPositionObj != null)
				{
					if (Gval.mainContScript.activeEffectCasters[j].occupiedPositionObj.GetInstanceID() == onePoint.GetInstanceID())
					{
						if (Vector3.Distance(Gval.mainContScript.activeEffectCasters[j].occupiedPositionObj.position, Gval.player.position) > 10)
						{
							checkPassed = false;
							break;
						}
					}
				}
			}

			if (!checkPassed)
			{
				random++;
				if (random > buffAreaSpawnPoints.childCount - 1)
				{
					random = 0;
				}
			}
			// If every candidate fails, the last one examined is still returned.
			checkCountLimit--;
		}

		if (onePoint == null)
		{
			return null;
		}


		return onePoint;
	}

	public bool canRespawnRock()
	{
		// Returns false only once the count exceeds the maximum: with a maximum of 3, counts 0
		// through 3 allow a respawn and 4 does not.
		if (myThemInfo.levels[LevelID - 1].maxRocksToRespawn < countRocksSpawned) return false;
		return true;
	}

	public void setPolyShadowColor(Color c)
	{
		// Pure opaque white is ignored and leaves the material untouched.
		if (c.r == 1 && c.g == 1 && c.b == 1 && c.a == 1) return;
		Material mat = myThemInfo.levels[LevelID - 1].lightingSettings.shadowOpaqueMaterial;
		if (mat == null) return;
		// DontSaveInEditor keeps this runtime colour change on the shared asset material from
		// being saved in the editor.
		mat.hideFlags = HideFlags.DontSaveInEditor;
		mat.color = c;
	}

	/// <summary>
	/// Tracks a thrown object for a limited time; Update counts timeSinceHit down and drops the
	/// entry once it goes below zero.
	/// </summary>
	public class ObjectsThrownByPlayer
	{
		public Transform thrownObject;
		public float timeSinceHit = 2;


		public ObjectsThrownByPlayer(float timeSinceHit, Transform thrownObject)
		{
			this.timeSinceHit = timeSinceHit;
			this.thrownObject = thrownObject;
		}
	}
}
