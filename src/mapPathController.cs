/*
 * A scene-wide singleton that manages the four theme map paths and the star markers on the world
 * map. Awake records each path's starting pose and runs DatabaseIsDoneEvent, either at once or
 * when the database signals that loading is done. That handler rebuilds the paths: it destroys the
 * old nodes and children, spawns new path prefabs at the recorded poses, and draws each theme up
 * to its last unlocked level. It then runs the legacy challenge checks, marks boss goals and
 * refreshes the stars of every challenge set. Update, once the database is loaded and while no
 * path animates, scrolls the texture offset of the materials of levels marked as unlockable.
 */
using UnityEngine;
using System.Collections.Generic;

public class mapPathController : MonoBehaviour {

    public Transform ForestMapPathPrefab;
    public Transform wildWestMapPathPrefab;
    public Transform ArcticMapPathPrefab;
    public Transform OrientalMapPathPrefab;

    /// <summary>
    /// Indexed by theme value minus one, in the order forest, wild west, arctic, oriental, as
    /// drawMapPath and resetMapPath expect.
    /// </summary>
    public Transform[] ThemeMapPath;
    /// <summary>
    /// Also indexed by theme value minus one. Child number level minus one of each entry holds a
    /// ChallengeStarsOnMapHolder.
    /// </summary>
    public Transform[] starIndications;

    public Transform Worldmap_button_golden_prefab;
    public Transform levelOpenStarCount_prefab;

    /// <summary>
    /// Shared with mapPath, which sets it for a timed reveal and clears it when the reveal ends.
    /// </summary>
    public bool pathDrawingEnabled;

    public List<UnlockableLevelIndicationInfo> indicatedUnlockableLevelNodes = new List<UnlockableLevelIndicationInfo>();

    float indicateUnlockableLevelInterval = 1.0f;
    float unlockableEffectDrawInterval = 0.05f;

    [System.Serializable]
    public class UnlockableLevelIndicationInfo
    {
        public int themeId;
        public int levelId;
        public Material mat;
        public Transform sign;
        public Transform crossPoint;
        public bool signShown;

        public UnlockableLevelIndicationInfo(int themeId, int levelId, Material mat, Transform sign, Transform crossPoint, bool signShown)
        {
            this.themeId = themeId;
            this.levelId = levelId;
            this.mat = mat;
            this.sign = sign;
            this.crossPoint = crossPoint;
            this.signShown = signShown;
        }
    }

    /// <summary>
    /// Filled in Awake from the scene's path objects before resetMapPath replaces them, so the new
    /// instances spawn in the same pose.
    /// </summary>
    public mapPathOriginalSettings forestSettings;
    public mapPathOriginalSettings desertSettings;
    public mapPathOriginalSettings arcticSettings;
    public mapPathOriginalSettings orientalSettings;

    public class mapPathOriginalSettings
    {
        public Vector3 position = Vector3.zero;
        public Quaternion rotation;

        public mapPathOriginalSettings(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }
    }

    public static mapPathController instance { get; private set; }
    void Awake()
    {
        instance = this;

        forestSettings = new mapPathOriginalSettings(ThemeMapPath[0].position, ThemeMapPath[0].rotation);
        desertSettings = new mapPathOriginalSettings(ThemeMapPath[1].position, ThemeMapPath[1].rotation);
        arcticSettings = new mapPathOriginalSettings(ThemeMapPath[2].position, ThemeMapPath[2].rotation);
        orientalSettings = new mapPathOriginalSettings(ThemeMapPath[3].position, ThemeMapPath[3].rotation);

        if (!DatabaseEscape.instance.databaseIsLoaded)
        {
            // The handler removes itself from the event at its end, so it runs once for this
            // subscription.
            DatabaseDoneSender.DatabaseIsDoneEvent += new DatabaseDoneSender.DatabaseDoneDelegate(DatabaseIsDoneEvent);
        }
        else
        {
            DatabaseIsDoneEvent();
        }
    }

    public bool destroyLevelProgressIndication;

