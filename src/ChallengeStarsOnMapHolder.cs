/*
 * Reveals a map node's earned stars. updateStarCountOnMap stores the theme, level and count. If
 * the node is active it starts a delayed coroutine that switches child star objects on one by one;
 * otherwise it flags the reveal for OnEnable. Six shown stars spawn a golden marker and block
 * later updates. Two special ids skip stars and spawn the marker when the theme's boss condition
 * holds. OnDisable snaps an unfinished reveal to its target, and a helper adds or removes the
 * locked-level badge.
 */
using System;
using System.Collections;
using UnityEngine;

public class ChallengeStarsOnMapHolder : MonoBehaviour
{
    /// <summary>
    /// Rebuilt in Start from the node's direct children, so child order sets reveal order.
    /// </summary>
    public Transform[] stars;

    public int challengeId;

    [NonSerialized]
    public Transform openStarCountHolder;

    [NonSerialized]
    public Transform goldenCompletionObj;

    [NonSerialized]
    public bool shouldHaveGoldenCOmpletionObj;

    private int currentStarCount;

    private int targetedStarCount;

    /// <summary>
    /// Stays 1 until updateStarCountOnMap runs, so the badge check needs a theme too before it
    /// acts.
    /// </summary>
    private int holderLevelId = 1;

    private ThemeInfo.THEME holderthemeInfo;

    private bool drawStar;

    /// <summary>
    /// Once set, updateStarCountOnMap returns early, so a finished node never re-animates.
    /// </summary>
    private bool maxLevelIndicated;

