/*
 * Holds a theme's configuration asset (its music, characters and level list) and the nested data
 * types its levels use. Challenge rows arrive as pipe-separated text: parse turns one row into a
 * Challenge, and parseChallenges turns a block of rows into an array, optionally keeping only
 * those whose type is not NONE. Each LevelID carries a level's spawn, enemy, challenge and
 * lighting data, and resolves per-challenge lighting colors from its LevelLightingSettings.
 * Challenge computes goal and achievement progress from its runtime score and writes or reads a
 * short tab-separated save form. LevelValueModifiers scales gameplay values in steps as update is
 * fed elapsed time.
 */
#pragma warning disable 0649

using UnityEngine;
using System;
using System.Text;
using System.Globalization;
using Object = UnityEngine.Object;

[Serializable]
public class ThemeInfo : ScriptableObject
{
    public THEME theme;
    public Loc.ID themeName;
    [NonSerialized]
    CharacterInfoAsset _selectedThemeCharacter;
	/// <summary>
	/// Raised by every assignment to selectedThemeCharacter, even of the same value; nothing in
	/// this class lowers it again, so whatever persists the choice has to clear it.
	/// </summary>
	[NonSerialized]
	public bool selectedCharacterNeedsSave;
	public AudioClip mainMusic;
    public Transform buff;

    public CharacterInfoAsset selectedThemeCharacter
    {
        get { return _selectedThemeCharacter; }
        set
        {
            selectedCharacterNeedsSave = true;
            _selectedThemeCharacter = value;
        }
    }

    [Header("IMPORTANT! Below array indexes has effect on Multiplayer Battle data!")]
    public CharacterInfoAsset[] characters;
    /// <summary>
    /// getLevelStageName and getDebugLevelName index into this array.
    /// </summary>
    public LevelID[] levels;

    /// <summary>
    /// Reads one challenge row of exactly 13 pipe-separated fields in this order: character
    /// restriction, theme, level restriction, XP level, id, challenge type, completion max, reward,
    /// text id, target, source, extra1, extra2. Any other field count returns a default Challenge,
    /// and a single field that fails to parse becomes 0 instead of rejecting the row. For example,
    /// a second field of "1" gives theme 1, which is FOREST in THEME's declaration order.
    /// </summary>
    public static Challenge parse(string line)
    {
        var split = line.Split('|');
        var length = split.Length;
        if (length != 13)
            return new Challenge();

        var readIndex = 0;
        int intResult;
        float floatResult;
        if (!int.TryParse(split[readIndex++], out intResult))
            intResult = 0;
        var restrictionType = (Gval.GLOBALTYPE)intResult;

        if (!int.TryParse(split[readIndex++], out intResult))
            intResult = 0;
        var themeType = (THEME) intResult;

        if (!int.TryParse(split[readIndex++], out intResult))
            intResult = 0;
        var mapLevelRestriction = intResult;

        if (!int.TryParse(split[readIndex++], out intResult))
            intResult = 0;
        // XP level and id are narrowed to short, so integers outside the short range wrap around.
        var xpLvl = (short)intResult;

        if (!int.TryParse(split[readIndex++], out intResult))
            intResult = 0;
        var id = (short)intResult;

        if (!int.TryParse(split[readIndex++], out intResult))
            intResult = 0;
        var type = (Gval.CHALLENGETYPE)intResult;

        // Only the completion max is a float, and it is read with the invariant culture so a '.'
        // decimal point works in every locale.
        if (!float.TryParse(split[readIndex++], NumberStyles.Float, CultureInfo.InvariantCulture, out floatResult))
            floatResult = 0f;
        var completionMax = floatResult;          

        if (!int.TryParse(split[readIndex++], out intResult))
            intResult = 0;
        var reward = intResult;

        if (!int.TryParse(split[readIndex++], out intResult))
            intResult = 0;
        var stringId = (Loc.ID) intResult;

        if (!int.TryParse(split[readIndex++], out intResult))
            intResult = 0;
        var target = (Gval.GLOBALTYPE)intResult;

        if (!int.TryParse(split[readIndex++], out intResult))
            intResult = 0;
        var source = (Gval.GLOBALTYPE)intResult;

        if (!int.TryParse(split[readIndex++], out intResult))
            intResult = 0;
        var extra1 = intResult;

        if (!int.TryParse(split[readIndex++], out intResult))
            intResult = 0;
        var extra2 = intResult;
              
        // MinValue, MaxValue, MinTier and MaxTier are not part of the row format and are always 0
        // here.
        return new Challenge(restrictionType, themeType, mapLevelRestriction, xpLvl, id, type, completionMax, reward, stringId, target, source, extra1, extra2,
            0,0,0,0);
    }

