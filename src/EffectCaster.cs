/*
 * Runs a totem in one of two modes, chosen by the type of its first effect. In the normal mode it
 * grows into place and builds a themed tank model with two pickups. Each trigger() call pushes its
 * effects onto enemies within rangedPos's range and spawns objects at random arch positions,
 * keeping at most ten alive. The player touching a pickup costs 50 health, so two touches destroy
 * it through destroyByPlayer. In defence mode, trigger() reveals hidden model pieces one at a
 * time, and destroyed pieces count down toward a forced player death. Revealing every piece plays
 * a catapult cinematic instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EffectCaster : MonoBehaviour
{
	/// <summary>
	/// Cap on live entries in listSpawnedObjects; the spawn loop spends its remaining count doing
	/// nothing once the list holds this many.
	/// </summary>
	private const int maxSpawnedObjects = 10;
	
	/// <summary>
	/// effects[0] selects the mode in OnTriggerEnter, trigger and SetCorrectTotemModelAndColor, so
	/// the array must hold at least one effect.
	/// </summary>
	public Effect[] effects;
	/// <summary>
	/// In defence mode this is replaced by every child of the loaded defence model;
	/// getCatapultTarget returns the first active one.
	/// </summary>
	public Transform[] destroyableObjects;
	/// <summary>
	/// Awake stretches this in defence mode from player level 15 on, and starts checkEffectElapsed
	/// at 90% of it, e.g. 4.5 of 5.0.
	/// </summary>
	public float checkEffectInterval = 5.0f;
    /// <summary>
    /// Zero or a negative value leaves the per-effect spawn count at 1 instead of the level-based
    /// base times this multiplier.
    /// </summary>
    [Tooltip ("Counted by player level and different gene blenders have different enemies")]
    public int spawnObjectsCountMultiplier = 1;
	
	/// <summary>
	/// Overwritten with two pickup children of the tank model when the normal-mode model is built.
	/// </summary>
	public Transform[] triggerObjects;

	public ParticleSystem radiusEffect;
	[Range (0.0f, 10.0f)]
	public float destroyForce = 4.0f;
	/// <summary>
	/// Period in seconds between replays of radiusEffect in Update.
	/// </summary>
	[Range (0.1f, 10.0f)]
	public float radiusEffectInterval = 3.0f;
	/// <summary>
	/// When false, OnTriggerEnter does nothing and no totem model, pickups or defence pieces are
	/// built.
	/// </summary>
	[System.NonSerialized]
	public bool overrideSpawning = true;
	/// <summary>
	/// True while the totem grows from zero scale; collisions with the player during that time
	/// fling them away.
	/// </summary>
	bool scaleUp = true;
	
	[System.NonSerialized]
	public rangedPosition rangedPos;
	[System.NonSerialized]
	public float checkEffectElapsed;
	
	[System.NonSerialized]
	public List<Transform> listSpawnedObjects;
	
	[System.NonSerialized]
	public float timeSinceEffect;
	
	[System.NonSerialized]
	public Transform occupiedPositionObj;
	Quaternion _rotation;
	
	/// <summary>
	/// Keeps registration in activeEffectCasters to a single entry and makes deactivated() run its
	/// work only once per activation.
	/// </summary>
	bool _active;

	Vector3 originalScale;
	
	/// <summary>
	/// Two pickups at 50 each bring this to zero.
	/// </summary>
	float Health = 100;
	
	Transform myTransform;
	
	//TOTEM BOSS
	int defenceObjectActiveObjectsCount;
	/// <summary>
	/// The instantiated defence model; the cinematic animates its tenth child as the throwing arm.
	/// </summary>
	Transform instantiated_object;
	/// <summary>
	/// Set when the cinematic starts, so it runs once and build updates keep working after the
	/// player is killed.
	/// </summary>
	bool effectCasterDone;

	/// <summary>
	/// Loaded on the first destroyed piece and reused afterwards.
	/// </summary>
	Transform defenceEffectPrefab;
	
	void Awake()
	{
		myTransform = transform;

		rangedPos = GetComponent<rangedPosition>();


		originalScale = transform.localScale;

		if (GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_DEFENCE)
		{
			scaleUp = false;
			//INCREASE CHECK INTERVAL
			if (ScoreCounter.instance.playerLevel.level >= 15)
			{
                // Example: level 50 gives 1 + 0.2 = 1.2, so a 5.0 s interval becomes 6.0 s; from
                // level 100 on the factor caps at 1.4.
                checkEffectInterval = checkEffectInterval * Mathf.Clamp (1.0f + ScoreCounter.instance.playerLevel.level * 0.004f, 1.0f, 1.4f);
			}

		}
		else
		{
			// Starts invisible; Update lerps the scale back to originalScale.
			transform.localScale = Vector3.zero;
		}
		
		checkEffectElapsed = checkEffectInterval * 0.9f;


	}
	
	void Start()
	{
		// Registration, model setup (which fills triggerObjects or destroyableObjects) and prefab
		// pruning run in this order.
		activated();
		
		SetCorrectTotemModelAndColor();
			
		checkSpawnSettings();
		
		
	}
	
	void Update()
	{
		timeSinceEffect += Time.deltaTime;
		if (timeSinceEffect >= radiusEffectInterval)
		{
			// Subtracting rather than zeroing keeps the overshoot, e.g. 3.02 s with a 3.0 s
			// interval leaves 0.02 s, so replays stay evenly spaced.
			timeSinceEffect -= radiusEffectInterval;
			
			if (radiusEffect != null)
			{
				radiusEffect.Play();
			}
		}
		
		if (scaleUp)
		{
			// The lerp only approaches the target, so the 0.01 distance check snaps the scale and
			// ends the growth.
			myTransform.localScale = Vector3.Lerp(myTransform.localScale, originalScale, Time.deltaTime * 3.0f);
			
			if (Vector3.Distance(myTransform.localScale, originalScale) < 0.01f)
			{
				myTransform.localScale = originalScale;
				scaleUp = false;
			}
		}
	}
	
	void OnCollisionEnter( Collision collision) 
	{
		if (scaleUp && collision.transform.CompareTag("Player"))
		{
			// Pushes the player along the line from the totem's centre outward.
			Gval.playerController.trySendFlying ((Gval.player.position - myTransform.position).normalized, 3000, 1.0f);
		}
	}
	
	void OnTriggerEnter(Collider col)
	{
		if (!overrideSpawning)
		{
			return;
		}
		// Defence totems have no pickups, so contact with the player is ignored.
		if (effects[0].type != Effect.EffectType.Defence_object)
		{
			if (col.transform.CompareTag("Player"))
			{
				int len = triggerObjects.Length;

				// Pickups 555 or more units away can never be chosen.
				float smallestDistance = 555;
				int theClosest = -1;
				for (int i = 0; i < len; i++)
				{
					if (triggerObjects[i] != null)
					{
						float distance = Vector3.Distance(triggerObjects[i].position, col.transform.position);

						if (smallestDistance > distance)
						{
							theClosest = i;
							smallestDistance = distance;
						}
					}
				}

				// Stays -1 when every pickup is already destroyed, in which case no health is
				// lost.
				if (theClosest > -1)
				{
					Health -= 50.0f;

					// The pickup's parent sinks 0.5 units, and its trigger child is destroyed so
					// that slot reads null and is skipped next time.
					Transform pickup = triggerObjects[theClosest].parent;
					
					MoveObjectToPosition move = pickup.GetComponent<MoveObjectToPosition>();
					
					move.enabled = true;
					move.startPosition = pickup.position;
					move.endPosition = new Vector3 (pickup.position.x, pickup.position.y-0.5f, pickup.position.z);
					
					Destroy(triggerObjects[theClosest].gameObject);
				}

				if (Health <= 0.0f)
				{
					// With 100 starting health, this runs on the second pickup.
					destroyByPlayer (Vector3.one, transform.position);
				}
			}
		}
	}

	void OnDestroy()
	{
		// OnDisable and OnDestroy both call this; the _active guard keeps the sounds and the list
		// removal to one run.
		deactivated ();
	}
	
	void OnEnable()
	{

	}
	
	void OnDisable()
	{
		deactivated ();
	}

	public void activated()
	{
		if (_active) return;

        Gval.mainContScript.activeEffectCasters.Add(this);

        _active = true;
    }
	
	public void deactivated()
	{
		if (!_active) return;
		
		GloFu.playAudioInSpot (myTransform.position, ResLoad.instance.returnAudioFile (ResLoad.SOUNDEFFCLIPS.game_boss_excavator_explosion), 1.0f);
		GloFu.playAudioInSpot (myTransform.position, ResLoad.instance.returnAudioFile (ResLoad.SOUNDEFFCLIPS.game_effect_squirt), 1.0f);
		
		Gval.mainContScript.activeEffectCasters.Remove(this);
		
		_active = false;
	}
	
	/// <summary>
	/// Callback for callForEachObjectInsideCircle. It adds an EffectHandler if the target has none,
	/// then hands over every effect. AddEffect only refreshes the time left when an effect of the
	/// same type from this caster is already active.
	/// </summary>
	public void effectHandlerInRange(Transform target, Vector3 circleOrigin)
	{
		//apply effect to object
		EffectHandler eh = target.GetComponent<EffectHandler>();

		if (eh == null)
		{
			eh = target.gameObject.AddComponent<EffectHandler>();
		}
		//apply projected effect to handler

		int len = effects.Length;
		for (int i = 0; i < len; i++)
		{
           eh.AddEffect(effects[i], this);
        }
	}

	public void EffectActivated(Effect effect)
	{

	}
	
	public void EffectDeactivated(Effect effect)
	{

	}
	
	/// <summary>
	/// Records the challenge and swaps child 0 for the destroyed prefab of the current theme. It
	/// then explodes that prefab, shows a boom effect that removes itself after 3 s, and destroys
	/// this object, which runs deactivated() through OnDestroy.
	/// </summary>
	public void destroyByPlayer(Vector3 impactForce, Vector3 impactPos)
	{
		Gval.GLOBALTYPE myGlobal = Gval.GLOBALTYPE.None;
		ObjectGlobalInfo ogl = GetComponent<ObjectGlobalInfo>();
		if (ogl != null)
		{
			myGlobal = ogl.globalType;
		}
		Gval.GLOBALTYPE playerGlobal = Gval.GLOBALTYPE.None;
		if (Gval.playerController != null)
		{
			playerGlobal = Gval.playerController.myGlobInfo.globalType;
		}
		ScoreCounter.instance.updateChallenge (Gval.CHALLENGETYPE.DestroyBuffTotem, playerGlobal, 1.0f, false, myGlobal, playerGlobal);

		// The suffix is the enum name of the theme one past currentThemeIndexValue.
		string theme = "Prefabs/GeneralPrefabs/Totems/Slimetank_destroyed_" + ((ThemeInfo.THEME)GlobalController.currentThemeIndexValue + 1);
		Transform toInstantiate = Resources.Load<Transform>(theme);
		Transform newI = Instantiate (toInstantiate, transform.GetChild(0).position, transform.GetChild(0).rotation);
		
		ExplodeObject e = newI.GetComponent<ExplodeObject>();
		
		int len = e.objectsToExplode.Length;
		for (int i = 0; i < len; i++)
		{
			Renderer rend = e.objectsToExplode[i].GetComponent<Renderer>();
			
			if (rend)
			{
				// The material is read from the intact model here, so this copy must stay before
				// child 0 is destroyed below.
				rend.material = transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Renderer>().material;
			}
		}
		
		Destroy (transform.GetChild(0).gameObject);
		
		newI.GetComponent<ExplodeObject>().explode();
		
		Transform eff_boom = Instantiate(ResLoad.instance.effAssets.BigboomEffect, myTransform.position, Quaternion.Euler(-90, 0, 0));
		Destroy (eff_boom.gameObject, 3);
		Destroy (gameObject);
	}
	
	public void trigger()
	{
		if (effects[0].type != Effect.EffectType.Defence_object)
		{

			// Applies every effect to each active enemy inside the circle of maxRange around
			// rangedPos.
			GloFu.callForEachObjectInsideCircle(ResLoad.instance.activeEnemies, rangedPos.myTransform.position, rangedPos.maxRange, effectHandlerInRange);

			//go through spawned objects and delete object thats are null
			if (listSpawnedObjects != null)
			{
				int count = listSpawnedObjects.Count;
				
				// Walking backwards lets RemoveAt run without skipping entries; destroyed Unity
				// objects compare equal to null.
				for (int i = count - 1; i > -1; i-=1)
				{
					if (listSpawnedObjects[i] == null)
					{
						listSpawnedObjects.RemoveAt(i);
					}
				}
			}

			//handle spawning objects - where and how..
			int len = effects.Length;
			for (int i = 0; i < len; i++)
			{
				// Only effects that work without a target and have a first prefab can spawn.
				if (!effects[i].canActivateWithoutTarget)
				{
					continue;
				}

				if (effects[i].modelPrefabs.Count == 0)
				{
					continue;
				}

				if (effects[i].modelPrefabs[0] == null)
				{
					continue;
				}

				//INCREASE SPAWN COUNT TO BOOST PLAYERS PERFORMANCE
				int count = 1;

				if (spawnObjectsCountMultiplier > 0)
				{
					// Example: level 30 gives a base of 3, and a multiplier of 2 makes 6 spawn
					// attempts this call.
					count = getTotemBaseValueBasedOnPlayerLevel () * spawnObjectsCountMultiplier;
				}

				while (count > 0)
				{
					count--;
					// The decrement before this check keeps the loop finite even while the list is
					// full.
					if (listSpawnedObjects != null && listSpawnedObjects.Count >= maxSpawnedObjects)
					{
						continue;
					}
					if (listSpawnedObjects == null)
					{
						listSpawnedObjects = new List<Transform>(maxSpawnedObjects);
					}

					Vector3 pos = rangedPos.getRandomPositionInsideArch();
					// A position is drawn for every type, but only RandomSpawn and SlimeBarrel
					// spawn anything.
					if (effects[i].type == Effect.EffectType.RandomSpawn)
					{
						SpawnRandomObject(effects[i].modelPrefabs, pos);
					}

					if (effects[i].type == Effect.EffectType.SlimeBarrel)
					{
						SpawnSingleObject(effects[i].modelPrefabs[0], pos);
					}
				}
			}
		}
		else if (effects[0].type == Effect.EffectType.Defence_object)
		{
			//Improve destroyable object build process ...
			reduceOrIncreaseDefenceObjectBuildProcess (null, false);
		}
	}
	
	public Transform getCatapultTarget()
	{
		int len = destroyableObjects.Length;
		for (int i = 0; i < len; i++)
		{
			if (destroyableObjects [i].gameObject.activeSelf)
			{
				return destroyableObjects [i];
			}
		}
		
		return Gval.player;
	}

	public void reduceOrIncreaseDefenceObjectBuildProcess (Transform defenceObjectPiece, bool destroy)
	{
		// Once the player is dead, updates are dropped unless the cinematic has already begun.
		if (Gval.playerController.killed)
		{
			if (!effectCasterDone)
			{
				return;
			}
		}
		if (!destroy)
		{
			int len = destroyableObjects.Length;
			for (int i = 0; i < len; i++)
			{
				// Reveals the first hidden piece; the count rises by one on every call.
				if (!destroyableObjects[i].gameObject.activeSelf)
				{
					destroyableObjects[i].gameObject.SetActive(true);
					break;
				}
			}
			defenceObjectActiveObjectsCount += 1;
			// Example: with 10 pieces, the tenth reveal records the challenge and starts the
			// cinematic.
			if (defenceObjectActiveObjectsCount == len)
			{
				ScoreCounter.instance.updateChallenge (Gval.CHALLENGETYPE.Defend_object, GetComponent<ObjectGlobalInfo>().globalType, 1.0f, false);
				this.StartCoroutine(cinematicEnding_Defence (instantiated_object, new Vector3 (transform.position.x, 30, transform.position.z)));
			}
			else
			{
				ScoreCounter.instance.updateChallenge (Gval.CHALLENGETYPE.Defend_object, GetComponent<ObjectGlobalInfo>().globalType, 1.0f, false);
			}
		}
		else
		{
			defenceObjectActiveObjectsCount -= 1;
			
			if (defenceObjectPiece != null)
			{
				//handle cool spash here
				Vector3 splashPosition = defenceObjectPiece.GetComponent<BoxCollider>().bounds.center;
				
				if (defenceEffectPrefab == null)
				{
					defenceEffectPrefab = Resources.Load<Transform> ("Prefabs/GeneralPrefabs/Effects/WoodBreakEffect");
				}
				
				Transform eff_boom = Instantiate(defenceEffectPrefab, splashPosition, Quaternion.Euler(-90, 0, 0));
				Destroy (eff_boom.gameObject, 2);
				
				defenceObjectPiece.gameObject.SetActive(false);
			}
			
			// Losing the last revealed piece kills the player.
			if (defenceObjectActiveObjectsCount <= 0)
			{
				//GAME OVER
				ScoreCounter.instance.updateChallenge (Gval.CHALLENGETYPE.Defend_object, GetComponent<ObjectGlobalInfo>().globalType, -1.0f, false);
				Gval.playerController.killPlayer(Gval.KILLTYPE.DEFENCE_FAILED);
			}
			else
			{
				ScoreCounter.instance.updateChallenge (Gval.CHALLENGETYPE.Defend_object, GetComponent<ObjectGlobalInfo>().globalType, -1.0f, false);
			}
		}
	}

    /// <summary>
    /// Levels below 25 give 2, 25–49 give 3, 50–74 give 4, and 75 or more give 5.
    /// </summary>
    private int getTotemBaseValueBasedOnPlayerLevel()
    {
        if (ScoreCounter.instance.playerLevel.level < 25)
        {
            return 2;
        }
        else if (ScoreCounter.instance.playerLevel.level < 50)
        {
            return 3;
        }
        else if (ScoreCounter.instance.playerLevel.level < 75)
        {
            return 4;
        }
        else if (ScoreCounter.instance.playerLevel.level >= 75)
        {
            return 5;
        }

        return 1;
    }

	//spawn objects to override default gene
	private void SpawnSingleObject(Transform prefab, Vector3 pos)
	{
		// Tracked so the ten-object cap and the null cleanup in trigger() apply to it.
		Transform instance = Instantiate (prefab, pos, Quaternion.identity);
		listSpawnedObjects.Add(instance);
	}

	private void SpawnRandomObject(List<Transform> prefabs, Vector3 pos)
	{
		// Pick one random enemy type from the totem
		int enemyType = Random.Range(0, prefabs.Count);
		Transform instance = Instantiate (prefabs[enemyType], pos, Quaternion.identity);
        
        Enemy_Totem_Clone clone = instance.gameObject.AddComponent<Enemy_Totem_Clone>();
		ObjectGlobalInfo ogi = instance.GetComponent<ObjectGlobalInfo>();

        // An instance without a model is destroyed before being tracked, so it never counts toward
        // the cap.
        if (ogi == null || ogi.myModel == null)
        {
            Destroy(instance.gameObject);
            return;
        }

		Vector3 localCenter = Vector3.zero;
		if (ogi.myCharacterInfo != null)
		{
            localCenter = ogi.myCharacterInfo.localCenter;
		}

		// Each clone gets its own material so its colour and _Center are per instance; the colour
		// is indexed by currentThemeIndexValue.
		clone.myMaterial = new Material (ResLoad.instance.effAssets.totem_clone_material);
		clone.myMaterial.SetColor("_Color", ResLoad.instance.effAssets.totem_clone_colors[GlobalController.currentThemeIndexValue]);
		clone.localCenter = localCenter;
        clone.myMaterial.SetVector("_Center", new Vector4(localCenter.x, localCenter.y, localCenter.z, 0));
		ogi.myModel.material = clone.myMaterial;
		clone.myModel = ogi.myModel.transform;
		listSpawnedObjects.Add(instance);
	}
	
	private void SetCorrectTotemModelAndColor()
	{
		if (!overrideSpawning)
		{
			return;
		}
		
		string theme;
		
		// totem based on theme
		if (effects[0].type != Effect.EffectType.Defence_object)
		{
			theme = "Prefabs/GeneralPrefabs/Totems/Slimetank_" + ((ThemeInfo.THEME)GlobalController.currentThemeIndexValue + 1);

			Transform toInstantiate = Resources.Load<Transform>(theme);
			Transform newI = Instantiate (toInstantiate, Vector3.zero, Quaternion.Euler(0, 184, 0));
			// With worldPositionStays false, the zero position and 184° yaw become the pose
			// relative to child 0.
			newI.SetParent(transform.GetChild(0), false);

			triggerObjects = new Transform[2];
			triggerObjects[0] = newI.GetChild(1).GetChild(0);
			triggerObjects[1] = newI.GetChild(2).GetChild(0);
			
			// COLOR
			ObjectGlobalInfo ogi = GetComponent<ObjectGlobalInfo>();
			if (ogi != null)
			{
				// Both spawn types share one material; other global types keep the prefab's own.
				switch (ogi.globalType)
				{
					case Gval.GLOBALTYPE.Totem_spawn:
						newI.GetChild(0).GetComponent<Renderer>().material = ResLoad.instance.effAssets.totem_spawn_material;
						break;
					case Gval.GLOBALTYPE.TotemSlime_spawn:
						newI.GetChild(0).GetComponent<Renderer>().material = ResLoad.instance.effAssets.totem_spawn_material;
						break;
					case Gval.GLOBALTYPE.TotemSpeedBuff:
						newI.GetChild(0).GetComponent<Renderer>().material = ResLoad.instance.effAssets.totem_speedbuff_material;
						break;
					case Gval.GLOBALTYPE.TotemAttackSpeed:
						newI.GetChild(0).GetComponent<Renderer>().material = ResLoad.instance.effAssets.totem_damagebuff_material;
						break;
					default:
						break;
				}
			}

			//INSTRUCT PLAYER ABOU Destroying SLIME TANK
			if (GlobalController.currentThemeIndexValue == 1 && GlobalController.currentLevelIndexValue == 1)
			{
				foxGuide.instance.foxGuideEventReceived (Loc.ID.goal_destroyBuffTotem, string.Empty);
			}
		}
		else if (effects[0].type == Effect.EffectType.Defence_object)
		{
			//Load correct defence totem for this map .. Orient
			
			theme = "Prefabs/GeneralPrefabs/Totems/Defence_ORIENTAL";

			Transform toInstantiate = Resources.Load<Transform>(theme);
			Transform newI = Instantiate (toInstantiate, Vector3.zero, Quaternion.identity);
			newI.SetParent(transform.GetChild(0), false);
			instantiated_object = newI;

			//get all objects for this defence
			int pieceCount = newI.childCount;
			// Every child becomes a piece and starts hidden, matching a revealed count of zero.
			destroyableObjects = new Transform [pieceCount];
			for (int i = 0; i < pieceCount; i++)
			{
				destroyableObjects[i] = newI.GetChild(i);
				destroyableObjects[i].gameObject.SetActive (false);
			}

			//SHOW BOSS INDICATOR
			Transform prefab = Resources.Load<Transform> ("Prefabs/GeneralPrefabs/targetindicator_holder");
			Transform npc = Instantiate (prefab, Vector3.zero, Quaternion.identity);
			// The indicator targets this totem.
			npc.GetComponent<bossIndicator>().myTarget = transform;
		}
	}

	/// <summary>
	/// Plays once (guarded by effectCasterDone) and takes over the camera. It winds the arm back
	/// and flings it, launches the rock, then cuts to a hunters' base spawned far away, where the
	/// rock flies in and hits it.
	/// </summary>
	IEnumerator cinematicEnding_Defence (Transform t, Vector3 targetPos)
	{
		if (t != null)
		{
			if (!effectCasterDone)
			{
				effectCasterDone = true;

				Gval.mainCamScript.setActiveAllButFog (true);
				Gval.mainCamScript.enabled = false;
				Transform cameraTransform = Gval.mainCamScript.transform;
				cameraTransform.root.GetComponent<cameraShake> ().enabled = false;
				
				targetPos += Vector3.forward * 10.0f;

				cameraTransform.position = transform.position;
				// The camera is placed 15 units up above the player.
				cameraTransform.position = new Vector3 (Gval.player.position.x, 15, Gval.player.position.z);

				cameraTransform.LookAt (t);
				
				float endDelayTime = 4.0f;
                // Kept 4 s ahead of the current time on each frame of the arm animation and rock
                // flight.
                foxGuide.instance.levelEndTime = Time.time + endDelayTime;
				
				Transform throwingArm = t.GetChild(9);
				if (throwingArm != null)
				{
					// Slow wind-back to -160° (factor 1.5) then a fast swing to -100° (factor 25),
					// each until within 2°.
					while (Quaternion.Angle(throwingArm.localRotation, Quaternion.Euler(-160, 0, 0)) > 2.0f)
					{
						Gval.mainCamScript.transform.LookAt(t);
						foxGuide.instance.levelEndTime = Time.time + endDelayTime;
						
						throwingArm.localRotation = Quaternion.Slerp(throwingArm.localRotation, Quaternion.Euler(-160, 0, 0), Time.deltaTime * 1.5f);
						
						cameraTransform.position = Vector3.Lerp (cameraTransform.position, targetPos, Time.deltaTime * 4.0f);
						
						yield return null;
					}
					
					Quaternion throwingArmTargetRotation = Quaternion.Euler(-100, 0, 0);
					while (Quaternion.Angle(throwingArmTargetRotation, throwingArm.localRotation) > 2.0f)
					{
						Gval.mainCamScript.transform.LookAt(t);
						foxGuide.instance.levelEndTime = Time.time + endDelayTime;
						
						throwingArm.localRotation = Quaternion.Slerp(throwingArm.localRotation, throwingArmTargetRotation, Time.deltaTime * 25.0f);
						
						yield return null;
					}
				}
				
				GloFu.playAudioInSpot (myTransform.position, ResLoad.instance.returnAudioFile (ResLoad.SOUNDEFFCLIPS.game_fireweapon_firecatapult), 1.0f);

				Transform rock = throwingArm.GetChild(0);
				rock.gameObject.SetActive (true);
				rock.GetComponent<Rigidbody>().AddRelativeForce (Vector3.forward * 35000.0f);
				
				// 4 × 0.15 = 0.6 s before cutting to the base.
				yield return new WaitForSeconds (endDelayTime * 0.15f);
				
				string huntersBasePath = "Prefabs/GeneralPrefabs/Hunters_base";
				Transform huntersBase = Resources.Load<Transform> (huntersBasePath);
				Transform instanceHuntersBase = Instantiate (huntersBase, new Vector3 (-500, 5, -500), Quaternion.Euler(0, -252, 0));
				
				
				cameraTransform.position = instanceHuntersBase.position + new Vector3 (25, 30, 0);
				cameraTransform.LookAt (instanceHuntersBase);
				
				Rigidbody rockRigidBody = rock.GetComponent<Rigidbody>();
				// Kinematic and without gravity, so MovePosition alone drives the rock toward the
				// target.
				rockRigidBody.isKinematic = true;
				rockRigidBody.useGravity = false;
				
				rock.position = Gval.mainCamScript.transform.position;
				// The rock is placed 5 units to the camera's right.
				rock.position = Gval.mainCamScript.transform.TransformPoint (Vector3.right * 5);
				rock.localScale = rock.localScale * 0.75f;
				rock.LookAt (instanceHuntersBase.position + Vector3.up * 2);
								
				RenderSettings.ambientLight = new Color (0.4f, 0.4f, 0.4f, 1.0f);
				
				yield return new WaitForSeconds (endDelayTime * 0.5f);
				
				Vector3 targetPosition = instanceHuntersBase.GetComponent<Hunters_base>().getNextTargetPosition();
				
				// Ends the flight after 3 s even if the rock never gets within 5 units.
				float safetyTimer = 3.0f;
				
				while (Vector3.Distance (rock.position, targetPosition) > 5.0f && safetyTimer > 0.0f)
				{
					safetyTimer -= Time.deltaTime;
					foxGuide.instance.levelEndTime = Time.time + endDelayTime;
					
					Vector3 pos = Vector3.Lerp (rock.position, targetPosition, Time.deltaTime * 20.0f);
					
					rockRigidBody.MovePosition (pos);
					
					yield return null;
				}
				
				Destroy (rock.gameObject);
				
				instanceHuntersBase.GetComponent<Hunters_base>().hitBase();
				
				yield return new WaitForSeconds (endDelayTime * 0.5f);

                foxGuide.instance.levelEndTime = Time.time + endDelayTime * 0.5f;
			}
		}
		else
		{
			yield return null;
		}
	}
	
	// read objects and see if they should be removed because of them being later theme based
	private void checkSpawnSettings()
	{
		// Removes prefabs whose theme restriction is set and at least the current index + 1. For
		// example, at index 1 any restriction of 2 or more goes, and j -= 1 revisits the shifted
		// slot.
		int len = effects.Length;
		for (int i = 0; i < len; i++)
		{
			for (int j = 0; j < effects[i].modelPrefabs.Count; j++)
			{
				ObjectGlobalInfo ogi = effects[i].modelPrefabs[j].GetComponent<ObjectGlobalInfo>();
				
				if (ogi != null && ogi.myCharacterInfo != null)
				{
					if (ogi.myCharacterInfo.restrictionValues.themeRestriction != ThemeInfo.THEME.NONE
					    && (int)ogi.myCharacterInfo.restrictionValues.themeRestriction >= GlobalController.currentThemeIndexValue + 1)
					{
						effects[i].modelPrefabs.RemoveAt(j);
						j -= 1;
					}
				}
			}
		}
	}
}