    void Update()
    {
        if (!DatabaseEscape.instance.databaseIsLoaded)
        {
            return;
        }
        indicateUnlockableLevelInterval -= Time.deltaTime;
        // This timer keeps running during path drawing, so the blink can resume as soon as drawing
        // ends.
        unlockableEffectDrawInterval -= Time.deltaTime;
        if (pathDrawingEnabled)
        {
            return;
        }
        if (indicateUnlockableLevelInterval < 0)
        {
            indicateUnlockableLevelInterval = 1;
        }

        #region a temporal outline effect blink
        if (indicatedUnlockableLevelNodes.Count > 0 && unlockableEffectDrawInterval < 0)
        {
            unlockableEffectDrawInterval = 0.05f;
            int count = indicatedUnlockableLevelNodes.Count;
            for (int i = 0; i < count; i++)
            {
                // Each tick adds only that frame's deltaTime, once per 0.05-second interval.
                indicatedUnlockableLevelNodes[i].mat.mainTextureOffset += new Vector2(0, Time.deltaTime);
            }
        }
        #endregion

        if (destroyLevelProgressIndication)
        {
            destroyLevelProgressIndication = false;
        }
    }

    public void DatabaseIsDoneEvent()
    {
        resetMapPath();
        ChallengeUpdater.instance.LEGACY_checkUpdateLevelUnlocksAndStarBasedOnPlayerLevel();
        ChallengeUpdater.instance.LEGACY_checkDefenceModeCatapultStatus();

        // Each check passes a theme number and 1. A true result for 2, 3 or 4 marks the boss goal
        // of FOREST, WILDWEST or ARCTIC.
        bool levelSpotted = ProgressPanelsV2.isLevelUnlocked(2, 1);
        if (levelSpotted)
        {
            ChallengeUpdater.instance.LEGACY_setBossLevelGoalCompleted(ThemeInfo.THEME.FOREST);
        }
        levelSpotted = ProgressPanelsV2.isLevelUnlocked(3, 1);
        if (levelSpotted)
        {
            ChallengeUpdater.instance.LEGACY_setBossLevelGoalCompleted(ThemeInfo.THEME.WILDWEST);
        }
        levelSpotted = ProgressPanelsV2.isLevelUnlocked(4, 1);
        if (levelSpotted)
        {
            ChallengeUpdater.instance.LEGACY_setBossLevelGoalCompleted(ThemeInfo.THEME.ARCTIC);
        }

        updateAllLevelsStarCount();
        // Removing a delegate that was never added does nothing, so this is also safe to reach
        // through the direct call in Awake.
        DatabaseDoneSender.DatabaseIsDoneEvent -= new DatabaseDoneSender.DatabaseDoneDelegate(DatabaseIsDoneEvent);
    }

    public void resetMapPath()
    {
        pathDrawingEnabled = false;

        // Each path's nodes are destroyed through its own list before the path objects themselves
        // are destroyed.
        clearMapPaths(ThemeMapPath[0]);
        clearMapPaths(ThemeMapPath[1]);
        clearMapPaths(ThemeMapPath[2]);
        clearMapPaths(ThemeMapPath[3]);

        // Destroy takes effect at the end of the frame, so childCount and GetChild(i) stay valid
        // throughout the loop.
        int byeCount = transform.childCount;
        for (int i = 0; i < byeCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }

        Transform toBeAdded = Instantiate(ForestMapPathPrefab, forestSettings.position, forestSettings.rotation);
        // Parenting to the controller lets the next reset's sweep of children remove it.
        toBeAdded.SetParent(transform);
        ThemeMapPath[0] = toBeAdded;
        Transform toBeAddedDesert = Instantiate(wildWestMapPathPrefab, desertSettings.position, desertSettings.rotation);
        toBeAddedDesert.SetParent(transform);
        ThemeMapPath[1] = toBeAddedDesert;
        Transform toBeAddedArctic = Instantiate(ArcticMapPathPrefab, arcticSettings.position, arcticSettings.rotation);
        toBeAddedArctic.SetParent(transform);
        ThemeMapPath[2] = toBeAddedArctic;
        Transform toBeAddedOriental = Instantiate(OrientalMapPathPrefab, orientalSettings.position, orientalSettings.rotation);
        toBeAddedOriental.SetParent(transform);
        ThemeMapPath[3] = toBeAddedOriental;

        // Instantiating an active prefab runs its Awake at once, so each new path has already
        // hidden its nodes before it is drawn here.
        reDrawMapPaths();
    }