    public static Challenge[] parseChallenges(string oneLiner)
    {
        return parseChallenges(oneLiner, false);
    }

    /// <summary>
    /// Parses every piece into arr while counting the ones whose type is not NONE; with onlyValids
    /// set, those are copied, in their original order, into an array of exactly that size.
    /// </summary>
    public static Challenge[] parseChallenges(string oneLiner, bool onlyValids)
    {
        var split = oneLiner.Split(new char[] { '\\', 'n' }, StringSplitOptions.RemoveEmptyEntries);
        // arr holds one entry per piece, including rows that parse rejected, unless onlyValids
        // filters them out below.
        var arr = new Challenge[split.Length];
        var counter = 0;
        for (int i = 0; i < split.Length; i++)
        {
            arr[i] = parse(split[i]);
            if(arr[i].challengeType != Gval.CHALLENGETYPE.NONE)
                counter++;
        }

        if (onlyValids)
        {
            // When every row is valid, the array already built is returned instead of a copy.
            if (counter == arr.Length)
            {
                return arr;
            }
            var valids = new Challenge[counter];
            int index = 0;
            for (int i = 0; i < arr.Length; i++)
            {
                if(Gval.CHALLENGETYPE.NONE != arr[i].challengeType)
                    valids[index++] = arr[i];
            }

            return valids;
        }

        return arr;
    }

    /// <summary>
    /// Maps the four playable themes to their display-name text id; NONE or any other value gives
    /// loc_none.
    /// </summary>
    public static Loc.ID themeToLocID(ThemeInfo.THEME theme)
    {
        if (theme == THEME.FOREST)
            return Loc.ID.ui_text_forest;
        if (theme == THEME.WILDWEST)
            return Loc.ID.ui_text_wildwest;
        if (theme == THEME.ARCTIC)
            return Loc.ID.ui_text_arctic;
        if (theme == THEME.ORIENTAL)
            return Loc.ID.ui_text_oriental;

        return Loc.ID.loc_none;
    }

    public static String themeIDToString(THEME theme)
    {
        return Loc.getString(themeToLocID(theme));
    }

    /// <summary>
    /// index must lie within levels. The localized stage format is filled with the theme's display
    /// name and the level's levelID as text, not with the array index.
    /// </summary>
    public string getLevelStageName(int index)
    {
        string levelID = DataUtils.intToString(levels[index].levelID);
        return string.Format(Loc.getString(Loc.ID.ui_text_theme_stage_x), themeIDToString(theme), levelID);
    }

    public string getDebugLevelName(int index)
    {
        // Out-of-range indexes, including negative ones, give the theme name followed by " ?"
        // instead of throwing.
        if (index >= levels.Length || index < 0) return theme + " ?";
        return theme + " " + levels[index].levelID;
    }

    /// <summary>
    /// Picks the menu background for the theme; NONE yields null, so callers must cope with a
    /// missing texture.
    /// </summary>
    public Texture returnMainBackgroundImage()
    {
        if (theme == THEME.FOREST)
        {
            return GloFu.getBackgroundImage(ResLoad.EMenuImages.ForestBG);
        }

        if (theme == THEME.WILDWEST)
        {
            return GloFu.getBackgroundImage(ResLoad.EMenuImages.WildwestBG);
        }

        if (theme == THEME.ARCTIC)
        {
            return GloFu.getBackgroundImage(ResLoad.EMenuImages.ArcticBG);
        }

        if (theme == THEME.ORIENTAL)
        {
            return GloFu.getBackgroundImage(ResLoad.EMenuImages.OrientalBG);
        }

        return null;
    }

    [Serializable]
    public struct LevelID
    {
        /// <summary>
        /// Runtime-only and not saved with the asset, so it keeps its default value until code
        /// assigns it.
        /// </summary>
        [NonSerialized]
        public MapLevelData mapLevelData;
       
