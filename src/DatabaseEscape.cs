/*
 * Keeps the game's local SQLite save data, and in-memory copies of it for one selected user, on
 * top of the Database base class, which owns the db handle, the worker thread and the execute
 * calls. Most public methods build a Job (SQL text plus binds), usually update the matching cached
 * list or dictionary at once, and leave the caller to run the job with execute, executeAsync or
 * inside a begin/commit batch. Load jobs carry an EJobID, and namedJobFinished routes their result
 * rows to named_ handlers that rebuild the caches. A few multistage ids instead run several
 * statements under the database lock in executeMultistage. Awake creates the singleton and its
 * collections before starting the database thread, openDatabase migrates the schema through
 * checkVersion, and selectUser then loads one account's data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using static Gval;

/// <summary>
/// Singleton: instance and Database._instance both point to the first created object. The
/// [NonSerialized] caches below describe only the user last passed to selectUser, and the named_
/// load handlers refill them.
/// </summary>
public class DatabaseEscape : Database
{
    /// <summary>
    /// Schema version that checkVersion migrates up to, with one updateToVersionN step per number,
    /// so raising it needs a matching switch case and migration method. The same constant is also
    /// used as a list capacity and as the default row limit of loadLocalScores and
    /// loadOnlineScores, so changing it changes those as well.
    /// </summary>
    public const int DatabaseVersion = 10;
    /// <summary>
    /// User id given to the placeholder account that selectUser creates when the requested id has
    /// no stored account. accountIdToName treats it like 0 and does not return that account's name.
    /// </summary>
    public const long DummyUserID = 1L;

    [NonSerialized]
    public Dictionary<KeyValuePair<ThemeInfo.THEME, short>, List<LocalScore>> dictLocalScores;

    [NonSerialized]
    public Dictionary<KeyValuePair<ThemeInfo.THEME, short>, Network.PacketListHighscores.Data> dictOnlineScores;

    [NonSerialized]
    public Dictionary<long, Account> dictAccounts;

    [NonSerialized]
    public List<KeyValuePair<ThemeInfo.THEME, short>> listUnlockedLevels;

    [NonSerialized]
    public List<Gval.GLOBALTYPE> listUnlockedCharacters;

    [NonSerialized]
    public Dictionary<int, Dictionary<int, int>> dictBoostUsesLeft; //<CharacterID, <BoostID, UsesLeft>

    [NonSerialized]
    public Dictionary<int, List<BoostData>> dictUnlockedBoosts;

    [NonSerialized]
    public SettingSave settingsDevice;

    [NonSerialized]
    public SettingSave settingsUser;

    [NonSerialized]
    public List<TutorialEventAsset.TUTORIALID> listCompletedTutorials;

    [NonSerialized]
    public List<UnsentPacket> listUnsentPackets;

    [NonSerialized]
    public List<Loc.ID> listUnlockedAccessorys;

    [NonSerialized]
    public List<PacketHandlerEscape.GatewayServerInfo> listGateways;

    [NonSerialized]
    public int currentGatewayIndex;

    [NonSerialized]
    public List<ResLoad.MapLevelChallengeSet> listChallengeSets;

    [NonSerialized]
    public Dictionary<int, int> dictGoalCompletionCount;

    [NonSerialized]
    public Dictionary<string, ClientConfig> dictClientConfigs;

    [NonSerialized]
    StringEqualityComparer stringEqualityComp; 

    [NonSerialized]
    public Dictionary<int, long> dictCompletedClientEvents;

    [NonSerialized]
    public bool databaseIsLoaded;

    public struct ChallengeValues
    {
        public short challengeID;
        public short characterID;
    }

    /// <summary>
    /// Keys of the device settings. The KeyValueDevice table stores each member's ToString name as
    /// its key, so renaming a member leaves its stored value unmatched. NUM_KEYVAL_DEV sizes the
    /// SettingSave arrays and has to stay last.
    /// </summary>
    public enum KeyValueDevice
    {
        version = 0,
        lang,
        musicVol,
        effectVol,
        antialiasing,
        boostPos1,
        boostPos2,
        screenShake,
        quality,
        selectedAccount,
        timezone,
        timezoneSave,
        NUM_KEYVAL_DEV
    }

    /// <summary>
    /// Keys of the per-user settings, stored by member name in KeyValueUser the same way.
    /// NUM_KEYVAL_USER sizes the arrays and has to stay last; the index of each member is only its
    /// slot in memory.
    /// </summary>
    public enum KeyValueUser
    {
        lastThemeID = 0,
        lastLevelID,
        lastCharacterID,
        koins,
        energy,
        energyCheck,
        numPlays,
        tutorialsEnabled,
        saveTimeStamp,
        cartoonWatched,
        diamonds,
        claimedLevel,
        playsOnLevel,
        medals,
        selectedAccessorys,
        multiplayerEnergy,
        multiplayerEnergyCheck,
        selectedGeneralBoost,
        cameraAngle,
        freeCharUpDate,
        freeCharUpCount,
        NUM_KEYVAL_USER
    }

    /// <summary>
    /// The job id decides how a job is handled. Ids in the MULTISTAGE range are run by
    /// executeMultistage and need no follow-up. Ids in the NAMED range have their results passed to
    /// namedJobFinished. Both boundaries use the value 10000, so an added id belongs well inside
    /// one range and needs a case in the matching switch.
    /// </summary>
    public enum EJobID
    {
        MULTISTAGE_START = 0,

        UpdateThemeActiveLevel = 100,
        UpdateAchievementStatus = 101,
        UpdateLastTheme = 102,
        AddOnlineScores = 103,
        UpdateBoostUsesLeft = 104,
        UpdateBoostUnlocked = 105,

        MULTISTAGE_END = 10000,

        NAMED_START = 10000,

        LoadAllThemeActiveLevels = 10001,
        LoadLocalScores = 10002,
        LoadOnlineScores = 10003,
        LoadAchievementValues = 10004,
        LoadChallenges = 10005,
        LoadAccounts = 10006,
        LoadUnlockedLevels = 10007,
        LoadUnlockedCharacters = 10008,
        LoadBoostUsesLeft = 10009,
        LoadUnlockedBoosts = 10010,
        LoadCompletedTutorials = 10011,
        LoadUnsentPackets = 10012,
        LoadLevelAchievements = 10013,
        LoadUnlockedAccessorys = 10014,
        LoadGateways = 10015,
        LoadChallengeSets = 10016,
        LoadCharacterLevels = 10017,
        LoadSelectedCharacters = 10018,
        LoadGoalCompletionCount = 10019,
        LoadClientConfig = 10020,
        InsertClientConfig = 10021,
        LoadCompletedClientEvents = 10022,

        NAMED_END = 20000,
    }

    /// <summary>
    /// One row of LocalScores. The theme, level and character ids are narrowed to short, like the
    /// cache keys built from them.
    /// </summary>
    public struct LocalScore
    {
        public short themeID;
        public short levelID;
        public short characterID;
        public float score;
        public float time;
        public float kills;
        public long userID;
    }

    /// <summary>
    /// One stored account row. logged_in is not a column and exists only in memory.
    /// </summary>
    public class Account
    {
        public long userID;
        public string name;
        public string facebookId;
        public string googlePlayId;
        public string loginToken;
        public string extra;
        public bool logged_in;
    }

    /// <summary>
    /// One unlocked boost of a character: its global type id and current level.
    /// </summary>
    public struct BoostData
    {
        public Gval.GLOBALTYPE id;
        public int level;

        public BoostData(Gval.GLOBALTYPE id, int level)
        {
            this.id = id;
            this.level = level;
        }
    }

    /// <summary>
    /// ticks is the UTC tick count taken by addUnsentPacket, and deleteUnsendPacket uses it as the
    /// row key.
    /// </summary>
    public class UnsentPacket
    {
        public long ticks;
        public byte[] data;
    }

    /// <summary>
    /// Holds one set of key/value settings in memory, indexed by enum value: either the device set
    /// (userID 0, KeyValueDevice keys) or one user's set (KeyValueUser keys). set only records
    /// which slots changed. saveChanged turns those slots into UPDATE jobs and clears the marks.
    /// load fills values from the database by matching stored key names to enum names.
    /// </summary>
    public class SettingSave
    {
        private string[] values;
        private byte[] changed;
        private int _numChanged;
        private long userID;
        /// <summary>
        /// Number of slots, NUM_KEYVAL_USER or NUM_KEYVAL_DEV depending on userID. Any index passed
        /// to get or set must be below it.
        /// </summary>
        private int max;

        public SettingSave(long userID)
        {
            // Any nonzero userID selects the user key set, DummyUserID included.
            max = userID != 0 ? (int)KeyValueUser.NUM_KEYVAL_USER : (int)KeyValueDevice.NUM_KEYVAL_DEV;
            values = new String[max];
            changed = new byte[max];
            _numChanged = 0;
            this.userID = userID;
        }

        public int numChanged
        {
            get
            {
                return _numChanged;
            }
        }

        public String get(int index)
        {
            return values[index];
        }

        /// <summary>
        /// Marks a slot changed only the first time, so _numChanged counts distinct keys. Setting
        /// koins twice before a save gives 1, not 2, and that count sizes the array in saveChanged.
        /// </summary>
        public void set(int key, String val)
        {
            values[key] = val;
            if (changed[key] == 0)
            {
                _numChanged++;
                changed[key] = 1;
            }
        }

        /// <summary>
        /// With a null listOut this returns a complete batch in an array of _numChanged + 2: begin,
        /// one UPDATE per changed key, then commit. Two changed keys give [BEGIN, UPDATE, UPDATE,
        /// COMMIT]. With a list, only the UPDATE jobs are appended to it and null is returned,
        /// leaving the transaction to the caller. The jobs only UPDATE, so each key needs an
        /// existing row, which the makeSureKeyValues methods provide.
        /// </summary>
        public Job[] saveChanged(List<Job> listOut)
        {
            Job[] jobs = null;
            if (listOut == null)
            {
                jobs = new Job[_numChanged + 2];
            }

            int index = 0;
            if (listOut == null)
            {
                jobs[index++] = instance.begin();
            }

            for (int i = 0; i < max; i++)
            {
                if (changed[i] == 0)
                {
                    continue;
                }

                // userID 0 means the device set. The slot index is cast back to its enum, whose
                // name becomes the stored key.
                if (userID == 0)
                {
                    DatabaseEscape.KeyValueDevice keyType = (DatabaseEscape.KeyValueDevice)i;
                    Job job = instance.updateKeyValueDevice(keyType, values[i]);
                    if (listOut == null)
                    {
                        jobs[index++] = job;
                    }
                    else
                    {
                        listOut.Add(job);
                    }
                }
                else
                {
                    DatabaseEscape.KeyValueUser keyType = (DatabaseEscape.KeyValueUser)i;
                    Job job = instance.updateKeyValueUser(userID, keyType, values[i]);
                    if (listOut == null)
                    {
                        jobs[index++] = job;
                    }
                    else
                    {
                        listOut.Add(job);
                    }
                }

                // Clearing the mark as each job is built lets a later set on the same key count as
                // a new change.
                changed[i] = 0;
            }

            if (listOut == null)
            {
                jobs[index++] = instance.commit();
            }

            _numChanged = 0;
            return jobs;
        }

        /// <summary>
        /// Reads job.results right after instance.execute returns and copies each matching value
        /// into its slot. Keys without a row keep their previous value, which is null on a new
        /// object.
        /// </summary>
        public void load()
        {
            Job job = new Job();
            if (userID == 0)
            {
                job.statement = "SELECT key, value FROM KeyValueDevice;";
            }
            else
            {
                job.statement = "SELECT key, value FROM KeyValueUser WHERE userID = ?;";
                job.binds = new List<System.Object>(1);
                job.binds.Add(userID);
            }
            job.results = new List<System.Object[]>(max);

            instance.execute(job);

            var iter = job.results.GetEnumerator();
            while (iter.MoveNext())
            {
                System.Object[] arr = iter.Current;

                String sKey = (String)arr[0];
                String sValue = (String)arr[1];

                // Each row's key text is compared with every enum name. For a user row, "koins"
                // matches KeyValueUser.koins at index 3. Rows whose key matches no member are
                // ignored.
                for (int i = 0; i < max; i++)
                {
                    String key;
                    if (userID == 0)
                    {
                        DatabaseEscape.KeyValueDevice keyType = (DatabaseEscape.KeyValueDevice)i;
                        key = keyType.ToString();
                    }
                    else
                    {
                        DatabaseEscape.KeyValueUser keyType = (DatabaseEscape.KeyValueUser)i;
                        key = keyType.ToString();
                    }

                    if (key == sKey)
                    {
                        values[i] = sValue;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ordinal comparer for dictClientConfigs. Equals returns false when either side is null, so
    /// two null strings do not count as equal. The length test is a quick exit before the ordinal
    /// compare.
    /// </summary>
    private class StringEqualityComparer : IEqualityComparer<string>
    {
        public StringEqualityComparer() : base()
        {

        }

        public bool Equals(string s1, string s2)
        {
            if (s1 == null || s2 == null)
            {
                return false;
            }

            if (s1.Length != s2.Length)
            {
                return false;
            }

            return String.CompareOrdinal(s1, s2) == 0;
        }

        public int GetHashCode(string s1)
        {
            return s1.GetHashCode();
        }
    }

    /// <summary>
    /// Reused buffer that Update fills with finished jobs and clears after handling them.
    /// </summary>
    protected List<Job> UpdateHandleList = new List<Job>(10);
    /// <summary>
    /// Set by Awake for the first object and cleared by quitting. The nested SettingSave also goes
    /// through this field.
    /// </summary>
    public static DatabaseEscape instance = null;

    public DatabaseEscape()
        : base()
    {
    }

    /// <summary>
    /// Only the first DatabaseEscape becomes the singleton. Any later one destroys its GameObject
    /// and returns before touching fields. The collections and the database path are set before
    /// dbThread starts, so they exist once threadFunc begins running.
    /// </summary>
    void Awake()
    {
        //Check if instance already exists
        if (instance == null)
        {
            //if not, set instance to this
            instance = this;
            Database._instance = this;
        }
        else
        {
            //If instance already exists and it's not this:
            Destroy(gameObject);
            return;
        }

        dictLocalScores = new Dictionary<KeyValuePair<ThemeInfo.THEME, short>, List<LocalScore>>(25);
        dictOnlineScores = new Dictionary<KeyValuePair<ThemeInfo.THEME, short>, Network.PacketListHighscores.Data>(25);
        dictAccounts = new Dictionary<long, Account>(3);
        listUnlockedLevels = new List<KeyValuePair<ThemeInfo.THEME, short>>(25);
        listUnlockedCharacters = new List<Gval.GLOBALTYPE>(15);
        dictBoostUsesLeft = new Dictionary<int, Dictionary<int, int>>(15);
        dictUnlockedBoosts = new Dictionary<int, List<BoostData>>(15);
        settingsDevice = new SettingSave(0L);
        listCompletedTutorials = new List<TutorialEventAsset.TUTORIALID>(5);
        listUnsentPackets = new List<UnsentPacket>();
        listUnlockedAccessorys = new List<Loc.ID>(DatabaseVersion);
        listGateways = new List<PacketHandlerEscape.GatewayServerInfo>(5);
        listChallengeSets = new List<ResLoad.MapLevelChallengeSet>(15);
        dictGoalCompletionCount = new Dictionary<int, int>(20);
        stringEqualityComp = new StringEqualityComparer();
        dictClientConfigs = new Dictionary<string, ClientConfig>(5, stringEqualityComp);
        dictCompletedClientEvents = new Dictionary<int, long>(DatabaseVersion);

        // The SQLite file lives under Unity's persistentDataPath.
        filepath = Application.persistentDataPath + "/crashingSeason.sqlite";
        db = new SQLite();
        dbThread = new System.Threading.Thread(threadFunc);
        dbThread.Start();
    }

	// Use this for initialization
	void Start ()
    {
    }

    /// <summary>
    /// Seconds since Update last collected finished jobs.
    /// </summary>
    float timeSinceLastCheck;

	// Update is called once per frame
	public void Update ()
    {
        // Update collects finished jobs about once a second, and only while the game state is
        // MAINMENU. Jobs below idMultistageEnd need no follow-up; those below idNamedEnd go to
        // namedJobFinished. Each handled job has done set to 1. The timer keeps growing outside
        // the main menu, so the first menu frame after a longer stay elsewhere handles jobs at
        // once.
        timeSinceLastCheck += Time.deltaTime;
        if (GloFu.gameState == GlobalController.CAMERASETTING.MAINMENU && timeSinceLastCheck >= 1.0f)
        {
            timeSinceLastCheck = 0;

            getFinishedJobs(ref UpdateHandleList);

            int max = UpdateHandleList.Count;
            for (int i = 0; i < max; i++)
            {
                Job job = UpdateHandleList[i];

                if (job.id < idMultistageEnd)
                {
                    //might be used in the future
                }
                else if (job.id < idNamedEnd)
                {
                    namedJobFinished(ref job);
                }

                job.done = 1;
            }

            UpdateHandleList.Clear();
        }
    }

    /// <summary>
    /// Clears both static references so nothing reaches this object through them after quitting.
    /// </summary>
    public override void quitting()
    {
        instance = null;
        Database._instance = null;
    }

    /// <summary>
    /// Switches the cached per-user state to userID. Levels and characters are loaded with execute
    /// first because the loops below read listUnlockedLevels and listUnlockedCharacters. Boosts,
    /// client events, the achievements table and completed tutorials are also run with execute.
    /// Challenge sets, achievement values, level achievements, selected characters, goal counts,
    /// challenges and accessories are queued with executeAsync and applied later by their named_
    /// handlers.
    /// </summary>
    public void selectUser(long userID)
    {
        // A userID of 0 returns before anything changes. Only the five collections cleared below
        // are emptied; accounts, scores, challenge sets and the other caches keep their contents
        // until their own load handlers replace them.
        if (userID == 0)
        {
            return;
        }

        //clear all lists
        this.listUnlockedLevels.Clear();
        this.listUnlockedCharacters.Clear();
        this.dictBoostUsesLeft.Clear();
        this.dictUnlockedBoosts.Clear();
        this.listCompletedTutorials.Clear();

        // When switching to a different user, the previous account is only marked logged out in
        // memory; nothing is written here.
        if (Settings.instance.currentUserID != userID)
        {
            if (Settings.instance.currentAccount.logged_in == true)
            {
                Settings.instance.currentAccount.logged_in = false;
            }
        }

        // An id with no stored account gets a fresh placeholder account whose userID is
        // DummyUserID, not the requested id. settingsUser below still uses the requested id.
        Account account = null;
        if (dictAccounts.TryGetValue(userID, out account))
        {
            Settings.instance.currentAccount = account;
        }
        else
        {
            account = new Account();
            account.name = "您";
            account.userID = DummyUserID;
        }
        Settings.instance.currentAccount = account;

        // Loads this user's key/value settings synchronously, so the Settings.getSettingUser reads
        // further down see them.
        settingsUser = new SettingSave(userID);
        settingsUser.load();

        Job job = loadUnlockedLevels(userID);
        execute(job);

        job = loadUnlockedCharacters(userID);
        execute(job);

        // Levels with costToUnlock of 0 or less are added to the cache if missing, without a
        // database row. The cache is rebuilt from free levels on each selectUser.
        ThemeInfo[] themeInfos = ResLoad.instance.themeInfos;
        for (int i = 0; i < themeInfos.Length; i++)
        {
            ThemeInfo ti = themeInfos[i];
            for (int j = 0; j < ti.levels.Length; j++)
            {
                int levelID = ti.levels[j].levelID;
                if (ti.levels[j].costToUnlock <= 0)
                {
                    if (!instance.listUnlockedLevels.Contains(new KeyValuePair<ThemeInfo.THEME, short>(ti.theme, (short)levelID)))
                    {
                        instance.listUnlockedLevels.Add(new KeyValuePair<ThemeInfo.THEME, short>(ti.theme, (short)levelID));
                    }
                }
            }

            for (int j = 0, k = ti.characters.Length; j < k; j++)
            {
                // Every character of every theme gets its boosts loaded, whether or not it is
                // unlocked.
                CharacterInfoAsset ci = ti.characters[j];

                //load related boosts from database
                loadCharacterBoosts(ci, userID);

                // Characters whose unlock_challengesCompleted is at most the current player level,
                // and which are not yet cached, are unlocked and get an UnlockedCharacters row
                // written at once.
                if(ci.restrictionValues.unlock_challengesCompleted <= ScoreCounter.instance.playerLevel.level && !listUnlockedCharacters.Contains(ci.myType))
                {
                    job = instance.markCharacterlUnlocked(userID, ci.myType);
                    execute(job);
                }
            }
        }

        job = LoadCompletedClientEvents(userID);
        execute(job);

        loadAllGeneralBoosts(userID);

        checkAchievementsTable(userID);

        // Settings values are strings. A missing or unparsable value leaves the TryParse result at
        // 0.
        string value = Settings.getSettingUser(KeyValueUser.koins);
        long koins = 0;
        long.TryParse(value, out koins);
        ScoreCounter.instance.playerCoins = koins;

        value = Settings.getSettingUser(KeyValueUser.energy);
        float energy = 0;
        float.TryParse(value, out energy);
        ScoreCounter.instance.playerEnergy = energy;

        value = Settings.getSettingUser(KeyValueUser.multiplayerEnergy);
        energy = 0;
        float.TryParse(value, out energy);
        ScoreCounter.instance.multiplayerEnergy = energy;

        // energyCheck and multiplayerEnergyCheck hold DateTime tick counts read as UTC.
        // Regeneration is only checked when the value parses, so a missing stamp leaves
        // ScoreCounter's previous date in place.
        value = Settings.getSettingUser(KeyValueUser.energyCheck);
        long timeCheck = 0;
        if (long.TryParse(value, out timeCheck))
        {
            ScoreCounter.instance.dateLastEnergyCheck = new DateTime(timeCheck, DateTimeKind.Utc);
            ScoreCounter.instance.checkEnergyRegen();
        }

        value = Settings.getSettingUser(KeyValueUser.multiplayerEnergyCheck);
        timeCheck = 0;
        if (long.TryParse(value, out timeCheck))
        {
            ScoreCounter.instance.multiplayerEnergy_lastCheck = new DateTime(timeCheck, DateTimeKind.Utc);
            ScoreCounter.instance.multiplayerEnergy_checkRegen();
        }

        // Stores the realtime clock at load, the reference point for later energy checks.
        ScoreCounter.instance.energy_realtimeLastCheck = Time.realtimeSinceStartup;

        ScoreCounter.instance.playerMedalsRanking = 0;

        value = Settings.getSettingUser(KeyValueUser.numPlays);
        int numPlays = 0;
        int.TryParse(value, out numPlays);
        ScoreCounter.instance.numPlays = numPlays;

        value = Settings.getSettingUser(KeyValueUser.playsOnLevel);
        numPlays = 0;
        int.TryParse(value, out numPlays);
        ScoreCounter.instance.numPlaysOnLevel = numPlays;

        value = Settings.getSettingUser(KeyValueUser.diamonds);
        int diamonds = 0;
        int.TryParse(value, out diamonds);
        ScoreCounter.instance.playerDiamonds = diamonds;

        // A stored boost id of 0 means none is selected. A known id whose boost is not unlocked
        // clears both the current boost and the setting. An id that generalBoostInfo does not know
        // leaves currentGeneralBoost as it was.
        int generalBoostID = 0;
        value = Settings.getSettingUser(KeyValueUser.selectedGeneralBoost);
        if (!int.TryParse(value, out generalBoostID))
        {
            generalBoostID = 0;
        }

        if (generalBoostID != 0)
        {
            Gval.GLOBALTYPE type = (Gval.GLOBALTYPE)generalBoostID;
            int index = ResLoad.instance.generalBoostInfo.globalTypeToIndex(type);
            if (index >= 0)
            {
                GlobalController.currentGeneralBoost = ResLoad.instance.generalBoostInfo.boosts[index];
                if (GlobalController.currentGeneralBoost.unlocked == false)
                {
                    GlobalController.currentGeneralBoost = null;
                    Settings.setSettingUser(DatabaseEscape.KeyValueUser.selectedGeneralBoost, "0");
                }
            }
        }

        // The stored camera angle is cast straight to the enum; a missing value gives member 0.
        value = Settings.getSettingUser(KeyValueUser.cameraAngle);
        int camAngle = 0;
        int.TryParse(value, out camAngle);
        GlobalController.cameraViewSetting = (GlobalController.CAMERAVIEWSETTING)camAngle;

        // These loads only fill caches that nothing later in this method reads, so they are queued
        // and applied when Update hands their results to the named_ handlers.
        job = LoadChallengeSets(userID);
        executeAsync(job);

        job = loadAchievementValues(userID);
        executeAsync(job);

        job = loadLevelAchievements(userID);
        executeAsync(job);

        job = LoadSelectedCharacters(userID);
        executeAsync(job);

        job = LoadGoalCompletionCounts(userID);
        executeAsync(job);

        job = LoadChallenges(userID);
        executeAsync(job);
        
        // Completed tutorials are loaded with execute, unlike the queued loads around them.
        job = loadCompletedTutorials(userID);
        execute(job);

        job = LoadUnlockedAccessorys(userID);
        executeAsync(job);
    }

    /// <summary>
    /// Name lookup order: first the stored account for id. Then the current account's name if it is
    /// a real account, meaning not 0 and not DummyUserID. Otherwise the fixed placeholder name that
    /// selectUser also gives new placeholder accounts. The second step ignores id, so any unknown
    /// id gets the current account's name.
    /// </summary>
    public string accountIdToName(long id)
    {
        Account account;
        if (dictAccounts.TryGetValue(id, out account))
        {
            return account.name;
        }

        if (Settings.instance.currentAccount != null && Settings.instance.currentAccount.userID != 0 && Settings.instance.currentAccount.userID != DummyUserID)
        {
            return Settings.instance.currentAccount.name;
        }

        return "您";
    }

    /// <summary>
    /// Sorts in place by pingMS, lowest first, using comparisonDelegate.
    /// </summary>
    public void sortGatewayListBasedOnPing()
    {
        listGateways.Sort(comparisonDelegate);
    }

    /// <summary>
    /// Returns -1, 0 or 1 on pingMS. Pings of 40 and 25 give 1, so the 25 ms gateway sorts first.
    /// List.Sort is not stable, so gateways with equal ping may swap places.
    /// </summary>
    int comparisonDelegate(PacketHandlerEscape.GatewayServerInfo gw1, PacketHandlerEscape.GatewayServerInfo gw2)
    {
        //sort the gateways by ping in ascending order
        if (gw1.pingMS < gw2.pingMS)
        {
            return -1;
        }
        else if (gw1.pingMS == gw2.pingMS)
        {
            return 0;
        }

        return 1;
    }

    /// <summary>
    /// Name pieces for getRandomNick. The first array holds vowels, some listed twice, which makes
    /// them more likely to be drawn. The second holds consonants, some doubled or two letters long.
    /// </summary>
    string[] valoaRandom1 = { "a", "e", "i", "o", "u", "aa", "ee" , "ii" , "oo" , "a", "e", "i", "o", "u"  };
    string[] valoaRandom2 = { "j", "k", "kk", "l", "ll", "n", "m", "t", "tt", "v", "p", "pp", "r", "s", "ss", "st" };

    /// <summary>
    /// Builds a name from id alone, because System.Random is seeded with it, so one id gives the
    /// same nick under the same Random implementation. The name starts with either a single-letter
    /// consonant plus a vowel or a vowel plus any consonant piece. Vowel+consonant pairs follow;
    /// from index numPairs-1 on, steps add a vowel only, and the loop runs until numPairs steps are
    /// done and the name has at least 4 characters.
    /// </summary>
    private string getRandomNick(short id)
    {
        System.Random rand = new System.Random(id);

        // Next's upper bound is exclusive, so numPairs is 1 or 2, and abba below is 0 or 1.
        int numPairs = rand.Next(1, 3);

        string retVal = string.Empty;

        int abba = rand.Next(0, 2);
        if (abba == 1)
        {
            //add one character before to the name
            string[] set2 = valoaRandom2;
            string[] set1 = valoaRandom1;
            string one;
            // Redraws until a one-letter entry comes up, so pieces such as "kk" or "st" never open
            // the name.
            do
            {
                one = set2[rand.Next(0, set2.Length)];
            }
            while (one.Length != 1);
            string two = set1[rand.Next(0, set1.Length)];
            retVal += one + two;
        }
        else
        {
            string[] set1 = valoaRandom1;
            string[] set2 = valoaRandom2;
            string a = set1[rand.Next(0, set1.Length)];
            string b = set2[rand.Next(0, set2.Length)];

            retVal += a + b;
        }

        // Example with numPairs 1 and the start "ak": at i=0, i >= numPairs - 1, so only a vowel
        // is added, giving e.g. "ake" with 3 characters. i=1 adds another vowel, e.g. "akeu", and
        // the loop stops at length 4.
        for (int i = 0; (i < numPairs || retVal.Length < 4); i++)
        {
            string[] set1 = valoaRandom1;
            string[] set2 = valoaRandom2;
            string one = set1[rand.Next(0, set1.Length)];
            string two;
            if(i >= numPairs - 1)
            {
                two = string.Empty;
            }
            else
            {
                two = set2[rand.Next(0, set2.Length)];
            }
            retVal += one + two;
        }

        return retVal;
    }

    /// <summary>
    /// Returns 0 for a challenge type with no cached count. updateChallengeCompletionCount reads
    /// that 0 as "no row yet".
    /// </summary>
    public int getGoalCompletionCount(Gval.CHALLENGETYPE ctype)
    {
        int key = (int)ctype;

        int retVal;
        if (!dictGoalCompletionCount.TryGetValue(key, out retVal))
        {
            retVal = 0;
        }

        return retVal;
    }

    /// <summary>
    /// Returns null when no config with this name is cached.
    /// </summary>
    public ClientConfig getConfig(string name)
    {
        ClientConfig retVal = null;
        if (!dictClientConfigs.TryGetValue(name, out retVal))
        {
            retVal = null;
        }

        return retVal;
    }

    /// <summary>
    /// First step of a two-step sync: sets existsOnServer to 0 on every cached config and returns
    /// how many configs there are. Configs still at 0 when removeClientConfigsNotMarked runs are
    /// deleted, so those to keep must get a nonzero flag in between.
    /// </summary>
    public int markClientConfigsRemoval()
    {
        int retVal = 0;
        var iter = dictClientConfigs.GetEnumerator();
        while (iter.MoveNext())
        {
            retVal++;
            iter.Current.Value.existsOnServer = 0;
        }

        return retVal;
    }

    /// <summary>
    /// Deletes the rows, by rowid, of configs whose flag is still 0. With outJobs the deletes are
    /// only appended for the caller to run; with null each one is queued with executeAsync. Either
    /// way the dictionary entries are removed at once.
    /// </summary>
    public void removeClientConfigsNotMarked(List<Job> outJobs)
    {
        List<string> removeKeys = new List<string>();

        var iter = dictClientConfigs.GetEnumerator();
        while(iter.MoveNext())
        {
            ClientConfig cc = iter.Current.Value;
            if(cc.existsOnServer != 0)
            {
                continue;
            }

            Job job = new Job();
            job.statement = "DELETE FROM ClientConfig WHERE rowid = ?;";
            job.binds = new List<System.Object>(1);
            job.binds.Add(cc.rowid);

            removeKeys.Add(cc.name);

            if (outJobs != null)
            {
                outJobs.Add(job);
            }
            else
            {
                executeAsync(job);
            }
        }

        // Removal waits until after the loop because changing a Dictionary while enumerating it
        // throws.
        for(int i = 0, count = removeKeys.Count; i < count; i++)
        {
            dictClientConfigs.Remove(removeKeys[i]);
        }
    }

    /// <summary>
    /// Updates dictOnlineScores at once and returns a multistage job whose binds hold only theme
    /// and level. When the job runs, multistage_AddOnlineScores appends the per-score binds and
    /// does the delete and the inserts.
    /// </summary>
    public Job addOnlineScores(Network.PacketListHighscores.Data data)
    {
        Job job = new Job();
        job.id = (int)EJobID.AddOnlineScores;
        job.customData = data;

        job.binds = new List<System.Object>(7);
        job.binds.Add((int)data.themeID);
        job.binds.Add((int)data.levelID);

        KeyValuePair<ThemeInfo.THEME, short> key = new KeyValuePair<ThemeInfo.THEME, short>((ThemeInfo.THEME)data.themeID, data.levelID);
        dictOnlineScores.Remove(key);
        dictOnlineScores.Add(key, data);

        return job;
    }

    /// <summary>
    /// Returns an INSERT job and at the same time places the score into the cached list for its
    /// (theme, level), keeping it in descending order. A (theme, level) without a list gets a new
    /// one holding just this score.
    /// </summary>
    public Job addLocalScore(ThemeInfo.THEME theme, int levelID, int characterID, float score, float time, float kills, long userID)
    {
        Job job = new Job();

        job.binds = new List<System.Object>(7);

        job.binds.Add((int)theme);
        job.binds.Add(levelID);
        job.binds.Add(characterID);
        job.binds.Add(score);
        job.binds.Add(time);
        job.binds.Add(kills);
        job.binds.Add(userID);

        job.statement = "INSERT INTO LocalScores (themeID, levelID, characterID, score, time, kills, userID) VALUES (?,?,?,?,?,?,?);";

        KeyValuePair<ThemeInfo.THEME, short> key = new KeyValuePair<ThemeInfo.THEME, short>(theme, (short)levelID);
        List<LocalScore> list;

        LocalScore ls;
        ls = new LocalScore();
        ls.themeID = (short)theme;
        ls.levelID = (short)levelID;
        ls.characterID = (short)characterID;
        ls.score = score;
        ls.time = time;
        ls.kills = kills;
        ls.userID = userID;

        lock (dictLocalScores)
        {
            if (!this.dictLocalScores.TryGetValue(key, out list))
            {
                list = new List<LocalScore>(1);
                list.Add(ls);

                this.dictLocalScores.Add(key, list);
            }
            else
            {
                // The new score goes before the first entry it strictly beats: [50, 30, 10] plus
                // 40 gives [50, 40, 30, 10], and a tie with 30 would go after it. When nothing was
                // inserted the count is unchanged, and the score is appended at the end.
                int max = list.Count;
                for (int i = 0; i < max; i++)
                {
                    if (score > list[i].score)
                    {
                        list.Insert(i, ls);
                        break;
                    }
                }

                if (max == list.Count)
                {
                    list.Add(ls);
                }
            }
        }

        return job;
    }

    /// <summary>
    /// Stores the packet with a checksum of its bytes, so named_LoadUnsentPackets can drop rows
    /// whose data no longer matches. The current UTC tick count is both the cached stamp and the
    /// key that deleteUnsendPacket uses.
    /// </summary>
    public Job addUnsentPacket(byte[] data)
    {
        Int64 ticks = System.DateTime.UtcNow.Ticks;
        Job job = new Job();
        job.binds = new List<System.Object>(3);
        job.binds.Add(ticks);
        job.binds.Add(data);
        string sChecksum = DataUtils.base64Hashed(data);
        job.binds.Add(sChecksum);
        job.statement = "INSERT INTO UnsendPackets (ticks, packet, checksum) VALUES (?, ?, ?);";

        UnsentPacket ups = new UnsentPacket();
        ups.ticks = ticks;
        ups.data = data;
        listUnsentPackets.Add(ups);

        return job;
    }

    /// <summary>
    /// Removes every cached packet with these ticks, walking backwards so RemoveAt does not skip
    /// the entry after a removed one. The job likewise deletes all matching rows.
    /// </summary>
    public Job deleteUnsendPacket(long ticks)
    {
        Job job = new Job();

        job.binds = new List<System.Object>(1);
        job.binds.Add(ticks);

        job.statement = "DELETE FROM UnsendPackets WHERE ticks = ?;";

        int count = listUnsentPackets.Count;
        for(int i = count - 1; i >= 0; i--)
        {
            if(listUnsentPackets[i].ticks == ticks)
            {
                listUnsentPackets.RemoveAt(i);
            }
        }

        return job;
    }

    /// <summary>
    /// Only builds the INSERT and changes no cache. In memory, completion lives on the
    /// CharacterInfoAsset challenges, which named_LoadChallenges sets.
    /// </summary>
    public Job markChallengeDone(long userID, ThemeInfo.THEME theme, int levelID, int characterID, short challengeID)
    {
        Job job = new Job();

        job.binds = new List<System.Object>(5);
        job.binds.Add(userID);
        job.binds.Add((int)theme);
        job.binds.Add(levelID);
        job.binds.Add(characterID);
        job.binds.Add((int)challengeID);

        job.statement = "INSERT INTO CompletedChallenges (userID, themeID, levelID, characterID, challengeID) VALUES (?,?,?,?,?);";
        return job;
    }

    /// <summary>
    /// Appends to listUnlockedLevels without checking for an existing entry. The level id is
    /// narrowed to short for the cache key.
    /// </summary>
    public Job markLevelUnlocked(long userID, ThemeInfo.THEME theme, int levelID)
    {
        Job job = new Job();

        job.binds = new List<System.Object>(3);
        job.binds.Add(userID);
        job.binds.Add((int)theme);
        job.binds.Add(levelID);

        job.statement = "INSERT INTO UnlockedLevels (userID, themeID, levelID) VALUES (?,?,?);";

        listUnlockedLevels.Add(new KeyValuePair<ThemeInfo.THEME, short>(theme, (short)levelID));
        return job;
    }

    public Job markCharacterlUnlocked(long userID, Gval.GLOBALTYPE character)
    {
        return markCharacterlUnlocked(userID, character, 0);
    }

    /// <summary>
    /// levelIndex is stored in the level column, and the two-argument overload passes 0. The
    /// character is appended to the cache without a duplicate check.
    /// </summary>
    public Job markCharacterlUnlocked(long userID, Gval.GLOBALTYPE character, int levelIndex)
    {
        Job job = new Job();

        job.binds = new List<System.Object>(2);
        job.binds.Add(userID);
        job.binds.Add((int)character);
        job.binds.Add(levelIndex);

        job.statement = "INSERT INTO UnlockedCharacters (userID, characterID, level) VALUES (?,?,?);";

        listUnlockedCharacters.Add(character);

        return job;
    }

    public Job markTutorialCompleted(long userID, TutorialEventAsset.TUTORIALID id)
    {
        Job job = new Job();

        job.binds = new List<System.Object>(2);
        job.binds.Add(userID);
        job.binds.Add((int)id);
        job.statement = "INSERT INTO CompletedTutorials (userID, tutorialType) VALUES (?,?);";

        listCompletedTutorials.Add(id);
        return job;
    }

    /// <summary>
    /// Removes the id from the cache as many times as it appears, at most 100 times, matching the
    /// DELETE, which removes every matching row.
    /// </summary>
    public Job markTutorialNotCompleted(long userID, TutorialEventAsset.TUTORIALID id)
    {
        Job job = new Job();

        job.binds = new List<System.Object>(2);
        job.binds.Add(userID);
        job.binds.Add((int)id);
        job.statement = "DELETE FROM CompletedTutorials WHERE userID = ? AND tutorialType = ?;";

        int remaingingCnt = 100;
        while(listCompletedTutorials.Contains(id))
        {
            listCompletedTutorials.Remove(id);
            remaingingCnt--;
            if(remaingingCnt <= 0)
            {
                break;
            }
        }
        return job;
    }

    public Job markAccessoryUnlocked(long userID, Loc.ID id)
    {
        return markAccessoryUnlocked(userID, id, false);
    }

    /// <summary>
    /// A new id gets an INSERT and is cached. An id already unlocked gets a statement that selects
    /// nothing, since WHERE 0 is false, so callers always receive a runnable job and no second row
    /// is written. With callAsyncJob the job is also queued here.
    /// </summary>
    public Job markAccessoryUnlocked(long userID, Loc.ID id, bool callAsyncJob)
    {
        Job job = new Job();

        if(!listUnlockedAccessorys.Contains(id))
        {
            job.binds = new List<System.Object>(2);
            job.binds.Add(userID);
            job.binds.Add((int)id);
            job.statement = "INSERT INTO Accessorys (userID, accessoryID) VALUES (?, ?);";
            listUnlockedAccessorys.Add(id);
        }
        else
        {
            job.results = new List<System.Object[]>(1);
            job.statement = "SELECT 0 WHERE 0;";
        }

        if(callAsyncJob)
        {
            instance.executeAsync(job);
        }
        return job;
    }

    /// <summary>
    /// Upsert through the multistage path. The job has no statement, only its id and the binds
    /// (userID, characterID, boostID, uses), which multistage_UpdateBoostUsesLeft reads by
    /// position. The cache entry is replaced at once.
    /// </summary>
    public Job updateBoostUsesLeft(long userID, Int32 characterID, Gval.GLOBALTYPE boostID, int uses)
    {
        Job job = new Job();
        job.id = (int) EJobID.UpdateBoostUsesLeft;

        job.binds = new List<System.Object>(4);
        job.binds.Add(userID);
        job.binds.Add(characterID);
        job.binds.Add((int)boostID);
        job.binds.Add(uses);
        
        job.results = new List<System.Object[]>(1); //we just want to check if we update or insert, thus 1 result max

        System.Collections.Generic.Dictionary<int, int> dictBoostUsesLeft_charSpecific;
        if (!this.dictBoostUsesLeft.TryGetValue(characterID, out dictBoostUsesLeft_charSpecific))
        {
            dictBoostUsesLeft_charSpecific = new Dictionary<int, int>(1);
            this.dictBoostUsesLeft.Add(characterID, dictBoostUsesLeft_charSpecific);
        }
        else
        {
            dictBoostUsesLeft_charSpecific.Remove((int)boostID);
        }

        dictBoostUsesLeft_charSpecific.Add((int)boostID, uses);

        return job;
    }

    /// <summary>
    /// Plain UPDATE with the same binds; the numbered parameters let uses be bound last while it
    /// appears first in the SQL. Unlike updateBoostUsesLeft it writes nothing when no row exists
    /// yet, although the cache is still updated.
    /// </summary>
    public Job setBoostUsesLeft(long userID, Int32 characterID, Gval.GLOBALTYPE boostID, int uses)
    {
        Job job = new Job();

        job.binds = new List<System.Object>(4);
        job.binds.Add(userID);
        job.binds.Add(characterID);
        job.binds.Add((int)boostID);
        job.binds.Add(uses);
        job.statement = "UPDATE BoostUsesLeft SET uses = ?4 WHERE userID = ?1 AND characterID = ?2 AND boostID = ?3;";

        System.Collections.Generic.Dictionary<int, int> dictBoostUsesLeft_charSpecific;
        if (!this.dictBoostUsesLeft.TryGetValue(characterID, out dictBoostUsesLeft_charSpecific))
        {
            dictBoostUsesLeft_charSpecific = new Dictionary<int, int>(1);
            this.dictBoostUsesLeft.Add(characterID, dictBoostUsesLeft_charSpecific);
        }
        else
        {
            dictBoostUsesLeft_charSpecific.Remove((int)boostID);
        }

        dictBoostUsesLeft_charSpecific.Add((int)boostID, uses);

        return job;
    }

    /// <summary>
    /// Multistage upsert for UnlockedBoosts with the binds (userID, characterID, boostID, level).
    /// In the cache, any BoostData with the same id is removed before the new one is added, so each
    /// boost appears once per character.
    /// </summary>
    public Job updateBoostUnlocked(long userID, Int32 characterID, Gval.GLOBALTYPE id, int level)
    {
        Job job = new Job();
        job.id = (int) EJobID.UpdateBoostUnlocked;

        job.binds = new List<System.Object>(4);
        job.binds.Add(userID);
        job.binds.Add(characterID);
        job.binds.Add((int)id);
        job.binds.Add(level);

        job.results = new List<System.Object[]>(1);

        List<BoostData> listBoostDatas;
        if(!this.dictUnlockedBoosts.TryGetValue(characterID, out listBoostDatas))
        {
            listBoostDatas = new List<BoostData>(1);
            this.dictUnlockedBoosts.Add(characterID, listBoostDatas);
        }
        else
        {
            int max = listBoostDatas.Count;
            for (int i = max - 1; i >= 0; i--)
            {
                if (listBoostDatas[i].id == id)
                {
                    listBoostDatas.RemoveAt(i);
                }
            }
        }

        listBoostDatas.Add(new BoostData(id, level));

        return job;
    }

    /// <summary>
    /// Caches the account, replacing one with the same id, and asks MainMenu to make sure the
    /// user's key/value rows exist. It returns the account INSERT, followed, when saveProgress is
    /// set, by jobs that copy the cached progress to userID. The returned jobs are not run here.
    /// </summary>
    public List<Job> addAccount(long userID, Account account, bool saveProgress)
    {
        List<Job> listJobs = new List<Job>(DatabaseVersion);

        Job job = new Job();
        job.statement = "INSERT INTO Accounts (userID, name, loginToken, extra) VALUES (?, ?, ?, ?);";
        job.binds = new List<System.Object>(4);
        job.binds.Add(userID);
        job.binds.Add(account.name);
        job.binds.Add(account.loginToken);
        job.binds.Add(account.extra);

        if (dictAccounts.ContainsKey(userID))
        {
            dictAccounts.Remove(userID);
        }
        dictAccounts.Add(userID, account);

        MainMenu.instance.makeSureKeyValuesExistUser(userID, saveProgress);

        listJobs.Add(job);

        if(saveProgress)
        {
            copyProgressToNewAccount(userID, ref listJobs);
        }

        return listJobs;
    }

    /// <summary>
    /// Each cache is swapped for an empty one before its old contents are replayed through the mark
    /// and update methods. Those methods both re-add the entries to the new cache and produce
    /// INSERT or upsert jobs under the new userID. Without the swap they would append to the
    /// collection being copied and duplicate every entry.
    /// </summary>
    void copyProgressToNewAccount(long userID, ref List<Job> listJobs)
    {
        List<KeyValuePair<ThemeInfo.THEME, short>> oldLevels = listUnlockedLevels;
        listUnlockedLevels = new List<KeyValuePair<ThemeInfo.THEME, short>>(25);
        for(int i = 0, count = oldLevels.Count; i < count; i++)
        {
            KeyValuePair<ThemeInfo.THEME, short> level = oldLevels[i];
            Job job = markLevelUnlocked(userID, level.Key, level.Value);
            listJobs.Add(job);
        }

        List<GLOBALTYPE> oldCharacters = listUnlockedCharacters;
        listUnlockedCharacters = new List<GLOBALTYPE>(15);
        for(int i = 0, count = oldCharacters.Count; i < count; i++)
        {
            GLOBALTYPE character = oldCharacters[i];
            // A character's current level index comes from its asset, with 0 when no asset is
            // found.
            CharacterInfoAsset cia = ResLoad.instance.findCharacterInfoAsset_all(character);
            int levelIndex = 0;
            if (cia != null)
            {
                levelIndex = cia.currLevelIndex;
            }
            Job job = markCharacterlUnlocked(userID, character, levelIndex);
            listJobs.Add(job);
        }

        Dictionary<int, Dictionary<int, int>> oldBoostUsesLeft = dictBoostUsesLeft;
        dictBoostUsesLeft = new Dictionary<int, Dictionary<int, int>>(15);
        var iterBoostUsesLeft = oldBoostUsesLeft.GetEnumerator();
        while(iterBoostUsesLeft.MoveNext())
        {
            var kvpBUL = iterBoostUsesLeft.Current;
            int key1 = kvpBUL.Key;
            Dictionary<int, int> dictLeft = kvpBUL.Value;
            var iterLeft = dictLeft.GetEnumerator();
            while(iterLeft.MoveNext())
            {
                KeyValuePair<int, int> kvpLeft = iterLeft.Current;

                Gval.GLOBALTYPE boostKey = (Gval.GLOBALTYPE)kvpLeft.Key;
                int value = kvpLeft.Value;
                Job job = updateBoostUsesLeft(userID, key1, boostKey, value);
                listJobs.Add(job);
            }
        }

        var oldUnlockedBoosts = dictUnlockedBoosts;
        dictUnlockedBoosts = new Dictionary<int, List<BoostData>>(15);
        var iterUnlockedBoosts = oldUnlockedBoosts.GetEnumerator();
        while(iterUnlockedBoosts.MoveNext())
        {
            KeyValuePair<int, List<BoostData>> kvp = iterUnlockedBoosts.Current;
            int key1 = kvp.Key;
            List<BoostData> listBoostDatas = kvp.Value;

            for(int i = 0, count = listBoostDatas.Count; i < count; i++)
            {
                BoostData bd = listBoostDatas[i];
                Job job = updateBoostUnlocked(userID, key1, bd.id, bd.level);
                listJobs.Add(job);
            }
        }

        List<TutorialEventAsset.TUTORIALID> oldCompletedTutorials = listCompletedTutorials;
        listCompletedTutorials = new List<TutorialEventAsset.TUTORIALID>(5);
        for(int i = 0, count = oldCompletedTutorials.Count; i < count; i++)
        {
            TutorialEventAsset.TUTORIALID id = oldCompletedTutorials[i];
            Job job = markTutorialCompleted(userID, id);
            listJobs.Add(job);
        }

        // The target user's existing challenge sets are deleted first, so the INSERTs below do not
        // add to old rows. Because listChallengeSets is empty at that point, updateChallengeSet
        // keeps update=false and builds INSERTs.
        Job deleteJob = new Job();
        deleteJob.statement = "DELETE FROM ChallengeSets WHERE userID = ?;";
        deleteJob.binds = new List<System.Object>(1);
        deleteJob.binds.Add(userID);
        listJobs.Add(deleteJob);

        //challenge sets
        List<ResLoad.MapLevelChallengeSet> oldChallengeSets = listChallengeSets;
        listChallengeSets = new List<ResLoad.MapLevelChallengeSet>(15);
        for(int i = 0, count = oldChallengeSets.Count; i < count; i++)
        {
            ResLoad.MapLevelChallengeSet mlcs = oldChallengeSets[i];
            Job job = updateChallengeSet(userID, mlcs, false);
            listJobs.Add(job);
        }
    }

    /// <summary>
    /// Replaces a null or empty facebookId, googlePlayId or extra with String.Empty on the passed
    /// account itself before binding; name and loginToken are bound as they are. dictAccounts is
    /// not touched.
    /// </summary>
    public Job updateAccount(long userID, Account account)
    {
        Job job = new Job();
        job.statement = "UPDATE Accounts SET name = ?, loginToken = ?, facebookId = ?, googlePlayId = ?, extra = ? WHERE userID = ?;";
        job.binds = new List<System.Object>(6);
        if (String.IsNullOrEmpty(account.facebookId))
        {
            account.facebookId = String.Empty;
        }
        if (String.IsNullOrEmpty(account.googlePlayId))
        {
            account.googlePlayId = String.Empty;
        }
        if (String.IsNullOrEmpty(account.extra))
        {
            account.extra = String.Empty;
        }

        job.binds.Add(account.name);
        job.binds.Add(account.loginToken);
        job.binds.Add(account.facebookId);
        job.binds.Add(account.googlePlayId);
        job.binds.Add(account.extra);
        job.binds.Add(userID);

        return job;
    }

    /// <summary>
    /// Removes the account from the cache at once; the row goes when the returned job runs.
    /// </summary>
    public Job forgetAccount(long userID)
    {
        dictAccounts.Remove(userID);

        Job job = new Job();
        job.statement = "DELETE FROM Accounts WHERE userID = ?;";
        job.binds = new List<System.Object>(1);
        job.binds.Add(userID);

        return job;
    }

    /// <summary>
    /// Reads the existing keys synchronously, then, in one transaction, inserts each pair of list
    /// whose key has no row. Existing keys keep their stored values. This matters because
    /// updateKeyValueDevice only UPDATEs and does nothing for a key without a row.
    /// </summary>
    public void makeSureKeyValuesDeviceExist(List<KeyValuePair<String, String>> list)
    {
        Job job = new Job();
        job.statement = "SELECT key FROM KeyValueDevice;";
        job.results = new List<object[]>((int)KeyValueDevice.NUM_KEYVAL_DEV);

        instance.execute(job);

        List<Job> listJobs = new List<Job>(5);
        listJobs.Add(instance.begin());

        int numKeys = list.Count;
        int numResults = job.results.Count;
        for (int i = 0; i < numKeys; i++)
        {
            bool found = false;
            for (int j = 0; j < numResults; j++)
            {
                string key = (string)job.results[j][0];
                if (list[i].Key == key)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                Job job2 = instance.addKeyValueDevice(list[i].Key, list[i].Value);
                listJobs.Add(job2);
            }
        }

        listJobs.Add(instance.commit());

        instance.execute(listJobs.ToArray());
    }

    /// <summary>
    /// Same as the device version, limited to userID's rows. SettingSave.saveChanged for that user
    /// depends on these rows existing.
    /// </summary>
    public void makeSureKeyValuesUserExist(List<KeyValuePair<String, String>> list, long userID)
    {
        Job job = new Job();
        job.statement = "SELECT key FROM KeyValueUser WHERE userID = ?;";
        job.results = new List<object[]>((int)KeyValueUser.NUM_KEYVAL_USER);
        job.binds = new List<System.Object>(1);
        job.binds.Add(userID);

        instance.execute(job);

        List<Job> listJobs = new List<Job>(5);
        listJobs.Add(instance.begin());

        int numKeys = list.Count;
        int numResults = job.results.Count;
        for (int i = 0; i < numKeys; i++)
        {
            bool found = false;
            for (int j = 0; j < numResults; j++)
            {
                string key = (string)job.results[j][0];
                if (list[i].Key == key)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                Job job2 = instance.addKeyValueUser(userID, list[i].Key, list[i].Value);
                listJobs.Add(job2);
            }
        }

        listJobs.Add(instance.commit());

        instance.execute(listJobs.ToArray());
    }

    /// <summary>
    /// The key is bound as the enum name, the same text that SettingSave.load compares against. ?1
    /// and ?2 let key be bound first although value comes first in the SQL.
    /// </summary>
    public Job updateKeyValueDevice(KeyValueDevice key, string value)
    {
        Job job = new Job();

        job.binds = new List<System.Object>(2);
        job.binds.Add(key.ToString());
        job.binds.Add(value);

        job.statement = "UPDATE KeyValueDevice SET value = ?2 WHERE key = ?1;";

        return job;
    }

    /// <summary>
    /// Binds userID, key name and value, matched by number to the WHERE and SET parts.
    /// </summary>
    public Job updateKeyValueUser(long userID, KeyValueUser key, string value)
    {
        Job job = new Job();

        job.binds = new List<System.Object>(3);
        job.binds.Add(userID);
        job.binds.Add(key.ToString());
        job.binds.Add(value);

        job.statement = "UPDATE KeyValueUser SET value = ?3 WHERE userID = ?1 AND key = ?2;";

        return job;
    }

    /// <summary>
    /// Inserts one device key; only makeSureKeyValuesDeviceExist calls it, after checking that the
    /// key has no row.
    /// </summary>
    private Job addKeyValueDevice(string key, string value)
    {
        Job job = new Job();

        job.binds = new List<System.Object>(2);
        job.binds.Add(key);
        job.binds.Add(value);

        job.statement = "INSERT INTO KeyValueDevice (key, value) VALUES (?1, ?2);";
        return job;
    }

    /// <summary>
    /// Inserts one user key for userID; called from makeSureKeyValuesUserExist for missing keys.
    /// </summary>
    private Job addKeyValueUser(long userID, string key, string value)
    {
        Job job = new Job();

        job.binds = new List<System.Object>(3);
        job.binds.Add(userID);
        job.binds.Add(key);
        job.binds.Add(value);

        job.statement = "INSERT INTO KeyValueUser (userID, key, value) VALUES (?1, ?2, ?3);";
        return job;
    }

    /// <summary>
    /// UPDATE only, so it relies on the row that checkAchievementsTable inserts for every
    /// achievement id during selectUser.
    /// </summary>
    public Job updateAchievement_fast(long userID, int achievementID, float value)
    {
        Job job = new Job();

        job.binds = new List<System.Object>(3);
        job.binds.Add(userID);
        job.binds.Add(achievementID);
        job.binds.Add(value);
        job.statement = "UPDATE Achievements SET value = ?3 WHERE userID = ?1 AND achievementID = ?2;";

        return job;
    }

    /// <summary>
    /// update chooses UPDATE for an existing row or INSERT for a new one. The INSERT uses plain ?
    /// marks, which take the binds in order: userID, achievementID, value.
    /// </summary>
    public Job updateLevelAchievement(long userID, short achievementID, float value, bool update)
    {
        Job job = new Job();

        job.binds = new List<System.Object>(3);
        job.binds.Add(userID);
        job.binds.Add((int)achievementID);
        job.binds.Add(value);

        if (update)
        {
            job.statement = "UPDATE LevelAchievements SET value = ?3 WHERE userID = ?1 AND achievementID = ?2;";
        }
        else
        {
            job.statement = "INSERT INTO LevelAchievements (userID, achievementID, value) VALUES(?, ?, ?);";
        }

        return job;
    }

    /// <summary>
    /// Sets the claimed column added in schema version 3; like updateAchievement_fast it needs an
    /// existing row.
    /// </summary>
    public Job updateAchievementClaimed(long userID, short achievementID, int claimed)
    {
        Job job = new Job();

        job.binds = new List<System.Object>(3);
        job.binds.Add(userID);
        job.binds.Add((int)achievementID);
        job.binds.Add(claimed);
        job.statement = "UPDATE Achievements SET claimed = ?3 WHERE userID = ?1 AND achievementID = ?2;";

        
        return job;
    }

    /// <summary>
    /// Rewrites the whole Gateways table from listGateways in one queued transaction of count + 3
    /// jobs: BEGIN, DELETE, one INSERT per gateway, COMMIT. Four gateways give 7 jobs. Ping is not
    /// stored, so named_LoadGateways starts every gateway at 0.
    /// </summary>
    public void saveGatewaysAsync()
    {
        int max = listGateways.Count;
        int numJobs = max + 3;
        int index = 0;
        Job[] jobs = new Job[numJobs];

        jobs[index++] = instance.begin();

        Job deleteJob = new Job();
        deleteJob.statement = "DELETE FROM Gateways;";
        jobs[index++] = deleteJob;

        for (int i = 0; i < max; i++)
        {
            PacketHandlerEscape.GatewayServerInfo gs = listGateways[i];
            Job job = new Job();
            job.statement = "INSERT INTO Gateways (ip, port, version, ipv6) VALUES (?, ?, ?, ?);";
            job.binds = new List<object>(4);
            job.binds.Add(gs.ip);
            job.binds.Add((int)gs.port);
            job.binds.Add((int)gs.version);
            job.binds.Add(gs.ipv6);
            jobs[index++] = job;
        }

        jobs[index++] = instance.commit();

        instance.executeAsync(jobs);
    }

    /// <summary>
    /// Replaces the cached set for the same (themeId, levelId) and writes it. A cached entry for
    /// the pair forces an UPDATE even when update is false, so the caller's flag only decides for
    /// pairs that are not cached. The challenge list is stored as the string from
    /// serialize_challengeSet.
    /// </summary>
    public Job updateChallengeSet(long userID, ResLoad.MapLevelChallengeSet mlcs, bool update)
    {
        int cnt = listChallengeSets.Count;
        for (int i = cnt - 1; i >= 0; i--)
        {
            ResLoad.MapLevelChallengeSet old = listChallengeSets[i];
            if(old.themeId == mlcs.themeId && old.levelId == mlcs.levelId)
            {
                listChallengeSets.RemoveAt(i);
                if (!update)
                {
                    update = true;
                }
            }
        }

        Job job = new Job();

        if (update)
        {
            job.statement = "UPDATE ChallengeSets SET challengeID = ?4, challengeSet = ?5 WHERE userID = ?1 AND themeID = ?2 AND levelID = ?3;";
        }
        else
        {
            job.statement = "INSERT INTO ChallengeSets (userID, themeID, levelID, challengeID, challengeSet) VALUES (?,?,?,?,?);";

        }
        
        job.binds = new List<System.Object>(5);
        job.binds.Add(userID);
        job.binds.Add(mlcs.themeId);
        job.binds.Add(mlcs.levelId);
        job.binds.Add(mlcs.challengeId);
        string serialized = mlcs.serialize_challengeSet();
        job.binds.Add(serialized);

        listChallengeSets.Add(mlcs);

        return job;
    }

    /// <summary>
    /// Deletes every challenge set row of userID; the cache is left unchanged.
    /// </summary>
    public Job deleteAllChallengeSets(long userID)
    {
        Job job = new Job();

        job.statement = "DELETE FROM ChallengeSets WHERE userID = ?1;";
        job.binds = new List<object>(1);
        job.binds.Add(userID);

        return job;
    }

    /// <summary>
    /// With executeAutomatically the job is queued here and null is returned; otherwise the caller
    /// runs the returned job.
    /// </summary>
    public Job updateCharacterStamina(long userID, Gval.GLOBALTYPE charType, int staminaUsed, long staminaRegen, bool executeAutomatically)
    {
        Job job = new Job();
        job.statement = "UPDATE UnlockedCharacters SET staminaUsed = ?1 , staminaRegen = ?2 WHERE userID = ?3 AND characterID = ?4;";
        job.binds = new List<System.Object>(4);

        job.binds.Add(staminaUsed);
        job.binds.Add(staminaRegen);
        job.binds.Add(userID);
        job.binds.Add((int)charType);

        if (executeAutomatically)
        {
            executeAsync(job);
            job = null;
        }
        return job;
    }

    /// <summary>
    /// Writes the level column that markCharacterlUnlocked also sets. The cached asset is not
    /// changed here.
    /// </summary>
    public Job updateCharacterLevel(long userID, Gval.GLOBALTYPE charType, int levelIndex)
    {
        Job job = new Job();
        job.statement = "UPDATE UnlockedCharacters SET level = ?3 WHERE userID = ?1 AND characterID = ?2;";
        job.binds = new List<System.Object>(3);

        job.binds.Add(userID);
        job.binds.Add((int)charType);
        job.binds.Add(levelIndex);

        return job;
    }

    /// <summary>
    /// Delete and insert run in one transaction, which keeps one selection row per (user, theme).
    /// With executeAutomatically the batch is queued and null is returned.
    /// </summary>
    public Job[] updateSelectedCharacter(long userID, ThemeInfo.THEME theme, Gval.GLOBALTYPE character, bool executeAutomatically)
    {
        Job[] jobs = new Job[4];

        jobs[0] = begin();

        jobs[1] = new Job();
        jobs[1].statement = "DELETE FROM SelectedCharacters WHERE userID = ?1 AND themeID = ?2;";
        jobs[1].binds = new List<System.Object>(2);
        jobs[1].binds.Add(userID);
        jobs[1].binds.Add((int)theme);

        jobs[2] = new Job();
        jobs[2].statement = "INSERT INTO SelectedCharacters (userID, themeID, characterID) VALUES (?1, ?2, ?3);";
        jobs[2].binds = new List<System.Object>(3);
        jobs[2].binds.Add(userID);
        jobs[2].binds.Add((int)theme);
        jobs[2].binds.Add((int)character);

        jobs[3] = commit();

        if (executeAutomatically)
        {
            executeAsync(jobs);
            jobs = null;
        }

        return jobs;
    }

    /// <summary>
    /// Increments the count for ctype in both the cache and the database. A cached count of 0 is
    /// taken as "no row" and INSERTs 1; any other count UPDATEs to count + 1, so 2 becomes 3. The
    /// cache changes at once, so two calls before the first job runs give an INSERT of 1 and then
    /// an UPDATE to 2.
    /// </summary>
    public Job updateChallengeCompletionCount(long userID, Gval.CHALLENGETYPE ctype, bool executeAutomatically)
    {
        int tmpCnt = getGoalCompletionCount(ctype);

        Job job;

        if (tmpCnt == 0)
        {
            job = new Job();
            job.statement = "INSERT INTO GoalCompletionCount (userID, challengeID, completionCount) VALUES(?1, ?2, ?3);";
            job.binds = new List<System.Object>(3);
            job.binds.Add(userID);
            job.binds.Add((int)ctype);
            job.binds.Add(tmpCnt + 1);
        }
        else
        {
            job = new Job();
            job.statement = "UPDATE GoalCompletionCount SET completionCount = ?1 WHERE challengeID = ?2 AND userID = ?3;";
            job.binds = new List<System.Object>(3);
            job.binds.Add(tmpCnt + 1);
            job.binds.Add((int)ctype);
            job.binds.Add(userID);
        }

        dictGoalCompletionCount[(int)ctype] = tmpCnt + 1;

        if (executeAutomatically)
        {
            executeAsync(job);
            job = null;
        }

        return job;
    }

    /// <summary>
    /// rowid 0 marks a config that is not in the table yet. It gets an INSERT with the
    /// InsertClientConfig id and the config as customData, and named_InsertClientConfig copies the
    /// finished job's rowid back so later calls take the UPDATE branch. The UPDATE does not change
    /// name, and the cache entry under cf.name is set either way.
    /// </summary>
    public Job updateClientConfig(ClientConfig cf, bool executeAutomatic)
    {
        Job job = new Job();

        if (cf.rowid == 0)
        {
            job.statement = "INSERT INTO ClientConfig (version, id, name, data) VALUES (?1, ?2, ?3, ?4);";
            job.binds = new List<System.Object>(4);
            job.binds.Add((int)cf.version);
            job.binds.Add((int)cf.id);
            job.binds.Add(cf.name);
            job.binds.Add(cf.data);

            job.customData = cf;

            job.id = (int)EJobID.InsertClientConfig;
            // Starting value of the job's rowid; named_InsertClientConfig copies whatever rowid
            // the finished job carries into the config.
            job.rowid = -1L;
        }
        else
        {
            job.statement = "UPDATE ClientConfig SET version = ?1, id = ?2, data = ?3 WHERE rowid = ?4;";
            job.binds = new List<System.Object>(4);
            job.binds.Add((int)cf.version);
            job.binds.Add((int)cf.id);
            job.binds.Add(cf.data);
            job.binds.Add(cf.rowid);
        }

        dictClientConfigs[cf.name] = cf;

        if (executeAutomatic)
        {
            executeAsync(job);
            job = null;
        }

        return job;
    }

    /// <summary>
    /// Returns null, and builds no job, when the event is already cached, so callers must handle
    /// null even with executeAutomagically false. Otherwise the event is cached with the current
    /// ticks at once, and the job is queued or returned.
    /// </summary>
    public Job markClientEventCompleted(long userID, int eventID, bool executeAutomagically)
    {
        long retVal;
        if(dictCompletedClientEvents.TryGetValue(eventID, out retVal))
        {
            //Client event already marked as completed
            return null;
        }

        long stamp = Tools.getTicks();

        Job job = new Job();
        job.statement = "INSERT INTO CompletedClientEvents (userID, id, stamp) VALUES (?, ?, ?);";
        job.binds = new List<System.Object>(3);
        job.binds.Add(userID);
        job.binds.Add(eventID);
        job.binds.Add(stamp);

        dictCompletedClientEvents[eventID] = stamp;

        if (executeAutomagically)
        {
            executeAsync(job);
            job = null;
        }

        return job;
    }

    /// <summary>
    /// Loads the first page: offset 0 and at most DatabaseVersion (10) rows.
    /// </summary>
    public Job loadLocalScores(ThemeInfo.THEME theme, int levelID)
    {
        return loadLocalScores(theme, levelID, 0, DatabaseVersion);
    }

    /// <summary>
    /// The binds follow the order of the ? marks: theme, level, LIMIT max, OFFSET offset. An offset
    /// of 10 with max 10 gives the second page. named_LoadLocalScores rebuilds its cache key from
    /// binds 0 and 1, so their order has to stay.
    /// </summary>
    public Job loadLocalScores(ThemeInfo.THEME theme, int levelID, int offset, int max)
    {
        Job job = new Job();
        job.id = (int)EJobID.LoadLocalScores;

        job.results = new List<System.Object[]>(max);

        job.statement = "SELECT themeID, levelID, characterID, score, time, kills, userID "
                      + "FROM LocalScores WHERE themeID = ? AND levelID = ? "
                      + " ORDER BY score DESC LIMIT ? OFFSET ?;";

        job.binds = new List<System.Object>(4);
        job.binds.Add((int)theme);
        job.binds.Add(levelID);
        job.binds.Add(max);
        job.binds.Add(offset);

        return job;
    }

    /// <summary>
    /// First page of online scores, at most DatabaseVersion (10) rows.
    /// </summary>
    public Job loadOnlineScores(ThemeInfo.THEME theme, int levelID)
    {
        return loadOnlineScores(theme, levelID, 0, DatabaseVersion);
    }

    /// <summary>
    /// Same bind order as loadLocalScores; the last column is the player name instead of the
    /// userID.
    /// </summary>
    public Job loadOnlineScores(ThemeInfo.THEME theme, int levelID, int offset, int max)
    {
        Job job = new Job();
        job.id = (int)EJobID.LoadOnlineScores;

        job.results = new List<System.Object[]>(max);

        job.statement = "SELECT themeID, levelID, characterID, score, time, kills, name "
                      + "FROM OnlineScores WHERE themeID = ? AND levelID = ? "
                      + " ORDER BY score DESC LIMIT ? OFFSET ?;";

        job.binds = new List<System.Object>(4);
        job.binds.Add((int)theme);
        job.binds.Add(levelID);
        job.binds.Add(max);
        job.binds.Add(offset);

        return job;
    }

    /// <summary>
    /// Only nonzero values are loaded, so the zero placeholder rows from checkAchievementsTable are
    /// skipped.
    /// </summary>
    public Job loadAchievementValues(long userID)
    {
        Job job = new Job();
        job.results = new List<System.Object[]>(50);
        job.statement = "SELECT achievementID, value, claimed FROM Achievements WHERE userID = ? AND value != 0;";
        job.binds = new List<System.Object>(1);
        job.binds.Add(userID);

        job.id = (int)EJobID.LoadAchievementValues;

        return job;
    }

    /// <summary>
    /// Resets every level challenge to not completed, score 0 and savedScore NaN while the job is
    /// built, so after loading, NaN marks goals that have no stored row. safetyCheckLevelGoals uses
    /// that NaN to choose INSERT over UPDATE. Returns null when no level achievements asset is
    /// loaded.
    /// </summary>
    public Job loadLevelAchievements(long userID)
    {
        Job job = new Job();
        job.results = new List<System.Object[]>(15);
        job.statement = "SELECT achievementID, value FROM LevelAchievements WHERE userID = ?;";
        job.binds = new List<System.Object>(1);
        job.binds.Add(userID);

        job.id = (int)EJobID.LoadLevelAchievements;

        if (ResLoad.instance.levelAchievements == null)
        {
            return null;
        }

        ThemeInfo.Challenge[] challenges = ResLoad.instance.levelAchievements.achievements;
        int max = challenges.Length;
        for (int j = 0; j < max; j++)
        {
            challenges[j].completed = false;
            challenges[j].score = 0f;
            challenges[j].savedScore = Single.NaN;
        }

        return job;
    }

    /// <summary>
    /// Loads every stored account; named_LoadAccounts rebuilds dictAccounts from the rows.
    /// </summary>
    public Job loadAccounts()
    {
        Job job = new Job();
        job.results = new List<System.Object[]>(5);
        job.statement = "SELECT userID, name, facebookId, googlePlayId, loginToken, extra FROM Accounts;";

        job.id = (int)EJobID.LoadAccounts;
        return job;
    }

    /// <summary>
    /// Rows become (theme, level) pairs in named_LoadUnlockedLevels, which replaces the whole list.
    /// </summary>
    public Job loadUnlockedLevels(long userID)
    {
        Job job = new Job();

        job.results = new List<System.Object[]>(25);

        job.statement = "SELECT themeID, levelID FROM UnlockedLevels WHERE userID = ?;";

        job.binds = new List<System.Object>(1);
        job.binds.Add(userID);

        job.id = (int)EJobID.LoadUnlockedLevels;
        return job;
    }

    public Job loadUnlockedCharacters(long userID)
    {
        Job job = new Job();

        job.results = new List<System.Object[]>(20);

        job.statement = "SELECT characterID, level, staminaUsed, staminaRegen FROM UnlockedCharacters WHERE userID = ?;";

        job.binds = new List<System.Object>(1);
        job.binds.Add(userID);

        job.id = (int)EJobID.LoadUnlockedCharacters;
        return job;
    }

    /// <summary>
    /// characterID is the second bind, where named_LoadBoostUsesLeft reads it back to know which
    /// character the rows belong to. Passing 0 loads the general boosts.
    /// </summary>
    public Job loadBoostUsesLeft(long userID, int characterID)
    {
        Job job = new Job();
        job.results = new List<System.Object[]>(5);

        job.binds = new List<System.Object>(2);
        job.binds.Add(userID);
        job.binds.Add(characterID);

        job.statement = "SELECT boostID, uses FROM BoostUsesLeft WHERE userID = ? AND characterID = ?;";
        job.id = (int)EJobID.LoadBoostUsesLeft;
        return job;
    }

    /// <summary>
    /// Same bind layout as loadBoostUsesLeft; named_LoadUnlockedBoosts reads the character from
    /// binds[1].
    /// </summary>
    public Job loadUnlockedBoosts(long userID, int characterID)
    {
        Job job = new Job();
        job.results = new List<System.Object[]>(5);

        job.binds = new List<System.Object>(2);
        job.binds.Add(userID);
        job.binds.Add(characterID);

        job.statement = "SELECT boostID, boostLevel FROM UnlockedBoosts WHERE userID = ? AND characterID = ?;";
        job.id = (int)EJobID.LoadUnlockedBoosts;
        return job;
    }

    public Job loadCompletedTutorials(long userID)
    {
        Job job = new Job();

        job.results = new List<System.Object[]>(25);

        job.binds = new List<System.Object>(1);
        job.binds.Add(userID);

        job.statement = "SELECT tutorialType FROM CompletedTutorials WHERE userID = ?;";
        job.id = (int)EJobID.LoadCompletedTutorials;
        return job;
    }

    /// <summary>
    /// Clears the cached packets as soon as the job is built, so named_LoadUnsentPackets refills
    /// the list from scratch with the verified rows.
    /// </summary>
    public Job loadUnsendPackets()
    {
        Job job = new Job();
        job.results = new List<System.Object[]>(5);
        job.statement = "SELECT ticks, packet, checksum FROM UnsendPackets;";
        job.id = (int)EJobID.LoadUnsentPackets;

        listUnsentPackets.Clear();
        return job;
    }

    public Job LoadUnlockedAccessorys(long userID)
    {
        Job job = new Job();
        job.results = new List<object[]>(5);
        job.statement = "SELECT accessoryID FROM Accessorys WHERE userID = ?;";
        job.binds = new List<object>(1);
        job.binds.Add(userID);

        job.id = (int)EJobID.LoadUnlockedAccessorys;
        return job;
    }

    public Job LoadGateways()
    {
        Job job = new Job();
        job.results = new List<object[]>(5);
        job.statement = "SELECT ip, port, version, ipv6 FROM Gateways;";
        job.id = (int)EJobID.LoadGateways;
        return job;
    }

    /// <summary>
    /// Rows are reduced to one set per (theme, level) in named_LoadChallengeSets.
    /// </summary>
    public Job LoadChallengeSets(long userID)
    {
        Job job = new Job();
        job.results = new List<object[]>(5);
        job.statement = "SELECT themeID, levelID, challengeID, challengeSet FROM ChallengeSets WHERE userID = ?;";
        job.id = (int)EJobID.LoadChallengeSets;
        job.binds = new List<object>(1);
        job.binds.Add(userID);

        return job;
    }

    public Job LoadSelectedCharacters(long userID)
    {
        Job job = new Job();
        job.results = new List<object[]>(5);
        job.statement = "SELECT themeID, characterID FROM SelectedCharacters WHERE userID = ?;";
        job.id = (int)EJobID.LoadSelectedCharacters;
        job.binds = new List<object>(1);
        job.binds.Add(userID);

        return job;
    }

    public Job LoadGoalCompletionCounts(long userID)
    {
        Job job = new Job();
        job.results = new List<object[]>(5);
        job.statement = "SELECT challengeID, completionCount FROM GoalCompletionCount WHERE userID = ?;";
        job.id = (int)EJobID.LoadGoalCompletionCount;
        job.binds = new List<object>(1);
        job.binds.Add(userID);

        return job;
    }

    public Job LoadChallenges(long userID)
    {
        Job job = new Job();
        job.results = new List<object[]>(5);
        job.statement = "SELECT themeID, levelID, characterID, challengeID FROM CompletedChallenges WHERE userID = ?;";
        job.id = (int)EJobID.LoadChallenges;
        job.binds = new List<object>(1);
        job.binds.Add(userID);

        return job;
    }

    public Job LoadClientConfig()
    {
        Job job = new Job();
        job.results = new List<System.Object[]>(5);
        job.statement = "SELECT rowid, version, id, name, data FROM ClientConfig;";
        job.id = (int)EJobID.LoadClientConfig;
        return job;
    }

    /// <summary>
    /// Rows refill dictCompletedClientEvents, which markClientEventCompleted consults.
    /// </summary>
    public Job LoadCompletedClientEvents(long userID)
    {
        Job job = new Job();
        job.results = new List<System.Object[]>(5);
        job.statement = "SELECT id, stamp FROM CompletedClientEvents WHERE userID = ?;";
        job.id = (int)EJobID.LoadCompletedClientEvents;
        job.binds = new List<object>(1);
        job.binds.Add(userID);
        return job;
    }

    /// <summary>
    /// begin and commit build the transaction markers that bracket job batches; they set no id, and
    /// their results go unused.
    /// </summary>
    public Job begin()
    {
        Job job = new Job();
        job.statement = "BEGIN;";
        return job;
    }

    public Job commit()
    {
        Job job = new Job();
        job.statement = "COMMIT;";
        return job;
    }

    /// <summary>
    /// Used by the base class to turn a job id into its EJobID name.
    /// </summary>
    protected override string idToString(int id)
    {
        EJobID jobID = (EJobID)id;
        return jobID.ToString();
    }

    /// <summary>
    /// Opens the file if needed and then runs checkVersion. A failed open sets noAccess and returns
    /// false. A failed migration only sets startupError to corrupt and still returns true, so
    /// callers have to inspect startupError.
    /// </summary>
    protected override bool openDatabase()
    {
        if (!db.isOpen)
        {
            if (db.open(filepath))
            {
                if (!checkVersion())
                {
                    startupError = (int)EStartupError.corrupt;
                }
            }
            else
            {
                startupError = (int)EStartupError.noAccess;
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Picks the multistage routine by job id; ids without a case do nothing.
    /// </summary>
    protected override void executeMultistage(Job job)
    {
        EJobID jobID = (EJobID)job.id;

        switch (jobID)
        {
            case EJobID.AddOnlineScores:
                multistage_AddOnlineScores(job);
                break;

            case EJobID.UpdateBoostUsesLeft:
                multistage_UpdateBoostUsesLeft(job);
                break;

            case EJobID.UpdateBoostUnlocked:
                multistage_UpdateBoostUnlocked(job);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Hands a finished load job to its named_ handler by id. Ids above idNamedEnd, and ids without
    /// a case, are ignored.
    /// </summary>
    protected override void namedJobFinished(ref Job job)
    {
        EJobID jobID = (EJobID)job.id;

        if (job.id > idNamedEnd)
        {
            return;
        }
        
        switch (jobID)
        {
            case EJobID.LoadAchievementValues:
                named_LoadAchievementValues(ref job);
                break;

            case EJobID.LoadLocalScores:
                named_LoadLocalScores(ref job);
                break;

            case EJobID.LoadOnlineScores:
                named_LoadOnlineScores(ref job);
                break;

            case EJobID.LoadAccounts:
                named_LoadAccounts(ref job);
                break;

            case EJobID.LoadUnlockedLevels:
                named_LoadUnlockedLevels(ref job);
                break;

            case EJobID.LoadUnlockedCharacters:
                named_LoadUnlockedCharacters(ref job);
                break;

            case EJobID.LoadBoostUsesLeft:
                named_LoadBoostUsesLeft(ref job);
                break;

            case EJobID.LoadUnlockedBoosts:
                named_LoadUnlockedBoosts(ref job);
                break;

            case EJobID.LoadCompletedTutorials:
                named_LoadCompletedTutorials(ref job);
                break;

            case EJobID.LoadUnsentPackets:
                named_LoadUnsentPackets(ref job);
                break;

            case EJobID.LoadLevelAchievements:
                named_LoadLevelAchievements(ref job);
                break;

            case EJobID.LoadUnlockedAccessorys:
                named_LoadUnlockedAccessorys(ref job);
                break;

            case EJobID.LoadGateways:
                named_LoadGateways(ref job);
                break;

            case EJobID.LoadChallengeSets:
                named_LoadChallengeSets(job);
                break;

            case EJobID.LoadSelectedCharacters:
                named_LoadSelectedCharacters(job);
                break;

            case EJobID.LoadGoalCompletionCount:
                named_LoadGoalCompletionCount(job);
                break;

            case EJobID.LoadClientConfig:
                named_LoadClientconfig(job);
                break;

            case EJobID.InsertClientConfig:
                named_InsertClientConfig(job);
                break;

            case EJobID.LoadCompletedClientEvents:
                named_LoadCompletedClientEvents(job);
                break;

            case EJobID.LoadChallenges:
                named_LoadChallenges(job);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Runs under db.myLock with the _noLock calls, since the lock is already held. In one
    /// transaction it deletes the stored scores for the theme and level in binds 0 and 1, then
    /// inserts each highscore. Any failed statement rolls back and returns, leaving the old rows.
    /// </summary>
    private void multistage_AddOnlineScores(Job job)
    {
        Network.PacketListHighscores.Data data = (Network.PacketListHighscores.Data)job.customData;
        lock (db.myLock)
        {
            if (!db.executeNonSelect_noLock("BEGIN;"))
            {
                return;
            }

            if (!db.executeNonSelect_noLock("DELETE FROM OnlineScores WHERE themeID = ? AND levelID = ?;", ref job.binds))
            {
                db.executeNonSelect_noLock("ROLLBACK;");
                return;
            }

            // Slots 2 to 6 are added once and overwritten for each score, so the seven binds
            // always match the seven ? of the INSERT while slots 0 and 1 keep theme and level.
            job.binds.Add(0); //2
            job.binds.Add(0); //3
            job.binds.Add(0); //4
            job.binds.Add(0); //5
            job.binds.Add(0); //6

            // The loop runs for data.numScores, not for the list's count, so the two are expected
            // to agree.
            for (int i = 0; i < data.numScores; i++)
            {
                Network.PacketListHighscores.Highscore hs = data.listHighscores[i];
                job.binds[2] = (int)hs.characterID;
                job.binds[3] = hs.score;
                job.binds[4] = hs.time;
                job.binds[5] = hs.kills;
                job.binds[6] = hs.name;

                if (!db.executeNonSelect_noLock("INSERT INTO OnlineScores (themeID, levelID, characterID, score, time, kills, name) VALUES(?,?,?,?,?,?,?);", ref job.binds))
                {
                    db.executeNonSelect_noLock("ROLLBACK;");
                    return;
                }
            }

            db.executeNonSelect_noLock("COMMIT;");
        }
    }

    /// <summary>
    /// Looks up the row for (userID, characterID, boostID) using binds 0 to 2. rowID stays 0 when
    /// the select finds nothing or fails, which leads to an INSERT with all four binds; otherwise
    /// only uses is updated on that rowid. These calls take no lock of their own.
    /// </summary>
    void multistage_UpdateBoostUsesLeft(Job job)
    {
        long rowID = 0;

        int uses = (int) job.binds[3];

        List<System.Object> listTmp = new List<object>(3);
        listTmp.Add(job.binds[0]);
        listTmp.Add(job.binds[1]);
        listTmp.Add(job.binds[2]);

        if(db.executeSelect_noLock("SELECT rowid FROM BoostUsesLeft WHERE userID = ? AND characterID = ? AND boostID = ?;", ref listTmp, ref job.results))
        {
            if (job.results.Count > 0)
            {
                rowID = (System.Int64)job.results[0][0];
            }
        }

        if (rowID == 0)
        {
            //insert
            if (!db.executeNonSelect_noLock("INSERT INTO BoostUsesLeft (userID, characterID, boostID, uses) VALUES (?1, ?2, ?3, ?4);", ref job.binds))
            {
                return;
            }
        }
        else
        {
            //update
            List<System.Object> listRowId = new List<object>(2);
            listRowId.Add(rowID);
            listRowId.Add(uses);
            db.executeNonSelect_noLock("UPDATE BoostUsesLeft SET uses = ?2 WHERE rowid = ?1;", ref listRowId);
        }
    }

    /// <summary>
    /// Same upsert as multistage_UpdateBoostUsesLeft, for UnlockedBoosts and its boostLevel column.
    /// </summary>
    private void multistage_UpdateBoostUnlocked(Job job)
    {
        long rowID = 0;

        int boostLevel = (int)job.binds[3];

        List<System.Object> listTmp = new List<object>(3);
        listTmp.Add(job.binds[0]);
        listTmp.Add(job.binds[1]);
        listTmp.Add(job.binds[2]);

        if (db.executeSelect_noLock("SELECT rowid FROM UnlockedBoosts WHERE userID = ? AND characterID = ? AND boostID = ?;", ref listTmp, ref job.results))
        {
            if (job.results.Count > 0)
            {
                rowID = (System.Int64)job.results[0][0];
            }
        }

        if (rowID == 0)
        {
            //insert
            if (!db.executeNonSelect_noLock("INSERT INTO UnlockedBoosts (userID, characterID, boostID, boostLevel) VALUES (?1, ?2, ?3, ?4);", ref job.binds))
            {
                return;
            }
        }
        else
        {
            //update
            List<System.Object> listRowId = new List<object>(2);
            listRowId.Add(rowID);
            listRowId.Add(boostLevel);
            if (!db.executeNonSelect_noLock("UPDATE UnlockedBoosts SET boostLevel = ?2 WHERE rowid = ?1;", ref listRowId))
            {
                return;
            }
        }
    }

    /// <summary>
    /// Copies stored values into ScoreCounter.achievements by id, skipping ids outside 1 to 83.
    /// score and savedScore are set equal, so nothing counts as unsaved. An achievement is marked
    /// completed when getPossibleLevel_achievement returns 3 or more. Integer columns come back as
    /// Int64 and real columns as double, hence the double casts.
    /// </summary>
    private void named_LoadAchievementValues(ref Job job)
    {
        for (int i = 0, max = job.results.Count; i < max; i++)
        {
            System.Object[] o = job.results[i];
            int id = (int)(Int64)o[0];
            float value = (float)(double)o[1];
            byte claimed = (byte)(Int64)o[2];

            if (id < 1 || id >= 84)
            {
                continue;
            }

            ScoreCounter.instance.achievements[id].score = value;
            ScoreCounter.instance.achievements[id].savedScore = value;
            ScoreCounter.instance.achievements[id].claimed = claimed;

            int possibleGoal = ScoreCounter.instance.achievements[id].getPossibleLevel_achievement();
            if (possibleGoal >= 3)
            {
                ScoreCounter.instance.achievements[id].completed = true;
            }
        }

        ScoreCounter.instance.updateUnclaimedAchievementCount();
    }

    /// <summary>
    /// Achievement id n maps to challenges[n - 1]; NaN values and ids outside the array are
    /// skipped. A challenge whose goal is met after loading is marked completed.
    /// </summary>
    private void named_LoadLevelAchievements(ref Job job)
    {
        int jobCount = job.results.Count;

        ThemeInfo.Challenge[] challenges = ResLoad.instance.levelAchievements.achievements;
        int max = challenges.Length;

        for(int i = 0; i < jobCount; i++)
        {
            System.Object[] o = job.results[i];
            int id = (int)(Int64)o[0];
            float value = (float)(double)o[1];
            
            if(float.IsNaN(value))
            {
                continue;
            }

            int index = id - 1;

            if (index < 0 || index >= max)
            {
                continue;
            }

            challenges[index].score = value;
            challenges[index].savedScore = value;
            if (challenges[index].isCompleted_goal)
            {
                challenges[index].completed = true;
            }
        }

        int claimedLevel = 0;
        String setting = Settings.getSettingUser(KeyValueUser.claimedLevel);
        if (!(int.TryParse(setting, out claimedLevel)))
        {
            claimedLevel = 0;
        }
        // The player level is rebuilt from the claimedLevel setting with xp = (claimedLevel + 1) *
        // 3: claimed level 2 gives 9 xp, and an unparsable setting counts as level 0, giving 3.
        int xp = (claimedLevel + 1) * 3;
        ScoreCounter.instance.playerLevel = new ScoreCounter.PlayerLevel(xp, claimedLevel);

        ScoreCounter.instance.updateLevelGoalIndexes();
    }

    /// <summary>
    /// Refills the accessory list, then checks the selected accessory from settings, where 0 means
    /// none. When its slot is not NONE it is equipped if unlocked; otherwise the selection is reset
    /// to 0. An accessory whose slot is NONE is neither equipped nor reset.
    /// </summary>
    void named_LoadUnlockedAccessorys(ref Job job)
    {
        listUnlockedAccessorys.Clear();
        for (int i = 0, max = job.results.Count; i < max; i++)
        {
            System.Object[] obj = job.results[i];
            if (obj.Length < 1)
            {
                continue;
            }

            Loc.ID id = (Loc.ID)(int)(Int64)obj[0];
            listUnlockedAccessorys.Add(id);
        }

        int currentAccessoryID = 0;
        String setting = Settings.getSettingUser(KeyValueUser.selectedAccessorys);
        if (!(int.TryParse(setting, out currentAccessoryID)))
        {
            currentAccessoryID = 0;
        }
        if (currentAccessoryID != 0)
        {
            Loc.ID accID = (Loc.ID)currentAccessoryID;
            AccessoryManager.AccessoryInfo accAsset = ResLoad.instance.findAccessoryInfoAsset(accID);
            if (accAsset.slot != AccessoryManager.AccessorySlot.NONE)
            {
                if (GloFu.isAccessoryUnlocked(accID))
                {
                    //equip it
                    GlobalController.currentAccessory = accAsset;
                }
                else
                {
                    Settings.setSettingUser(KeyValueUser.selectedAccessorys, "0");
                }
            }
        }
    }

    /// <summary>
    /// Checks if  all level goals have been saved to the database and saves them if not.
    /// </summary>
    public void safetyCheckLevelGoals(int claimedLevel)
    {
        // Goals are walked in array order, and the scan stops at the first goal whose xpLvl
        // exceeds claimedLevel; later goals are not checked even if their xpLvl is lower. Each
        // earlier goal that is not completed is forced to its maximum and marked completed. Jobs
        // are written only when at least one goal was forced; the batch then saves every goal up
        // to that point whose score differs from savedScore.
        ThemeInfo.Challenge[] challenges = ResLoad.instance.levelAchievements.achievements;
        int max = challenges.Length;

        int count = 0;
        int numCompleted = 0;
        for (int j = 0; j < max; j++)
        {
            if (challenges[j].xpLvl > claimedLevel)
            {
                break;
            }

            //sanity check
            if (!challenges[j].isCompleted_goal)
            {
                challenges[j].score = challenges[j].getCompletionMax_goal();
                challenges[j].completed = true;
                numCompleted++;
            }

            if (challenges[j].savedScore != challenges[j].score)
            {
                count++;
            }
        }

        if (numCompleted <= 0)
        {
            return;
        }

        // count + 2 slots: BEGIN, one job per differing score, then COMMIT. Both loops use the
        // same stop and skip rules, so the counts agree; a NaN compares unequal to itself in both.
        Job[] jobs = new Job[count + 2];
        int index = 0;
        jobs[index++] = begin();
        for (int j = 0; j < max; j++)
        {
            if (challenges[j].xpLvl > claimedLevel)
            {
                break;
            }

            if (challenges[j].savedScore == challenges[j].score)
            {
                continue;
            }

            // A NaN savedScore, left by loadLevelAchievements, means no row exists, so INSERT is
            // chosen instead of UPDATE.
            bool update = true;
            if (Single.IsNaN(challenges[j].savedScore))
            {
                //there was no savedScore
                update = false;
            }

            // savedScore is updated before the queued job has run.
            challenges[j].savedScore = challenges[j].score;

            jobs[index++] = instance.updateLevelAchievement(Settings.instance.currentUserID, challenges[j].id, challenges[j].score, update);
        }
        jobs[index++] = commit();

        executeAsync(jobs);
    }

    /// <summary>
    /// Replaces the cached list for the job's (theme, level) with the rows, which the query already
    /// sorted by score, highest first.
    /// </summary>
    private void named_LoadLocalScores(ref Job job)
    {
        int max = job.results.Count;
        List<LocalScore> list = new List<LocalScore>(max);
        // The key comes from the bound theme and level because an empty result has no row to read
        // them from.
        KeyValuePair<ThemeInfo.THEME, short> key = new KeyValuePair<ThemeInfo.THEME, short>((ThemeInfo.THEME)job.binds[0], (short)((int)job.binds[1]));

        for (int i = 0; i < max; i++)
        {
            System.Object[] o = job.results[i];
            LocalScore ls;
            ls = new LocalScore();

            ls.themeID = (short)(Int64)o[0];
            ls.levelID = (short)(Int64)o[1];
            ls.characterID = (short)(Int64)o[2];
            ls.score = (float)(double)o[3];
            ls.time = (float)(double)o[4];
            ls.kills = (float)(double)o[5];
            ls.userID = (Int64)o[6];

            list.Add(ls);
        }

        dictLocalScores.Remove(key);
        dictLocalScores.Add(key, list);
    }

    /// <summary>
    /// Rebuilds the cached page for the bound (theme, level) from the rows. pagenum is set to 0 and
    /// numScores to the row count.
    /// </summary>
    private void named_LoadOnlineScores(ref Job job)
    {
        KeyValuePair<ThemeInfo.THEME, short> key = new KeyValuePair<ThemeInfo.THEME, short>((ThemeInfo.THEME)job.binds[0], (short)((int)job.binds[1]));

        int max = job.results.Count;

        Network.PacketListHighscores.Data data;
        data.listHighscores = new List<Network.PacketListHighscores.Highscore>(max);

        data.themeID = (short)key.Key;
        data.levelID = key.Value;
        data.numScores = (short)max;
        data.pagenum = 0;
        for (int i = 0; i < max; i++)
        {
            System.Object[] o = job.results[i];
            Network.PacketListHighscores.Highscore hs;
            hs = new Network.PacketListHighscores.Highscore();

            hs.characterID = (short)(Int64)o[2];
            hs.score = (float)(double)o[3];
            hs.time = (float)(double)o[4];
            hs.kills = (float)(double)o[5];
            hs.name = (string)o[6];

            data.listHighscores.Add(hs);
        }

        dictOnlineScores.Remove(key);
        dictOnlineScores.Add(key, data);
    }

    /// <summary>
    /// Rebuilds dictAccounts from the table. When two rows share a userID, the later row wins.
    /// </summary>
    private void named_LoadAccounts(ref Job job)
    {
        dictAccounts.Clear();

        for (int i = 0, max = job.results.Count; i < max; i++)
        {
            Account account = new Account();
            
            System.Object[] o = job.results[i];
            account.userID = (Int64)o[0];
            account.name = (string)o[1];
            account.facebookId = (string)o[2];
            account.googlePlayId = (string)o[3];
            account.loginToken = (string)o[4];
            account.extra = (string)o[5];

            if (dictAccounts.ContainsKey(account.userID))
            {
                dictAccounts.Remove(account.userID);
            }

            dictAccounts.Add(account.userID, account);
        }
    }

    /// <summary>
    /// Replaces the whole list with the stored pairs; free levels are added afterwards by
    /// selectUser.
    /// </summary>
    private void named_LoadUnlockedLevels(ref Job job)
    {
        listUnlockedLevels.Clear();

        for (int i = 0, max = job.results.Count; i < max; i++)
        {
            System.Object[] o = job.results[i];

            KeyValuePair<ThemeInfo.THEME, short> ul = new KeyValuePair<ThemeInfo.THEME, short>((ThemeInfo.THEME)(Int64)o[0], (short)(Int64)o[1]);
            listUnlockedLevels.Add(ul);
        }
    }

    /// <summary>
    /// Resets the database values of every character asset first. Then, for each four-column row,
    /// it adds the character to the list and copies level, stamina used and last regen stamp onto
    /// the first asset of that type. Rows of another length are skipped.
    /// </summary>
    private void named_LoadUnlockedCharacters(ref Job job)
    {
        listUnlockedCharacters.Clear();

        CharacterInfoAsset[] cias = ResLoad.instance.CharacterAssets.characters;
        int max = cias.Length;
        for (int i = 0; i < max; i++)
        {
            cias[i].resetDatabaseValues();
        }

        for (int i = 0, max2 = job.results.Count; i < max2; i++)
        {
            System.Object[] o = job.results[i];
            if (o.Length != 4)
            {
                continue;
            }

            GLOBALTYPE key = (GLOBALTYPE)(Int64)o[0];
            listUnlockedCharacters.Add(key);

            int levelIndex = (int)(Int64)o[1];
            int staminaUsed = (int)(Int64)o[2];
            long timestampLastRegen = (Int64)o[3];

            for (int j = 0; j < max; j++)
            {
                if (cias[j].myType != key)
                {
                    continue;
                }

                CharacterInfoAsset cia = cias[j];
                cia.unlocked = true;
                cia.currLevelIndex = levelIndex;
                cia.staminaUsed = staminaUsed;
                cia.timestampLastStaminaRegen = timestampLastRegen;

                break;
            }
        }
    }

    /// <summary>
    /// Replaces the uses for the character id taken from binds[1]; an empty result leaves an empty
    /// dictionary. For character 0 the uses are also written onto the matching general boost, and
    /// ids unknown to generalBoostInfo stay only in the dictionary. Two rows with the same boost id
    /// make Dictionary.Add throw.
    /// </summary>
    private void named_LoadBoostUsesLeft(ref Job job)
    {
        int characterID = (int)job.binds[1];
        dictBoostUsesLeft.Remove(characterID);

        int count = job.results.Count;
        Dictionary<int, int> dictUsesLeft = new Dictionary<int, int>(count);
        
        for(int i = 0; i < count; i++)
        {
            System.Object[] arr = job.results[i];

            Gval.GLOBALTYPE key = (GLOBALTYPE)(int)(long)arr[0];

            dictUsesLeft.Add((int)key, (int)(long)arr[1]);

            if(characterID == 0)
            {
                int gbIndex = ResLoad.instance.generalBoostInfo.globalTypeToIndex(key);
                if(gbIndex == -1)
                {
                    continue;
                }

                ResLoad.instance.generalBoostInfo.boosts[gbIndex].usesLeft = (int)(long)arr[1];
            }
        }

        dictBoostUsesLeft.Add(characterID, dictUsesLeft);
    }

    /// <summary>
    /// Replaces the unlocked boosts for the character in binds[1] with the stored (boost id, level)
    /// rows.
    /// </summary>
    private void named_LoadUnlockedBoosts(ref Job job)
    {
        int characterID = (int)job.binds[1];
        dictUnlockedBoosts.Remove(characterID);

        int count = job.results.Count;
        List<BoostData> listBoostDatas = new List<BoostData>(count);

        for (int i = 0; i < count; i++)
        {
            System.Object[] arr = job.results[i];

            BoostData bd = new BoostData((GLOBALTYPE)(int)(long)arr[0], (int)(long)arr[1]);
            listBoostDatas.Add(bd);
        }

        dictUnlockedBoosts.Add(characterID, listBoostDatas);
    }

    /// <summary>
    /// Replaces the list with the stored tutorial ids.
    /// </summary>
    private void named_LoadCompletedTutorials(ref Job job)
    {
        int count = job.results.Count;
        listCompletedTutorials.Clear();

        for (int i = 0; i < count; i++)
        {
            System.Object[] arr = job.results[i];
            TutorialEventAsset.TUTORIALID id = (TutorialEventAsset.TUTORIALID)(int)(long)arr[0];

            listCompletedTutorials.Add(id);
        }
    }

    /// <summary>
    /// Recomputes each packet's checksum and compares it with the stored one. Rows that differ are
    /// deleted with a queued job and are not cached. Because loadUnsendPackets cleared the list,
    /// only matching packets end up in it.
    /// </summary>
    private void named_LoadUnsentPackets(ref Job job)
    {
        for (int j = 0; j < job.results.Count; j++)
        {
            System.Object[] arr = job.results[j];
            Int64 ticks = (Int64)arr[0];
            byte[] data = (byte[])arr[1];
            string storedChecksum = (string)arr[2];

            string computedChecksum = DataUtils.base64Hashed(data);
            if (string.Compare(storedChecksum, computedChecksum) != 0)
            {
                //damned, delete it
                Job job2 = deleteUnsendPacket(ticks);
                executeAsync(job2);
                continue;
            }

            UnsentPacket ups = new UnsentPacket();
            ups.data = data;
            ups.ticks = ticks;

            listUnsentPackets.Add(ups);
        }
    }

    /// <summary>
    /// Rebuilds listGateways. A row without four columns ends the load and keeps the gateways read
    /// so far. Ping starts at 0 because it is not stored.
    /// </summary>
    private void named_LoadGateways(ref Job job)
    {
        listGateways.Clear();

        for (int i = 0, max = job.results.Count; i < max; i++)
        {
            System.Object[] arr = job.results[i];

            if(arr.Length != 4)
            {
                return;
            }

            string ip = (string)arr[0];
            ushort port = (ushort)(Int64)arr[1];
            short version = (short)(Int64)arr[2];
            string ipv6 = (string)arr[3];

            PacketHandlerEscape.GatewayServerInfo gsi = new PacketHandlerEscape.GatewayServerInfo(ip, port, 0F, version, ipv6);
            listGateways.Add(gsi);
        }
    }

    /// <summary>
    /// Keeps one set per (themeId, levelId), the one with the higher challengeId: if the stored
    /// rows for a pair have ids 3 and 5, the 5 stays whichever comes first. Only kept rows are
    /// deserialized. After the rows, challengeUpdater.init and the game-mode setter run; a row
    /// without four columns returns before reaching them.
    /// </summary>
    private void named_LoadChallengeSets(Job job)
    {
        listChallengeSets.Clear();

        for (int i = 0, max = job.results.Count; i < max; i++)
        {
            System.Object[] arr = job.results[i];

            if (arr.Length != 4)
            {
                return;
            }

            ResLoad.MapLevelChallengeSet lc = new ResLoad.MapLevelChallengeSet((int)(Int64)arr[0], (int)(Int64)arr[1], (int)(Int64)arr[2], null);

            bool canAdd = true;
            // At most one cached entry per pair exists at any time, so the search stops at the
            // first match.
            for (int j = listChallengeSets.Count - 1; j >= 0; j--)
            {
                if (listChallengeSets[j].themeId == lc.themeId && listChallengeSets[j].levelId == lc.levelId)
                {
                    if (listChallengeSets[j].challengeId < lc.challengeId)
                    {
                        listChallengeSets.RemoveAt(j);
                    }
                    else
                    {
                        canAdd = false;
                    }
                    break;
                }
            }

            if (canAdd)
            {
                lc.deserialize_challengeSet((string)arr[3]);

                listChallengeSets.Add(lc);
            }
        }

        GlobalController.instance.challengeUpdater.init();

        GloFu.setGameModeBetweenNormalAndSingleRunAndBossFight();
    }

    /// <summary>
    /// Sets each theme's selected character. Rows naming an unknown theme or character are skipped.
    /// A character that is no longer unlocked has its selection row for the current user deleted
    /// instead of being selected.
    /// </summary>
    private void named_LoadSelectedCharacters(Job job)
    {
        for (int i = 0, max = job.results.Count; i < max; i++)
        {
            System.Object[] arr = job.results[i];

            if (arr.Length != 2)
            {
                return;
            }

            ThemeInfo.THEME theme = (ThemeInfo.THEME)(int)(Int64)arr[0];
            Gval.GLOBALTYPE character = (Gval.GLOBALTYPE)(int)(Int64)arr[1];

            ThemeInfo ti = ResLoad.instance.findThemeInfoAsset(theme);
            if (ti == null)
            {
                continue;
            }

            CharacterInfoAsset cia = ResLoad.instance.findCharacterInfoAsset_all(character);
            if (cia == null)
            {
                continue;
            }

            if(!GloFu.isCharacterUnlocked(character))
            {
                Job job2 = new Job();
                job2.statement = "DELETE FROM SelectedCharacters WHERE userID = ?1 AND themeID = ?2;";
                job2.binds = new List<object>(2);
                job2.binds.Add(Settings.instance.currentUserID);
                job2.binds.Add((int)theme);
                executeAsync(job2);
                continue;
            }

            ti.selectedThemeCharacter = cia;
        }
    }

    /// <summary>
    /// Clears completed on every challenge of every character, then sets it for each stored row,
    /// matching the character by column 2 and the challenge id by column 3. The theme and level
    /// columns are not read here.
    /// </summary>
    private void named_LoadChallenges(Job job)
    {
        CharacterInfoAsset[] cias = ResLoad.instance.CharacterAssets.characters;
        for (int i = 0; i < cias.Length; i++)
        {
            for (int j = 0; j < cias[i].challenges.Length; j++)
            {
                cias[i].challenges[j].completed = false;
            }
        }

        for (int i = 0, max = job.results.Count; i < max; i++)
        {
            System.Object[] o = job.results[i];
            CharacterInfoAsset cia = ResLoad.instance.findCharacterInfoAsset_all((GLOBALTYPE)(Int64)o[2]);
            if (cia == null)
            {
                continue;
            }

            for (int j = 0; j < cia.challenges.Length; j++)
            {
                if (cia.challenges[j].id == (short)(Int64)o[3])
                {
                    cia.challenges[j].completed = true;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the counts per challenge type. A row without two columns ends the load, and a
    /// repeated challenge id makes Add throw.
    /// </summary>
    private void named_LoadGoalCompletionCount(Job job)
    {
        dictGoalCompletionCount.Clear();

        for (int i = 0, max = job.results.Count; i < max; i++)
        {
            System.Object[] arr = job.results[i];

            if (arr.Length != 2)
            {
                return;
            }

            int key = (int)(Int64)arr[0];
            int val = (int)(Int64)arr[1];

            dictGoalCompletionCount.Add(key, val);
        }
    }

    /// <summary>
    /// Rebuilds the configs keyed by name. A row without five columns ends the load, and two rows
    /// with the same name make Add throw.
    /// </summary>
    private void named_LoadClientconfig(Job job)
    {
        dictClientConfigs.Clear();

        for (int i = 0, max = job.results.Count; i < max; i++)
        {
            System.Object[] arr = job.results[i];

            if (arr.Length != 5)
            {
                return;
            }

            ClientConfig cc = new ClientConfig();
            cc.rowid = (long)arr[0];
            cc.version = (byte)(long)arr[1];
            cc.id = (short)(long)arr[2];
            cc.name = (string)arr[3];
            cc.data = (string)arr[4];

            dictClientConfigs.Add(cc.name, cc);
        }
    }

    /// <summary>
    /// Copies the finished INSERT job's rowid into the config held in customData, so
    /// updateClientConfig later takes its UPDATE branch for it.
    /// </summary>
    private void named_InsertClientConfig(Job job)
    {
        ClientConfig cc = (ClientConfig)job.customData;
        if(cc == null)
        {
            return;
        }

        cc.rowid = job.rowid;
    }

    /// <summary>
    /// Rebuilds the completed events. A row without two columns ends the load, and a repeated id
    /// keeps the last stamp.
    /// </summary>
    private void named_LoadCompletedClientEvents(Job job)
    {
        dictCompletedClientEvents.Clear();

        for(int i = 0, max = job.results.Count; i < max; i++)
        {
            System.Object[] arr = job.results[i];
            if(arr.Length != 2)
            {
                return;
            }

            int id = (int)(long)arr[0];
            long stamp = (long)arr[1];

            dictCompletedClientEvents[id] = stamp;
        }
    }

    /// <summary>
    /// Loads one character's uses and unlocked boosts with execute, then reads dictUnlockedBoosts.
    /// Boosts whose first level costs no koins are set unlocked. Stored unlocks then set unlocked
    /// and currLevel by global type, ignoring types the asset does not know (index -1). A character
    /// without characterBoost returns right after the two loads.
    /// </summary>
    private void loadCharacterBoosts(CharacterInfoAsset ci, long userID)
    {
        int charID = (int)ci.myType;

        Job job = instance.loadBoostUsesLeft(userID, charID);
        instance.execute(job);

        job = instance.loadUnlockedBoosts(userID, charID);
        instance.execute(job);

        if (ci.characterBoost == null)
        {
            return;
        }

        BoostInfoAsset.Boost[] boosts = ci.characterBoost.boosts;
        int max = boosts.Length;
        for (int i = 0; i < max; i++)
        {
            if (boosts[i].boostLevels[0].restrictionValues.priceKoins <= 0)
            {
                boosts[i].unlocked = true;
            }
        }

        List<BoostData> listBoostDatas;
        if(instance.dictUnlockedBoosts.TryGetValue((int)ci.myType, out listBoostDatas))
        {
            for(int i = 0, count = listBoostDatas.Count; i < count; i++)
            {
                int boostIndex = ci.characterBoost.globalTypeToIndex(listBoostDatas[i].id);
                if(boostIndex == -1)
                {
                    continue;
                }

                boosts[boostIndex].unlocked = true;
                boosts[boostIndex].currLevel = listBoostDatas[i].level;
            }
        }
    }

    /// <summary>
    /// Same as loadCharacterBoosts for the general boosts under character id 0. Here a boost is
    /// unlocked without a stored row when its first level's unlock_challengesCompleted is at most
    /// the current player level, not by its price.
    /// </summary>
    private void loadAllGeneralBoosts(long userID)
    {
        Job job = instance.loadBoostUsesLeft(userID, 0);
        instance.execute(job);

        BoostInfoAsset gbi = ResLoad.instance.generalBoostInfo;

        BoostInfoAsset.Boost[] boosts = ResLoad.instance.generalBoostInfo.boosts;
        int max = ResLoad.instance.generalBoostInfo.boosts.Length;
        for (int i = 0; i < max; i++)
        {
            if (boosts[i].boostLevels[0].restrictionValues.unlock_challengesCompleted <= ScoreCounter.instance.playerLevel.level)
            {
                boosts[i].unlocked = true;
            }
        }

        job = instance.loadUnlockedBoosts(userID, 0);
        instance.execute(job);

        List<BoostData> listBoostDatas;
        if (instance.dictUnlockedBoosts.TryGetValue(0, out listBoostDatas))
        {
            for (int i = 0, count = listBoostDatas.Count; i < count; i++)
            {
                int boostIndex = gbi.globalTypeToIndex(listBoostDatas[i].id);
                if (boostIndex == -1)
                {
                    continue;
                }

                boosts[boostIndex].unlocked = true;
                boosts[boostIndex].currLevel = listBoostDatas[i].level;
            }
        }
    }

    /// <summary>
    /// Makes sure the user has one Achievements row for every id from 0 to ENUML - 1, inserting
    /// value 0 for missing ids in one transaction. updateAchievement_fast and
    /// updateAchievementClaimed only UPDATE, so they depend on these rows. Stored ids outside that
    /// range are ignored.
    /// </summary>
    private void checkAchievementsTable(long userID)
    {
        Job job = new Job();
        job.statement = "SELECT achievementID FROM Achievements WHERE userID = ?;";
        job.results = new List<System.Object[]>(Achievements.ENUML);
        job.binds = new List<System.Object>(1);
        job.binds.Add(userID);

        instance.execute(job);

        bool[] found = new bool[Achievements.ENUML];

        int max = job.results.Count;
        for (int i = 0; i < max; i++)
        {
            System.Object[] arr = job.results[i];
            int id = (int)(Int64)arr[0];
            if (id < 0 || id >= Achievements.ENUML)
            {
                continue;
            }

            found[id] = true;
        }

        job.results.Clear();
        job.results = null;
        job.statement = null;
        job = null;

        //INSERT if not found
        string insertQuery = "INSERT INTO Achievements (userID, achievementID, value) VALUES (?1, ?2, ?3);";
        List<Job> listJobs = new List<Job>(50);
        listJobs.Add(begin());
        max = Achievements.ENUML;
        int numAdded = 0;
        for (int i = 0; i < max; i++)
        {
            if (!found[i])
            {
                Job job2 = new Job();
                job2.statement = insertQuery;
                job2.binds = new List<System.Object>(3);
                job2.binds.Add(userID);
                job2.binds.Add(i);
                job2.binds.Add(0.0F);

                listJobs.Add(job2);

                numAdded++;
            }
        }

        listJobs.Add(commit());
        instance.execute(listJobs.ToArray());
    }

    public void printAccounts()
    {
    }

    public void printAccountsHard()
    {
        Job job = new Job();
        job.statement = "SELECT userID, name FROM Accounts;";
        job.results = new List<object[]>(5);
        instance.execute(job);

        for (int i = 0, max = job.results.Count; i < max; i++)
        {
            System.Object[] arr = job.results[i];
            Int64 userID = (Int64)arr[0];
            string name = (string)arr[1];
        }
    }

    /// <summary>
    /// When KeyValueDevice is missing, every table is dropped and a fresh KeyValueDevice with
    /// version "0" is created, so all migrations then run from the start. The loop applies one
    /// migration per step up to DatabaseVersion. Each migration returns the version it reached or
    /// -1, and any result not above the current version ends with false. Stored version 7 runs
    /// updateToVersion8, 9 and 10.
    /// </summary>
    private bool checkVersion()
    {
        List<object[]> list = new List<object[]>(DatabaseVersion);
        if (!db.executeSelect("SELECT name FROM sqlite_master WHERE type='table';", ref db.noBinds, ref list))
        {
            return false;
        }

        List<string> tableNames = new List<string>(list.Count);
        for (int i = 0; i < list.Count; i++)
        {
            tableNames.Add((string)list[i][0]);
        }

        if (!tableNames.Contains("KeyValueDevice"))
        {
            for (int i = 0; i < tableNames.Count; i++)
            {
                // Quotes inside a table name are doubled, which is how a quote is written inside a
                // quoted SQL identifier.
                db.executeNonSelect("DROP TABLE \"" + tableNames[i].Replace("\"", "\"\"") + "\";");
            }

            if (!db.executeNonSelect("CREATE TABLE KeyValueDevice ( key TEXT, value TEXT );"))
            {
                return false;
            }

            if (!db.executeNonSelect("INSERT INTO KeyValueDevice (key, value) VALUES (\"version\", \"0\");"))
            {
                return false;
            }
        }

        List<object[]> list2 = new List<object[]>(1);
        if (!db.executeSelect("SELECT value FROM KeyValueDevice WHERE key = \"version\";", ref db.noBinds, ref list2))
        {
            return false;
        }

        if (list2.Count < 1)
        {
            return false;
        }

        // The version is stored as text; a non-numeric value makes long.Parse throw rather than
        // return false.
        long currVersion = long.Parse((string)list2[0][0]);
        long nextVersion;
        while (currVersion < DatabaseVersion)
        {
            nextVersion = -1;
            // A version at or above DatabaseVersion never enters the loop. A negative one has no
            // case, leaves nextVersion at -1 and fails.
            switch (currVersion)
            {
                case 0:
                    nextVersion = updateToVersion1();
                    break;

                case 1:
                    nextVersion = updateToVersion2();
                    break;

                case 2:
                    nextVersion = updateToVersion3();
                    break;

                case 3:
                    nextVersion = updateToVersion4();
                    break;

                case 4:
                    nextVersion = updateToVersion5();
                    break;

                case 5:
                    nextVersion = updateToVersion6();
                    break;

                case 6:
                    nextVersion = updateToVersion7();
                    break;

                case 7:
                    nextVersion = updateToVersion8();
                    break;

                case 8:
                    nextVersion = updateToVersion9();
                    break;

                case 9:
                    nextVersion = updateToVersion10();
                    break;
            }

            if (nextVersion <= currVersion)
            {
                return false;
            }
            else
            {
                currVersion = nextVersion;
            }
        }

        return true;
    }

    /// <summary>
    /// Creates the base schema and sets the version to 1 in one transaction. Any failing statement
    /// returns -1, which checkVersion treats as failure.
    /// </summary>
    private long updateToVersion1()
    {
        int newVersion = 1;

        if (!db.executeNonSelect("BEGIN;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("UPDATE KeyValueDevice SET value = \"1\" WHERE key = \"version\";"))
        {
            return -1;
        }

        if (!db.executeNonSelect("CREATE TABLE KeyValueUser (userID BIGINT, key TEXT, value TEXT);"))
        {
            return -1;
        }

        if (!db.executeNonSelect("CREATE INDEX idx_KeyValueUser ON KeyValueUser ( userID );"))
        {
            return -1;
        }

        if (!db.executeNonSelect("CREATE TABLE Accounts(userID BIGINT, name TEXT, facebookId TEXT, googlePlayId TEXT, loginToken TEXT, extra TEXT);"))
        {
            return -1;
        }

        if (!db.executeNonSelect("CREATE TABLE LocalScores(themeID INT, levelID INT, characterID INT, score REAL, time REAL, kills REAL, userID BIGINT);;"))
        {
            return -1;
        }
        if (!db.executeNonSelect("CREATE INDEX idx_LocalScores ON LocalScores ( themeID, levelID, score DESC );"))
        {
            return -1;
        }

        if (!db.executeNonSelect("CREATE TABLE OnlineScores(themeID INT, levelID INT, characterID INT, score REAL, time REAL, kills REAL, name TEXT);"))
        {
            return -1;
        }
        if (!db.executeNonSelect("CREATE INDEX idx_OnlineScores ON OnlineScores ( themeID, levelID, score DESC );"))
        {
            return -1;
        }

        if (!db.executeNonSelect("CREATE TABLE UnlockedCharacters(userID BIGINT, characterID INT);"))
        {
            return -1;
        }

        if (!db.executeNonSelect("CREATE TABLE UnlockedLevels(userID BIGINT, themeID INT, levelID INT);;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("CREATE TABLE UnlockedBoosts(userID BIGINT, characterID INT, boostID INT, boostLevel INT);"))
        {
            return -1;
        }
        if (!db.executeNonSelect("CREATE INDEX idx_UnlockedBoosts ON UnlockedBoosts ( userID, characterID );"))
        {
            return -1;
        }

        if (!db.executeNonSelect("CREATE TABLE BoostUsesLeft(userID BIGINT, characterID INT, boostID INT, uses INT);"))
        {
            return -1;
        }
        if (!db.executeNonSelect("CREATE INDEX idx_BoostUsesLeft ON BoostUsesLeft ( userID, characterID );"))
        {
            return -1;
        }

        if (!db.executeNonSelect("CREATE TABLE CompletedChallenges(userID BIGINT, themeID INT, levelID INT, characterID INT, challengeID INT);"))
        {
            return -1;
        }
        if (!db.executeNonSelect("CREATE INDEX idx_CompletedChallenges ON CompletedChallenges ( userID, themeID, levelID );;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("CREATE TABLE Achievements(userID BIGINT, achievementID INT, value REAL);"))
        {
            return -1;
        }
        if (!db.executeNonSelect("CREATE INDEX idx_AchievementID ON Achievements ( userID, achievementID );"))
        {
            return -1;
        }

        if (!db.executeNonSelect("CREATE TABLE CompletedTutorials(userID BIGINT, tutorialType INT);"))
        {
            return -1;
        }

        if (!db.executeNonSelect("COMMIT;"))
        {
            return -1;
        }

        return newVersion;
    }

    /// <summary>
    /// Adds the UnsendPackets table used by addUnsentPacket and sets version 2.
    /// </summary>
    private long updateToVersion2()
    {
        int newVersion = 2;

        if (!db.executeNonSelect("BEGIN;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("CREATE TABLE UnsendPackets(ticks BIGINT, packet BLOB, checksum TEXT);"))
        {
            return -1;
        }

        if (!db.executeNonSelect("UPDATE KeyValueDevice SET value = \"" + newVersion + "\" WHERE key = \"version\";"))
        {
            return -1;
        }

        if (!db.executeNonSelect("COMMIT;"))
        {
            return -1;
        }

        return newVersion;
    }

    /// <summary>
    /// Adds LevelAchievements and the claimed column of Achievements, empties LocalScores, and sets
    /// version 3.
    /// </summary>
    private long updateToVersion3()
    {
        int newVersion = 3;

        if (!db.executeNonSelect("BEGIN;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("CREATE TABLE LevelAchievements(userID BIGINT, achievementID INT, value REAL);"))
        {
            return -1;
        }

        if (!db.executeNonSelect("UPDATE KeyValueDevice SET value = \"" + newVersion + "\" WHERE key = \"version\";"))
        {
            return -1;
        }

        if (!db.executeNonSelect("ALTER TABLE Achievements ADD COLUMN claimed INT DEFAULT 0;"))
        {
            return -1;
        }

        if(!db.executeNonSelect("DELETE FROM LocalScores;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("COMMIT;"))
        {
            return -1;
        }

        return newVersion;
    }

    /// <summary>
    /// Besides setting version 4, this empties almost every per-user table and removes the quality
    /// and antialiasing device keys. Accounts, the other device keys and all table structures stay.
    /// </summary>
    private long updateToVersion4()
    {
        int newVersion = 4;

        if (!db.executeNonSelect("BEGIN;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("UPDATE KeyValueDevice SET value = \"" + newVersion + "\" WHERE key = \"version\";"))
        {
            return -1;
        }

        if (!db.executeNonSelect("DELETE FROM LocalScores;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("DELETE FROM OnlineScores;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("DELETE FROM Achievements;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("DELETE FROM CompletedChallenges;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("DELETE FROM KeyValueUser;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("DELETE FROM UnsendPackets;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("DELETE FROM LevelAchievements;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("DELETE FROM KeyValueDevice WHERE key = \"quality\";"))
        {
            return -1;
        }

        if (!db.executeNonSelect("DELETE FROM KeyValueDevice WHERE key = \"antialiasing\";"))
        {
            return -1;
        }

        if (!db.executeNonSelect("DELETE FROM UnlockedCharacters;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("DELETE FROM UnlockedLevels;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("DELETE FROM UnlockedBoosts;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("DELETE FROM BoostUsesLeft;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("DELETE FROM CompletedTutorials;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("COMMIT;"))
        {
            return -1;
        }

        return newVersion;
    }

    /// <summary>
    /// Adds the Accessorys and Gateways tables, empties the packet and score tables, and sets
    /// version 5.
    /// </summary>
    private long updateToVersion5()
    {
        int newVersion = 5;

        if (!db.executeNonSelect("BEGIN;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("UPDATE KeyValueDevice SET value = \"" + newVersion + "\" WHERE key = \"version\";"))
        {
            return -1;
        }

        if (!db.executeNonSelect("CREATE TABLE Accessorys(userID BIGINT, accessoryID INT);"))
        {
            return -1;
        }

        if (!db.executeNonSelect("CREATE TABLE Gateways(ip TEXT, port INT, version INT);"))
        {
            return -1;
        }

        if(!db.executeNonSelect("DELETE FROM UnsendPackets;"))
        {
            return -1;
        }

        if(!db.executeNonSelect("DELETE FROM LocalScores;"))
        {
            return -1;
        }

        if(!db.executeNonSelect("DELETE FROM OnlineScores;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("COMMIT;"))
        {
            return -1;
        }

        return newVersion;
    }

    /// <summary>
    /// Adds the ipv6 column that saveGatewaysAsync and LoadGateways use, and sets version 6.
    /// </summary>
    private long updateToVersion6()
    {
        int newVersion = 6;

        if (!db.executeNonSelect("BEGIN;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("UPDATE KeyValueDevice SET value = \"" + newVersion + "\" WHERE key = \"version\";"))
        {
            return -1;
        }

        if (!db.executeNonSelect("ALTER TABLE Gateways ADD COLUMN ipv6 TEXT;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("COMMIT;"))
        {
            return -1;
        }

        return newVersion;
    }

    /// <summary>
    /// Adds ChallengeSets with its index, adds the level column of UnlockedCharacters with default
    /// 0, empties LevelAchievements, and sets version 7.
    /// </summary>
    private long updateToVersion7()
    {
        int newVersion = 7;

        if (!db.executeNonSelect("BEGIN;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("UPDATE KeyValueDevice SET value = \"" + newVersion + "\" WHERE key = \"version\";"))
        {
            return -1;
        }

        if (!db.executeNonSelect("CREATE TABLE ChallengeSets(userID BIGINT, themeID INT, levelID INT, challengeID INT, challengeSet TEXT);"))
        {
            return -1;
        }

        if (!db.executeNonSelect("CREATE INDEX idx_GoalsV2_user_theme_level ON ChallengeSets ( userID, themeID, levelID );"))
        {
            return -1;
        }

        if (!db.executeNonSelect("ALTER TABLE UnlockedCharacters ADD COLUMN level INT DEFAULT 0;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("DELETE FROM LevelAchievements;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("COMMIT;"))
        {
            return -1;
        }

        return newVersion;
    }

    /// <summary>
    /// Adds the stamina columns of UnlockedCharacters and the SelectedCharacters table, and sets
    /// version 8.
    /// </summary>
    private long updateToVersion8()
    {
        int newVersion = 8;

        if (!db.executeNonSelect("BEGIN;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("UPDATE KeyValueDevice SET value = \"" + newVersion + "\" WHERE key = \"version\";"))
        {
            return -1;
        }

        if (!db.executeNonSelect("ALTER TABLE UnlockedCharacters ADD COLUMN staminaUsed INT DEFAULT 0;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("ALTER TABLE UnlockedCharacters ADD COLUMN staminaRegen BIGINT DEFAULT 0;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("CREATE TABLE SelectedCharacters (userID BIGINT, themeID INT, characterID INT);"))
        {
            return -1;
        }

        if (!db.executeNonSelect("COMMIT;"))
        {
            return -1;
        }

        return newVersion;
    }

    /// <summary>
    /// Adds GoalCompletionCount and sets version 9.
    /// </summary>
    private long updateToVersion9()
    {
        int newVersion = 9;

        if (!db.executeNonSelect("BEGIN;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("UPDATE KeyValueDevice SET value = \"" + newVersion + "\" WHERE key = \"version\";"))
        {
            return -1;
        }

        if(!db.executeNonSelect("CREATE TABLE GoalCompletionCount(userID BIGINT, challengeID INT, completionCount INT);"))
        {
            return -1;
        }

        if (!db.executeNonSelect("COMMIT;"))
        {
            return -1;
        }

        return newVersion;
    }

    /// <summary>
    /// Adds ClientConfig and CompletedClientEvents and sets version 10, the current
    /// DatabaseVersion.
    /// </summary>
    private long updateToVersion10()
    {
        int newVersion = 10;

        if (!db.executeNonSelect("BEGIN;"))
        {
            return -1;
        }

        if (!db.executeNonSelect("UPDATE KeyValueDevice SET value = \"" + newVersion + "\" WHERE key = \"version\";"))
        {
            return -1;
        }

        if(!db.executeNonSelect("CREATE TABLE ClientConfig(version INT, id INT, name TEXT, data TEXT);"))
        {
            return -1;
        }

        if(!db.executeNonSelect("CREATE TABLE CompletedClientEvents(userID BIGINT, id INT, stamp BIGINT);"))
        {
            return -1;
        }

        if (!db.executeNonSelect("COMMIT;"))
        {
            return -1;
        }

        return newVersion;
    }
}
