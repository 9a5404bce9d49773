/*
 * Holds game-wide shared state as static fields, plus the enums and flag helpers used across the
 * game. Its Awake fills these statics for one scene: layer indexes, the player and its controller,
 * the camera, spawn points found by tag, the level controller and an HPSpawnPoint on each ranged
 * spawn point. OnDestroy clears part of that state again. Other code reads these statics directly,
 * so Awake must have run before they are used. The class also has conversion helpers and a few
 * timing tests built on PerfCounter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class Gval : MonoBehaviour
{
    /// <summary>
    /// Numbered in blocks: each group restarts at its explicit value (60, 80, 150, 180, 220, 255,
    /// 300) and the members after it count up by one. For example, Hunter is 2, Boss_Madam is 61
    /// and Character_Deer is 105.
    /// </summary>
    public enum GLOBALTYPE : int
    {
        None = 0,
        //not same as main character types :(

        //normal R/S objects
        Rabbit = 1,
        Hunter,
        Indian,
        Hunter_green,
        Penquin,
        Golfer,
        Cook,
        Ogre,
        Soldier,
        Caveman,
        Eskimo,
        Miner,
        Cowboy,
        Turkey,
        Vulture,
        Hazmat_Scientist,
        Mad_Scientist,
        Miner_barrel,
        TouristMale,
        TouristFemale,
        Lumber_George,
        Dancer,
        Lion_dancers,
        Ninja,
        Repairman,
        Samurai,
        Big_mecha,
        Robo_roller,
        Repairman_evil_clone,

        //bosses
        Boss_Excavator = 60,
        Boss_Madam,
        Boss_Lumberjack,
        Boss_Submarine,
        Boss_Arctic,

        //Hero types
        Character_Bear = 80,
        Character_Bison,
        Character_Walrus,
        Character_Alligator,
        Character_Moose,
        Character_Fox,
        Character_Goat,
        Character_Wild_boar,
        Character_Mammoth,
        Character_Rat,
        Character_Ostrich,
        Character_Elephant,
        Character_Cow,
        Character_Horse,
        Character_Wolverine,
        Character_Bear_polar,
        Character_Fox_arctic,
        Character_Goat_Mountain,
        Character_Cthulhu,
        Character_Dragon,
        Character_Panda,
        Character_Snow_monkey,
        Character_Pig,
        Character_Tiger,
        Character_Yak,
        Character_Deer,

        //destructibles and enemy-vehicles
        Train = 150,
        GolfCart,
        Tank,
        Snowmobile,
        Log,
        Fence_forest,
        SignDanger_forest,
        SignKeepOut_forest,
        Whale,
        Vulture_bicycle,
        IndianTent,
        TotemSlime,
        TotemSlime_barrel,
        TotemSpeedBuff,
        TotemAttackSpeed,
        ArcticTent,
        TotemSlime_spawn,
        Totem_spawn,
        DefenceObject,

        //Obstacles
        Forestrock = 180,
        Desertrock,
        Opencrate,
        ThrowCons,
        Cannonball,
        Hamburger,
        SnowmanBall,
        OgreValuable,
        GoldTooth,
        AvalancheBall,
        HealthMushroom,
        Dumpster,
        Water_balloon,

        //projectiles
        Arrow = 220,
        Roundbullet,
        Golfclub,
        Pan,
        Sling,
        Smallrock,
        Armyshovel,
        Grenade,
        Grenadefragment,
        Spear,
        Lavarock,
        Shark,
        ChocIce,
        Dynamite,
        Horseshoe,
        Biglog,
        Oilbarrel_smashed,
        Oilbarrel,
        BlackPowderBarrel,
        Hazmat_Bottle,
        Ice_mine,
        Bamboo_Arrow,
        Panda_Bamboo_Log,
        Projectile_dancerrocket,
        Ninja_knife,
        Repairman_nail,
        Projectile_LIONdancerrocket,
        Laser_shot,

        //Other Main object & Projectiles
        Main_character = 255,
        Enemie,
        Projectile,
        Koin,
        Turd,
        Sharpenedlog,
        Hammer,
        Beaver,
        PlayerGhost,
        HotDogCart,
        Tornado,
        BossKey,
        ShockWave,
        GiftIngame,
        Diamond,

        //Boosts
        Boosts_start = 300,
        Boost_fear,
        Boost_spin,
        Boost_charge,
        Boost_tailwhip,
        Boost_slam,
        Boost_roundhouseKick,
        Boost_turd,
        Boost_kickBackProjectile,
        Boost_fartCloud,
        Boost_packCharge,
        Boost_ninjaClaw,
        Boost_auraCharge,

        //generalboosts
        Boost_general_koinMagnet,
        Boost_general_squirrelBat,
        Boost_general_hammerMole,
        Boost_general_slomo,
        Boost_general_fear,
        Boost_general_charm,
        Boost_general_shield,
        Boost_general_hedgehogSpikes,

        //new set of 2016 boosts
        boost_ice_shards,
        boost_ice_mines,

        boost_smash,
        boost_rejunevation,
        boost_boxingworm,

        boost_positivegravitation,
        boost_flamer,
        boost_bambooarrow,
        boost_bumerang,
        boost_suckknockout,
        boost_tigerclaw,
        /// <summary>
        /// boost_aimcharge is 332, so COUNT after it is 333: one past the highest value, not the
        /// number of members.
        /// </summary>
        boost_aimcharge,


        //needs to be last

        COUNT
    }

    /// <summary>
    /// Bit flags on a ulong. Bit 0 is never used and Player starts at 2, so values combine with |
    /// and are tested with globalFlagCheck; for example, Enemy | Vehicle is 12.
    /// </summary>
    public enum GLOBALTYPE_FLAG : ulong
    {
        Nothing = 0,
        Player = 1 << 1,
        Enemy = 1 << 2,
        Vehicle = 1 << 3,
        CanKOVehicle = 1 << 4,
        Boost = 1 << 5,
        DestroyableStructure = 1 << 6,
        Totem = 1 << 7,
        ExtraSpawn = 1 << 8,
        GeneralBoost = 1 << 9,
        Currency = 1 << 10,
        Accessory = 1 << 11,
        
    };

    /// <summary>
    /// Implicit values 0 to 3, with COUNT = 4 as the size of the set.
    /// </summary>
    [System.Serializable]
    public enum ControllerType
    {
        None,

        Enemy,

        Vehicle,

        Slime,

        COUNT
    }

    /// <summary>
    /// Produced from a GLOBALTYPE by globalTypeToEffectCaster, which never returns TotemSpawn.
    /// </summary>
    public enum EffectCasters
    {
        None = 0,
        TotemSpeedBuff,
        TotemAttackSpeed,
        TotemSlime,
        TotemSpawn,
        DefenceObject,

        COUNT
    }



    /// <summary>
    /// Implicit values 0 to 6, with COUNT = 7.
    /// </summary>
    [System.Serializable]
    public enum AttributeModifierType
    {
        None,

        PlayerMovementSpeed,

        EnemyMovementSpeed,

        Damage,

        FireRate,

        ConsumableSpawnRate,

        GameSpeedup,

        COUNT
    }

    /// <summary>
    /// Stored in a byte, with values 0 to 5.
    /// </summary>
    public enum POOLTYPE : byte
    {
        None,

        Managed,

        Ragdoll,

        Enemy,

        Projectile,

        Koin,

    };


    /// <summary>
    /// Explicit values 0 to 4.
    /// </summary>
    public enum BATTLEEVENTTYPE : int
    {
        None = 0,

        BattleEvent_Combo = 1,

        BattleEvent_Boost = 2,

        BattleEvent_Death = 3,

        BattleEvent_Punched = 4,
    };

    /// <summary>
    /// Every value is implicit from 1 on. Removing unused_panel would shift LoginPanel (19) and
    /// every panel after it down by one. COUNT comes out as 28.
    /// </summary>
    [System.Serializable]
    public enum MENUPANEL : byte {
        None = 0,               // This is the default settng of the menupanel and should not be used

        ChallengeCompleted = 1, // Challenge panel
        StartScreen,            // Start screen
        AchievementPanel,       // Profile achievements
        UnlockPanel,            // Unlock new content from profile
        BuyPanel,               // Buy new content from profile
        CreditsPanel,           // Game credits panel
        GameOverPanel,          // Game over panel
        PausePanel,             // Game pause panel
        HighscorePanel,         // Highscore values within the profile
        LoadingPanel,           // Loading panel before each game scene
        ProfilePanel,           // The start of the ingame profile
        LevelUpPanel,           // Info panel for a new level
        SkipGoalPanel,          // Store panel for skipping goals
        OpenGiftPanel,          // Gift unlocking panel
        ShopPanel,              // Shopping panel
        GoalInfoPanel,          // Info panel for the different goals
        AccessoryPanel,         // Panel for accessory selection
		unused_panel,           // unused panel. Reserved before. You can use this in later development!


        LoginPanel,			    // Panel for facebook login
        MultiPlayerPanel,       // Panel for multiplayer panel
		MultiplayerInfoPanel,   //Panel for multiplayer info panel
        MultiPlayerEndPanel,    //Panel for multiplayer end panel
        CharacterUpgradePanel,  //Panel for character energy upgrade panel
        SelectionPanel,         //Panel for main menu select panel
        SelectObjectsPanel,     //Panel for purchasing costume etc things from the main menu
        HelperUpgradePanel,     //Panel for helper up grade panel
        ClientEventPanel,       // Panel for Client events
        
        COUNT                   //Should always be last!
    };

    /// <summary>
    /// Turned into a Unity quality level by QualityToUnityQuality.
    /// </summary>
    public enum Quality : int
    {
        Automatic = 0,
        Low,
        Med,
        High
    }

    public static int allowedPathFinders = 4;
    public static int currentPathFinders = 4;



    /// <summary>
    /// Scene references that Awake sets and the rest of the game reads. OnDestroy resets only
    /// mainController, mainContScript and the plain spawn-point list.
    /// </summary>
    public static Transform player;
    public static MainCharacterController playerController;
    public static Transform mainController;
    public static MainController mainContScript;
    public static Transform mainCamera;
    public static HospitalMainCamera mainCamScript;

    //if anything changes in pool spawning. Should update this to Gval. 

    public static List<Transform> plainObjectsSpawnPoints = new List<Transform>();
    /// <summary>
    /// Automatic, Low and Med all map to Unity quality level 0 and High maps to 1. Any other value
    /// falls to the default and also gives 0.
    /// </summary>
    static public int QualityToUnityQuality(Quality q)
    {
        switch (q)
        {
            case Quality.Automatic:
                return 0;
            case Quality.Low:
                return 0;
            case Quality.Med:
                return 0;
            case Quality.High:
                return 1;
            default:
                return 0;
        }
    }



    public static RectTransform CanvasControl;

    /// <summary>
    /// These are bit masks, not layer indexes: Awake sets each to 1 &lt;&lt; layer, ready to pass
    /// as a layer mask.
    /// </summary>
    public static int terrainMask;
    public static int waterMask;


    public static Slider uiTempOutside;
    public static Image healthBar;

    //find these lazy sob one by one :(

    public static RandomEventManager randomEventManager;

    public static Transform heart;

    public static ObjectAnimator anim;

    public static GameObject[] spawnPointsEnemy;
    public static GameObject[] spawnPointsSecondary;
    public static rangedPosition[] hp_allRangedSpawnPoints;


    public static Transform powEffect;

    public static Transform splashEffect;

    public static Transform projectorShadow;

    public static ResLoad resLoad;

    public static LevelController levelController;

    /// <summary>
    /// Layer indexes from LayerMask.NameToLayer, which gives -1 for a name that has no layer.
    /// </summary>
    public static int layer_enemy = 0;
    public static int layer_consumable;
    public static int layer_player;
    void Awake()
    {
        Gval.layer_enemy = LayerMask.NameToLayer("Enemy");
        Gval.layer_consumable = LayerMask.NameToLayer("Consumable");
        Gval.layer_player = LayerMask.NameToLayer("Player");
        
        Application.targetFrameRate = 60; // Added because of problems in iPodTouch

        mainController = transform;
        mainContScript = mainController.GetComponent<MainController>();

        // These statics outlive the scene, so the spawn arrays are nulled and the list is cleared
        // before refilling.
        spawnPointsEnemy = null;
        spawnPointsSecondary = null;
        Gval.plainObjectsSpawnPoints.Clear();
        hp_allRangedSpawnPoints = null;

        // Of all Player-tagged objects, the last one with ObjectGlobalInfo becomes player. The
        // playerController lookup below needs at least one such match.
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Player");
        for (int i = 0; i < gos.Length; i++)
        {
            if (gos[i].GetComponent<ObjectGlobalInfo>() != null)
            {
                player = gos[i].transform;
            }
        }
        playerController = player.GetComponent<MainCharacterController>();

        // Example: if Terrain is layer 8, terrainMask is 256.
        terrainMask = 1 << LayerMask.NameToLayer("Terrain");
        waterMask = 1 << LayerMask.NameToLayer("Water");

        // The camera is found by exact object name, so renaming that object breaks this lookup.
        mainCamera = GameObject.Find("Main Camera Pers").transform;
        mainCamScript = mainCamera.GetComponent<HospitalMainCamera>();

        randomEventManager = GetComponent<RandomEventManager>();
        anim = GetComponent<ObjectAnimator>();

        spawnPointsEnemy = GameObject.FindGameObjectsWithTag("SPEnemy");
        spawnPointsSecondary = GameObject.FindGameObjectsWithTag("SPSecEnemy");

        GameObject[] spppObj = GameObject.FindGameObjectsWithTag("SPPlaObj");
        for (int i = 0; i < spppObj.Length; i++)
        {
            Gval.plainObjectsSpawnPoints.Add(spppObj[i].transform);
        }

        // Stops the shared stars effect and moves it to the origin each time this runs.
        ResLoad.instance.stars.Stop();
        ResLoad.instance.stars.transform.position = Vector3.zero;

        //hunter's falg point
        levelController = GameObject.FindGameObjectWithTag("LC").transform.GetComponent<LevelController>();
        // Ranged positions are collected only when the level controller has an hp_spawnPoints
        // object; otherwise hp_allRangedSpawnPoints stays null.
        if( levelController.hp_spawnPoints != null )
        {
            hp_allRangedSpawnPoints = levelController.hp_spawnPoints.GetComponentsInChildren<rangedPosition>();
            // The test i-- > 0 counts down inside the condition: for Length 3 the body sees 2, 1
            // and 0.
            for (int i = hp_allRangedSpawnPoints.Length; i-- > 0; )
            {
                // A fresh HPSpawnPoint is added to each ranged position, and its spawnTime is then
                // set to 0 through GetComponent.
                hp_allRangedSpawnPoints[i].gameObject.AddComponent<HPSpawnPoint>();
                hp_allRangedSpawnPoints[i].GetComponent<HPSpawnPoint>().spawnTime = 0f;
            }
        }
    }


    public static int unityVersion_major;
    public static int unityVersion_minor;
    public static int unityVersion_build;


    /// <summary>
    /// Runs when this object goes away. The player, camera, level controller and spawn-point arrays
    /// keep their values.
    /// </summary>
    void OnDestroy()
    {
        mainController = null;
        mainContScript = null;

        Gval.plainObjectsSpawnPoints.Clear();
    }

    /// <summary>
    /// Maps four effect-casting GLOBALTYPE values to EffectCasters. Every other type, including
    /// TotemSlime_spawn and Totem_spawn, gives None.
    /// </summary>
    public static EffectCasters globalTypeToEffectCaster(GLOBALTYPE g)
    {
        if (g == GLOBALTYPE.TotemAttackSpeed)
        {
            return EffectCasters.TotemAttackSpeed;
        }
        if (g == GLOBALTYPE.TotemSpeedBuff)
        {
            return EffectCasters.TotemSpeedBuff;
        }
        if (g == GLOBALTYPE.TotemSlime)
        {
            return EffectCasters.TotemSlime;
        }
        if (g == GLOBALTYPE.DefenceObject)
        {
            return EffectCasters.DefenceObject;
        }
        return EffectCasters.None;
    }

    /// <summary>
    /// True when any bit of flag is set in val: flagCheck(6, 4) is true and flagCheck(6, 1) is
    /// false. flagSet and flagClear return a new value and leave val unchanged.
    /// </summary>
    public static bool flagCheck(int val, int flag)
    {
        return (val & flag) != 0;
    }
    public static int flagSet(int val, int flag)
    {
        return val | flag;
    }
    public static int flagClear(int val, int flag)
    {
        return val & ~flag;
    }

    /// <summary>
    /// Same test for GLOBALTYPE_FLAG: it is true if val and check share any bit.
    /// </summary>
    public static bool globalFlagCheck(GLOBALTYPE_FLAG val, GLOBALTYPE_FLAG check)
    {
        return (val & check) != 0;
    }
    /// <summary>
    /// Unlike flagSet and flagClear, this and globalFlagClear change the caller's variable through
    /// ref.
    /// </summary>
    public static void globalFlagSet(ref GLOBALTYPE_FLAG ret, GLOBALTYPE_FLAG flag)
    {
        ret |= flag;
    }
    public static void globalFlagClear(ref GLOBALTYPE_FLAG ret, GLOBALTYPE_FLAG flag)
    {
        ret &= ~flag;
    }


    /// <summary>
    /// Implicit values 0 to 7.
    /// </summary>
    public enum CURRENTACTION : int
    {
        NONE = 0,
        PATHFINDING,
        GOTDIRECTTARGET,
        GOTPATHTARGET,
        CAMPPOSITION,
        ENTERING,
        RELOADING,
        GESTURE
    };
    public enum CURRENTMOVEACTION : int
    {
        NONE,
        DIRECTTARGET,
        FOLLOWPATH,
        LOOKTARGET
    };





    public enum ADSUITYPE : int
    {
        NONE,
        GAMEOVERPANELAD,
        SHOPAD,
        MULTIPLAYERAD,
        POPUPAD,
        CHARACTERENERGYAD,
        ACHIEVEMENTAD,
        FREE_UPGRADE
    }





    /// <summary>
    /// Explicit values 0 to 3.
    /// </summary>
    public enum ENEMYCOMMAND : int
    {
        NONE = 0,
        FEAR = 1,
        KNOCKOUT = 2,
        FLATTEN = 3
    };

    //remember to update ScoreDataFile.saveLog and loadLog !!!
    public enum KILLTYPE : int
    {
        NONE = 0,
        CRASH,
        FALL,
        END,
        PROJECTILE,
        PUSHOBJECT,
        WALL,
        HEALTHADD,
        TORNADO,
        FALLWATER,
        DEFENCE_FAILED
    }

    public enum TUTORIALTYPE : int
    {
        NONE = 0,
        UITUTORIAL,
        FORESTLEVEL01,
        FORESTBOSSLEVEL
    }

    public enum TUTORIALINDTYPE : int
    {
        NONE = 0,
		GAME_THREAD,
		GAME_AID,
		GAME_INFO,
		UI_PRESS,
		UI_INFO,
		GAME_MINORTHREAD,
        BOOSTBUTTONPRESS,
        GOALPRESS,
    }


    /// <summary>
    /// Implicit values run from HitEnemies = 1 to DefeatOrientalBoss = 42. After that every value
    /// is explicit, leaving 43–44, 52–66 and 76–80 unnamed, and NUM_CHALLENGETYPES = 84 is one past
    /// the highest member. Adding a member among the implicit ones shifts the ones after it, but
    /// not the explicit ones.
    /// </summary>
    public enum CHALLENGETYPE : int
    {
        NONE = 0,
        HitEnemies,
        KnockOutEnemiesWithItem,
        ComboCount,
        KnockDownStructure,
        EnemyFriendlyFire,
        KnockoutVehicle,
        UseCharacterBoost,
        UseGeneralBoost,
        DisableSpawnArea,
        KnockoutEnemiesWithBoost,
        KnockoutEnemiesWithBoostOneActivation,
        AffectEnemiesWithBoost,
        AffectEnemiesWithBoostOneActivation,
        KnockoutEnemiesWithCharacterBoost,
        KnockoutEnemiesWithGeneralBoost,
        UseBoost,
        KnockoutEnemiesWithEnvironment,
        DestroyBuffTotem,
        DestroyBufftotem_Slime,
        Defend_object,
        DestroyHunterBase,
        CompleteChallenges,
        CollectStuff,
        Timed,
        TimedNoCrashing,
        TimedNoCollision,
        TakeHitsAndLive,
        TakeHitsTotal,
        CrashIntoThings,
        GainHP,
        DodgeProjectile,
        CollectKoin,
        Score,
        CollectHamburgers,
        CollectSnowmanBalls,
        KnockOutMadScientist,
        DestroyLogWall,
        CollectOgreValuables,
        DefeatForestBoss,
        DefeatDesertBoss,
        DefeatArcticBoss,
        DefeatOrientalBoss,
        CollectPostPackages = 45,
        unused_46 = 46,
        CollectGoldTooths = 47,
        FindSecret_1 = 48,
        FindSecret_2 = 49,
        FindSecret_3 = 50,
        FindSecret_4 = 51,
        GetStunned = 67,
        NoInputs = 68,
        HoldInput = 69,
        PressInput = 70,
        GoForSwim = 71,
        CrossBridge = 72,
        UnlockBoost = 73,
		UnlockCharacter = 74,
        UpgradeBoost = 75,
        InviteFriendToPlay = 81,
        TakePartOnBossKill_theme = 82,
        DefeatBossSingleHandedly_theme = 83,
        NUM_CHALLENGETYPES = 84,
    }

    public enum CHARACTERENERGYSTATE : int
    {
        INACTION = 0,
        RESTING = 1,
        SLEEPING = 2
    }

    /// <summary>
    /// Explicit values 0 to 6.
    /// </summary>
    public enum CLIENTSIDEEVENTS : int {
        CHARACTER_UNLOCK = 0,
        HELPER_UNLOCK = 1,
        ACCESSORY_UNLOCK = 2,

        STARTER_PACK = 3,

        DAILYEVENT = 4,
        
		FREE_CHARACTER_UPGRADE = 5,
		HUNTERSBASE_HIT = 6
    }


    public enum DAILYEVENTTYPES : int
    {
        DET_NONE = 0,
        DET_CRASHTIMED,
        DET_MIXEDMATCH,
        DET_SPEEDRUN,
        DET_INFINITEBOOST,
        DET_MINIHUNTERS
    }

    public enum GOALSSETTYPE : int
    {
        FIRSTGOALSET = 0,
        SECONDGOALSET = 1,
        THIRDGOALSSET = 2,
        INFINITEGOALSET = 3,
        NIGHTGOALSET = 4,
        DEFENCEGOALSET = 5

    }

    public enum ATTACKTYPE : int
    {
        SHOOT = 0, //not used anymore, SHOOT_NOANIMATION used
        HIT = 1,
        THROW = 2,
        THROWBESERK = 3,
        BERSERK = 4,
        SHOOT_SPREAD = 5,
        CHARGE = 6,
        SHOOT_NOANIMATION = 7,
        UNDEFINED = 8,
    }


    public enum BOOSTTYPE : int
    {
        NONE = 0,
        NORMALBOOST = 1,
        GENERALBOOST = 2,//unused
        ACCESSORY = 3,
    }


    public enum ACCESSORYEFFECTTYPE : int
    {
        NONE = 0,
        INCREASE_BOOST_RELOAD = 1,
        INCREASE_HP_COLLECT = 2,
        REDUCE_DAMAGE = 3,
        COUNT = 4,
    }


    public enum DEATHEFFECTTYPE : int
    {
        NONE = 0,
        THROWROCK,
        PLAYERHIT,
        TORNADO,
        NINJACLAW,
        DEFAULT,
    }

    public enum AMBIENTLEVELCOLORS: int
    {
        Default = 0,
        Dawn = 1,
        Dusk = 2,
        Night = 3,
        COUNT

    }

    public enum MOVEMENTRESPONSE : int
    {
        NONE = 0,
        SUCCESS,
        FAILED,
        FELL,
        FLYING,
        ZIGZAG,
        POLKADANCING,
        ENTERARENA,
        AVOIDING,
        PATHFOLLOWING,
        PATHTARGETING,
        CAMPPING,
        EVADING,
        FEARED,
        UNDEFINED
    };


    /// <summary>
    /// Byte-sized bit flags with bit 0 unused. The highest, Slipping, is 64, and Forward | Left is
    /// 6.
    /// </summary>
    public enum MovementMode : byte
    {
        Nothing = 0,
        Forward = 1 << 1,
        Left = 1 << 2,
        Right = 1 << 3,
        UncontrolledSpin = 1 << 4,
        Flying = 1 << 5,
        Slipping = 1 << 6,
    };

    public delegate void movementRespond(MOVEMENTRESPONSE resp);


    /// <summary>
    /// Compares the byte values and is true on any shared bit. moveFlagSet and moveFlagClear change
    /// the caller's variable through ref.
    /// </summary>
    public static bool moveFlagCheck(MovementMode val, MovementMode check)
    {
        return ((byte)val & (byte)check) != 0;
    }


    public static void moveFlagSet(ref MovementMode ret, MovementMode flag)
    {
        ret |= flag;
    }
    public static void moveFlagClear(ref MovementMode ret, MovementMode flag)
    {
        ret &= ~flag;
    }

    /// <summary>
    /// Times two ways of finding the nearest of ten random points to (1, 1, 1). Both runs use the
    /// same targets and iteration count, and the timings are read with millisf.
    /// </summary>
    private void perfTest_closestPoint()
    {
        Vector3 pos = new Vector3(1, 1, 1);
        Vector3[] targets = new Vector3[10];
        for (int i = 0; i < 10; i++)
        {
            targets[i] = new Vector3(UnityEngine.Random.Range(-100f, 100f), UnityEngine.Random.Range(-100f, 100f), UnityEngine.Random.Range(-100f, 100f));
        }

        int count = 10;

        float mind = Mathf.Infinity;
        PerfCounter perf = new PerfCounter();
        float dx, dy, dz;
        // One million passes over the ten targets. mind is reset after each pass so every pass
        // does the same work.
        for (int q = 0; q < 10 * 100000; q++)
        {
            for (int i = 0; i < count; i++)
            {
                dx = targets[i].x - pos.x;
                dy = targets[i].y - pos.y;
                dz = targets[i].z - pos.z;
                float dist = Mathf.Sqrt((dx) * (dx) + (dy) * (dy) + (dz) * (dz));

                if (dist < mind)
                {
                    mind = dist;
                }
            }

            mind = Mathf.Infinity;
        }
        float millisec = perf.millisf();
        //reset mind and check again
        mind = Mathf.Infinity;
        perf.reset();
        // This second run compares squared distances with no square root. Squaring keeps the
        // order, so the nearest target is the same even though the values differ.
        for (int q = 0; q < 10 * 100000; q++)
        {
            for (int i = 0; i < count; i++)
            {
                dx = targets[i].x - pos.x;
                dy = targets[i].y - pos.y;
                dz = targets[i].z - pos.z;
                float dist = (dx) * (dx) + (dy) * (dy) + (dz) * (dz);
                if (Single.IsNaN(dist))
                {
                    dist = 0;
                }
                else if (dist < 0)
                {
                    dist *= -1;
                }

                if (dist < mind)
                {
                    mind = dist;
                }
            }

            mind = Mathf.Infinity;
        }
        float millisec2 = perf.millisf();

    }
    /// <summary>
    /// Times one million reads of Time.deltaTime against one million reads of
    /// ScoreCounter.instance.clockedTime.
    /// </summary>
    private void perfTest_deltaTime()
    {
        int count = 1000000;

        PerfCounter perf = new PerfCounter();
        float sum = 0;
        for (int q = 0; q < count; q++)
        {
            float dtt = Time.deltaTime;

            sum += dtt;
        }
        float time = perf.millisf();

        sum = 0;
        // Shared score state is set for the test and set back to 0 once it ends.
        ScoreCounter.instance.clockedTime = 0.006944444444444444444444444444444f;
        perf.reset();
        for (int q = 0; q < count; q++)
        {
            float dtt = ScoreCounter.instance.clockedTime;

            sum += dtt;
        }
        float time2 = perf.millisf();
        ScoreCounter.instance.clockedTime = 0f;
    }

    /// <summary>
    /// Builds a puzzle answer as the Base64 SHA-512 hash of two fixed strings and a known nonce. It
    /// then times DataUtils.solveSHA512Puzzle on that answer, both strings and 60000, and compares
    /// the return value with the nonce.
    /// </summary>
    public static void perfTest_sha512Puzzle()
    {
        String goodFinlandParams = "CrashingSeason_2015.12.05_Oulu_Finland_";
        String userId = "2345234523453245245_";
        int goodNonceValue = 50005;
        String nonce = goodNonceValue.ToString();

        System.Security.Cryptography.SHA512Managed hasher = new System.Security.Cryptography.SHA512Managed();
        // The input is the ASCII bytes of both strings followed by the nonce's decimal digits.
        Byte[] dataToHash = System.Text.Encoding.ASCII.GetBytes(
            goodFinlandParams + userId + nonce);
        Byte[] hashValue = hasher.ComputeHash(dataToHash);
        String answer = System.Convert.ToBase64String(hashValue);


        PerfCounter p = new PerfCounter();
        int retValue = DataUtils.solveSHA512Puzzle(answer, goodFinlandParams, userId, 60000);
        float millisec = p.millisf();
        if (retValue != goodNonceValue)
        {
        }
    }
}