        public string sceneName;
        public GeneralConfigsAsset.RestrictionValues restrictionValues;
        public int costToUnlock;
        public int levelID;

        public LevelLightingSettings lightingSettings;
        public ChallengeBasedLevelSetting[] challengeBasedLevelSettings;

        public float consumableCheckDelay;
        [Tooltip("multiplier. 0.1 would give +- 10%")]
        public float consumableCheckDelayDeviance;
        public LevelConsumable[] consumables;

        public EnemyConfig[] enemies;

        public Transform[] runOverObjects;
        public Transform[] dynamicObjects;

        [Tooltip("Objects spawned for collect to Player during play.")]
        public Transform[] levelCollectObjects;

        public float runOverObjectSpawnTime;
        public float consumableSpawnTime;
        public float plainObjectsSpawnTime;

        public int maxRocksToRespawn;

        public Sprite menuIcon;

        public Challenge[] Challenges;
        public int[] levelStarLimits;

        public BossLevelConfig BossLevelConfig;

        public GeneralConfigsAsset.RandomChallengeSet[] randomChallengeSets;
        public LevelValueModifiers valueModifiers;

        public LevelID(MapLevelData mapLevelData, string sceneName, GeneralConfigsAsset.RestrictionValues restrictionValues, int costToUnlock, int levelID,
            ChallengeBasedLevelSetting[] challengeBasedLevelSettings, float consumableCheckDelay, float consumableCheckDelayDeviance,
            LevelConsumable[] consumables, EnemyConfig[] enemies, Transform[] runOverObjects, Transform[] dynamicObjects,
            Transform[] levelCollectObjects, float runOverObjectSpawnTime, float consumableSpawnTime, float plainObjectsSpawnTime, int maxRocksToRespawn,
            Sprite menuIcon, string menuName, Challenge[] Challenges, int[] levelStarLimits, BossLevelConfig BossLevelConfig,
            GeneralConfigsAsset.RandomChallengeSet[] randomChallengeSets, LevelValueModifiers valueModifiers, LevelLightingSettings lighting)
        {
            this.mapLevelData = mapLevelData;
            this.sceneName = sceneName;
            this.restrictionValues = restrictionValues;
            this.costToUnlock = costToUnlock;
            this.levelID=levelID;
            this.challengeBasedLevelSettings = challengeBasedLevelSettings;
            this.consumableCheckDelay = consumableCheckDelay;
            this.consumableCheckDelayDeviance = consumableCheckDelayDeviance;
            this.consumables = consumables;
            this.enemies = enemies;
            this.runOverObjects = runOverObjects;
            this.dynamicObjects = dynamicObjects;
            this.levelCollectObjects = levelCollectObjects;
            this.runOverObjectSpawnTime = runOverObjectSpawnTime;
            this.consumableSpawnTime = consumableSpawnTime;
            this.plainObjectsSpawnTime = plainObjectsSpawnTime;
            this.maxRocksToRespawn = maxRocksToRespawn;
            this.menuIcon = menuIcon;
            this.Challenges = Challenges;
            this.levelStarLimits = levelStarLimits;
            this.BossLevelConfig = BossLevelConfig;
            this.randomChallengeSets = randomChallengeSets;
            this.valueModifiers = valueModifiers;
            this.lightingSettings = lighting;
        }