    void clearMapPaths(Transform themeMapPath)
    {
        //if we are handling showing map path points then remove the nodePath models ..
        int pathSectionCount = themeMapPath.GetComponent<mapPath>().pathNodes.Count;
        for (int i = 0; i < pathSectionCount; i++)
        {
            Transform pathSection = themeMapPath.GetComponent<mapPath>().pathNodes[i];
            if (pathSection != null)
            {
                Destroy(pathSection.gameObject);
            }
        }
    }


    void reDrawMapPaths()
    {
        int lastUnlockedLevel = MainMenu.instance.getlastUnlockedLevel(ThemeInfo.THEME.FOREST);
        // Themes whose last unlocked level is zero or less are left undrawn. The others are drawn
        // immediately, with no animation.
        if (lastUnlockedLevel > 0)
        {
            drawMapPath(ThemeInfo.THEME.FOREST, lastUnlockedLevel, true);
        }

        lastUnlockedLevel = MainMenu.instance.getlastUnlockedLevel(ThemeInfo.THEME.WILDWEST);
        if (lastUnlockedLevel > 0)
        {
            drawMapPath(ThemeInfo.THEME.WILDWEST, lastUnlockedLevel, true);
        }

        lastUnlockedLevel = MainMenu.instance.getlastUnlockedLevel(ThemeInfo.THEME.ARCTIC);
        if (lastUnlockedLevel > 0)
        {
            drawMapPath(ThemeInfo.THEME.ARCTIC, lastUnlockedLevel, true);
        }

        lastUnlockedLevel = MainMenu.instance.getlastUnlockedLevel(ThemeInfo.THEME.ORIENTAL);
        if (lastUnlockedLevel > 0)
        {
            drawMapPath(ThemeInfo.THEME.ORIENTAL, lastUnlockedLevel, true);
        }
    }


    public void updateAllLevelsStarCount()
    {
        int challengeSetsCount = DatabaseEscape.instance.listChallengeSets.Count;
        for (int i = 0; i < challengeSetsCount; i++)
        {
            // The stored challengeId is passed as challengeId minus one.
            updateStarCount((ThemeInfo.THEME)DatabaseEscape.instance.listChallengeSets[i].themeId,DatabaseEscape.instance.listChallengeSets[i].levelId,DatabaseEscape.instance.listChallengeSets[i].challengeId - 1);
        }
    }

    public void updateStarCount(ThemeInfo.THEME themeInfo, int levId, int challengeId)
    {
        // For example, a theme value of 2 and level 3 select starIndications[1].GetChild(2).
        starIndications[(int)themeInfo - 1].GetChild(levId - 1).GetComponent<ChallengeStarsOnMapHolder>().updateStarCountOnMap(themeInfo, levId, challengeId);
    }

    public void drawMapPath(ThemeInfo.THEME themeInfo, int levId, bool drawImmediately)
    {
        ThemeMapPath[(int)themeInfo - 1].GetComponent<mapPath>().drawPath(levId, drawImmediately);
    }

    /// <summary>
    /// Removes only the first entry for the theme and returns its sign. Returns null when no entry
    /// matches.
    /// </summary>
    public Transform checkAndRemoveLevelIndication(int themeId)
    {
        int count = indicatedUnlockableLevelNodes.Count;
        for (int i = 0; i < count; i++)
        {
            if (themeId == indicatedUnlockableLevelNodes[i].themeId)
            {
                Transform signContainerToReturn = indicatedUnlockableLevelNodes[i].sign;
                indicatedUnlockableLevelNodes.RemoveAt(i);
                return signContainerToReturn;
            }
        }
        return null;
    }

    void LEGACY_checkAndUpdateStarsOnMap()
    {
        int themeCount = ResLoad.instance.themeInfos.Length;

        for (int themeInd = 0; themeInd < themeCount; themeInd++)
        {
            int levelCount = ResLoad.instance.themeInfos[themeInd].levels.Length;
            for (int levelInd = 0; levelInd < levelCount; levelInd++)
            {
                ResLoad.MapLevelChallengeSet tempChallengeSet = ChallengeUpdater.instance.findChallengeSet(themeInd, levelInd);
                if (tempChallengeSet.challengeId == 1 && levelInd < 4)
                {
                }
            }
        }
    }

}
