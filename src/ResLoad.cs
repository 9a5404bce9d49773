/*
 * Acts as the central resource hub for the game. Awake publishes the component through the static
 * instance, and each scene load rebuilds the per-level object pools and the sound-effect clip
 * table. In a gameplay scene, the level's enemy configs are turned into pre-instantiated enemies,
 * ragdolls and projectiles, stored in dictionaries keyed by global type. The returnUnused* methods
 * later scan those dictionaries for inactive entries. In the menu scene, a menu level controller
 * is spawned instead and its clip list is loaded. The rest is lookups over theme, character and
 * boost assets, icon selection, and shop flows that pay, persist through DatabaseEscape jobs,
 * report analytics outside the editor and refresh an open menu panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using TMPro;

public class ResLoad : MonoBehaviour
{
    #region Resource storing

    /// <summary>
    /// Returned by findBoostInfoAsset and findBoostInfoAsset_all when the type is None, and
    /// searched by returnHelperAsset for a matching boost.
    /// </summary>
    public BoostInfoAsset generalBoostInfo;

    /// <summary>
    /// Only element 0 matters from the inspector: Start uses its parent as a template, then
    /// replaces the whole array with freshly cloned children.
    /// </summary>
    public GameObject[] EffectAnimators;
    public GameObject[] TextAnimators;
    /// <summary>
    /// Fixes how many effect and text animator clones Start builds, and so the length of both
    /// arrays once Start has run.
    /// </summary>
    private int effectAndTextAnimatorsSize = 3;

    public ParticleSystem stars;
    public Transform challengeCompleted;

    /// <summary>
    /// Indexed directly by the EspecialEffects value in getEffect, so entry i must hold the effect
    /// for the enum member with value i, starting with none at 0.
    /// </summary>
    public Transform[] specialEffects;

    public GlobalTypeInfoAsset globalTypeInfoAsset;
    /// <summary>
    /// Element i belongs to the theme whose THEME value is i + 1; findThemeInfoAsset and
    /// isLevelBossLevel both subtract one before indexing.
    /// </summary>
    public ThemeInfo[] themeInfos;

    public CharacterAssets CharacterAssets;

    public Transform PrefabKoin;
    public Transform CandyPrefab;
    public Transform foxGuide;

    public effectsAssets effAssets;
    public Achievements achievementsAsset;
    /// <summary>
    /// Loaded from Resources in Awake rather than assigned in the inspector, so it is excluded from
    /// serialization.
    /// </summary>
    [System.NonSerialized]
    public Achievements levelAchievements;
	
    /// <summary>
    /// Stays null until loadImmediate_ingameAssets runs, or until stillLoading_ingameAssets sees
    /// the async request finish.
    /// </summary>
    [System.NonSerialized]
    public IngameAssets ingameAssets;

    /// <summary>
    /// Pending async request; it is null when nothing was started and is reset to null once
    /// stillLoading_ingameAssets takes its asset.
    /// </summary>
    [System.NonSerialized]
    private ResourceRequest load_ingameAssets;
	
    public Shader outlineShader;

    /// <summary>
    /// Maps an enemy global type to its preloaded instances; cleared on every scene load and
    /// refilled by poolEnemies. The capacity of 3 is only an initial size.
    /// </summary>
    public Dictionary<Gval.GLOBALTYPE, Transform[]> enemiesDict = new Dictionary<Gval.GLOBALTYPE,Transform[]>(3);
    /// <summary>
    /// Holds pooled enemy ragdolls keyed by the ragdoll's own global type, plus the single player
    /// ragdoll added on gameplay scene load.
    /// </summary>
    public Dictionary<Gval.GLOBALTYPE, Transform[]> ragdollsDict = new Dictionary<Gval.GLOBALTYPE,Transform[]>(3);
    public Dictionary<Gval.GLOBALTYPE, Transform[]> ragdollsDict_low = new Dictionary<Gval.GLOBALTYPE,Transform[]>(3);
    /// <summary>
    /// Maps a projectile's global type to poolProjectilesCount instances, filled by
    /// poolProjectiles.
    /// </summary>
    public Dictionary<Gval.GLOBALTYPE, Transform[]> poolProjectilesDict = new Dictionary<Gval.GLOBALTYPE, Transform[]>(3);

    /// <summary>
    /// Running height used to park pooled objects away from the play area; reset to 100 per scene
    /// and raised by 5 on each getOutSideScreenSpot call.
    /// </summary>
    public float outsideScreenSpot = 100f;
    public Transform hpGainEffect;

    #endregion

    #region AudioFiles

    /// <summary>
    /// Except default_none, each member name is also a file name under Sounds/SoundEff in
    /// Resources, because resourceLoadAudioFiles builds the load path from ToString. Renaming a
    /// member therefore breaks its load. Values are implicit and sequential and serve as the
    /// soundEffectFiles key, so inserting a member mid-list shifts every later value, including
    /// values Unity has stored in serialized assets.
    /// </summary>
    public enum SOUNDEFFCLIPS
    {
        /// <summary>
        /// Placeholder value that resourceLoadAudioFiles skips, so it never gets a clip and
        /// returnAudioFile returns null for it.
        /// </summary>
        default_none = 0,

        char_basic_alligator,
        char_basic_articfox,
        char_basic_bear,
        char_basic_bison,
        char_basic_cow,
        char_basic_fox,
        char_basic_goat,
        char_basic_horse,
        char_basic_moose,
        char_basic_ostrich,
        char_basic_walrus,
        char_basic_wildboar,
        char_basic_wolverine,

        comic_background_nature,
        comic_dynamite_fuse,
        comic_pic_swoosh,
        comic_vault_explosion,

        game_ambient_birds,
        game_boss_arcticboss_gethit,
        game_boss_excavator,
        game_boss_excavator_explosion,
        game_boss_excavator_gethit,
        game_boss_excavator_sawblade,
        game_boss_excavator_thrownoff,
        game_boss_lumberjack_chainsaw,
        game_boss_lumberjack_fatigue,
        game_boss_lumberjack_gethit,
        game_boss_madam_fatigue,
        game_boss_madam_gethit,
        game_boss_madam_spin,

        game_char_death,
        game_char_gethit_01,
        game_char_gethit_02,
        game_char_hit_arrow,
        game_char_hit_bush,
        game_char_hit_inmovable_obj,
        game_char_hit_movable_obj,
        game_char_run,

        game_effect_boostactivation,
        game_effect_challengecompleted,
        game_effect_dynamitesizzle,
        game_effect_explosion,
        game_effect_fart,
        game_effect_fastattack,
        game_effect_in_slomo_heartbeat,
        game_effect_jump,
        game_effect_kick_shing,
        game_effect_koinget,
        game_effect_polaroidclick,
        game_effect_reflect_projectile,
        game_effect_tentdown,
        game_effect_tentup,
        game_effect_to_slomo,
        game_effect_tornado,
        game_effect_train,

        game_fall_cliff,
        game_fall_water,

        game_fireweapon_arrow,
        game_fireweapon_firecatapult,
        game_fireweapon_gatlinggun,
        game_fireweapon_generalshot_01,
        game_fireweapon_generalshot_02,
        game_fireweapon_sling,
        game_fireweapon_throw01,
        game_fireweapon_throw02,

        game_helper_squirrel_bathit,
        game_hit_bird,
        game_hit_bump01,
        game_hit_bump02,
        game_hit_human,
        game_hit_rock,
        game_hit_vehicle,

        game_hpget,

        game_open_fence,

        game_smackdown,

        map_ambient_arctic,
        map_ambient_forest,
        map_ambient_wildwest,
        map_open_chest,
        map_unlock_levelbuff,

        menu_button_click,
        menu_fill_energy_full,
        menu_fill_energy_single,
        menu_koinsreceiving,
        menu_open_shop,
        menu_unlock_general,

        spin_coins,
        spin_pull_lever,
        spin_wheels_rotating,
        spin_wheels_stop,
        spin_win,
        spin_win_big,

        game_effect_fence_crash,
        char_basic_goat_mountain,
        game_avalanche,
        game_fireweapon_cannon,
        game_boss_arcticboss_laughter,
        game_boss_arcticboss_command,
        game_smackdown_massive,

        menu_present_music,
        menu_present_open,
        game_char_cthulu_ability,
        game_char_dragon_breath,
        menu_trumpets,
        game_effect_squirt,

        char_basic_ctulhbert,
        char_basic_dragon,
        char_basic_panda,
        char_basic_pig,
        char_basic_snowmonkey,
        char_basic_yak,
        char_basic_tiger,

        game_effect_exprockhit
    };

    /// <summary>
    /// Keyed by the int value of SOUNDEFFCLIPS and rebuilt on every scene load. It holds only the
    /// clips listed for the current scene and is null before the first load.
    /// </summary>
    public Dictionary<int, AudioClip> soundEffectFiles;

    #endregion

    #region Effects

    /// <summary>
    /// Member values double as indices into specialEffects, so the inspector array must follow this
    /// order.
    /// </summary>
    public enum EspecialEffects
    { 
        none,
        se_yeargh,
        se_hit,
        se_starsoverhead,
        se_watersplash,
        se_grenadeGroundMark,
        se_projectileTrail,
        se_pow_combo,
        exclamationmark,
        ToonBang02PS,
        ToonWatersplash,
        ToonBonk01PS,
        HelperEffect,
        ToonBang02PSGatling
    };

    public Transform getEffect(EspecialEffects eff)
    {
        // No range check is made, so specialEffects must have at least (int)eff + 1 entries;
        // otherwise an IndexOutOfRangeException is thrown.
        return specialEffects[(int)eff];
    }

    /// <summary>
    /// Number of instances created per non-sticky projectile type in poolProjectiles.
    /// </summary>
    private int poolProjectilesCount = 12;

    #endregion

    #region Prefabs

    public Transform PrefabPolaroidIngame;
    /// <summary>
    /// Menu controller spawned in the menu scene; the next scene load destroys it before anything
    /// else is set up.
    /// </summary>
    private Transform currentLevelControllerMenu;
    public Transform levelControllerMenuPrefab;
    
    #endregion

    #region NGUI objects references

    public TMP_FontAsset defaultFontAsset;
    public Font defaultFont;

    #endregion
    
    public AccessoryManager accessoryManager;
    public GeneralConfigsAsset generalConfigsAsset;

    public PlatformNativeStringsAsset nativeStringsAsset;

    public ChallengesInfoAsset challengesInfoAsset;



    //Initialization, should only happen once
    public static ResLoad instance
    {
        // Assigned in Awake, so the most recent ResLoad to wake is the one returned; clearInstance
        // sets it back to null.
        get; private set;
    }

    void Awake()
    {
        // The instance is published before the asset load below, so static access already works
        // when the rest of Awake runs.
        instance = this;

        levelAchievements = Resources.Load<Achievements>("XFiles/LevelAchievements");
        // accessoryManager must be assigned in the inspector, or this call throws during Awake.
        accessoryManager.resetAccessoryEffectValues();
    }

    /// <summary>
    /// Kept up to date through updateActiveEnemiesList, read by the two countEnemiesWithFlag
    /// methods, and emptied on every scene load.
    /// </summary>
    public List<ObjectGlobalInfo> activeEnemies = new List<ObjectGlobalInfo>(20);

    /// <summary>
    /// Pairs theme, level and challenge ids with a challenge array that round-trips through text,
    /// one challenge per row.
    /// </summary>
    public class MapLevelChallengeSet
    {
        public int themeId;
        public int levelId;
        public int challengeId;
        public ThemeInfo.Challenge[] challengeSet;

        public MapLevelChallengeSet(int themeId, int levelId, int challengeId, ThemeInfo.Challenge[] challengeSet)
        {
            this.themeId = themeId;
            this.levelId = levelId;
            this.challengeId = challengeId;
            this.challengeSet = challengeSet;
        }

        public string serialize_challengeSet()
        {
            // A null challengeSet counts as zero challenges, so the result is an empty string
            // rather than an exception.
            int cNum = 0;
            if (challengeSet != null)
            {
                cNum = challengeSet.Length;
            }

            // The capacity of eleven characters per challenge is only a starting size; the
            // StringBuilder grows if rows run longer.
            System.Text.StringBuilder strBuild = new System.Text.StringBuilder(cNum * 11);
            for (int i = 0; i < cNum; ++i)
            {
                // Each challenge appends its own text, and the newline then closes the row, so
                // three challenges give three newline-terminated rows.
                challengeSet[i].serialize(strBuild);
                strBuild.Append('\n');
            }
            return strBuild.ToString();
        }

        public bool deserialize_challengeSet(string input)
        {
            // RemoveEmptyEntries drops blank rows, so the new array length equals the number of
            // non-empty rows, not the number of separators.
            string[] splittedInput = input.Split(ThemeInfo.Challenge.splitRow, StringSplitOptions.RemoveEmptyEntries);

            // The old set is discarded before parsing, so a failed parse still leaves the new
            // array in place rather than the previous one.
            challengeSet = null;
            int newSize = 0;
            if (splittedInput != null)
            {
                newSize = splittedInput.Length;
                challengeSet = new ThemeInfo.Challenge[newSize];
            }

            //no  errors so far, splitting into new array
            int errors = 0;
            // Parsing continues past bad rows; for example, three rows with one bad one give a
            // length-3 array and a false result.
            for (int i = 0; i < newSize; ++i)
            {
                if (!challengeSet[i].deserialize(splittedInput[i]))
                {
                    ++errors;
                }
            }

            return errors == 0;
        }
    }

    #region Prepare assets
    /// <summary>
    /// Gameplay-scene LevelController, found by the "LC" tag in OnLevelWasLoaded and used to read
    /// the current level's enemy configs.
    /// </summary>
    private LevelController lc;

    private ThemeInfo.EnemyConfig[] enemyConfigs;

    private Transform[] ragdolls;

    public RoadBlock[] currentRoadBlocksInPlace;
    #endregion


    #region Scene Manage

    public void checkRoadBlocks(int xpLevel)
    {
        // Null slots are skipped. Each remaining road block is asked to clear, check and open its
        // level; xpLevel is not read here.
        for (int i = 0; i < currentRoadBlocksInPlace.Length; i++)
        {
            if (currentRoadBlocksInPlace[i] != null)
            {
                currentRoadBlocksInPlace[i].clearAndCheckRoadBlockAndOpenLevel();
            }
        }
    }


    public float getOutSideScreenSpot()
    {
        // The height is raised before it is returned, so after a reset the calls give 105, 110,
        // 115 and so on, a distinct height per call.
        outsideScreenSpot += 5f;
        return outsideScreenSpot;
    }

    /// <summary>
    /// When false, a gameplay scene builds no pools, including the player ragdoll, and the
    /// returnUnused* methods then find nothing and return null.
    /// </summary>
    public bool useObjectPool = true;

    /// <summary>
    /// Unity calls this after each scene load. Every pool dictionary is emptied first, because the
    /// pooling methods below use Dictionary.Add, which would throw on keys left over from the
    /// previous scene.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        enemiesDict.Clear();
        ragdollsDict.Clear();
        poolProjectilesDict.Clear();
        outsideScreenSpot = 100f;
        activeEnemies.Clear();

        // Pooled audio sources drop their clips before the clip table is replaced below.
        clearAudioSources();

        if (currentLevelControllerMenu != null)
        {
            // Only the previous menu controller is removed here; the menu branch creates a new
            // one.
            Destroy(currentLevelControllerMenu.gameObject);
        }

        if (GloFu.isMenuScene)
        {
            //destroy old clips
            if (soundEffectFiles != null)
            {
                soundEffectFiles.Clear();
            }

            // Spawned at this object's position and parented to it, so the next scene load can
            // find and destroy it through currentLevelControllerMenu.
            currentLevelControllerMenu = Instantiate(levelControllerMenuPrefab, this.transform.position, Quaternion.identity);
            currentLevelControllerMenu.SetParent(this.transform);


            // No LevelController is passed because resourceLoadAudioFiles reads the clip count
            // from currentLevelControllerMenu in the menu scene.
            resourceLoadAudioFiles(currentLevelControllerMenu.GetComponent<LevelControllerMenu>().sceneAudioFileAsset.sceneAudioClips, null);
        }
        else
        {
            // A gameplay scene must contain an object tagged "LC" carrying a LevelController;
            // otherwise this throws a NullReferenceException.
            lc = GameObject.FindGameObjectWithTag("LC").GetComponent<LevelController>();


            // POOL ENEMIES
            if (useObjectPool)
            {
                // LevelID is 1-based, so level 1 reads levels[0].
                enemyConfigs = lc.myThemInfo.levels[lc.LevelID - 1].enemies;
                int enCfLen = enemyConfigs.Length;
                for (int i = 0; i < enCfLen; i++)
                {
                    // Each pooling step adds its dictionary key with Add, so two configs that
                    // resolve to the same enemy, ragdoll or projectile type throw an
                    // ArgumentException.
                    poolEnemies(enemyConfigs[i]);
                    poolRagdolls(enemyConfigs[i]);
                    poolProjectiles(enemyConfigs[i]);
                }

                //NOW: POOL PLAYER RAGDOLL. BECAUSE OF PLAYER DEATH.
                Gval.GLOBALTYPE charType;
                // The Unity null check also treats a destroyed object as missing. With no selected
                // character, the editor character on the LevelController decides the type.
                if (!GlobalController.selectedCharacter)
                {
                    charType = lc.GetComponent<LevelController>().editorCharacterInfo.myType;
                }
                else
                {
                    charType = GlobalController.selectedCharacter.myType;
                }



                // The player gets exactly one ragdoll. It is parked out of view with child 0's
                // SkinnedMeshRenderer disabled and child 1 deactivated, so the prefab needs both
                // children. If an enemy config already pooled ragdolls of this type, the Add below
                // throws.
                Transform ragToPool = null;
                if (GGval.ragdollsDict.TryGetValue(charType, out ragToPool))
                {
                    var ragFlash = Instantiate(ragToPool, Vector3.zero, Quaternion.identity);
                    ragFlash.position = Vector3.up * getOutSideScreenSpot();
                    ragFlash.GetChild(0).GetComponent<SkinnedMeshRenderer>().enabled = false;
                    ragFlash.GetChild(1).gameObject.SetActive(false);

                    ragdollsDict.Add(charType, new Transform[] { ragFlash });
                }
            }

            // Audio is loaded only after the pools are built; this also plays the player's start
            // sound when a player exists.
            resourceLoadAudioFiles(lc.sceneAudioFileAsset.sceneAudioClips, lc);

        } // SCENE LOADING IF
    } // ONLVLLOAD


    /// <summary>
    /// Replaces the clip table with a new one and loads every listed clip from Resources by enum
    /// name. LoadAudioData preloads the sample data. Every listed clip must exist: a missing file
    /// yields null, and the LoadAudioData call then throws.
    /// </summary>
    private void resourceLoadAudioFiles(SOUNDEFFCLIPS[] audioFiles, LevelController lC)
    {
        if (soundEffectFiles != null)
        {
            soundEffectFiles.Clear();
            soundEffectFiles = null;
        }
        if (!GloFu.isMenuScene)
        {
            // The capacity comes from the scene's own clip list, which is the same array both
            // callers pass as audioFiles.
            soundEffectFiles = new Dictionary<int, AudioClip>(lC.sceneAudioFileAsset.sceneAudioClips.Length);
        }
        else
        {
            soundEffectFiles = new Dictionary<int, AudioClip>(currentLevelControllerMenu.GetComponent<LevelControllerMenu>().sceneAudioFileAsset.sceneAudioClips.Length);
        }

        {
            for (int i = 0; i < audioFiles.Length; i++)
            {
                // For example, game_effect_jump becomes the path
                // "Sounds/SoundEff/game_effect_jump".
                string myFile = "Sounds/SoundEff/" + audioFiles[i].ToString();
                if (audioFiles[i] != ResLoad.SOUNDEFFCLIPS.default_none)
                {
                    AudioClip audClip = Resources.Load(myFile) as AudioClip;
                    audClip.LoadAudioData();
                    // Add throws an ArgumentException if the scene lists the same clip twice.
                    soundEffectFiles.Add((int)audioFiles[i], audClip);
                }

            }
        }

        if (!GloFu.isMenuScene)
        {
            //2.9 Character voice support on scene load
            GameObject lc = GameObject.FindGameObjectWithTag("LC");

            // The start sound plays only when an LC object exists, the level is not a boss level
            // and a player is registered; it is fetched back through returnAudioFile, so it must
            // be in the list just loaded.
            if (lc != null && lc.GetComponent<LevelController>().bossLevelType == LevelController.BOSSLEVEL.NONE && Gval.player != null)
            {
                GloFu.playAudioInSpot(Gval.player.position, ResLoad.instance.returnAudioFile(Gval.playerController.myGlobInfo.myCharacterInfo.startSound), 1f);

            }
        }
    }

    private void clearAudioSources()
    {
        // Before any audio object list exists there is nothing to clear.
        if (GGval.audioObjects == null)
            return;

        for (int i = 0; i < GGval.audioObjects.Count; i++)
        {
            // Each pooled source drops its clip, so none keeps playing or referencing a clip from
            // the table being replaced.
            GGval.audioObjects[i].clip = null;
        }
    }

    public AudioClip returnAudioFile(ResLoad.SOUNDEFFCLIPS sE)
    {
        // Before the first scene load there is no table, so every lookup yields null.
        if (soundEffectFiles == null)
        {
            return null;
        }
        AudioClip audioFileFound = null;
        // TryGetValue leaves null for clips the current scene did not list, so callers receive
        // null rather than an exception.
        soundEffectFiles.TryGetValue((int)sE, out audioFileFound);
        return audioFileFound;
    }

    #endregion


    #region Pool Stuff
    /// <summary>
    /// Returns the first pooled ragdoll of the type whose ObjectGlobalInfo is not active, or null
    /// if the type has no pool or all are in use. Activating the returned ragdoll is left to the
    /// caller.
    /// </summary>
    public Transform returnUnusedRagdoll(Gval.GLOBALTYPE objectType)
    {
        Transform[] enemies;
        ragdollsDict.TryGetValue(objectType, out enemies);

        if (enemies != null)
        {
            int enLen = enemies.Length;
            for (int i = 0; i < enLen; i++)
            {
                // The Unity null check also skips entries whose objects have been destroyed.
                if (enemies[i] == null)
                {
                    continue;
                }

                if (!enemies[i].GetComponent<ObjectGlobalInfo>().active)
                {
                    return enemies[i];
                }
            }
        }

        return null;
    }


    /// <summary>
    /// Same first-inactive scan as returnUnusedRagdoll, but over the enemy pool and without
    /// skipping null entries.
    /// </summary>
    public Transform returnUnusedObject(Gval.GLOBALTYPE objectType)
    {
        Transform[] enemies;
        enemiesDict.TryGetValue(objectType, out enemies);
        if (enemies == null)
        {
            return null;
        }
        int enLen = enemies.Length;
        for (int i = 0; i < enLen; i++)
        {
            if (!enemies[i].GetComponent<ObjectGlobalInfo>().active)
            {
                return enemies[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Unlike the enemy and ragdoll lookups, this calls reActivate on the projectile it finds
    /// before returning it. It returns null when the type has no pool or every instance is active.
    /// </summary>
    public Transform returnUnusedProjectile(Gval.GLOBALTYPE objectType)
    {
        Transform[] enemies;
        bool projectileAvailable = poolProjectilesDict.TryGetValue(objectType, out enemies);
        if (projectileAvailable)
        {

            int enLen = enemies.Length;
            ObjectGlobalInfo objInfo;
            for (int i = 0; i < enLen; i++)
            {
                objInfo = enemies[i].GetComponent<ObjectGlobalInfo>();
                if (!objInfo.active)
                {
                    objInfo.reActivate();
                    return enemies[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Null is ignored. Adding appends without a duplicate check. Removing deletes only the first
    /// entry with the same _id, so adding twice and removing once leaves one entry.
    /// </summary>
    public void updateActiveEnemiesList(ObjectGlobalInfo t, bool add)
    {
        if (t == null)
            return;

        if (!add)
        {
            int activeEnCount = activeEnemies.Count;
            int t_id = t._id;
            for (int i = 0; i < activeEnCount; i++)
            {
                if (activeEnemies[i]._id == t_id)
                {
                    activeEnemies.RemoveAt(i);
                    return;
                }
            }
        }
        else
        {
            activeEnemies.Add(t);
        }
    }

    /// <summary>
    /// Changes the given material in place: it switches to outlineShader, then sets outline
    /// distance 0.14, main colour white and outline colour c. The shader must define these property
    /// names for them to take effect.
    /// </summary>
    public void changeOutlineShader(Material mat, Color c)
    {
        mat.shader = outlineShader;
        mat.SetFloat("_Distance", 0.14f);
        mat.SetColor("_Color", Color.white);
        mat.SetColor("_OutlineColor", c);
    }

    #endregion

    #region POOL PROJECTILE

    //NEW: projectilePool
    private void poolProjectiles(ThemeInfo.EnemyConfig enemyConf)
    {
        // Only enemy prefabs with a WeaponAimer that has a projectile get a projectile pool.
        WeaponAimer poolProjectile = enemyConf.prefab.GetComponent<WeaponAimer>();
        if (poolProjectile == null)
        {
            return;
        }

        Transform po = poolProjectile.projectile;
        if (po == null)
        {
            return;
        }

        // The array is allocated before the sticky check, but sticky projectiles are never stored
        // or pooled.
        Transform[] ragdollArr = new Transform[poolProjectilesCount];

        ObjectGlobalInfo po_objGlobInfo = poolProjectile.projectile.GetComponent<ObjectGlobalInfo>();
        if (!po.GetComponent<ProjectileController>().sticky)
        {
            for (int i = 0; i < poolProjectilesCount; i++)
            {
                // Each instance spawns at the origin and gets pool type Projectile before
                // destroyOrReturnToPool is called, so that method sees it as a pooled object.
                Transform re = Instantiate(poolProjectile.projectile, Vector3.zero, Quaternion.identity);
                ObjectGlobalInfo objInfo = re.GetComponent<ObjectGlobalInfo>();
                objInfo.myPoolType = Gval.POOLTYPE.Projectile;
                re.GetComponent<ObjectGlobalInfo>().destroyOrReturnToPool();

                ragdollArr[i] = re;
            }
            // The key is the projectile's own global type, not the enemy's, so two enemies firing
            // the same projectile type make this Add throw.
            poolProjectilesDict.Add(po_objGlobInfo.globalType, ragdollArr);
        }
    }

    #endregion

    #region POOL RAGDOLL

    //NEW: ragdollPool
    private void poolRagdolls(ThemeInfo.EnemyConfig enemyConf)
    {
        // Ragdoll prefabs come from GGval.ragdollsDict, keyed by the enemy's global type; an enemy
        // without one, or a ragdoll without ObjectGlobalInfo, gets no pool.
        Transform rag = null;
        ObjectGlobalInfo ragObjGlobInfo = null;
        ObjectGlobalInfo objGlobInfo = enemyConf.prefab.GetComponent<ObjectGlobalInfo>();
        if (!GGval.ragdollsDict.TryGetValue(objGlobInfo.globalType, out rag))
        {
            rag = null;
        }

        if (rag == null)
        {
            return;
        }
        ragObjGlobInfo = rag.GetComponent<ObjectGlobalInfo>();
        if (ragObjGlobInfo == null)
        {
            return;
        }

        // enemyRagdollCount sets the pool size; a count of zero stores an empty array under the
        // key.
        Transform[] ragdollArr = new Transform[enemyConf.enemyRagdollCount];
        for (int i = 0; i < enemyConf.enemyRagdollCount; i++)
        {
            // Every ragdoll gets its own height from getOutSideScreenSpot, so a pool of three sits
            // at three different heights above the origin.
            Transform re = Instantiate(rag, Vector3.up * getOutSideScreenSpot(), Quaternion.identity);

            ObjectGlobalInfo objInfo = re.GetComponent<ObjectGlobalInfo>();
            objInfo.myPoolType = Gval.POOLTYPE.Ragdoll;
            objInfo.destroyOrReturnToPool();

            ragdollArr[i] = re;
        }
        // Stored under the ragdoll's own global type, which is the key returnUnusedRagdoll must be
        // given.
        ragdollsDict.Add(ragObjGlobInfo.globalType, ragdollArr);
    }


    #endregion

    #region POOL ENEMIES

    //NEW: general Enemypool 
    private void poolEnemies(ThemeInfo.EnemyConfig enemyConf)
    {
        // Enemies whose character info has useResourcePool off get no pool, so returnUnusedObject
        // returns null for them.
        ObjectGlobalInfo objGlobInfo = enemyConf.prefab.GetComponent<ObjectGlobalInfo>();

        if (!objGlobInfo.myCharacterInfo.useResourcePool)
            return;

        // enemyPreloadCount fixes the pool size; no more enemies of this type are created here
        // later.
        int enemyMaxSpawns = enemyConf.enemyPreloadCount;
        Transform[] enemyGArr = new Transform[enemyMaxSpawns];
        for (int i = 0; i < enemyMaxSpawns; i++)
        {
            Transform enemy = Instantiate(enemyConf.prefab, Vector3.zero, Quaternion.identity);
            ObjectGlobalInfo objInfo = enemy.GetComponent<ObjectGlobalInfo>();
            objInfo.myPoolType = Gval.POOLTYPE.Enemy;

            // The pool type is set before destroyOrReturnToPool is called, so the fresh instance
            // is treated as a pooled enemy.
            enemy.GetComponent<ObjectGlobalInfo>().destroyOrReturnToPool();
            enemyGArr[i] = enemy;
        }
        enemiesDict.Add(objGlobInfo.globalType, enemyGArr);
    }

    #endregion


    #region LATELOAD FOR INGAME ASSETS

    public void startLoading_ingameAssets()
    {
        // Starts an async load that stillLoading_ingameAssets must poll to finish;
        // loadImmediate_ingameAssets is the blocking alternative.
        load_ingameAssets = Resources.LoadAsync<IngameAssets>("XFiles/IngameAssets");
    }
    public void loadImmediate_ingameAssets()
    {
        // Loads synchronously and sets ingameAssets at once; any async request still pending is
        // left alone.
        ingameAssets = Resources.Load<IngameAssets>("XFiles/IngameAssets");
    }
    //retuns true if still loading
    public bool stillLoading_ingameAssets()
    {
        // With no pending request this reports false, so a caller that never started a load sees
        // false while ingameAssets may still be null.
        if (load_ingameAssets == null)
            return false;

        if (load_ingameAssets.isDone)
        {
            // A missing asset makes ingameAssets null; an asset of another type makes this cast
            // throw InvalidCastException.
            ingameAssets = (IngameAssets)load_ingameAssets.asset; //load asset assuming its of right type
            load_ingameAssets = null;

            return false;
        }
        else
        {
            return true;
        }
    }

    #endregion

    public CharacterInfoAsset findCharacterInfoAsset_all(Gval.GLOBALTYPE globalType)
    {
        // Searches the full CharacterAssets list rather than the per-theme lists used by
        // findCharacterInfoAsset; the first match wins, and None or no match gives null.
        if (globalType == Gval.GLOBALTYPE.None)
            return null;

        for (int i = 0; i < this.CharacterAssets.characters.Length; i++)
        {
            if (this.CharacterAssets.characters[i].myType == globalType)
            {
                return this.CharacterAssets.characters[i];
            }
        }
        return null;
    }

    public BoostInfoAsset findBoostInfoAsset_all(Gval.GLOBALTYPE globalType)
    {
        // None stands for the general boost set; any other type returns the boost asset of the
        // first matching character, or null.
        if (globalType == Gval.GLOBALTYPE.None)
            return generalBoostInfo;

        for (int i = 0; i < this.CharacterAssets.characters.Length; i++)
        {
            if (this.CharacterAssets.characters[i].myType == globalType)
            {
                return this.CharacterAssets.characters[i].characterBoost;
            }
        }

        return null;
    }


    public AccessoryManager.AccessoryInfo findAccessoryInfoAsset(Loc.ID locId)
    {
        // Scans the list through the static instance rather than this object. The first accessory
        // whose shop item id equals locId wins; with no match the default value of AccessoryInfo
        // is returned.
        for (int i = 0; i < ResLoad.instance.accessoryManager.listAccessorys.Length; i++)
        {
            if (ResLoad.instance.accessoryManager.listAccessorys[i].shopItems.shopItemID == locId)
            {
                return ResLoad.instance.accessoryManager.listAccessorys[i];
            }
        }

        return default(AccessoryManager.AccessoryInfo);
    }

    public BoostInfoAsset.Boost returnHelperAsset(Gval.GLOBALTYPE globalType)
    {
        // Returns the first general boost whose global type matches, or null.
        for (int i = 0; i < ResLoad.instance.generalBoostInfo.boosts.Length; i++)
        {
            if (ResLoad.instance.generalBoostInfo.boosts[i].myGlobalType == globalType)
            {
                return ResLoad.instance.generalBoostInfo.boosts[i];
            }
        }

        return null;
    }

    public ThemeInfo findThemeInfoAsset(ThemeInfo.THEME theme)
    {
        if (theme == ThemeInfo.THEME.NONE)
            return null;

        // THEME values map to array slots shifted by one, so a theme with value 2 reads
        // themeInfos[1]. A value past the array length throws.
        int themeIndex = (int)theme - 1;
        return themeInfos[themeIndex];
    }

    public CharacterInfoAsset findCharacterInfoAsset(Gval.GLOBALTYPE globalType)
    {
        if (globalType == Gval.GLOBALTYPE.None)
            return null;

        // Themes are searched in array order, so a type listed in two themes resolves to the
        // earlier one.
        for (int i = 0; i < themeInfos.Length; i++)
        {
            for (int j = 0; j < themeInfos[i].characters.Length; j++)
            {
                if (themeInfos[i].characters[j].myType == globalType)
                {
                    return themeInfos[i].characters[j];
                }
            }
        }
        return null;
    }

    public BoostInfoAsset findBoostInfoAsset(Gval.GLOBALTYPE globalType)
    {
        // None returns the general boost set; otherwise this finds the first matching character
        // across all themes and returns its characterBoost.
        if (globalType == Gval.GLOBALTYPE.None)
            return generalBoostInfo;

        for (int i = 0; i < themeInfos.Length; i++)
        {
            for (int j = 0; j < themeInfos[i].characters.Length; j++)
            {
                if (themeInfos[i].characters[j].myType == globalType)
                {
                    return themeInfos[i].characters[j].characterBoost;
                }
            }
        }

        return null;
    }

    public bool isLevelBossLevel(int themeID, int levelID)
    {
        // Both ids are 1-based, and anything out of range returns false instead of throwing.
        if (themeID < 1 || themeID > themeInfos.Length)
            return false;

        if (levelID < 1 || levelID > themeInfos[themeID - 1].levels.Length)
            return false;

        // For example, themeID 2 and levelID 5 read themeInfos[1].levels[4]; the level counts as a
        // boss level when maxScoreValue is at least 1.
        float bossType = themeInfos[themeID - 1].levels[levelID - 1].BossLevelConfig.maxScoreValue;

        return bossType >= 1f;
    }

    //2.9
    public Sprite getCorrectGoalIcon(ThemeInfo.Challenge goal)
    {
        //KNOCK OUT enemies
        if (goal.challengeType == Gval.CHALLENGETYPE.HitEnemies ||
            goal.challengeType == Gval.CHALLENGETYPE.KnockOutMadScientist)
        {

            // The checks run top to bottom and the first matching challenge type decides the
            // sprite, which is loaded from Resources on every call. Types matching no check get
            // Goal_Icon_Default at the end, and a missing sprite file yields null.
            return Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_KnockOut");
        }
        // Knockouts with boosts, with character boosts and with general boosts are split across
        // two different icons.
        if (goal.challengeType == Gval.CHALLENGETYPE.KnockoutEnemiesWithBoost ||
            goal.challengeType == Gval.CHALLENGETYPE.KnockoutEnemiesWithCharacterBoost)
        {
            return Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_KnockOut_Abilities");
        }
        if (goal.challengeType == Gval.CHALLENGETYPE.KnockoutEnemiesWithGeneralBoost ||
            goal.challengeType == Gval.CHALLENGETYPE.KnockoutEnemiesWithBoostOneActivation)
        {

            return Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_KnockOut_Helpers");
        }
        if (goal.challengeType == Gval.CHALLENGETYPE.KnockoutVehicle)
        {

            return Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_KnockDownVehicles");
        }
        if (goal.challengeType == Gval.CHALLENGETYPE.KnockOutEnemiesWithItem ||
            goal.challengeType == Gval.CHALLENGETYPE.KnockoutEnemiesWithEnvironment)
        {

            return Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_KnockOutWithItem");
        }
        //GAIN HP
        if (goal.challengeType == Gval.CHALLENGETYPE.GainHP)
        {
            return Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_Collect_HP");
        }
        //COLLECT
        if (goal.challengeType == Gval.CHALLENGETYPE.CollectGoldTooths ||
            goal.challengeType == Gval.CHALLENGETYPE.CollectHamburgers ||
            goal.challengeType == Gval.CHALLENGETYPE.CollectKoin ||
            goal.challengeType == Gval.CHALLENGETYPE.CollectOgreValuables ||
            goal.challengeType == Gval.CHALLENGETYPE.CollectPostPackages ||
            goal.challengeType == Gval.CHALLENGETYPE.CollectSnowmanBalls ||
            goal.challengeType == Gval.CHALLENGETYPE.CollectStuff)
        {
            return Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_Collect");
        }

        //SURVIVE
        if (goal.challengeType == Gval.CHALLENGETYPE.Timed)
        {
            return Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_Survive");
        }
        //SURVIVE; PASSIVE
        if (goal.challengeType == Gval.CHALLENGETYPE.TimedNoCollision ||
            goal.challengeType == Gval.CHALLENGETYPE.TimedNoCrashing)
        {
            return Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_NoCrashing");
        }

        //UNLOCK
        if (goal.challengeType == Gval.CHALLENGETYPE.UnlockCharacter ||
            goal.challengeType == Gval.CHALLENGETYPE.UnlockCharacter || goal.challengeType == Gval.CHALLENGETYPE.UnlockBoost)
        {
            // Both unlock challenge types share one icon.
            return Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_Unlock");
        }

        //TRIGGER
        if (goal.challengeType == Gval.CHALLENGETYPE.UseBoost)
        {
            return Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_Use");
        }
        if (goal.challengeType == Gval.CHALLENGETYPE.UseCharacterBoost)
        {
            return Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_Use_CharacterAbility");
        }
        if (goal.challengeType == Gval.CHALLENGETYPE.UseGeneralBoost)
        {
            return Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_Use_HelperBoost");
        }

        //BOSS
        if (goal.challengeType == Gval.CHALLENGETYPE.TakePartOnBossKill_theme || goal.challengeType == Gval.CHALLENGETYPE.DefeatBossSingleHandedly_theme)
        {
            return Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_Boss");
        }

        //SCORE
        if (goal.challengeType == Gval.CHALLENGETYPE.Score)
        {
            return Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_Score");
        }

        //UPGRADE
        if (goal.challengeType == Gval.CHALLENGETYPE.UpgradeBoost)
        {
            return Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_Upgrade");
        }

        //COMBO
        if (goal.challengeType == Gval.CHALLENGETYPE.ComboCount)
        {
            return Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_Combo");
        }

        //STRUCTURE
        if (goal.challengeType == Gval.CHALLENGETYPE.KnockDownStructure)
        {
            return Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_KnockDownStructure");
        }

        //FOREST BOSS
        if (goal.challengeType == Gval.CHALLENGETYPE.DefeatForestBoss ||
            goal.challengeType == Gval.CHALLENGETYPE.DefeatDesertBoss ||
            goal.challengeType == Gval.CHALLENGETYPE.DefeatArcticBoss)
        {

            // The per-theme boss defeats reuse the same boss icon as the theme-wide boss
            // challenges above.
            return Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_Boss");
        }
        if (goal.challengeType == Gval.CHALLENGETYPE.DodgeProjectile)
        {
            return Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_DodgeProjectiles");
        }
        if (goal.challengeType == Gval.CHALLENGETYPE.DestroyBuffTotem)
        {
            return Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_DestroyGeneBlender");
        }
        if (goal.challengeType == Gval.CHALLENGETYPE.Defend_object)
        {
            return Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_DefendCatapult");
        }


        // Fallback for every challenge type not matched above.
        return Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_Default");
    }

    /// <summary>
    /// Values are passed to GloFu.getMenuImage. The explicit values 117, 146, 238, 318, 400 and 500
    /// restart the numbering, and each following member counts up from its anchor:
    /// highscoremenu_facebook_unactive is 118, hat_army is 401, diamonds2 is 501 and
    /// UI_EnergyBottleBig is 510. Inserting a member shifts every later value up to the next
    /// anchor.
    /// </summary>
    public enum EMenuImages
    {
        Accounts_3,
        Accounts_facebook,
        Accounts_google,
        Accounts_twitter,
        UI_Icon_dailyevent,
        UI_Icon_Starter_pack,
        UI_Icon_Free_Upgrade,
        androidsecurityqueryreadwrite,
        FoxLoad_1,
        FoxLoad_2,
        FoxLoad_3,
        FoxLoad_4,
        _unused_04,
        _unused_05,
        _unused_06,
        Arrow_green,
        ArcticBG,
        ForestBG,
        General_Premium_BG,
        WildwestBG,
        OrientalBG,
        _unused_08,
        _unused_09,
        _unused_10,
        _unused_11,
        _unused_12,
        black,
        Boost_frame,
        Boost_frame_gray,
        Boost_frame_whitebackground,
        Boost_General_Base,
        boss_arctic_face,
        boss_excavator_face,
        boss_lumberjack_face,
        boss_madam_face,
        Button_Facebook,
        Button_GooglePlus,
        Button_Twitter,
        Challenge_Cloth,
        Challenge_Ribbon,
        ChallengeCompleteRibbon,
        ChallengePopUp_Cloth,
        Completed_Mark,
        Completed_Mark_Yellow,
        _unused_43,
        _unused_44,
        _unused_45,
        cthulhu_face,
        CURRENCY_Koin,
        DarkGUIElement,
        dragon_face,
        EUI_AchievementIcon_Earned,
        FB_Official_Letter,
        FB_Official_Logo,
        _unused_13,
        Fox_Happy,
        Fox_Info_Attack,
        Fox_Info_Basic,
        Fox_Info_Excited,
        Fox_Info_Ouch,
        Fox_Info_Speech_Bubble,
        Fox_Info_Thumbs_Up,
        Fox_Neutral,
        Fox_Sad,
        _unused_14,
        _unused_15,
        Fox_Some_Sign_1,
        Fox_Some_Sign_2,
        Fox_Some_Sign_3,
        Menu_Fox_Eyebrow_Left,
        Menu_Fox_Eyebrow_Right,
        Menu_Info_Fox_Body,
        Menu_Info_Fox_Body_BackArm,
        Menu_Info_Fox_Body_FrontArm,
        Menu_Info_Fox_Body_FrontHand,
        Menu_Info_Fox_Ear_Left,
        Menu_Info_Fox_Ear_Right,
        Menu_Info_Fox_Head,
        Menu_Info_Fox_Jaw,
        Menu_Info_Fox_Tail,
        games_achievements,
        games_achievements_green,
        games_controller,
        games_controller_grey,
        games_leaderboards,
        games_leaderboards_green,
        GoalPopUp_Cloth,
        _unused_40,
        _unused_41,
        _unused_42,
        HatButton_frame,
        highscoremenu_facebook_active = 117,
        highscoremenu_facebook_unactive,
        highscoremenu_global_active,
        highscoremenu_global_unactive,
        highscoremenu_reward_present_closed,
        highscoremenu_reward_present_open,
        _unused_37,
        _unused_38,
        _unused_39,
        Icon_Accessories,
        Icon_Accessories_UnEquip,
        Icon_Animals,
        Icon_Boosts,
        Icon_Boosts_ReduceCooldown,
        Icon_Goal_NotAvailable,
        Icon_HealthUp,
        Icon_Notification,
        Icon_PickUps,
        Icon_ReduceDamage,
        info_crosshair = 146,
        MENU_Ball_white,
        MENU_Indicator_Animal,
        MENU_Indicator_Animal_white,
        MENU_Indicator_Player,
        MENU_Indicator_Player_white,
        menu_panelframe,
        _unused_16,
        _unused_17,
        _unused_18,
        _unused_19,
        _unused_20,
        _unused_21,
        _unused_22,
        _unused_23,
        _unused_24,
        _unused_25,
        _unused_26,
        _unused_27,
        RoundButton_Facebook,
        RoundButton_Instagram,
        RoundButton_Twitter,
        securitypermission,
        Symbol_Koin_simplified,
        Tutorial_HandPointer_spritesheet_0,
        Tutorial_HandPointer_spritesheet_1,
        Tutorial_HandPointer_spritesheet_2,
        Tutorial_HandPointer_spritesheet_3,
        Tutorial_HandPointer_spritesheet_4,
        Tutorial_HandPointer_spritesheet_5,
        Tutorial_HandPointer_spritesheet_6,
        Tutorial_MovementHelp,
        tv_icon,
        tv_icon_textbubble_large,
        tv_icon_textbubble_small,
        tv_icon_textbubble_small_Left,
        Twitter_Official_Logo,
        Twitter_Official_Logo_1,
        UI_AchievementBar,
        UI_AchievementIcon_NotEarned_old,
        UI_Availability_Green,
        UI_Availability_Loading,
        UI_Availability_Red,
        UI_Bar_Battle_Playe_Orange,
        UI_Bar_Battle_Playe_White,
        UI_Bar_Battle_Playe_Yellow,
        UI_Bar_Battle_Player,
        UI_Bar_Goal,
        UI_Bar_Goal_Fill,
        UI_Bar_MultiplayerBG,
        UI_Bar_PlayerLevel,
        UI_Bar_PlayerLevel_3,
        UI_Boost_Item_Panel,
        UI_BUTTON_Achievements,
        UI_BUTTON_Cancel_Red,
        UI_BUTTON_Cancel_Yellow,
        UI_BUTTON_Clock,
        UI_BUTTON_Confirm,
        UI_BUTTON_GoalInfo,
        UI_BUTTON_Green,
        UI_BUTTON_Green_rectangle,
        UI_BUTTON_Highscores,
        UI_BUTTON_LanguageSelection,
        UI_BUTTON_Lore,
        UI_Button_Map,
        UI_BUTTON_Menu,
        UI_BUTTON_Multiplayer,
        UI_BUTTON_Multiplayer_rectangle,
        UI_BUTTON_Plus,
        UI_BUTTON_Previous,
        UI_BUTTON_PurchaseRectangle,
        UI_BUTTON_Recharge,
        UI_BUTTON_Red_rectangle,
        UI_BUTTON_Settings,
        UI_BUTTON_Skip_Rewind,
        UI_BUTTON_Trophy,
        UI_BUTTON_Unlock,
        UI_BUTTON_Unlock_Green,
        UI_BUTTON_Unlocks,
        UI_BUTTON_Upgrade,
        UI_BUTTON_Yellow,
        UI_BUTTON_Yellow_rectangle,
        UI_CharacterButton_Highlight,
        UI_COMCO,
        UI_Currency_BG,
        UI_Currency_DiamondsBG,
        UI_Currency_EnergyBG,
        UI_Currency_KoinBG,
        UI_Currency_Plus,
        UI_DeathIcon,
        UI_DiamondIcon,
        UI_EnergyIcon = 238,
        UI_EquippedMark,
        UI_GameOver_KoinBag,
        UI_GameOver_KoinPileBackground,
        UI_GameOver_KoinPileLarge,
        UI_GameOver_KoinSingle,
        UI_GameOver_MainChallengeMeter,
        UI_GameOver_MainChallengeMeter_Fill,
        UI_GameOver_ScoreMeter,
        UI_GameOver_Star,
        UI_GameOver_StarsReceived_0,
        UI_GameOver_StarsReceived_1,
        UI_GameOver_StarsReceived_2,
        UI_GameOver_StarsReceived_3,
        UI_GreenPlus,
        UI_HighscoreIcons_0,
        UI_HighscoreIcons_1,
        UI_HighscoreIcons_2,
        UI_HighscoreIcons_3,
        UI_HighscoreIcons_4,
        UI_HighscoreIcons_5,
        UI_HighscoreIcons_6,
        UI_HighscoreIcons_7,
        UI_HighscoreIcons_8,
        UI_HighscoreIcons_9,
        UI_HighscoreIcons_10,
        UI_HighscoreIcons_11,
        UI_HighscoreIcons_12,
        UI_HighscoreIcons_13,
        UI_HighscoreIcons_14,
        UI_HighscoreMeter_Gray,
        UI_HighscoreMeter_Yellow,
        UI_Icon_Combo,
        UI_Icon_Crashes,
        UI_Icon_Koins,
        UI_Icon_Points,
        UI_Icon_Time,
        UI_Icon_Uses,
        UI_Item_Panel_WhiteGlow,
        UI_KoinIcon,
        UI_LanguageDropdownList,
        UI_Lock,
        UI_MainChallengeMeter_Fill,
        UI_MainChallengeMeter_Gray,
        UI_MainChallengeMeter_Yellow,
        UI_MapIcon,
        UI_Medal,
        UI_Menu_highscoreicon_Alligator,
        UI_Menu_highscoreicon_Bear,
        UI_Menu_highscoreicon_Bison,
        UI_Menu_highscoreicon_Moose,
        UI_Menu_highscoreicon_Walrus,
        UI_NGS_Star,
        UI_Panel_Achievements,
        UI_Panel_GoalBG,
        UI_Panel_GoalBG_Golden,
        UI_Panel_MultiplayerScores,
        UI_PanelsGoalsReady,
        UI_Scroll_arrow,
        UI_Scroll_bar,
        UI_Scroll_bar_darkred,
        UI_Scroll_lever,
        UI_Shop_Item_Panel,
        UI_Shop_Item_Panel_Gray,
        UI_TextField,
        UI_Tutorial_DashedLine,
        UI_Tutorial_MoveLeft,
        UI_Tutorial_MoveRight,
        UI_Upgrade_Arrow,
        UI_Whiteborder,
        UI_Yellow_Item_Panel,
        _unused_28,
        _unused_29,
        _unused_30,
        _unused_34,
        _unused_35,
        _unused_36,
        _unused_31,
        _unused_32,
        _unused_33,
        Icon_Sleeping = 318,
        Boost_frame_pressed,
        Boost_General_Base_pressed,
        UI_HealthMeterIcon,
        hat_afro = 400,
        hat_army,
        hat_beanie,
        hat_beret,
        hat_bowler,
        hat_bunny_ears,
        hat_christmas,
        hat_clown,
        hat_crown,
        hat_cube1,
        hat_cube2,
        hat_explorer,
        hat_fancy_lady,
        hat_graduation,
        hat_leprechaun,
        hat_lightbulb,
        hat_lightbulbbowler,
        hat_mohawk,
        hat_propeller,
        hat_robin_hoodie,
        hat_royal_crown,
        hat_sombrero,
        hat_stetson,
        hat_unicorn,
        hat_viking,
        hat_wizard,
        diamonds1 = 500,
        diamonds2,
        diamonds3,
        diamonds4,
        diamonds5,
        diamonds6,
        koinpurchase_1_1000,
        koinpurchase_2_3000,
        koinpurchase_3_7000,
        koinpurchase_4_20000,
        UI_EnergyBottleBig
    };

    public Sprite getCorrectEventIcon(Gval.CLIENTSIDEEVENTS clientSideEvent)
    {
        // Only three events have their own icon.
        switch (clientSideEvent)
        {
            case Gval.CLIENTSIDEEVENTS.DAILYEVENT: return GloFu.getMenuImage(EMenuImages.UI_Icon_dailyevent);
            case Gval.CLIENTSIDEEVENTS.FREE_CHARACTER_UPGRADE: return GloFu.getMenuImage(EMenuImages.UI_Icon_Free_Upgrade);
            case Gval.CLIENTSIDEEVENTS.STARTER_PACK: return GloFu.getMenuImage(EMenuImages.UI_Icon_Starter_pack);
        }

        // Any other event falls back to the daily event icon.
        return GloFu.getMenuImage(EMenuImages.UI_Icon_dailyevent);
    }

    //SHOP
    private bool returnCanPayAndConsumeResources(int priceDiamonds, int priceKoins)
    {
        // GloFu.getPrice picks the currency: it writes the price to charge into priceNew and
        // returns true when diamonds are used. The result is the success flag of whichever pay
        // call runs.
        int priceNew = 0;
        bool usingDiamonds = GloFu.getPrice(priceDiamonds, priceKoins, ref priceNew);

        bool purchaseAffordable = false;
        if (usingDiamonds)
        {
            purchaseAffordable = ScoreCounter.instance.payWithDiamonds(priceNew);
            if (purchaseAffordable)
                Settings.saveSettingsUserAsync(); // so the diamonds paid are not lost (the koins' payment saves itself)
        }
        else
        {
            purchaseAffordable = ScoreCounter.instance.payWithKoins(priceNew);
        }

        return purchaseAffordable;
    }


    /// <summary>
    /// A null boost means the current general boost. Only diamonds are accepted, and a failed
    /// payment returns silently. On success one use is added and persisted asynchronously in slot
    /// 0; boostIndex is not read.
    /// </summary>
    public void boostRechargeClicked(int boostIndex, BoostInfoAsset.Boost boost)
    {
        if (boost == null)
        {
            boost = GlobalController.currentGeneralBoost;
        }

        int priceNew = (int)boost.rechargePrice;
        if (!ScoreCounter.instance.payWithDiamonds(priceNew))
            return;

        // The local count is raised before the database job is queued, so the job carries the new
        // value.
        boost.usesLeft++;

        int pSlot = 0;
        Database.Job job = DatabaseEscape.instance.updateBoostUsesLeft(Settings.instance.currentUserID, pSlot, boost.myGlobalType, boost.usesLeft);
        DatabaseEscape.instance.executeAsync(job);
    }

    //UNLOCK HELPER
    public void unlock_helper(BoostInfoAsset.Boost helperInfo)
    {
        // Pays the current level's price. On success it records the unlock, grants five uses and
        // persists them asynchronously, plays the unlock sound, reports analytics outside the
        // editor and refreshes the helper panel if it is open.
        if (returnCanPayAndConsumeResources(helperInfo.curr.restrictionValues.priceDiamonds, helperInfo.curr.restrictionValues.priceKoins))
        {

            GloFu.unlockHelperDataSave(helperInfo.myGlobalType, this.transform);

            helperInfo.unlocked = true;
            // Five uses are added on top of any already held; for example, 2 left becomes 7.
            helperInfo.usesLeft += 5;

            int pSlot = 0;
            Database.Job job = DatabaseEscape.instance.updateBoostUsesLeft(Settings.instance.currentUserID, pSlot, helperInfo.myGlobalType, helperInfo.usesLeft);
            DatabaseEscape.instance.executeAsync(job);


            GloFu.playAudioInSpot(GlobalController.activeCamera.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.menu_unlock_general), 1f);

            if (!Application.isEditor)
            {
                // The event name is "Unlock_" followed by the boost name.
                string evName = "Unlock_" + helperInfo.boostName.ToString();
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("Play Count", ScoreCounter.instance.numPlays);
                dict.Add("Koins After Purchase", ScoreCounter.instance.playerCoins);

                Analytics.CustomEvent(evName, dict);
            }
            MenuPanelBase myMenuPanel;
            myMenuPanel = MenuPanels.instance.getInstance(Gval.MENUPANEL.HelperUpgradePanel);
            // getInstance can return null when the panel has not been created, in which case no
            // refresh is needed.
            if (myMenuPanel != null)
                myMenuPanel.GetComponent<HelperUpgradePanel>().setUp();
        }
    }

    public void unlock_character(CharacterInfoAsset charInfo)
    {
        // An already unlocked character returns before any payment is attempted.
        if (DatabaseEscape.instance.listUnlockedCharacters.Contains(charInfo.myType))
            return;
        if (returnCanPayAndConsumeResources(charInfo.restrictionValues.priceDiamonds, charInfo.restrictionValues.priceKoins))
        {
            // Checked again after paying; if the character is now listed, the method returns
            // before the sound, analytics and panel refresh.
            if (!DatabaseEscape.instance.listUnlockedCharacters.Contains(charInfo.myType))
                GloFu.unlockCharacterDataSave(charInfo.myType, this.transform);
            else
                return;

            GloFu.playAudioInSpot(GlobalController.activeCamera.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.menu_unlock_general), 1f);
            if (!Application.isEditor)
            {
                // The enum value is concatenated by name, giving "Unlock_" plus the character type
                // name.
                string evName = "Unlock_" + charInfo.myType;
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("Play Count", ScoreCounter.instance.numPlays);
                dict.Add("Koins After Purchase", ScoreCounter.instance.playerCoins);

                Analytics.CustomEvent(evName, dict);
            }

            MenuPanelBase myMenuPanel;
            myMenuPanel = MenuPanels.instance.getInstance(Gval.MENUPANEL.CharacterUpgradePanel);
            if (myMenuPanel != null)
                myMenuPanel.GetComponent<CharacterUpgradePanel>().setUp();
        }
    }

    //SKILL UPGRADE HERE
    public void unlock_helperUpgrade(BoostInfoAsset.Boost helperInfo)
    {
        // Pays the next level's price, raises currLevel by one and persists it through
        // updateBoostUnlocked in slot 0, then notifies, reports analytics and refreshes the helper
        // panel.
        if (returnCanPayAndConsumeResources(helperInfo.nextLvl.restrictionValues.priceDiamonds, helperInfo.nextLvl.restrictionValues.priceKoins))
        {
            GloFu.playAudioInSpot(GlobalController.activeCamera.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.menu_unlock_general), 1f);

            helperInfo.currLevel++;

            int pSlot = 0;
            Database.Job job = DatabaseEscape.instance.updateBoostUnlocked(Settings.instance.currentUserID, pSlot, helperInfo.myGlobalType, helperInfo.currLevel);
            DatabaseEscape.instance.executeAsync(job);

            // Queues a notification event with target "none" for the upgrade.
            NotificationEventDispatcher.instance.AddEventToNotificationEventList(Loc.ID.goal_unlockCharacter_target, transform, "none");

            if (!Application.isEditor)
            {
                // The name joins the type name and DataUtils' string of its int value with "_",
                // then gets the "Upg_" prefix.
                string evName = helperInfo.myGlobalType.ToString() + "_" + DataUtils.intToString((int)helperInfo.myGlobalType);
                evName = "Upg_" + evName;
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("Play Count", ScoreCounter.instance.numPlays);
                dict.Add("Koins After Purchase", ScoreCounter.instance.playerCoins);

                Analytics.CustomEvent(evName, dict);
            }

            MenuPanelBase myMenuPanel;
            myMenuPanel = MenuPanels.instance.getInstance(Gval.MENUPANEL.HelperUpgradePanel);
            if (myMenuPanel != null)
                myMenuPanel.GetComponent<HelperUpgradePanel>().setUp();
        }
    }
    /// <summary>
    /// With consumeKoins false nothing is charged and the upgrade always goes ahead.
    /// characterLevelValues must have an entry at currLevelIndex + 1, because that entry supplies
    /// both the koin price and the ability-upgrade flag.
    /// </summary>
    public void unlock_characterUpgrade(CharacterInfoAsset charInfo, bool consumeKoins)
    {
        bool upgradeStatus = true;
        if (consumeKoins)
        {
            // Zero diamonds plus the next level's koin price are passed in, and GloFu.getPrice
            // still decides which currency is charged.
            upgradeStatus = returnCanPayAndConsumeResources(0, charInfo.characterLevelValues[charInfo.currLevelIndex + 1].priceKoins);
        }
        if (upgradeStatus)
        {
            
            GloFu.playAudioInSpot(GlobalController.activeCamera.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.menu_unlock_general), 1f);

            // Levels flagged to upgrade the ability also raise the character's first boost by one
            // level. The database job uses the character type's int value as its slot instead of
            // 0.
            if (charInfo.characterLevelValues[charInfo.currLevelIndex + 1].UpdgradeAbility == true)
            {
                if (GlobalController.updgradeCharacter.characterBoost.boosts[0].hasNextLvl)
                {
                    charInfo.characterBoost.boosts[0].currLevel++;

                    int cType = (int)charInfo.myType;
                    Database.Job job = DatabaseEscape.instance.updateBoostUnlocked(Settings.instance.currentUserID, cType, charInfo.characterBoost.boosts[0].myGlobalType, charInfo.characterBoost.boosts[0].currLevel);
                    DatabaseEscape.instance.executeAsync(job);
                }
            }

            // The level index is raised after the ability step, so that step reads the same
            // next-level entry as the price did.
            charInfo.currLevelIndex++;


            Database.Job job2 = DatabaseEscape.instance.updateCharacterLevel(Settings.instance.currentUserID, charInfo.myType, charInfo.currLevelIndex);
            DatabaseEscape.instance.executeAsync(job2);

            // The notification carries the character type name as its target.
            NotificationEventDispatcher.instance.AddEventToNotificationEventList(Loc.ID.goal_unlockCharacter_target, transform, charInfo.myType.ToString());


            if (!Application.isEditor)
            {
                string evName = charInfo.myType.ToString() + "_" + DataUtils.intToString((int)charInfo.myType);
                evName = "Upg_" + evName;
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("Play Count", ScoreCounter.instance.numPlays);
                dict.Add("Koins After Purchase", ScoreCounter.instance.playerCoins);

                Analytics.CustomEvent(evName, dict);
            }

            MenuPanelBase myMenuPanel;
            myMenuPanel = MenuPanels.instance.getInstance(Gval.MENUPANEL.CharacterUpgradePanel);
            if (myMenuPanel != null)
                myMenuPanel.GetComponent<CharacterUpgradePanel>().setUp();

            //UPDATE OUTSIDE RUN AND CHALLENGE STUFF
            if (GlobalController.currentThemeIndexValue == ((int)charInfo.restrictionValues.themeRestriction - 1))
            {
                // The restriction's theme value minus one is compared with the current theme
                // index. When they match, the upgraded character becomes the selected one, and for
                // non-premium characters also the theme's selected character.
                GlobalController.selectedCharacter = charInfo;
                if (!charInfo.restrictionValues.premiumCharacter)
                {
                    ResLoad.instance.themeInfos[GlobalController.currentThemeIndexValue].selectedThemeCharacter = GlobalController.selectedCharacter;
                }
            }
        }

    }

    public void unlock_accessory(AccessoryManager.AccessoryInfo accInfo)
    {
        // On a successful payment the accessory is marked unlocked in the database, an unlock
        // indication plays on the matching slot of the menu character, and the accessory panel
        // refreshes if it is open.
        if (returnCanPayAndConsumeResources(accInfo.restrictionValues.priceDiamonds, accInfo.restrictionValues.priceKoins))
        {
            GloFu.playAudioInSpot(GlobalController.activeCamera.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.menu_unlock_general), 1f);

            DatabaseEscape.instance.markAccessoryUnlocked(Settings.instance.currentUserID, accInfo.shopItems.shopItemID, true);

            // The menu character must be child 0 of the character holder and carry an
            // AccessoryEquipper, or this line throws.
            AccessoryEquipper accessoryHolder = MainMenu.instance.characterholder.GetChild(0).GetComponent<AccessoryEquipper>();
            // The slot is found by the tag "Accessory_" plus the slot value; if no child has that
            // tag, the indication is skipped.
            Transform parentObj = GloFu.findChildWithTag(accessoryHolder.transform, "Accessory_" + accInfo.slot);
            if (parentObj != null)
            {
                NotificationEventDispatcher.instance.TriggerInstantIndictionEffect(parentObj, NotificationIndicator.NOTIFICATION_INDICATION_TYPE.UNLOCK_BUFF);
            }


            MenuPanelBase myMenuPanel;
            myMenuPanel = MenuPanels.instance.getInstance(Gval.MENUPANEL.AccessoryPanel);
            if (myMenuPanel != null)
                myMenuPanel.GetComponent<AccessoryPanel>().setUp();
        }
    }

    public void clearInstance()
    {
        // Only the static reference is cleared; this object and its pools stay as they are.
        ResLoad.instance = null;
    }


    public Transform getEffectCasterPrefab(Gval.EffectCasters e)
    {
        int iEff = (int)e;
        // Only enum values 1 through 5 load a prefab; any other value returns null without
        // touching Resources.
        if (iEff >= 6 || iEff <= 0)
        {
            return null;
        }
        else
        {
            // The prefab path is built from the enum member name, so each accepted member needs a
            // same-named prefab in that Totems folder.
            Transform result = Resources.Load<Transform>("Prefabs/GeneralPrefabs/Totems/" + e.ToString());
            return result;
        }
    }

    //SPRITES
    public Sprite getAccessoryEffectSprite(Gval.ACCESSORYEFFECTTYPE accessoryEffectType)
    {
        // Only three effect types have icons; any other type returns null.
        switch (accessoryEffectType)
        {
            case Gval.ACCESSORYEFFECTTYPE.INCREASE_HP_COLLECT: return GloFu.getMenuImage(EMenuImages.Icon_PickUps);
            case Gval.ACCESSORYEFFECTTYPE.REDUCE_DAMAGE: return GloFu.getMenuImage(EMenuImages.Icon_ReduceDamage);
            case Gval.ACCESSORYEFFECTTYPE.INCREASE_BOOST_RELOAD: return GloFu.getMenuImage(EMenuImages.Icon_Boosts_ReduceCooldown);
        }

        return null;
    }

    /// <summary>
    /// The parent of the first inspector-assigned effect and text animators serves as a template.
    /// It is cloned effectAndTextAnimatorsSize times as a sibling, and child 0 of each clone goes
    /// into the rebuilt arrays. Element 0 must be assigned and each template needs a child, while
    /// the templates themselves stay in the scene outside the arrays.
    /// </summary>
    void Start()
    {
        //CLONING STUFF FOR INGAME FX
        Transform g = EffectAnimators[0].transform.parent;
        Transform h = TextAnimators[0].transform.parent;

        EffectAnimators = new GameObject[effectAndTextAnimatorsSize];
        TextAnimators = new GameObject[effectAndTextAnimatorsSize];
        for (int i = 0; i < effectAndTextAnimatorsSize; i++)
        {
            //EffectAnimators
            Transform newOb = Instantiate(g, g.position, Quaternion.identity);
            // Parenting the clone to the template's parent places it alongside the template under
            // the same parent.
            newOb.SetParent(g.parent);
            EffectAnimators[i] = newOb.GetChild(0).gameObject;
            //TextAnimators
            newOb = Instantiate(h, h.position, Quaternion.identity);
            newOb.SetParent(h.parent);
            TextAnimators[i] = newOb.GetChild(0).gameObject;
        }
    }


    public int countEnemiesWithFlag(Gval.GLOBALTYPE_FLAG flag)
    {
        // Counts active enemies whose global type carries the flag according to
        // globalTypeInfoAsset; an enemy added twice to the list is counted twice.
        List<ObjectGlobalInfo> localActiveEnemies = activeEnemies;
        int enCount = localActiveEnemies.Count;
        int flaggedEnemies = 0;
        for (int i = 0; i < enCount; i++)
        {
            if (globalTypeInfoAsset.checkFlag(localActiveEnemies[i].globalType, flag))
            {
                flaggedEnemies += 1;
            }
        }

        return flaggedEnemies;
    }

    public int countEnemiesWithFlag_andNot(Gval.GLOBALTYPE_FLAG flag, Gval.GLOBALTYPE_FLAG notflag)
    {
        // An enemy is counted only if its type has flag and lacks notflag, so a type carrying both
        // is excluded.
        List<ObjectGlobalInfo> localActiveEnemies = activeEnemies;
        int enCount = localActiveEnemies.Count;
        int flaggedEnemies = 0;
        for (int i = 0; i < enCount; i++)
        {
            if (globalTypeInfoAsset.checkFlag(localActiveEnemies[i].globalType, flag) &&
                !globalTypeInfoAsset.checkFlag(localActiveEnemies[i].globalType, notflag))
            {
                flaggedEnemies += 1;
            }
        }

        return flaggedEnemies;
    }


}