        /// <summary>
        /// challengeId is 1-based, so id 1 reads element 0. An id past the end gets a fresh setting
        /// with the first lighting colors, or the fixed grey ambient and white shadow when there
        /// are no ambient colors. For example, with 3 settings, id 4 gives index 3, which is
        /// greater than 2.
        /// </summary>
        public ChallengeBasedLevelSetting getCorrectChallengeBasedLevelSetting(int challengeId)
        {
            var currentIndex = challengeId-1;
            if (currentIndex > challengeBasedLevelSettings.Length - 1)
            {
                var set = new ChallengeBasedLevelSetting();
                if (lightingSettings.ambientColors != null && lightingSettings.ambientColors.Length > 0)
                {
                    set.returnedAmbientColor = lightingSettings.ambientColors[0];
                    // Assumes shadowColors has at least as many entries as ambientColors.
                    set.returnedShadowColor = lightingSettings.shadowColors[0];
                }
                else
                {
                    set.returnedAmbientColor = new Color(0.47f, 0.47f, 0.47f);
                    set.returnedShadowColor = new Color(1f, 1f, 1f, 1f);    
                }
                return set;
            }
                

            // The element is a struct, so this is a copy; filling its returned colors below leaves
            // the stored array unchanged.
            var challengeBasedLevelSetting = challengeBasedLevelSettings[currentIndex];

            // Ambient color types 0 to 3 index both color arrays directly, so each array needs an
            // entry at that index; higher types fall back to the fixed grey and white pair.
            if((int)challengeBasedLevelSetting.ambientColorType <= 3)
            {           
                challengeBasedLevelSetting.returnedAmbientColor = lightingSettings.ambientColors[(int)challengeBasedLevelSetting.ambientColorType];
                challengeBasedLevelSetting.returnedShadowColor = lightingSettings.shadowColors[(int)challengeBasedLevelSetting.ambientColorType];
            }
            else
            {
                challengeBasedLevelSetting.returnedAmbientColor = new Color(0.47f, 0.47f, 0.47f);
                challengeBasedLevelSetting.returnedShadowColor = new Color(1f, 1f, 1f, 1f);
            }
            
            return challengeBasedLevelSetting;
        }
    }

    [Serializable]
    public struct Challenge
    {
        /// <summary>
        /// Highest achievement level that getPossibleLevel_achievement can report.
        /// </summary>
        public const int maxLevelAchievement = 3;       
        const int currentVersion = 1;
        public const char tab = '\t';
        public const char newLine = '\n';

        public Gval.GLOBALTYPE charRestriction;
        public THEME themeRestriction;
        public int levelRestriction;
        public short xpLvl;
        public int MinValue, MaxValue, MinTier, MaxTier;
        public short id;

        public Gval.CHALLENGETYPE challengeType;
        public float completionMax;
        public int challengeCompletionReward;
        public Loc.ID stringId;
        public Gval.GLOBALTYPE targetID;
        public Gval.GLOBALTYPE sourceID;
        public int extra1;
        public int extra2;

        [NonSerialized]
        public float score;
        [NonSerialized]
        public bool completed;
        [NonSerialized]
        public float savedScore;
        [NonSerialized]
        public byte claimed;

        public Challenge(Gval.GLOBALTYPE charRestriction, THEME themeRestriction, int levelRestriction, short xpLvl, short id, Gval.CHALLENGETYPE challengeType,
            float completionMax, int reward, Loc.ID stringId, Gval.GLOBALTYPE targetID, Gval.GLOBALTYPE sourceID, int extra1, int extra2, int MinValue, 
            int MaxValue, int MinTier, int MaxTier)
        {
            this.charRestriction = charRestriction;
            this.themeRestriction = themeRestriction;
            this.levelRestriction = levelRestriction;
            this.xpLvl = xpLvl;
            this.challengeType = challengeType;
            this.completionMax = completionMax;
            this.stringId = stringId;
            this.id = id;
            challengeCompletionReward = reward;
            this.targetID = targetID;
            this.sourceID = sourceID;
            this.extra1 = extra1;
            this.extra2 = extra2;
            this.MinValue = MinValue;
            this.MaxValue = MaxValue;
            this.MinTier = MinTier;
            this.MaxTier = MaxTier;

            this.completed = false;
            this.score = 0;
            this.savedScore = 0;
            this.claimed = 0;
        }      

        /// <summary>
        /// One buffer shared by every Challenge. Each getDescription_goal call overwrites all seven
        /// slots before formatting, so its contents only match the challenge that made the latest
        /// call.
        /// </summary>
        public static object[] goalArgs = new object [7];