    private void Start()
    {
        int childCount = base.transform.childCount;
        stars = new Transform[childCount];
        for (int i = 0; i < childCount; i++)
        {
            stars[i] = base.transform.GetChild(i);
        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// Shows the first count stars with no delay or effect. A count above the star total is clamped
    /// first, so 8 with six stars becomes 6 and spawns the golden marker.
    /// </summary>
    public void setCurrentStarCountImmediately(int count)
    {
        if (stars.Length == 0)
        {
            return;
        }
        if (count > stars.Length)
        {
            count = stars.Length;
        }
        for (int i = 0; i < count; i++)
        {
            stars[i].gameObject.SetActive(true);
        }
        targetedStarCount = count;
        currentStarCount = count;
        if (challengeId == 999999 || challengeId == 999998)
        {
            checkAndUpdateBossLevelNodeGraphics(holderthemeInfo);
        }
        else if (count == 6)
        {
            instantiateGoldenLevelPrefab();
            maxLevelIndicated = true;
        }
        checkIfLevelShouldHaveStarOpenCountIndication(holderthemeInfo, holderLevelId, challengeId);
    }

    /// <summary>
    /// Theme and level are stored even when the early return fires, so the later badge checks use
    /// current values.
    /// </summary>
    public void updateStarCountOnMap(ThemeInfo.THEME themeInfo, int levelId, int challengeId)
    {
        holderLevelId = levelId;
        holderthemeInfo = themeInfo;
        if (maxLevelIndicated)
        {
            return;
        }
        // The count arrives through the challengeId parameter and is stored both as the target and
        // in the challengeId field.
        targetedStarCount = challengeId;
        this.challengeId = challengeId;
        // Coroutines cannot start on an inactive object, so the reveal is deferred to OnEnable.
        if (base.gameObject.activeInHierarchy)
        {
            StartCoroutine(setCurrentStarCountCoroutine(themeInfo, challengeId));
        }
        else
        {
            drawStar = true;
        }
        checkIfLevelShouldHaveStarOpenCountIndication(themeInfo, levelId, challengeId);
    }

    private void checkIfLevelShouldHaveStarOpenCountIndication(ThemeInfo.THEME themeInfo, int levelId, int challengeId)
    {
        // Theme 0 and levels below 1 are skipped because both are used minus one as array indexes.
        if (themeInfo == 0 || levelId < 1)
        {
            return;
        }
        // A badge is created only once, for a locked level; once the level is unlocked, an
        // existing badge's object is destroyed instead.
        if (openStarCountHolder == null && !ProgressPanelsV2.isLevelUnlocked((int)themeInfo, levelId))
        {
            Transform transform = UnityEngine.Object.Instantiate(mapPathController.instance.levelOpenStarCount_prefab, base.transform.position, Quaternion.identity);
            transform.position = new Vector3(transform.position.x, 5f, transform.position.z);
            // Child 1 shows the unlock requirement. Theme 2, level 3 reads
            // themeInfos[1].levels[2].
            transform.GetChild(1).GetComponent<LocalizationUIElement>().text = ResLoad.instance.themeInfos[(int)(themeInfo - 1)].levels[levelId - 1].restrictionValues.unlock_challengesCompleted.ToString();
            transform.SetParent(base.transform);
            transform.SetAsLastSibling();
            transform.localPosition = new Vector3(transform.localPosition.x + 2f, transform.localPosition.y, transform.localPosition.z);
            NotificationEventListener component = transform.GetComponent<NotificationEventListener>();
            if (component != null)
            {
                component.arg_custom = themeInfo.ToString() + levelId.ToString();
            }
            openStarCountHolder = transform;
        }
        else if (openStarCountHolder != null && ProgressPanelsV2.isLevelUnlocked((int)themeInfo, levelId))
        {
            UnityEngine.Object.Destroy(openStarCountHolder.gameObject);
        }
    }

    /// <summary>
    /// Counts only newly activated stars, so already-active stars add no delay and get no effect.
    /// </summary>
    private IEnumerator setCurrentStarCountCoroutine(ThemeInfo.THEME themeInfo, int count)
    {
        yield return new WaitForSeconds(0.5f);
        if (challengeId != 999998 && challengeId != 999999)
        {
            int startIndex = 0;
            if (count > stars.Length)
            {
                count = stars.Length;
            }
            while (startIndex < count)
            {
                float waitTime = 0f;
                if (!stars[startIndex].gameObject.activeSelf)
                {
                    waitTime = 0.2f;
                    stars[startIndex].gameObject.SetActive(true);
                    currentStarCount++;
                    // The effect plays only when lastLevelID is nonzero; it is shrunk to a fifth
                    // and removed after four seconds.
                    if (GlobalController.lastLevelID != 0)
                    {
                        Transform transform = UnityEngine.Object.Instantiate(ResLoad.instance.effAssets.levelOpenEffect, stars[startIndex].position, Quaternion.Euler(-90f, 0f, 0f));
                        transform.localScale = new Vector3(transform.localScale.x * 0.2f, transform.localScale.y * 0.2f, transform.localScale.z * 0.2f);
                        UnityEngine.Object.Destroy(transform.gameObject, 4f);
                    }
                }
                startIndex++;
                yield return new WaitForSeconds(waitTime);
            }
        }
        if (challengeId == 999999 || challengeId == 999998)
        {
            checkAndUpdateBossLevelNodeGraphics(themeInfo);
        }
        else if (count == 6)
        {
            instantiateGoldenLevelPrefab();
            maxLevelIndicated = true;
        }
        // Clamping makes the target equal what is shown, so OnDisable sees nothing pending.
        targetedStarCount = currentStarCount;
        drawStar = false;
    }

    /// <summary>
    /// The marker goes under the node's parent, not the node, so Start never counts it as a star.
    /// </summary>
    private void instantiateGoldenLevelPrefab()
    {
        Transform transform = UnityEngine.Object.Instantiate(mapPathController.instance.Worldmap_button_golden_prefab, new Vector3(base.transform.position.x, 100f, base.transform.position.z), Quaternion.Euler(270f, 270f, 0f));
        if (base.transform.parent.gameObject.activeInHierarchy)
        {
            transform.SetParent(base.transform.parent);
        }
        // Start and end share the node's x and z; only the height differs, 100 then 0.
        transform.GetComponent<MoveObjectToPosition>().startPosition = new Vector3(base.transform.position.x, 100f, base.transform.position.z);
        transform.GetComponent<MoveObjectToPosition>().endPosition = new Vector3(base.transform.position.x, 0f, base.transform.position.z);
        shouldHaveGoldenCOmpletionObj = true;
        goldenCompletionObj = transform;
    }

    private void checkAndUpdateBossLevelNodeGraphics(ThemeInfo.THEME themeInfo)
    {
        if (goldenCompletionObj != null)
        {
            return;
        }
        if (themeInfo == ThemeInfo.THEME.FOREST)
        {
            int bossAchievementId = ChallengeUpdater.instance.LEGACY_getCorrectLevelAchievementId(Gval.CHALLENGETYPE.DefeatForestBoss);
            if (bossAchievementId != -1 && ResLoad.instance.levelAchievements.achievements[bossAchievementId].completed)
            {
                instantiateGoldenLevelPrefab();
            }
        }
        else if (themeInfo == ThemeInfo.THEME.WILDWEST)
        {
            int bossAchievementId = ChallengeUpdater.instance.LEGACY_getCorrectLevelAchievementId(Gval.CHALLENGETYPE.DefeatDesertBoss);
            if (bossAchievementId != -1 && ResLoad.instance.levelAchievements.achievements[bossAchievementId].completed)
            {
                instantiateGoldenLevelPrefab();
            }
        }
        else if (themeInfo == ThemeInfo.THEME.ARCTIC)
        {
            int bossAchievementId = ChallengeUpdater.instance.LEGACY_getCorrectLevelAchievementId(Gval.CHALLENGETYPE.DefeatArcticBoss);
            if (bossAchievementId != -1 && ResLoad.instance.levelAchievements.achievements[bossAchievementId].completed)
            {
                instantiateGoldenLevelPrefab();
            }
        }
        else if (themeInfo == ThemeInfo.THEME.ORIENTAL)
        {
            // Unlike the other themes, ORIENTAL uses a level-one goals check with arguments 3 and
            // 4.
            if (ChallengeUpdater.instance.areAllLevelOneGoalsCompleted(3, 4))
            {
                instantiateGoldenLevelPrefab();
            }
        }
    }

    private void OnDisable()
    {
        // Stopping the coroutine and applying the target keeps a half-played reveal from being
        // lost when the map closes.
        if (!GlobalController.quitting && targetedStarCount != currentStarCount)
        {
            StopAllCoroutines();
            setCurrentStarCountImmediately(targetedStarCount);
        }
    }

    private void OnEnable()
    {
        if (drawStar)
        {
            // The theme is rebuilt from the global index plus one, matching the one-based THEME
            // values.
            StartCoroutine(setCurrentStarCountCoroutine((ThemeInfo.THEME)(GlobalController.currentThemeIndexValue + 1), targetedStarCount));
        }
        if (shouldHaveGoldenCOmpletionObj)
        {
            if (goldenCompletionObj == null)
            {
                instantiateGoldenLevelPrefab();
            }
            // A golden node no longer shows stars, so they are destroyed and the array emptied,
            // which makes later immediate calls return at once.
            if (stars.Length > 0)
            {
                for (int i = stars.Length, j = 0; j < i; j++)
                {
                    UnityEngine.Object.Destroy(stars[j].gameObject);
                }
                stars = new Transform[0];
            }
        }
    }
}