        /// <summary>
        /// The localized text for stringId is a format string that may use {0} completion max as an
        /// integer, {1} reward, {2} target name, {3} source name, {4} character restriction name,
        /// {5} theme name and {6} level restriction. An unset target, source or restriction becomes
        /// an empty string.
        /// </summary>
        public string getDescription_goal()
        {
            var format = Loc.getString(stringId);

            goalArgs[0] = (int)completionMax;
            goalArgs[1] = challengeCompletionReward;
            if (targetID != Gval.GLOBALTYPE.None)
                goalArgs[2] = Loc.getString(ResLoad.instance.globalTypeInfoAsset.getLocalizationID(targetID));
            else goalArgs[2] = string.Empty;

            if (sourceID != Gval.GLOBALTYPE.None)
                goalArgs[3] = Loc.getString(ResLoad.instance.globalTypeInfoAsset.getLocalizationID(sourceID));
            else goalArgs[3] = string.Empty;

            if (charRestriction != Gval.GLOBALTYPE.None)
                goalArgs[4] = Loc.getString(ResLoad.instance.globalTypeInfoAsset.getLocalizationID(charRestriction));
            else goalArgs[4] = string.Empty;

            if (themeRestriction != THEME.NONE)
                goalArgs[5] = Loc.getString(themeToLocID(themeRestriction));
            else goalArgs[5] = string.Empty;

            goalArgs[6] = levelRestriction;

            return string.Format(format, goalArgs);
        }

        /// <summary>
        /// A zero reward makes completionMax the goal. Otherwise the reward value itself is the
        /// goal and the score is truncated first, so with reward 50 a score of 49.9 is not
        /// complete.
        /// </summary>
        public bool isCompleted_goal
        {
            get
            {
                if (challengeCompletionReward == 0)
                    return score >= completionMax;
                return (int)score >= challengeCompletionReward;
            }
        }
        /// <summary>
        /// Shows "score / goal" using the same goal choice as isCompleted_goal, capping the shown
        /// score at the goal; with completionMax 10 and score 12.7 it shows "10 / 10".
        /// </summary>
        public string getProgress_goal()
        {
            if (challengeCompletionReward == 0)
            {
                if(score>=completionMax)
                    return string.Format("{0} / {0}",(int)completionMax );
                return string.Format("{0} / {1}", (int)score, (int)completionMax);  
            }
                
                if ((int)score >= challengeCompletionReward)
                    return string.Format("{0} / {0}", challengeCompletionReward);
                return string.Format("{0} / {1}", (int)score, challengeCompletionReward);
        }

        /// <summary>
        /// Progress-bar fraction against the same goal, clamped to 0..1 and using the untruncated
        /// score.
        /// </summary>
        public float getFillAmount_goal()
        {
            if (challengeCompletionReward == 0)
                return Mathf.Clamp01(score / completionMax);
            return Mathf.Clamp01(score / challengeCompletionReward);
        }
        public float getFillAmount_ach(int level)
        {
            return Mathf.Clamp01(score / getCompletionMax_achievement(level));
        }

        /// <summary>
        /// The base threshold is id when it is non-zero, otherwise the truncated completionMax,
        /// multiplied by extra1 once for each level above 1. For example, completionMax 10, id 0,
        /// extra1 5 and level 3 give 10 × 5 × 5 = 250. Level 1 or below returns the base.
        /// </summary>
        public float getCompletionMax_achievement(int level)
        {
            int baseCompletion = (int)completionMax;

            if (id != 0) baseCompletion = id;
            for (int i = 0, n = level-1; i < n; i++)
            {
                baseCompletion *= extra1;
            }

            return baseCompletion;
        }
        public float getCompletionMax_goal() 
        {
            if (challengeCompletionReward == 0)
                return completionMax;
            return challengeCompletionReward; 
        } 
        /// <summary>
        /// The reward is multiplied by extra2 once for each level above 1; reward 100, extra2 2 and
        /// level 3 give 400. The int product can overflow when the factors are large.
        /// </summary>
        public int getCompletionReward_achievement(int level)
        {
            int baseReward = challengeCompletionReward;
            for (int i = 0, n = level - 1; i < n; i++)
            {
                baseReward *= extra2;
            }
            return baseReward;
        }
        /// <summary>
        /// Counts the thresholds the truncated score reaches, using the same thresholds as
        /// getCompletionMax_achievement, for a result from 0 to maxLevelAchievement. From the
        /// second threshold on, counting stops at the first miss. With base 10, extra1 5 and score
        /// 60: 60 ≥ 10 and 60 ≥ 50 both count, 250 fails, so the result is 2.
        /// </summary>
        public int getPossibleLevel_achievement()
        {
            var comp = (int)completionMax;
            if (id != 0) comp = id;
            var current = (int)score;
            int res = 0;
            if (current >= comp)
            {
                res++;
            }
            for (int i=0; i<maxLevelAchievement-1; i++)
            {
                comp *= extra1;
                if (current >= comp)
                {
                    res++;
                }
                else break;
            }
            return res;
        }

        // v1
        // type \t completionMax \t reward

        public void serialize(StringBuilder builder)
        {
            builder.Append(currentVersion);

            builder.Append(tab);

            builder.Append((int)challengeType);
            builder.Append(tab);

            builder.Append(completionMax);
            builder.Append(tab);

            builder.Append(challengeCompletionReward);
        }
        public static char[] splitValue = new char[1] { tab };
        public static char[] splitRow = new char[1] { newLine };

        /// <summary>
        /// Accepts only version 1 with exactly four fields, the layout serialize writes. A version
        /// of 0, an unparsable or unknown version, or a wrong field count returns false and leaves
        /// the struct unchanged. A bad number inside an otherwise valid row still succeeds and
        /// reads as 0.
        /// </summary>
        public bool deserialize(string input)
        {
            var values = input.Split(splitValue);
            int length = 0;
            if (values != null)
            {
                length = values.Length;
            }

            if (length < 2)
                return false;

            int lastIndex = length - 1;

            int version = 0;
            if (!int.TryParse(values[0], out version))
            {
                version = 0;
            }

            switch (version)
            {
                case 0:
                    return false;
                case 1:
                    if (lastIndex == 3)
                    {
                        challengeType = (Gval.CHALLENGETYPE)stringToInt(values[1]);
                        completionMax = stringToFloat(values[2]);
                        challengeCompletionReward = stringToInt(values[3]);
                    }
                    else return false;
                    break;
                default:
                    return false;
            }

            return true;
        }

        int stringToInt(string s)
        {
            int res = 0;
            if (!int.TryParse(s, out res)) return 0;

            return res;
        }

        /// <summary>
        /// Unlike parse, this reads with the current culture.
        /// </summary>
        float stringToFloat(string s)
        {
            float res;
            if (!float.TryParse(s, out res)) return 0f;

            return res;
        }
    }

    [Serializable]
    public class LevelConsumable
    {
        public Transform prefab;
        [Tooltip("0-1. Every one will be rolled separately(small value for rare stuff, 1 to throw it every time)")]
        public float chance;
        [Tooltip("how many consumables to spawn during round")]
        public int maxCount;

        public LevelConsumable(Transform prefab, float chance, int maxCount)
        {
            this.prefab = prefab;
            this.chance = chance;
            this.maxCount = maxCount;
        }
        /// <summary>
        /// Copy constructor; the prefab reference is shared, not duplicated.
        /// </summary>
        public LevelConsumable(LevelConsumable copyFrom)
        {
            prefab = copyFrom.prefab;
            chance = copyFrom.chance;
            maxCount = copyFrom.maxCount;
        }
    }

    [Serializable]
    public struct EnemyConfig
    {
        public Transform prefab;
        public float spawnTime;
        public bool useRoute;
        public int enemyPreloadCount;
        public int enemyRagdollCount;

        public EnemyConfig(Transform prefab, float spawnTime, bool useRoute, int enemyPreloadCount, int enemyRagdollCount)
        {
            this.prefab = prefab;
            this.spawnTime = spawnTime;
            this.useRoute = useRoute;
            this.enemyPreloadCount = enemyPreloadCount;
            this.enemyRagdollCount = enemyRagdollCount;
        }
    }

    [Serializable]
    public class LevelProgressModel
    {
        public Transform prefab;
        public Sprite sprite;
        public float scaleMultilyer = 1f;

        public LevelProgressModel(Transform prefab, Sprite sprite, float scale)
        {
            this.prefab = prefab;
            this.sprite = sprite;
            this.scaleMultilyer = scale;
        }
    }

    [Serializable]
    public class BossLevelConfig
    {
        [Tooltip("Min value under which score doesn't go.")]
        public float minScoreValue;
        [Tooltip("Max value from where to start reducing score value")]
        public float maxScoreValue;
        [Tooltip("How much to reduce score per second")]
        public float decreaseValue;

        public BossLevelConfig(float minScoreValue, float maxScoreValue, float decreaseValue)
        {
            this.minScoreValue = minScoreValue;
            this.maxScoreValue = maxScoreValue;
            this.decreaseValue = decreaseValue;
        }
    }


    [Serializable]
    public struct LevelValueModifier
    {
        public Loc.ID descriptionId;
        public float flatValueIncrease;
        public float percentageValueIncrease;
        public float flatValueMax;
        public float percentageValueMax;
        [NonSerialized]
        float flatValue;
        [NonSerialized]
        float percentageValue;

        /// <summary>
        /// The percentage is applied before the flat bonus: a = 10 with percentageValue 0.2 and
        /// flatValue 3 gives 10 × 1.2 + 3 = 15.
        /// </summary>
        public void modifyValue(ref float a)
        {
            a *= (1 + percentageValue);
            a += flatValue;
        }

        /// <summary>
        /// Each bonus grows only while it is below its cap, and is then clamped to the cap; for
        /// example, flat 8 with increase 3 and max 10 becomes 10, not 11.
        /// </summary>
        public void increaseValues()
        {
            if (flatValue < flatValueMax)
            {
                flatValue += flatValueIncrease;
                if(flatValue>flatValueMax)
                flatValue = flatValueMax;
            }

            if (percentageValue < percentageValueMax)
            {
                percentageValue += percentageValueIncrease;
                if (percentageValue > percentageValueMax)
                    percentageValue = percentageValueMax;
            }
        }

        public void reset()
        {
            flatValue = 0;
            percentageValue = 0;
        }
    }

    [Serializable]
    public class LevelValueModifiers
    {
        [NonSerialized]
        float _timeAccumulated = 0;
        public float increaseTimeNeeded = 10;

        /// <summary>
        /// Seven entries by default. modifyValue indexes this array by the modifier type's byte
        /// value, so every type in use needs a slot.
        /// </summary>
        public LevelValueModifier[] modifiers = new LevelValueModifier[7];

        public LevelValueModifiers() { }

        public void reset()
        {
            _timeAccumulated = 0;
            // Calling reset on modifiers[i] acts on the array element itself, because array
            // elements of a struct type are accessed in place rather than copied.
            for (int i = 0, n= modifiers.Length; i < n; i++)
            {
                modifiers[i].reset();
            }
        }

        public void modifyValue(Gval.AttributeModifierType mod, ref float val)
        {
            var index = (byte)mod;
            modifiers[index].modifyValue(ref val);
        }

        /// <summary>
        /// Runs at most one increase step per call and carries the leftover time forward. With
        /// increaseTimeNeeded 10, 9 already accumulated and 25 passed, one step runs and 24 remains
        /// for later calls.
        /// </summary>
        public void update(float timePassed)
        {
            _timeAccumulated += timePassed;
            if (_timeAccumulated >= increaseTimeNeeded)
            {
                _timeAccumulated -= increaseTimeNeeded;
                increaseValues();
            }
        }

        void increaseValues()
        {
            for (int i = 0, n = modifiers.Length; i < n; i++)
            {
                modifiers[i].increaseValues();
            }
        }
    }

    /// <summary>
    /// parse casts row integers straight to this enum, so the declaration order fixes each theme's
    /// number: NONE 0, FOREST 1, WILDWEST 2, ARCTIC 3, ORIENTAL 4. NONE also means no theme
    /// restriction in goal descriptions.
    /// </summary>
    public enum THEME 
    {
        NONE,
        FOREST,
        WILDWEST,
        ARCTIC,
        ORIENTAL,
    }

    [Serializable]
    public struct ChallengeBasedLevelSetting
    {
		public Gval.AMBIENTLEVELCOLORS ambientColorType;
        public bool mirrored_playmode;
        public GlobalController.GAMEMODE gameMode;

        [NonSerialized]
        public Color returnedAmbientColor;
        [NonSerialized]
        public Color returnedShadowColor;
    }

    [Serializable]
    public struct LevelLightingSettings
    {
        public Color[] ambientColors;
        public Color[] shadowColors;
        public Material shadowOpaqueMaterial;
    }

    [Serializable]
    public struct MapLevelData
    {
        public int challengeId;
        public Challenge[] challengeSet;
    }

}
